using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Host
{
	/// The tutorial scenes Tutorial_0..7: one course, and lesson k starts where TutorialManager's
	/// SetTutorial(k) expects the cart (the rails laid so far are already there; the props of
	/// earlier lessons are gone). The HUD, the talk babbles and the manager are in TutorialScene.Hud.cs.
	static partial class TutorialScene
	{
		/// The course, turn point to turn point, from the start straight to the end straight.
		static readonly (int x, int z)[] Turns = { (0, -3), (0, 1), (-2, 1), (-2, 3), (2, 3), (2, 5), (0, 5), (0, 15), (1, 15), (1, 19),
			(-2, 19), (-2, 25), (1, 25), (1, 26), (-1, 26), (-1, 31), (0, 31), (0, 40), (2, 40), (2, 44), (-1, 44), (-1, 48), (0, 48),
			(0, 50), (-2, 50), (-2, 53), (0, 53), (0, 80) };
		/// The last rail laid when lesson k starts (SetTutorial's SetRailPos; lesson 0: the generator's 0,0).
		static readonly (int x, int z)[] LessonEnd = { (0, 0), (1, 5), (1, 16), (-2, 22), (0, 26), (0, 34), (2, 43), (-1, 50) };
		/// Check points 1, 3..8 and 99 (2 is passed by breaking lesson 0's props); lesson k starts on check point k + 1.
		static readonly (int n, int x, int z)[] CheckPoints = { (1, 1, 5), (3, 0, 14), (4, -2, 20), (5, 0, 25), (6, 0, 32), (7, 2, 41), (8, 0, 49), (99, 0, 60) };
		const int FinishZ = 60, MinX = -3, MaxX = 3;

		static GameObject tutorialManager;
		static Light sun;
		static ParticleSystem orbFx;

		public static void Build(int lesson)
		{
			Common.Loader();
			var course = Course();
			int end = course.FindIndex(c => (c.x, c.z) == LessonEnd[lesson]);
			var laid = course.Where((c, i) => i <= end || c.z > FinishZ).ToList();
			World(laid);
			Cart(lesson, course);
			Manager(lesson);
			Hud();
			Lessons(lesson);
		}

		/// Every cell of the course with its rail type (1 along z, 2 along x, 3..6 the corners as the cart turns on
		/// them) and the heading the cart leaves it with.
		static List<(int x, int z, int type, int heading)> Course()
		{
			var cells = new List<(int x, int z, int type, int heading)>();
			for (int t = 0; t + 1 < Turns.Length; t++)
			{
				var (a, b) = (Turns[t], Turns[t + 1]);
				int dx = System.Math.Sign(b.x - a.x), dz = System.Math.Sign(b.z - a.z), heading = dz > 0 ? 0 : dx > 0 ? 90 : 270;
				for (var c = a; c != b; c = (c.x + dx, c.z + dz))
					cells.Add((c.x, c.z, dz != 0 ? 1 : 2, heading));
			}
			cells.Add((Turns[^1].x, Turns[^1].z, 1, 0));
			for (int i = 1; i < cells.Count - 1; i++)
				if (cells[i].heading != cells[i - 1].heading)
				{
					// the cart's turns: ⌐ 3 from -x to +z, ¬ 4 from +z to +x, F 5 from +z to -x, J 6 from +x to +z
					int type = (cells[i - 1].heading, cells[i].heading) switch { (270, 0) => 3, (0, 90) => 4, (0, 270) => 5, _ => 6 };
					cells[i] = (cells[i].x, cells[i].z, type, cells[i].heading);
				}
			return cells;
		}

		/// The grid the rails are laid on (one ground cell per grid point, hit by the rail ray), the rails laid so
		/// far, the map the scripts mark cells in, the light and the effects found by name. With no solver the cart
		/// keeps to rail height (0.21, rail tops 0.2); the ground tops (0.195) sit just below, so the cart's 0.02
		/// ray meets Ground_Nothing as soon as it leaves the rails, as it would after falling onto it.
		static void World(List<(int x, int z, int type, int heading)> laid)
		{
			var occupied = new HashSet<(int, int)>(laid.Select(c => (c.x, c.z)));
			var ground = B.Obj("Field");
			for (int z = Turns[0].z; z <= Turns[^1].z; z++)
				for (int x = MinX; x <= MaxX; x++)
					ground.Child("Ground", occupied.Contains((x, z)) ? "Ground_Occupied" : "Ground_Nothing", "Ground", new Vector3(x, 0, z)).Box(1f, 0.39f, 1f);
			var rails = B.Obj("Rails");
			foreach (var c in laid)
				Rail(rails.Child("Rail", "Rail", null, new Vector3(c.x, 0.1f, c.z)), c.type);

			B.Obj("MapGenerator", null, "MapGenerator").Add<MapGenerator>(m => m.enabled = false);   // only its map of cells: nothing is generated here

			sun = B.Obj("Directional Light").Add<Light>(l => l.shadows = LightShadows.Hard);
			B.Obj("HP", null, "HP").Add<HPbarControllerScript>();

			var fx = B.Obj("Particles", null, "Particles");
			foreach (var n in new[] { "Prtcl_PurpleMushSpore", "Prtcl_RedMushSpore", "Prtcl_Stone", "Prtcl_Tree", "Prtcl_Death_Main", "Prtcl_Death",
				"Prtcl_Invisible", "Prtcl_CartMove", "Prtcl_DamagePlayer", "Prtcl_DeathPlayer_1", "Prtcl_DeathPlayer_2" })
				fx.Particle(n);
			orbFx = fx.Particle("Prtcl_Orb");
			fx.Child("Prtcl_Damage", "Prtcl_Damage").Add<ParticleSystem>();
		}

		static RailScript_Tutorial Rail(GameObject g, int type)
		{
			g.Add<BoxCollider>(c => c.size = new Vector3(0.8f, 0.2f, 0.8f));
			g.Add<MeshRenderer>();
			return g.Add<RailScript_Tutorial>(r => { r.railType = type; r.mat_Normal = new Material("Rail"); r.mat_Obstacle = new Material("RailObstacle"); });
		}

		/// The cart on the last rails of the lesson, its character with the gun nozzle, and the camera behind it.
		static void Cart(int lesson, List<(int x, int z, int type, int heading)> course)
		{
			Vector3 at; int heading;
			if (lesson == 0) { at = new Vector3(0, 0.21f, -2); heading = 0; }   // on the start rails, still until the rails run out
			else if (lesson == 1) { at = new Vector3(1.5f, 0.21f, 5); heading = 270; }   // stopped at check point 1
			else
			{
				var cp = CheckPoints.First(p => p.n == lesson + 1);
				at = new Vector3(cp.x, 0.21f, cp.z);
				heading = course.First(c => c.x == cp.x && c.z == cp.z).heading;
			}
			var cart = B.Obj("Cart", null, "Player", "Player", at);
			cart.transform.eulerAngles = new Vector3(0, heading, 0);
			cart.Add<BoxCollider>(c => { c.center = new Vector3(0, 0.3f, 0); c.size = new Vector3(0.6f, 0.5f, 0.6f); });
			cart.Body(kinematic: true);   // no solver: the cart keeps to rail height and moves by MovePosition
			cart.Add<MeshRenderer>();
			cart.Add<CartController_Tutorial>(c => { c.mat_Default = new Material("Default"); c.mat_Damaged = new Material("Damaged"); c.moveAngle = heading; });
			cart.Child("Barrier", active: false);
			cart.Child("Prtcl_position", at: new Vector3(0, 0, -0.4f));
			var chara = cart.Child("Character", "Character", "Player", new Vector3(0, 0.4f, 0)).Body(kinematic: true);
			chara.Add<MeshRenderer>();
			chara.Child("Nozzle", "Nozzle", at: new Vector3(0, 0, 0.3f));

			var cam = B.Obj("Main Camera", null, "MainCamera", at: new Vector3(at.x / 5f, 7f, at.z - 1.75f));
			cam.transform.eulerAngles = new Vector3(60, 0, 0);
			cam.Add<Camera>();
			cam.Add<CameraController>();
			cam.Add<UnityStandardAssets.ImageEffects.BlurOptimized>(b => b.enabled = false);
			cam.Add<UnityStandardAssets.ImageEffects.Bloom>();
			cam.Particle("Prtcl_Skull");
		}

		/// What each lesson sets: check points ahead of the cart, and the props, enemy and items still to come.
		/// Lesson 0 shoots a tree, a red and a purple mushroom (arrows 1..3) at check point 1 and picks up 10 rails
		/// on the way; 1 picks up 30 rails on its guided rails; 2 picks up 10; 3 breaks a tree; 4 the rabbit
		/// (arrow 4) and picks up 30; 5 breaks the orb for the invisible item; 6 breaks two trees; 7 the bench, then the finish.
		static void Lessons(int lesson)
		{
			foreach (var cp in CheckPoints.Where(p => p.n > lesson + 1 || p.n == 1 && lesson == 0))
				tutorialManager.Child("CheckPos_" + cp.n, at: new Vector3(cp.x, 0.5f, cp.z)).Box(0.4f, 0.6f, 0.4f)
					.Add<TutorialCheckPosScript>(c => c.checkPosNumber = cp.n);
			if (lesson == 0)
			{
				RailItem(0, 0, 10);
				Prop("Tree", 2, 7, 1);
				var red = Prop("RedMush", 1, 8, 2);
				red.redMush_Children = new[] { (1, 9), (2, 8), (2, 9), (1, 7) }.Select(c =>
				{
					var child = Prop("RedMush_Child", c.Item1, c.Item2, -1, "Untagged");
					child.transform.localScale = Vector3.zero;   // grows when the red mushroom breaks
					return child;
				}).ToArray();
				Prop("PurpleMush", -1, 7, 3).gameObject.Child("PoisonArea", "Mushroom", at: new Vector3(0, 0.5f, 0)).Box(2.6f, 1f, 2.6f, trigger: true);
			}
			if (lesson <= 1) RailItem(0, 12, 30);
			if (lesson <= 2) RailItem(1, 18, 10);
			if (lesson <= 3) Prop("Tree", -2, 24, 0);
			if (lesson <= 4)
			{
				var rabbit = B.Obj("Enemy_Rabbit", null, "Enemy_Rabbit", at: new Vector3(-1, 0.047f, 29));
				rabbit.Add<BoxCollider>(c => { c.center = new Vector3(0, 0.4f, 0); c.size = new Vector3(0.6f, 0.6f, 0.6f); });
				rabbit.Add<Animator>();
				rabbit.Add<TutorialEnemyScript>(e => e.checkDestroyed = true);
				RailItem(0, 31, 30);   // enough for the later lessons when the tutorial is played in one go
			}
			if (lesson <= 5) Orb(0, 35);
			if (lesson <= 6) { Prop("Tree", -1, 45, 0); Prop("Tree", -1, 46, 0); }
			var bench = Prop("Stone", 0, 56, 0);   // the bench: broken like a stone, two cells long
			bench.transform.position = new Vector3(0, 0, 56.5f);
			bench.GetComponent<BoxCollider>().size = new Vector3(0.6f, 1f, 1.6f);
		}

		/// A breakable prop; checkNum >= 0 reports to TutorialManager.CheckPropDestroyed with that arrow index.
		static TutorialPropScript Prop(string name, int x, int z, int checkNum, string tag = "Props")
		{
			var g = B.Obj(name, null, tag, at: new Vector3(x, 0, z));
			bool child = name == "RedMush_Child";   // sized for its model scale, which reaches 0.03 when grown
			g.Add<BoxCollider>(c => { c.center = child ? new Vector3(0, 10f, 0) : new Vector3(0, 0.5f, 0); c.size = child ? Vector3.one * 20f : new Vector3(0.6f, 1f, 0.6f); });
			return g.Add<TutorialPropScript>(p => { p.propName = name; p.checkDestroyed = checkNum >= 0; p.checkDestroyed_Num = System.Math.Max(checkNum, 0); });
		}

		static void RailItem(int x, int z, int rails)
		{
			var g = B.Obj("Item_Rail", at: new Vector3(x, 0.5f, z)).Sphere(0.3f, trigger: true);
			g.Child("Count").Add<TextMesh>();
			g.Add<TutorialItemScript>(i => { i.itemName = "Rail"; i.railNumber = rails; });
		}

		/// The orb cycles its items until broken, then leaves the invisible item (an ItemScript, model scale 0.025).
		static void Orb(int x, int z)
		{
			var orb = B.Obj("Item_Orb", at: new Vector3(x, 0.5f, z)).Sphere(0.3f);
			var invisible = B.Obj("Item_Invisible", active: false).Sphere(12f);
			invisible.Add<ItemScript>();
			var items = new[] { "Heal", "Bomb", "Barrier", "Invisible" }.Select(n => orb.Child("Orb_" + n, active: false)).ToArray();
			orb.Add<TutorialItemScript>(i =>
			{
				i.itemName = "Orb";
				i.items = items;
				i.prtcl_Orb = orbFx;
				i.item_Invisible = invisible;
			});
		}
	}
}
