/*
 * Keeps one persistent instance that stores the chosen character index in PlayerPrefs and,
 * whenever the Main scene is entered, shows only the matching Player-tagged object. Each character
 * beyond index 0 has an unlock flag under its own key. The UsingCharacterNum setter refuses locked
 * indexes by way of CheckEnableCharacter, and SetEnableCharacter unlocks one.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterManager : MonoBehaviour 
{
	private const string CHARA_KEY = "UsingCharacterNumber";

	public static CharacterManager instance;

	/// <summary>
	/// Maps indexes 1–5 to unlock keys; index 0 has no entry because it is always playable, and any
	/// other index has no key to look up.
	/// </summary>
	private readonly Dictionary<int, string> DIC_CHARACTER_NUM_to_KEY = 
		new Dictionary<int, string>()
		{
			{ 1, "Character_1" },
			{ 2, "Character_2" },
			{ 3, "Character_3" },
			{ 4, "Character_4" },
			{ 5, "Character_5" },
		};

	private GameObject[] characterArray;
	private int characterNumber;


	void Awake()
	{
		// Singletonパターン、シーンをまたいで保持
		if (instance == null)
		{
			instance = this;
		}
		else if (instance != this)
		{
			Destroy(gameObject);
		}
		DontDestroyOnLoad(gameObject);


        // 最初のシーンだった場合のみ
        if (Application.loadedLevelName != "Main")
            return;

        characterNumber = PlayerPrefs.GetInt(CHARA_KEY, 0);

		// TagからCharacterを取得
		characterArray = GameObject.FindGameObjectsWithTag("Player");
		// Sorting by name keeps the saved index pointing at the same object on every load.
		System.Array.Sort(characterArray,
			delegate(GameObject a, GameObject b)
			{
				return string.Compare(a.name, b.name);
			});

		// 選んだキャラクター以外をオフにする
		for (int i = 0; i < characterArray.Length; i++)
        {
			// With index 2, only the third object by name stays active.
			if (i == characterNumber)
				characterArray[i].SetActive(true);
			else
				characterArray[i].SetActive(false);
		}
	}

    /// <summary>
    /// Repeats the selection from Awake, but only when build index 1 loads under the name Main.
    /// </summary>
    void OnLevelWasLoaded(int num)
    {
        // ゲームタイトルのシーンだった場合のみ
        if (num != 1)
            return;
        if (Application.loadedLevelName != "Main")
            return;

        characterNumber = PlayerPrefs.GetInt(CHARA_KEY, 0);

		// TagからCharacterを取得
		characterArray = GameObject.FindGameObjectsWithTag("Player");
		System.Array.Sort(characterArray,
			delegate(GameObject a, GameObject b)
			{
				return string.Compare(a.name, b.name);
			});

		// 選んだキャラクター以外をオフにする
		for (int i = 0; i < characterArray.Length; i++)
        {
			if (i == characterNumber)
				characterArray[i].SetActive(true);
			else
				characterArray[i].SetActive(false);
		}
    }

	// ファサード
	public int UsingCharacterNum
	{ 
		get { return PlayerPrefs.GetInt(CHARA_KEY, 0); } 
		set
		{
			// A locked index is ignored and the stored choice stays unchanged.
			if ( ! CheckEnableCharacter(value))
				return;
			
			characterNumber = value;
			PlayerPrefs.SetInt(CHARA_KEY, characterNumber);
			PlayerPrefs.Save();
		}
	}

	// 選択キャラクターがプレイヤブルかを確認
	public bool CheckEnableCharacter(int charaIndex)
	{
		// 第何キャラ標準か
		if (charaIndex == 0)
			return true;

		// 対応キャラクターのIDから開放状態かを結果を返す
		if (PlayerPrefs.GetInt(DIC_CHARACTER_NUM_to_KEY[charaIndex], 0) == 1)
		{
			// An unlocked character's key holds 1; a missing key reads as 0, which counts as
			// locked.
			return true;
		}
		
		return false;
	}

	// 選択キャラクターをプレイ可能に
	public void SetEnableCharacter(int charaIndex)
	{
		// Saved right away, so the unlock survives a quit.
		PlayerPrefs.SetInt(DIC_CHARACTER_NUM_to_KEY[charaIndex], 1);
		PlayerPrefs.Save();
	}
}
