/*
 * Holds the upgrade levels of eleven weapons and items, keeps them in PlayerPrefs and paints the
 * title-screen shop buttons from them. One instance survives scene loads. On the title scene it
 * collects the buttons under the WeaponList-tagged object by GameObject name and rebuilds their
 * colors, level text and price text. Every index passed to the public methods is a position in
 * weaponNames, so an index names the same entry in each lookup. LevelUp raises a level in memory,
 * saves it and repaints only that button.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class WeaponLevelManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake so other scripts can reach the surviving manager.
    /// </summary>
    public static WeaponLevelManager instance = null;

    /// <summary>
    /// PlayerPrefs key read and written directly by UsingGunNumer, with 0 when nothing is stored.
    /// </summary>
    private const string USING_GUN_KEY = "UsingGunNumber";
    /// <summary>
    /// Appended to each price; the rich-text size tag shows the coin label small on its own line.
    /// </summary>
    private const string TEXT_COIN = "\n<size=1>コイン</size>";

    /// <summary>
    /// Index 0 is the locked background and the unlocked level-text color, index 1 the unlocked
    /// background, so at least two entries are needed.
    /// </summary>
    public Color[] color_BG;

	/// <summary>
	/// This order defines the index used by every public method: 0 to 4 have their own price
	/// tables, 5 onward share the item table, and index 0 and 5 onward default to level 1.
	/// </summary>
	private readonly string[] weaponNames = new string[] {
		"Gun_1",
		"Gun_2",
		"Gun_3",
		"Gun_4",
		"Gun_5",
		"Gun_Power",
		"Gun_Speed",
		"Gun_Laser",
		"Item_Barrier",
		"Item_Invisible",
		"Item_Bomb"
	};
	
	private readonly Dictionary<string, string> DIC_NAME_to_WEAPON_KEYS = new Dictionary<string, string>() {
		{ "Gun_1" , "Gun_1_Level" },
		{ "Gun_2" , "Gun_2_Level" },
		{ "Gun_3" , "Gun_3_Level" },
		{ "Gun_4" , "Gun_4_Level" },
		{ "Gun_5" , "Gun_5_Level" },
		{ "Gun_Power" , "Gun_Power_Level" },
		{ "Gun_Speed" , "Gun_Speed_Level" },
		{ "Gun_Laser" , "Gun_Laser_Level" },
		{ "Item_Barrier" , "Item_Barrier_Level" },
		{ "Item_Invisible" , "Item_Invisible_Level" },
		{"Item_Bomb" , "Item_Bomb_Level" }
	};


	/// <summary>
	/// Row number equals the current level, and only column 1, the price of the next level, is
	/// read; level 5 costs 0.
	/// </summary>
	private readonly int[,] WEAPON_LEVEL_to_COIN_Gun_1 = new int[,]{
			{0 , 1},
			{1 , 5},
			{2 , 10},
			{3 , 15},
			{4 , 30},
			{5 , 0}
	};
	private readonly int[,] WEAPON_LEVEL_to_COIN_Gun_2 = new int[,]{
			{0 , 40},
			{1 , 60},
			{2 , 80},
			{3 , 100},
			{4 , 120},
			{5 , 0}
	};
	private readonly int[,] WEAPON_LEVEL_to_COIN_Gun_3 = new int[,]{
			{0 , 100},
			{1 , 150},
			{2 , 200},
			{3 , 250},
			{4 , 300},
			{5 , 0}
	};
	private readonly int[,] WEAPON_LEVEL_to_COIN_Gun_4 = new int[,]{
			{0 , 300},
			{1 , 450},
			{2 , 600},
			{3 , 750},
			{4 , 1000},
			{5 , 0}
	};
	private readonly int[,] WEAPON_LEVEL_to_COIN_Gun_5 = new int[,]{
			{0 , 600},
			{1 , 900},
			{2 , 1200},
			{3 , 1500},
			{4 , 2000},
			{5 , 0}
	};
	/// <summary>
	/// Shared by all six entries from index 5 on.
	/// </summary>
	private readonly int[,] WEAPON_LEVEL_to_COIN_Item = new int[,]{
			{0 , 10},
			{1 , 50},
			{2 , 100},
			{3 , 300},
			{4 , 800},
			{5 , 0}
	};

	/// <summary>
	/// Keys 0 to 5 bound every level; its Count of 6 caps GetNextWeaponLevel.
	/// </summary>
	private readonly Dictionary <int,string> dic_LeveltoLevelText = new Dictionary <int,string>() {
			{0 , "かいじょ"},
			{1 , "Lv.1"},
			{2 , "Lv.2"},
			{3 , "Lv.3"},
			{4 , "Lv.4"},
			{5 , "Lv.MAX"}
	};
	/// <summary>
	/// Display prices matching column 1 of the int tables, with "---" at level 5.
	/// </summary>
	private readonly Dictionary <int,string> dic_LeveltoCoinText_Gun_1 = new Dictionary <int,string>() {
			{0 , "1"},
			{1 , "5"},
			{2 , "10"},
			{3 , "15"},
			{4 , "30"},
			{5 , "---"}
	};
	private readonly Dictionary <int,string> dic_LeveltoCoinText_Gun_2 = new Dictionary <int,string>() {
			{0 , "40"},
			{1 , "60"},
			{2 , "80"},
			{3 , "100"},
			{4 , "120"},
			{5 , "---"}
	};
	private readonly Dictionary <int,string> dic_LeveltoCoinText_Gun_3 = new Dictionary <int,string>() {
			{0 , "100"},
			{1 , "150"},
			{2 , "200"},
			{3 , "250"},
			{4 , "300"},
			{5 , "---"}
	};
	private readonly Dictionary <int,string> dic_LeveltoCoinText_Gun_4 = new Dictionary <int,string>() {
			{0 , "300"},
			{1 , "450"},
			{2 , "600"},
			{3 , "750"},
			{4 , "1000"},
			{5 , "---"}
	};
	private readonly Dictionary <int,string> dic_LeveltoCoinText_Gun_5 = new Dictionary <int,string>() {
			{0 , "600"},
			{1 , "900"},
			{2 , "1200"},
			{3 , "1500"},
			{4 , "2000"},
			{5 , "---"}
	};
	private readonly Dictionary <int,string> dic_LeveltoCoinText_Item = new Dictionary <int,string>() {
			{0 , "10"},
			{1 , "50"},
			{2 , "100"},
			{3 , "300"},
			{4 , "800"},
			{5 , "---"}
	};


    /// <summary>
    /// UpdateWeaponList replaces every value from PlayerPrefs, so these defaults hold only until
    /// the title scene has been set up.
    /// </summary>
    private Dictionary<string, int> dic_NametoLevel = new Dictionary<string, int>()
    {
        {"Gun_1", 5},
        {"Gun_2", 0},
        {"Gun_3", 0},
        {"Gun_4", 0},
        {"Gun_5", 0},
        {"Gun_Power", 1},
        {"Gun_Speed", 1},
        {"Gun_Laser", 1},
        {"Item_Barrier", 1},
        {"Item_Invisible", 1},
        {"Item_Bomb", 1}
    };

	/// <summary>
	/// Must contain every name in weaponNames, because lookups index it directly; it is built only
	/// on the title scene.
	/// </summary>
	private Dictionary<string,GameObject> dic_Weapons;

	private int usingGunNum;
	
	void Awake()
	{
		//staticなインスタンス変数をnullでない場合を想定して作っておく
		if (instance == null) {
			//インスタンス変数に自分を代入する
			instance = this;
		}
		else if (instance != this) {
			//staticなインスタンス変数にすでにゲーム設定コントロールオブジェクトが代入されていた場合はエラーを防ぐために自分を削除する
			Destroy (gameObject);
		}
		
		//このクラスのゲームオブジェクトに付いているインスタンスを削除しないようにする
		DontDestroyOnLoad (gameObject);

        // Other scenes skip the button setup, and OnLevelWasLoaded repeats it when scene index 0
        // loads.
        if (Application.loadedLevelName != "Title")
        {
            return;
        }

        GameObject weaponList = GameObject.FindWithTag("WeaponList");
        Button[] buttons = weaponList.GetComponentsInChildren<Button>();

        dic_Weapons = new Dictionary<string, GameObject>();
        foreach (Button b in buttons)
        {
            // If two buttons share a name, the later one wins.
            dic_Weapons[b.gameObject.name] = b.gameObject;
        }

        //説明
        UpdateWeaponList();
    }

    /// <summary>
    /// The dictionary is rebuilt because the previous scene's buttons are destroyed on load, unlike
    /// this object.
    /// </summary>
    void OnLevelWasLoaded(int num)
    {
        if (num == 0)
        { //タイトルの時
            GameObject weaponList = GameObject.FindWithTag("WeaponList");
            Button[] buttons = weaponList.GetComponentsInChildren<Button>();

            dic_Weapons = new Dictionary<string, GameObject>();
            foreach (Button b in buttons)
            {
                dic_Weapons[b.gameObject.name] = b.gameObject;
            }

            //説明
            UpdateWeaponList();
        }
    }

    /// <summary>
    /// For each weapon, reads the saved level into dic_NametoLevel, then sets colors, level text
    /// and price text. For example, Gun_3 with no saved key gets level 0, a black icon, the level-0
    /// text and price "100".
    /// </summary>
    private void UpdateWeaponList()
    {

		int level;
		string weaponKeyName;
        for (int i = 0; i < weaponNames.Length; ++i)
        {
			weaponKeyName = weaponNames[i];
			if( i == 0 || i >= 5 )
			{ //Gun_1の場合はLevel1で初期化する (ガン以外の武器もLevel1で初期化)
				// The saved value is used when present; the default only applies to a missing key.
				level = PlayerPrefs.GetInt (DIC_NAME_to_WEAPON_KEYS[weaponKeyName], 1);
			}
			else
			{ //Gun_1以外はLevel0で初期化する
				level = PlayerPrefs.GetInt (DIC_NAME_to_WEAPON_KEYS[weaponKeyName], 0);
			}

            dic_NametoLevel[weaponKeyName] = level;


            // A level of 0 gets the locked background, a black icon and white level text.
            if (level == 0)
            { //ロック中

                dic_Weapons[weaponKeyName].GetComponent<Image>().color = color_BG[0];
                dic_Weapons[weaponKeyName].transform.FindChild("Icon").GetComponent<Image>().color = Color.black;
                dic_Weapons[weaponKeyName].transform.FindChild("LevelText").GetComponent<Text>().color = Color.white;

            }
            else
            { //解除済み or 強化済み

                dic_Weapons[weaponKeyName].GetComponent<Image>().color = color_BG[1];
                dic_Weapons[weaponKeyName].transform.FindChild("Icon").GetComponent<Image>().color = Color.white;
                dic_Weapons[weaponKeyName].transform.FindChild("LevelText").GetComponent<Text>().color = color_BG[0];
            }

            //レベル設定、値段設定
            dic_Weapons[weaponKeyName].transform.FindChild("LevelText").GetComponent<Text>().text = dic_LeveltoLevelText[level];
			// Picks the price table by name; every name after Gun_5 uses the item table.
			if (weaponKeyName == "Gun_1")
			{
				dic_Weapons[weaponKeyName].transform.FindChild("CoinText").GetComponent<Text>().text = dic_LeveltoCoinText_Gun_1[level] + TEXT_COIN;
			}
			else if (weaponKeyName == "Gun_2")
			{
				dic_Weapons[weaponKeyName].transform.FindChild("CoinText").GetComponent<Text>().text = dic_LeveltoCoinText_Gun_2[level] + TEXT_COIN;
			}
			else if (weaponKeyName == "Gun_3")
			{
				dic_Weapons[weaponKeyName].transform.FindChild("CoinText").GetComponent<Text>().text = dic_LeveltoCoinText_Gun_3[level] + TEXT_COIN;
			}
			else if (weaponKeyName == "Gun_4")
			{
				dic_Weapons[weaponKeyName].transform.FindChild("CoinText").GetComponent<Text>().text = dic_LeveltoCoinText_Gun_4[level] + TEXT_COIN;
			}
			else if (weaponKeyName == "Gun_5")
			{
				dic_Weapons[weaponKeyName].transform.FindChild("CoinText").GetComponent<Text>().text = dic_LeveltoCoinText_Gun_5[level] + TEXT_COIN;
			}
			else
			{
				dic_Weapons[weaponKeyName].transform.FindChild("CoinText").GetComponent<Text>().text = dic_LeveltoCoinText_Item[level] + TEXT_COIN;
			}
            
        }

    }

    /// <summary>
    /// Returns the cached level, not PlayerPrefs.
    /// </summary>
    public int LoadWeaponLevel(int index)
    {
        return dic_NametoLevel[weaponNames[index]];
    }


    /// <summary>
    /// Writes PlayerPrefs only, so LoadWeaponLevel keeps the old level until UpdateWeaponList runs
    /// again.
    /// </summary>
    public void SaveWeaponLevel(int index, int level)
    {
        PlayerPrefs.SetInt(DIC_NAME_to_WEAPON_KEYS[weaponNames[index]], level);
        PlayerPrefs.Save();
    }

    //GunNumberを登録する
    public int UsingGunNumer
    {
        // Written and saved at once; the getter reads straight from PlayerPrefs each time.
        set
        {
            PlayerPrefs.SetInt(USING_GUN_KEY, value);
            PlayerPrefs.Save();
        }

        get {
            return PlayerPrefs.GetInt (USING_GUN_KEY, 0);
        }
    }

    /// <summary>
    /// Level 4 gives "Lv.MAX" because 5 &lt; 6; level 5 fails the check and also gives "Lv.MAX".
    /// </summary>
    public string GetNextWeaponLevel(int index)
    {

        int level = dic_NametoLevel[weaponNames[index]];

        if (level + 1 < dic_LeveltoLevelText.Count)
        {
            ++level;
        }

        return dic_LeveltoLevelText[level];
    }

    /// <summary>
    /// Price of the next level from the current level, for example Gun_2 at level 0 costs 40 and
    /// any entry at level 5 costs 0.
    /// </summary>
    public int GetNeedLevelUpCoins(int index)
    {
        switch (index)
        {
        case 0:
            return WEAPON_LEVEL_to_COIN_Gun_1[dic_NametoLevel[weaponNames[index]] , 1];
        case 1:
            return WEAPON_LEVEL_to_COIN_Gun_2[dic_NametoLevel[weaponNames[index]] , 1];
        case 2:
            return WEAPON_LEVEL_to_COIN_Gun_3[dic_NametoLevel[weaponNames[index]] , 1];
        case 3:
            return WEAPON_LEVEL_to_COIN_Gun_4[dic_NametoLevel[weaponNames[index]] , 1];
        case 4:
            return WEAPON_LEVEL_to_COIN_Gun_5[dic_NametoLevel[weaponNames[index]] , 1];
        default:
            return WEAPON_LEVEL_to_COIN_Item[dic_NametoLevel[weaponNames[index]], 1];
        }
    }

    /// <summary>
    /// The current level must be below 5 beforehand: the text tables have keys only up to 5, and
    /// the new level is saved before they are read. No coins are taken here.
    /// </summary>
    public bool LevelUp(int index)
    {
        string weaponKeyName = weaponNames[index];
        // The pre-increment updates the dictionary entry and yields the new level in one step.
        int nextLevel = ++dic_NametoLevel[weaponKeyName];
        SaveWeaponLevel(index, nextLevel);

        // The new level is at least 1, so the unlocked colors always apply.
        dic_Weapons[weaponKeyName].GetComponent<Image>().color = color_BG[1];
        dic_Weapons[weaponKeyName].transform.FindChild("Icon").GetComponent<Image>().color = Color.white;
        dic_Weapons[weaponKeyName].transform.FindChild("LevelText").GetComponent<Text>().color = color_BG[0];

        //レベル設定、値段設定
        dic_Weapons[weaponKeyName].transform.FindChild("LevelText").GetComponent<Text>().text = dic_LeveltoLevelText[nextLevel];
        if (index == 0 )
        {
            dic_Weapons[weaponKeyName].transform.FindChild("CoinText").GetComponent<Text>().text = dic_LeveltoCoinText_Gun_1[nextLevel] + TEXT_COIN;
        }
        else if (index == 1)
        {
            dic_Weapons[weaponKeyName].transform.FindChild("CoinText").GetComponent<Text>().text = dic_LeveltoCoinText_Gun_2[nextLevel] + TEXT_COIN;
        }
        else if (index == 2)
        {
            dic_Weapons[weaponKeyName].transform.FindChild("CoinText").GetComponent<Text>().text = dic_LeveltoCoinText_Gun_3[nextLevel] + TEXT_COIN;
        }
        else if (index == 3)
        {
            dic_Weapons[weaponKeyName].transform.FindChild("CoinText").GetComponent<Text>().text = dic_LeveltoCoinText_Gun_4[nextLevel] + TEXT_COIN;
        }
        else if (index == 4)
        {
            dic_Weapons[weaponKeyName].transform.FindChild("CoinText").GetComponent<Text>().text = dic_LeveltoCoinText_Gun_5[nextLevel] + TEXT_COIN;
        }
        else
        {
            dic_Weapons[weaponKeyName].transform.FindChild("CoinText").GetComponent<Text>().text = dic_LeveltoCoinText_Item[nextLevel] + TEXT_COIN;
        }

        // True for indexes 0 to 7, the five guns plus Gun_Power, Gun_Speed and Gun_Laser, and
        // false for the three Item entries.
        if (index == 0 || index == 1 || index == 2 || index == 3 || index == 4 || index == 5 || index == 6 || index == 7)
        {
            return true;
        }
        else
        {
            return false;
        }
    }


}
