using UnityEngine;

/// <summary>
/// The tutorial's pointing arrow. It bobs up and down around a base height that SetYPos sets; x and
/// z are left to whoever moves it. It runs on unscaled time, because the tutorial stops time while
/// the arrow is pointing.
/// </summary>
public class IconArrowScript : MonoBehaviour {

	private const float MOVE_AMOUNT = 0.1f;	// 上下に動く幅
	private const float MOVE_SPEED = 3.0f;	// 上下に動く速さ

	private Transform transf_Arrow;
	private float defaultYPos;
	private float moveTimer;

	void Awake () {
		transf_Arrow = GetComponent<Transform> ();
		// シーンに置かれた高さが最初の基準
		defaultYPos = transf_Arrow.position.y;
	}

	void Update () {
		moveTimer += Time.unscaledDeltaTime;
		transf_Arrow.position = new Vector3 (transf_Arrow.position.x, defaultYPos + Mathf.Sin (moveTimer * MOVE_SPEED) * MOVE_AMOUNT, transf_Arrow.position.z);
	}

	/// <summary>
	/// Sets the height the arrow bobs around and puts it there at once. Setting only the transform
	/// is not enough: the next Update puts the arrow back around the old height.
	/// </summary>
	public void SetYPos (float y) {
		defaultYPos = y;
		moveTimer = 0f;
		// transform, not transf_Arrow: the tutorial calls this on arrows that were never active yet, before their Awake.
		transform.position = new Vector3 (transform.position.x, y, transform.position.z);
	}
}
