using System;
using System.Linq;
using System.Reflection;
using Host;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
	public class BossScratch : Session
	{
		readonly ITestOutputHelper o;
		public BossScratch(ITestOutputHelper o) { this.o = o; }
		[Fact]
		public void Battle()
		{
			Start("Main");
			host.Wait(1.1f);
			var boss = Shell.Find<BossController>();
			host.Run("click CartController.TutorialMovement true");
			host.Run("click BossController.Init");
			host.Wait(11.5f);
			host.Run("click UIScript.SwitchMode");
			UnityEngine.Input.Press(new Vector2(360, 1100));
			for (int i = 0; i < 40; i++)
			{
				host.Frames(3);
				var bs = RideTests.Live<BulletScript>().Select(b => b.transform.position + " " + b.activeSelf + " L" + b.layer);
				o.WriteLine($"t {Time.time:0.00} boss {boss.transform.position} col {boss.GetComponent<Collider>().enabled} {string.Join(" | ", bs)}");
			}
			foreach (var l in host.log.Where(l => !l.StartsWith(">")).TakeLast(30)) o.WriteLine(l);
		}
	}
}
