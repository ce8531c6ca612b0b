using UnityEngine;

namespace Host
{
	/// What every scene holds: the Loader with the prefabs of the managers it makes once and keeps.
	static class Common
	{
		public static GameObject Loader()
		{
			Layers();
			var audio = B.Prefab("AudioManager", "Audio");
			var am = audio.Add<AudioManager>();
			am.source_BGM = audio.Child("BGM").Add<AudioSource>(s => s.loop = true);
			am.source_SE = audio.Child("SE").Add<AudioSource>();
			am.source_Rail = audio.Child("Rail").Add<AudioSource>();
			am.source_Charge = audio.Child("Charge").Add<AudioSource>();

			var weapons = B.Prefab("WeaponLevelManager");
			weapons.Add<WeaponLevelManager>(w => w.color_BG = new[] { Color.white, Color.yellow, Color.red });

			var loader = B.Obj("Loader");
			loader.Add<Loader>(l =>
			{
				l.gameManager = Manager<GameManager>("GameManager");
				l.audioManager = audio;
				l.enemyGenerator = Enemies.GeneratorPrefab();
				l.weaponLevelManager = weapons;
				l.characterManager = Manager<CharacterManager>("CharacterManager");
				l.paymentManager = Manager<PaymentManager>("PaymentManager");
			});
			return loader;
		}

		static GameObject Manager<T>(string name) where T : Component
		{
			var g = B.Prefab(name);
			g.Add<T>();
			return g;
		}

		/// The project's layer matrix: used bullets touch nothing; bullets pass through each other
		/// and through the player. Dead is the cart's layer while it blinks, is invincible or has a
		/// barrier: it still rides rails and ground and breaks props (CartController's onInvisible
		/// branch), but no bullet meets it; a dead cart's collider is off anyway.
		static void Layers()
		{
			int used = LayerMask.NameToLayer("UsedBullet"), dead = LayerMask.NameToLayer("Dead");
			int bullet = LayerMask.NameToLayer("Bullet"), enemyBullet = LayerMask.NameToLayer("EnemyBullet"), player = LayerMask.NameToLayer("Player");
			for (int i = 0; i < 32; i++)
				Physics.IgnoreLayerCollision(used, i);
			Physics.IgnoreLayerCollision(dead, bullet);
			Physics.IgnoreLayerCollision(dead, enemyBullet);
			Physics.IgnoreLayerCollision(bullet, bullet);
			Physics.IgnoreLayerCollision(bullet, player);
			Physics.IgnoreLayerCollision(bullet, enemyBullet);
			Physics.IgnoreLayerCollision(enemyBullet, enemyBullet);
		}
	}
}
