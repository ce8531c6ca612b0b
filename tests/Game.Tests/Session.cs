using System;
using System.IO;
using System.Linq;
using Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// A fresh start of the game through Host's own scenes, with its saved data in a new folder.
	public abstract class Session : IDisposable
	{
		protected readonly string dataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		protected Shell host;

		protected Shell Start(string scene = "Title")
		{
			host = new Shell(dataDir);
			host.Start(scene);
			return host;
		}

		/// A script that threw during the test fails it, as a red line in the engine's console would.
		public void Dispose()
		{
			if (Directory.Exists(dataDir)) Directory.Delete(dataDir, true);
			Assert.Empty(UnityEngine.Engine.errors.Select(e => e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n').FirstOrDefault()));
		}
	}
}
