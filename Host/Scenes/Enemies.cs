using UnityEngine;

namespace Host
{
	/// The enemy pool that Loader makes once and keeps: EnemyGenerator with a prefab of each kind (the
	/// enemies' shots are in MainScene.Props.cs). Each enemy is tagged by its kind, as the player's
	/// bullets look up its script; it has a solid body the bullets and the cart run into, the children
	/// its script finds, and, where its script sets triggers, an Animator whose clips move it (root
	/// motion) and send its animation events.
	static class Enemies
	{
		public static GameObject GeneratorPrefab()
		{
			var g = B.Prefab("EnemyGenerator", "EnemyGenerator");
			g.Add<EnemyGenerator>(e =>
			{
				e.pf_Enemy_Goast = Enemy<Enemy_GoastScript>("Goast", 0.6f, 0.6f, 0f).ParticleAt("Prtcl_EnemyCharge", -0.2f, 0.45f);
				e.pf_Enemy_Rabbit = Rabbit("Rabbit");
				e.pf_Enemy_Snowman = Rabbit("Snowman");
				e.pf_Enemy_Penguin = Enemy<Enemy_PenguinScript>("Penguin", 0.6f, 0.6f, 0f);
				e.pf_Enemy_Cannon = Enemy<Enemy_CannonScript>("Cannon", 0.8f, 0.8f, 0.4f);
				((GameObject)e.pf_Enemy_Cannon).Child("Enemy_Cannon", at: new Vector3(0f, 0.4f, 0f)).Child("Nozzle", at: new Vector3(0f, 0f, 0.5f));
				// Its attack swings it a cell at the cart it faces, into its body, and back.
				e.pf_Enemy_Scarecrow = Enemy<Enemy_ScarecrowScript>("Scarecrow", 0.6f, 1.2f, 0.6f).Clip("Move_t", Vector3.forward, 0.8f)
					.Clip("Attack_t", Vector3.forward, 0.25f).Clip("Attack_t", Vector3.back, 0.25f);
				var bombman = Enemy<Enemy_BombmanScript>("Bombman", 0.7f, 0.8f, 0.4f).Clip("Move_t", Vector3.forward, 0.6f);
				bombman.Add<MeshRenderer>(r => r.sharedMaterial = new Material("Bombman"));
				bombman.GetComponent<Enemy_BombmanScript>().mat_BombmanExplosion = new Material("BombmanExplosion");
				e.pf_Enemy_Bombman = bombman;
				// It rises to y -1, so its body and mouth stand high on its origin.
				e.pf_Enemy_FlameDragon = Enemy<Enemy_FlameDragonScript>("FlameDragon", 0.8f, 2f, 1.2f);
				((GameObject)e.pf_Enemy_FlameDragon).Child("Nozzle", at: new Vector3(0f, 1.3f, 0.6f));
				// It flies along its own forward, the way it was spawned: toward the player.
				e.pf_Enemy_Seagull = Enemy<Enemy_SeagullScript>("Seagull", 0.6f, 0.4f, 0f);
				((GameObject)e.pf_Enemy_Seagull).transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
				e.pf_Enemy_Rafflesia = Enemy<Enemy_RafflesiaScript>("Rafflesia", 0.8f, 0.8f, 0.4f).Clip("Move_t", Vector3.forward, 0.8f).Clip("Attack_t", Vector3.zero, 0.5f, "SpitPoison");
				e.pf_Enemy_Phantom = Enemy<Enemy_PhantomScript>("Phantom", 0.6f, 0.8f, 0.2f);
				// The shell is the root and its Body; the bullets hurt the script through either.
				var shellfish = Enemy<Enemy_ShellfishScript>("Shellfish", 0.6f, 0.4f, 0f).Clip("Move_t", Vector3.forward, 1f)
					.Clip("Defend_t", Vector3.zero, 0.5f, "FixYPos", 0.35f).Clip("Appear_t", Vector3.zero, 1f, "ResetAnimation");
				shellfish.Add<MeshRenderer>();
				var body = shellfish.Child("Body", "Enemy_Shellfish", at: new Vector3(0f, 0.2f, 0f)).Box(0.5f, 0.4f, 0.5f);
				body.Add<MeshRenderer>();
				shellfish.Particle("Prtcl_Defence");
				e.pf_Enemy_Shellfish = shellfish;
				e.pf_Enemy_Squid = Enemy<Enemy_SquidScript>("Squid", 0.6f, 0.6f, 0f, true);
				e.pf_Enemy_Deadtree = Enemy<Enemy_DeadtreeScript>("Deadtree", 0.8f, 1.4f, 0.7f, true);
				e.pf_Enemy_RollingStone = Enemy<Enemy_RollingStoneScript>("RollingStone", 0.8f, 0.8f, 0f);
				// Shown at scale 0.035, so its body and the charge point are in the model's large units.
				e.pf_Enemy_Priest = Enemy<Enemy_PriestScript>("Priest", 20f, 28f, 0f).ParticleAt("Prtcl_Charge", 0f, 15f);
			});
			return g;
		}

		// An enemy of the kind: its script, a solid box of that width and height centred at y, and an
		// Animator if it has one (its moves glide by script, so its clips are only looks).
		static GameObject Enemy<T>(string kind, float width, float height, float y, bool animator = false) where T : Component
		{
			var g = B.Prefab("Enemy_" + kind, "Enemy_" + kind);
			g.Add<T>();
			if (animator) g.Add<Animator>();
			g.Add<BoxCollider>(c => { c.size = new Vector3(width, height, width); c.center = new Vector3(0f, y, 0f); });
			return g;
		}

		// The snowman's pool holds Enemy_RabbitScript, so it is a rabbit in the snowman's shape, tagged
		// as a rabbit for the bullets. A hop lands at its end, where FixPos lets the rabbit slide onto
		// the next cell.
		static GameObject Rabbit(string kind)
		{
			var g = Enemy<Enemy_RabbitScript>(kind, 0.6f, 0.6f, 0.3f).Clip("Move_t", Vector3.zero, 0.5f, "FixPos");
			g.tag = "Enemy_Rabbit";
			if (kind == "Snowman") g.Add<Enemy_SnowmanScript>();
			return g;
		}

		// A clip of the enemy's Animator that its script triggers: it moves the enemy by `move` in its
		// own axes over `time` seconds (one cell forward for a step), then sends the clip's event.
		static GameObject Clip(this GameObject g, string trigger, Vector3 move, float time, string method = null, float arg = 0f)
		{
			(g.GetComponent<Animator>() ?? g.Add<Animator>()).motions.Add((trigger, move, time, method, arg));
			return g;
		}

		// A child particle system, found by name or as the enemy's first particle system.
		static GameObject ParticleAt(this GameObject g, string name, float y, float z)
		{
			B.Particle(g, name).transform.localPosition = new Vector3(0f, y, z);
			return g;
		}
	}
}
