using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The title's gun list. Each button stands for the weapon of the same number in
/// WeaponLevelManager (0 to 4 the guns, 5 to 7 the special guns), and only guns already unlocked,
/// level 1 or more, can be pressed.
/// </summary>
public class GunListScript : MonoBehaviour {

	// 武器番号順の銃ボタン
	public Button[] array_GunButton;

	void Start () {
		SetGun ();
	}

	// レベルアップ後に銃リストを更新
	public void SetGun () {
		for (int i = 0; i < array_GunButton.Length; i++) {
			// レベル0はロック中
			array_GunButton [i].interactable = WeaponLevelManager.instance.LoadWeaponLevel (i) > 0;
		}
	}
}
