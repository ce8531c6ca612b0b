using UnityEngine;

/// <summary>
/// Sits on the object tagged HP and makes the HP bars. Each Spawn method returns a new bar that
/// follows its target at the given height; the owner updates it and deletes it. The boss bar is
/// kept here and driven by SpawnHPbarBoss and UpdateBossHP.
/// </summary>
public class HPbarControllerScript : MonoBehaviour {

	private HPbarScript sc_BossHPbar;

	// 敵、ボスの弾
	public HPbarScript SpawnHPbar (Transform target, float max, float now, float height) {
		return Spawn ("HPbar_Enemy", target, max, now, height);
	}

	// 障害物、宝箱、キノコ
	public HPbarScript SpawnHPbarObj (Transform target, float max, float now, float height) {
		return Spawn ("HPbar_Obj", target, max, now, height);
	}

	// バリアの残り時間
	public HPbarScript SpawnHPbarBarrier (Transform target, float max, float now, float height) {
		return Spawn ("HPbar_Barrier", target, max, now, height);
	}

	// 無敵の残り時間
	public HPbarScript SpawnHPbarInvisible (Transform target, float max, float now, float height) {
		return Spawn ("HPbar_Invisible", target, max, now, height);
	}

	/// <summary>
	/// The boss bar follows no target. A second call replaces the first bar.
	/// </summary>
	public void SpawnHPbarBoss (float max, float now) {
		if (sc_BossHPbar) {
			sc_BossHPbar.Delete ();
		}
		sc_BossHPbar = Spawn ("HPbar_Boss", null, max, now, 0f);
	}

	/// <summary>
	/// Does nothing before SpawnHPbarBoss. At 0 the bar stays, shown empty.
	/// </summary>
	public void UpdateBossHP (float now) {
		if (sc_BossHPbar) {
			sc_BossHPbar.UpdateHP (now);
		}
	}

	// バーを作る（絵はないので、HPbarScript だけを持つ空のオブジェクト）
	private HPbarScript Spawn (string barName, Transform target, float max, float now, float height) {
		GameObject go_Bar = new GameObject (barName);
		go_Bar.transform.parent = transform;

		HPbarScript bar = go_Bar.AddComponent<HPbarScript> ();
		bar.Init (target, max, now, height);
		return bar;
	}
}
