using UnityEngine;

/// <summary>
/// The player's bomb. Picking up a Bomb item arms it through BombScript.SetPlayerBomb; after a short
/// fuse the bomb goes off where the cart is then, through BombScript.Bomb, and disarms itself. The
/// script is enabled only while armed.
/// </summary>
public class PlayerBombScript : MonoBehaviour {

	/// <summary>
	/// Seconds from pickup to blast.
	/// </summary>
	private const float FUSE_TIME = 1.0f;

	private float fuseTimer;

	void Awake () {
		// 拾うまではボムなし
		enabled = false;
	}

	/// <summary>
	/// true arms the bomb and starts the fuse; a second pickup while armed starts the fuse again.
	/// false disarms it without a blast.
	/// </summary>
	public void SetBomb (bool state) {
		fuseTimer = FUSE_TIME;
		enabled = state;
	}

	void Update () {
		fuseTimer -= Time.deltaTime;
		if (fuseTimer > 0f) {
			return;
		}

		// Disarmed first, so one pickup makes one blast.
		SetBomb (false);

		// 所属しているカートの位置で爆発
		Vector3 pos = GameObject.FindWithTag ("Player").GetComponent<Transform> ().position;
		GameObject.FindWithTag ("Bomb").GetComponent<BombScript> ().Bomb (pos);
	}
}
