using UnityEngine;

/// <summary>
/// One HP bar made by HPbarControllerScript. It follows its target at the given height and shows
/// now / max as fill, from 0 to 1. Callers keep it and test it with if (bar), which turns false
/// once Delete has run.
/// </summary>
public class HPbarScript : MonoBehaviour {

	private Transform transf_Bar;
	private Transform transf_Target;
	private bool hasTarget;
	private float height;
	private bool isDeleted = false;

	[System.NonSerialized]
	public float maxHP;
	[System.NonSerialized]
	public float nowHP;
	/// <summary>
	/// nowHP / maxHP, kept between 0 and 1.
	/// </summary>
	[System.NonSerialized]
	public float fill;

	/// <summary>
	/// A null target gives a bar that stays where it is, as the boss bar does.
	/// </summary>
	public void Init (Transform target, float max, float now, float heightHPbar) {
		transf_Bar = GetComponent<Transform> ();
		transf_Target = target;
		hasTarget = (target != null);
		height = heightHPbar;
		maxHP = max;

		UpdateHP (now);
		FollowTarget ();
	}

	/// <summary>
	/// Only sets values, so it is harmless on a bar already deleted: BarrierScript still calls it
	/// in the same frame after deleting its bar.
	/// </summary>
	public void UpdateHP (float now) {
		nowHP = now;

		if (maxHP > 0f) {
			fill = Mathf.Clamp01 (nowHP / maxHP);
		} else {
			fill = 0f;
		}
	}

	/// <summary>
	/// Safe to call more than once; BarrierScript may delete the same bar from a hit and again when
	/// its time runs out.
	/// </summary>
	public void Delete () {
		if (isDeleted) {
			return;
		}
		isDeleted = true;
		Destroy (gameObject);
	}

	void LateUpdate () {
		if (isDeleted || !hasTarget) {
			return;
		}

		// 対象が消えた（プールに戻った）らバーも消す
		// A pooled owner may be switched off without deleting its bar (EnemyGenerator's DestroyAllEnemies),
		// and its next Init starts a new bar, so the old one would stay behind.
		if (!transf_Target || !transf_Target.gameObject.activeInHierarchy) {
			Delete ();
			return;
		}

		FollowTarget ();
	}

	// 対象の頭上について行く
	private void FollowTarget () {
		if (!hasTarget || !transf_Target) {
			return;
		}
		transf_Bar.position = transf_Target.position + new Vector3 (0f, height, 0f);
	}
}
