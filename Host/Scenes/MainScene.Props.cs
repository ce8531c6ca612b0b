using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Host
{
	/// The Main scene's props, items, boss, enemy bullets, bombs and scenery (clouds, water, light).
	static partial class MainScene
	{
		/// A pooled obstacle: tagged Props, solid, with the script that runs it.
		static GameObject Prop<T>(string name, string tag = "Props") where T : Component
		{
			var p = B.Prefab(name, tag).Box(0.8f, 1f, 0.8f);
			p.Add<MeshRenderer>();
			p.Add<T>();
			return p;
		}

		static PropGenerator Props()
		{
			var g = B.Obj("PropGenerator");
			var purple = Prop<MushroomScript>("pf_PurpleMush");
			purple.Child("PoisonArea", "Mushroom").Box(3f, 1f, 3f, true);
			return g.Add<PropGenerator>(p =>
			{
				p.pf_Tree = Prop<PropScript>("pf_Tree"); p.pf_Stone = Prop<PropScript>("pf_Stone");
				p.pf_LavaStone = Prop<PropScript>("pf_LavaStone"); p.pf_DeadTree = Prop<PropScript>("pf_DeadTree");
				p.pf_Volcano = Prop<PropScript>("pf_Volcano"); p.pf_Palm = Prop<PropScript>("pf_Palm");
				p.pf_Barrel_Normal = Prop<PropScript>("pf_Barrel_Normal");
				p.pf_Barrel_Colored = Enumerable.Range(0, 3).Select(i => (Object)Prop<PropScript>("pf_Barrel_Colored_" + i)).ToArray();
				p.pf_Parasol = Enumerable.Range(0, 9).Select(i => (Object)Prop<PropScript>("pf_Parasol_" + i)).ToArray();
				p.pf_RedMush = Prop<MushroomScript>("pf_RedMush");
				p.pf_PurpleMush = purple;
				p.pf_DirtMush = Prop<MushroomScript>("pf_DirtMush");
				p.prtcl_Tree = g.Particle("Prtcl_Tree"); p.prtcl_Stone = g.Particle("Prtcl_Stone");
				p.prtcl_Barrel = g.Particle("Prtcl_Barrel"); p.prtcl_Parasol = g.Particle("Prtcl_Parasol");
			});
		}

		/// A chest with its three looks as children (ChestScript shows the one named), each animated.
		static GameObject Chest()
		{
			var c = Prop<ChestScript>("pf_Chest", "Chest");
			foreach (var n in new[] { "Cheap", "Normal", "Gogeous" }) c.Child(n).Add<Animator>();
			return c;
		}

		/// An item; ItemScript scales it to 0.02 or 0.025 (the model's size), its collider to about 0.3.
		static GameObject Item(string name)
		{
			var i = B.Prefab(name).Sphere(12f);
			i.Add<MeshRenderer>();
			i.Add<ItemScript>();
			return i;
		}

		/// ItemGenerator with the rail item (its count on a TextMesh drawn in front) and the nine items.
		static ItemGenerator Items()
		{
			var rail = B.Prefab("pf_Item_Rail").Box(0.6f, 0.6f, 0.6f, true);
			rail.Add<ItemRailScript>();
			var count = rail.Child("Count");
			count.Add<TextMesh>();
			count.Add<MeshRenderer>();
			var sorting = count.Add<SortingLayer>();
			Set(sorting, "layerName", "Front");
			Set(sorting, "orderInLayer", 10);
			return B.Obj("ItemGenerator").Add<ItemGenerator>(g =>
			{
				g.pf_Item_Rail = rail;
				g.pf_Item_Heal = Item("pf_Item_Heal"); g.pf_Item_Bomb = Item("pf_Item_Bomb");
				g.pf_Item_PowerGun = Item("pf_Item_PowerGun"); g.pf_Item_SpeedGun = Item("pf_Item_SpeedGun");
				g.pf_Item_LaserGun = Item("pf_Item_LaserGun"); g.pf_Item_Barrier = Item("pf_Item_Barrier");
				g.pf_Item_Invisible = Item("pf_Item_Invisible"); g.pf_Item_SpeedUp = Item("pf_Item_SpeedUp");
				g.pf_Item_SpeedDown = Item("pf_Item_SpeedDown");
			});
		}

		/// The item orb: its looks are children named as ItemGenerator's items, the three special guns
		/// first and Heal fourth, as its weight tables read them.
		static GameObject ItemOrb(ItemGenerator items)
		{
			var o = B.Obj("ItemOrb", active: false).Sphere(0.4f);
			var looks = new[] { "PowerGun", "SpeedGun", "LaserGun", "Heal", "Bomb", "Barrier", "Invisible", "SpeedUp", "SpeedDown" };
			o.Add<ItemOrbScript>(s =>
			{
				s.items = looks.Select(n => o.Child(n, active: false)).ToArray();
				s.prtcl_Orb = P("Prtcl_Orb");
				s.sc_ItemGenerator = items;
			});
			return o;
		}

		static GameObject CoinBag()
		{
			var b = B.Obj("BonusCoinBag", tag: "CoinBag", active: false).Box(0.8f, 1f, 0.8f);
			b.Add<BonusCoinBagScript>(s => { s.prtcl_Coin = P("Prtcl_BagCoin"); s.prtcl_Damage = P("Prtcl_BagDamage"); });
			return b;
		}

		static GameObject Deco(string name)
		{
			var d = B.Prefab(name);
			d.Add<MeshRenderer>();
			d.Add<DecorationScript>();
			return d;
		}

		static DecorationGenerator Decorations() => B.Obj("DecorationGenerator").Add<DecorationGenerator>(d =>
		{
			d.pf_Grass = Deco("pf_Grass");
			d.pf_Flower_Red = Deco("pf_Flower_Red"); d.pf_Flower_Blue = Deco("pf_Flower_Blue"); d.pf_Flower_Yellow = Deco("pf_Flower_Yellow");
			d.pf_Flower_White_1 = Deco("pf_Flower_White_1"); d.pf_Flower_White_2 = Deco("pf_Flower_White_2");
			d.pf_Flower_Purple_1 = Deco("pf_Flower_Purple_1"); d.pf_Flower_Purple_2 = Deco("pf_Flower_Purple_2");
			d.pf_Flower_Pink_1 = Deco("pf_Flower_Pink_1"); d.pf_Flower_Pink_2 = Deco("pf_Flower_Pink_2");
		});

		static GameObject Cloud(string name, GameObject parent = null)
		{
			var c = parent == null ? B.Prefab(name) : parent.Child(name, active: false);
			c.Add<MeshRenderer>(r => r.material = new Material("Cloud"));
			c.Add<CloudScript>();
			return c;
		}

		/// StageManager with the sun, the clouds, a wave per stage and the weather of each stage.
		static StageManager StageManager()
		{
			var g = B.Obj("StageManager");
			var clouds = B.Obj("CloudGenerator").Add<CloudGenerator>(c => { c.pf_Cloud = Cloud("pf_Cloud"); c.pf_Cloud_forSky = Cloud("pf_Cloud_forSky"); });
			GameObject Wave(string n) => g.Child(n, active: false);
			var grassFog = new Color(0.7f, 0.9f, 1f);
			// The scene's own fog (its lighting settings): the grass stage's, which level 0 keeps.
			RenderSettings.fog = true;
			RenderSettings.fogColor = grassFog;
			return g.Add<StageManager>(s =>
			{
				s.dLight = sun;
				s.sc_CloudGenerator = clouds;
				s.wave_Water = Wave("Wave_Water"); s.wave_Lava = Wave("Wave_Lava"); s.wave_Swamp = Wave("Wave_Swamp");
				s.wave_Snow = Wave("Wave_Snow"); s.wave_Sand = Wave("Wave_Sand");
				s.color_GrassFog = grassFog; s.color_LavaFog = new Color(0.6f, 0.2f, 0.1f);
				s.color_SwampFog = new Color(0.4f, 0.3f, 0.5f); s.color_SnowFog = new Color(0.9f, 0.95f, 1f);
				s.color_SandFog = new Color(1f, 0.9f, 0.7f); s.color_SkyFog = new Color(0.6f, 0.8f, 1f);
				s.prtcl_Rain = g.Particle("Prtcl_Rain"); s.prtcl_Spark = g.Particle("Prtcl_Spark");
				s.prtcl_Snow = g.Particle("Prtcl_Snow"); s.prtcl_Fog = g.Particle("Prtcl_Fog");
			});
		}

		/// The water under the map, the sky's passing clouds, and a light that fades out at the start.
		static void Scenery()
		{
			var water = B.Obj("Water", at: new Vector3(0, -1f, 0));
			water.Add<MeshRenderer>();
			water.Add<WaterScript>();
			var sky = B.Obj("CloudsManager");
			sky.Add<CloudsManager>(c => c.list_Clouds = Enumerable.Range(0, 5).Select(i => Cloud("Cloud_" + i, sky).GetComponent<CloudScript>()).ToList());
			var glow = B.Obj("StartLight", at: new Vector3(0, 2f, 0));
			glow.Add<FadeLight>(f => f.lightToDim = glow.Add<Light>(l => l.intensity = 4f));
		}

		/// The boss (tag Boss), waiting inactive until MapGenerator starts the sky stage.
		static void Boss()
		{
			var b = B.Obj("Boss", tag: "Boss", active: false).Box(1.5f, 1f, 2f);
			var bullet = B.Prefab("pf_BossBullet", "Boss_Bullet").Sphere(5f).Body();
			bullet.Add<BossBulletScript>();
			var pillar = Prop<PropScript>("pf_StonePillar");
			var special = B.Prefab("pf_BossSpecialWeapon", "BossSpecialWeapon").Sphere(0.5f).Body(kinematic: true);
			special.Child("Core").Add<MeshRenderer>();
			special.Child("Prtcl_Charge").Add<ParticleSystem>();
			special.Add<BossSpecialWeaponScript>();
			mapGenerator.sc_BossController = b.Add<BossController>(c =>
			{
				c.pf_Bullet = bullet; c.pf_Pillar = pillar; c.pf_SpecialWeapon = special;
				c.transf_Nozzle_R = b.Child("Nozzle_R", at: new Vector3(0.6f, 0.3f, 0)).transform;
				c.transf_Nozzle_L = b.Child("Nozzle_L", at: new Vector3(-0.6f, 0.3f, 0)).transform;
				c.mesh_Boss = b.Add<MeshRenderer>();
				c.mat_Boss = new[] { new Material("Boss"), new Material("BossDamaged") };
				c.prtcl_Damage = P("Prtcl_BossDamage"); c.prtcl_Death = P("Prtcl_BossDeath"); c.prtcl_Death_Main = P("Prtcl_BossDeath_Main");
				c.prtcl_Summmon = P("Prtcl_Summon"); c.prtcl_BossExplosion = P("Prtcl_BossExplosion"); c.prtcl_MisslePuff = P("Prtcl_MisslePuff");
				c.prtcl_Stone = mapGenerator.sc_PropGenerator.prtcl_Stone;
				c.sc_HPbarControllerScript = hp;
				c.sc_MapGenerator = mapGenerator;
			});
		}

		static GameObject EnemyShot<T>(string name, bool particle = false) where T : Component
		{
			var e = B.Prefab(name, "EnemyBullet", "EnemyBullet").Sphere(0.15f).Body();
			if (particle) e.Add<ParticleSystem>();
			e.Add<T>();
			return e;
		}

		/// The enemies' shots (tag E_BulletList); a charging bullet's collider is off until it fires.
		static void EnemyBullets()
		{
			var bullet = EnemyShot<EnemyBulletScript>("pf_EnemyBullet");
			bullet.GetComponent<Collider>().enabled = false;
			B.Obj("EnemyBulletGenerator", tag: "E_BulletList").Add<EnemyBulletGenerator>(g =>
			{
				g.pf_EnemyBullet = bullet;
				g.pf_Fireball = EnemyShot<FireballScript>("pf_Fireball", true);
				g.pf_CannonBullet = EnemyShot<CannonBulletScript>("pf_CannonBullet");
				g.pf_RafflesiaPoison = EnemyShot<RafflesiaPoisonScript>("pf_RafflesiaPoison", true);
				((GameObject)g.pf_RafflesiaPoison).GetComponent<SphereCollider>().center = new Vector3(0, -0.8f, 0); // spat 1 up, it travels along the ground
				g.pf_LightBall = EnemyShot<LightBallScript>("pf_LightBall", true);
			});
		}

		/// The player's bomb (tag Bomb, with its fuse) and the Bombman's (tag EnemyBomb): a blast particle
		/// with a collider child that is switched on for a moment.
		static void Bombs()
		{
			BombScript Blast(string name, string tag)
			{
				var p = B.Obj(name);
				p.Add<ParticleSystem>();
				var c = p.Child("Blast", tag).Sphere(1f, tag == "EnemyBomb").Body(kinematic: true);
				c.transform.localScale = Vector3.one * 0.3f;
				c.GetComponent<Collider>().enabled = false;
				return c.Add<BombScript>();
			}
			var bomb = Blast("Prtcl_Bomb", "Bomb");
			bomb.sc_PlayerBombScript = bomb.gameObject.Add<PlayerBombScript>();
			Blast("Prtcl_EnemyBomb", "EnemyBomb");
		}

		/// Sets a private serialized field, as the Inspector does.
		static void Set(object o, string field, object value) =>
			o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(o, value);
	}
}
