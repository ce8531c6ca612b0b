using System.Linq;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

namespace Host
{
	/// The Main scene: the world, the carts, their guns, the generators; the HUD is in MainScene.Hud.cs,
	/// props, items, the boss, enemy bullets and the scenery in MainScene.Props.cs.
	static partial class MainScene
	{
		// What the HUD links to (MainScene.Hud.cs). There is one cart per character (CharacterManager
		// keeps the one chosen, by name order).
		internal static RailGenerator railGenerator;
		internal static BulletGenerator bulletGenerator;
		internal static MapGenerator mapGenerator;
		internal static CartController[] carts;
		internal static Light sun;
		internal static HPbarControllerScript hp;

		/// Ground tiles stand on the "Ground" layer (the rail ray's mask), rails on "Rail".
		static int Ground => LayerMask.NameToLayer("Ground");

		public static void Build()
		{
			Common.Loader();
			World();
			Hud();
		}

		static void World()
		{
			// The barrier's sphere passes rails by (it would mark them passed before the cart).
			Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Barrier"), LayerMask.NameToLayer("Rail"));
			var camera = B.Obj("Main Camera", tag: "MainCamera", at: new Vector3(0, 5f, -1.75f));
			camera.transform.eulerAngles = new Vector3(60, 0, 0);
			camera.Add<Camera>();
			camera.Add<Bloom>();
			camera.Add<CameraController>();
			camera.Particle("Prtcl_Skull");
			var light = B.Obj("Directional Light");
			light.transform.eulerAngles = new Vector3(50, -30, 0);
			sun = light.Add<Light>(l => l.shadows = LightShadows.Hard);
			hp = B.Obj("HP", tag: "HP").Add<HPbarControllerScript>();
			Particles();
			Carts();
			var props = Props();
			var items = Items();
			Map(props, items);
			Rails();
			Guns();
			Boss();
			EnemyBullets();
			Bombs();
			Scenery();
		}

		static GameObject particles;
		static ParticleSystem P(string name, string tag = null)
		{
			return particles.Child(name, tag).Add<ParticleSystem>();
		}

		/// The effects the scripts find by tag or name, under one object tagged Particles.
		static void Particles()
		{
			particles = B.Obj("Particles", tag: "Particles");
			P("Prtcl_Damage", "Prtcl_Damage");
			P("Prtcl_Coin", "Prtcl_Coin");
			foreach (var n in new[] { "Prtcl_ChestDestroyed", "Prtcl_Death", "Prtcl_Death_Main", "Prtcl_PowerGunExplosion", "Prtcl_RedMushSpore", "Prtcl_PurpleMushSpore" })
				P(n);
		}

		/// One cart per character (CharacterManager keeps the chosen one active, by name order), each
		/// with its character (tag Character) holding the eight guns, the Barrier and Prtcl_position.
		/// The cart moves by MovePosition and stands on the ground tiles by gravity (Death turns it off);
		/// off the ground it falls into the water.
		static void Carts()
		{
			ParticleSystem moveSmoke = P("Prtcl_CartMove"), statusUp = P("Prtcl_StatusUp"), damage = P("Prtcl_DamagePlayer"),
				death1 = P("Prtcl_DeathPlayer_1"), death2 = P("Prtcl_DeathPlayer_2"), speedUp = P("Prtcl_SpeedUp"),
				speedDown = P("Prtcl_SpeedDown"), invisible = P("Prtcl_Invisible");
			Material normal = new Material("Default"), damaged = new Material("Damaged");
			carts = Enumerable.Range(0, 6).Select(i =>
			{
				var c = B.Obj("Cart_" + i, tag: "Player", layer: "Player", at: new Vector3(0, 0, -4));
				c.Add<MeshRenderer>(r => r.material = normal);
				c.Add<BoxCollider>(b => { b.size = new Vector3(0.5f, 0.5f, 0.5f); b.center = new Vector3(0, 0.25f, 0); });
				c.Body(gravity: true);
				c.Child("Prtcl_position", at: new Vector3(0, 0.1f, -0.3f));
				var barrier = c.Child("Barrier", layer: "Barrier", active: false).Sphere(0.5f, true);
				var chara = c.Child("Character", tag: "Character", at: new Vector3(0, 0.3f, 0));
				chara.Add<MeshRenderer>(r => r.material = normal);
				var guns = Enumerable.Range(0, 8).Select(g =>
				{
					var gun = chara.Child("Gun_" + g);
					gun.Child("Nozzle", tag: "Nozzle", at: new Vector3(0, 0.1f, 0.3f));
					return gun;
				}).ToList();
				return c.Add<CartController>(cc =>
				{
					cc.list_Gun = guns;
					cc.rb_Chara = chara.Add<Rigidbody>(r => r.isKinematic = true);
					cc.transf_Invisible = invisible.transform;
					cc.sc_BarrierScript = barrier.Add<BarrierScript>(s => s.sc_HPbarControllerScript = hp);
					cc.prtcl_MoveSmoke = moveSmoke; cc.prtcl_StatusUp = statusUp; cc.prtcl_DamagePlayer = damage;
					cc.prtcl_DeathPlayer_1 = death1; cc.prtcl_DeathPlayer_2 = death2;
					cc.prtcl_SpeedUp = speedUp; cc.prtcl_SpeedDown = speedDown;
					cc.mat_Default = normal; cc.mat_Damaged = damaged;
					cc.sc_HPbarControllerScript = hp;
					cc.mask_Rail = 1 << LayerMask.NameToLayer("Rail");
				});
			}).ToArray();
		}

