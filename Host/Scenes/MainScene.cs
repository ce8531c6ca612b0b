using UnityEngine;

namespace Host
{
	static class MainScene
	{
		public static void Build()
		{
			Common.Loader();
		}
	}
}
