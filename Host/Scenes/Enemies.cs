using UnityEngine;

namespace Host
{
	/// The enemy pool that Loader makes once and keeps: EnemyGenerator with a prefab of each kind.
	static class Enemies
	{
		public static GameObject GeneratorPrefab()
		{
			var g = B.Prefab("EnemyGenerator", "EnemyGenerator");
			g.Add<EnemyGenerator>();
			return g;
		}
	}
}