		/// A ground tile: a column whose top is at y 0 when placed at the height MapGenerator gives it.
		static GameObject Tile(string name, float height)
		{
			var t = B.Prefab(name, "Ground_Nothing", "Ground").Box(1, 2 * height, 1);
			t.Add<MeshRenderer>(r => r.material = new Material(name));
			t.Add<FieldScript>();
			return t;
		}

		static void Map(PropGenerator props, ItemGenerator items)
		{
			var m = B.Obj("MapGenerator", tag: "MapGenerator");
			var gate = B.Obj("Prtcl_Gate", at: new Vector3(0, 1.1f, -100)).Box(1, 2.2f, 0.2f, true);
			gate.Add<ParticleSystem>();
			gate.Add<MeshRenderer>(r => r.material = new Material("Gate"));
			gate.Add<GateScript>();
			var stage = StageManager();
			mapGenerator = m.Add<MapGenerator>(g =>
			{
				g.pf_Field_Grass = Tile("pf_Field_Grass", 2.2205f);
				g.pf_Field_Lava = Tile("pf_Field_Lava", 4.416f);
				g.pf_Field_Swamp = Tile("pf_Field_Swamp", 4.309f);
				g.pf_Field_Snow = Tile("pf_Field_Snow", 4.38f);
				g.pf_Field_Sand = Tile("pf_Field_Sand", 4.452f);
				g.pf_Field_Sky = Tile("pf_Field_Sky", 6.204f);
				g.pf_Bridge = Tile("pf_Bridge", 0.953f);
				g.pf_Chest = Chest();
				g.go_ItemOrb = ItemOrb(items);
				g.go_BonusCoinBag = CoinBag();
				g.prtcl_Gate = gate.GetComponent<ParticleSystem>();
				g.sc_PropGenerator = props;
				g.sc_DecorationGenerator = Decorations();
				g.sc_StageManager = stage;
				g.sc_ItemGenerator = items;
			});
			mapGenerator.go_ItemOrb.GetComponent<ItemOrbScript>().sc_MapGenerator = mapGenerator;
		}

		static GameObject Rail(string name)
		{
			var r = B.Prefab(name, "Rail", "Rail").Box(0.2f, 0.2f, 0.2f, true);
			r.Add<MeshRenderer>();
			r.Add<RailScript>(s => { s.mat_Normal = new Material("Rail"); s.mat_Obstacle = new Material("RailObstacle"); });
			return r;
		}

		/// RailGenerator, found by name too; its touch ray hits only the ground tiles.
		static void Rails()
		{
			railGenerator = B.Obj("RailGenerator").Add<RailGenerator>(g =>
			{
				g.pf_RailSt = Rail("pf_RailSt");
				g.pf_RailCr = Rail("pf_RailCr");
				g.railRayHitLayer = 1 << Ground;
			});
			mapGenerator.sc_RailGenerator = railGenerator;
		}

		static GameObject Bullet(string name, float radius = 1f, bool trigger = false)
		{
			var b = B.Prefab(name, "Bullet", "Bullet").Sphere(radius, trigger).Body();
			b.transform.localScale = new Vector3(0.05f, 0.05f, 0.15f);
			b.Add<MeshRenderer>();
			b.Add<BulletScript>();
			return b;
		}

		/// BulletGenerator (tag BulletGenerator) with a bullet prefab per gun and per special gun.
		static void Guns()
		{
			var g = B.Obj("BulletGenerator", tag: "BulletGenerator");
			var speed = Bullet("pf_Bullet_Speed");
			speed.Add<TrailRenderer>();
			bulletGenerator = g.Add<BulletGenerator>(b =>
			{
				b.pf_Bullet_0 = Bullet("pf_Bullet_0"); b.pf_Bullet_1 = Bullet("pf_Bullet_1"); b.pf_Bullet_2 = Bullet("pf_Bullet_2");
				b.pf_Bullet_3_1 = Bullet("pf_Bullet_3_1"); b.pf_Bullet_3_2 = Bullet("pf_Bullet_3_2"); b.pf_Bullet_4 = Bullet("pf_Bullet_4");
				// BulletScript's radius 4 at this scale is 0.2: clear of the ground under the nozzle (any
				// touch sets a power bullet off); its blast radius 20 is 1.
				b.pf_Bullet_Power = Bullet("pf_Bullet_Power", 4f);
				((GameObject)b.pf_Bullet_Power).transform.localScale = Vector3.one * 0.05f;
				b.pf_Bullet_Speed = speed;
				b.pf_Bullet_Laser = Bullet("pf_Bullet_Laser", 1f, true);
				b.prtcl_Gun5_Charging = g.Particle("Prtcl_Gun5_Charging");
				b.prtcl_Gun5_Charged = g.Particle("Prtcl_Gun5_Charged");
			});
		}
	}
}
