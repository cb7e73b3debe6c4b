/*
 * Main menu controller. Awake keeps daily-visit bookkeeping in SaveSystem, seeds default hats and
 * inventory, chooses quality and resolution from system memory on first run, spawns the saved
 * character and opens the first menu. Shop calls use CurrentShopType to pick the save key for the
 * equipped item (SelectedPrefName) and the owned-flag prefix (AvailablePrefName), and to choose a
 * preview: the character, or a model under ItemShowPos. ShowAnimation puts an
 * AnimatorOverrideController on the character for an emote, and OffEmojiW later restores it; while
 * RealController is set, Update stops pulling the character back to the origin. Play starts a mode
 * chosen from the saved "Mode" value, and ShowMenu activates the child named after the menu.
 */
using System;
using System.Collections;
using System.Globalization;
using ControlFreak2;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MenuScript : MonoBehaviour
{
	/// <summary>
	/// Written by ChangeItem; static, so one value is shared by all instances.
	/// </summary>
	public static int ChangeItemIndex;
	/// <summary>
	/// Weapon ids written to "inventory0", "inventory1" and so on when "inventory0" is missing;
	/// each MenuItemG reads the key matching its index.
	/// </summary>
	public static int[] FirstStartWeapons = {73, 11, 2, 51, 40, 21};

    public Text MenuName;
	public GameObject[] CharacterPrefabs;

	public GameObject CurrentCharacter;

	private AudioSource audioSource;

	/// <summary>
	/// Filled from Screen.currentResolution only while ScreenW is 0, so a later Awake keeps the
	/// first values.
	/// </summary>
	public static int ScreenW;
	public static int ScreenH;

	public GameObject BuyButton;
	public GameObject Donthaveenught;

	/// <summary>
	/// Set in Awake to the newest instance.
	/// </summary>
	public static MenuScript instatiate;
	public int debugTime;
    public GameObject InstagramAlert;
    public GameObject RewardAlert;
	public GameObject FriendAlert;

    [SerializeField]
    private GameObject LoadMapPanel;
    [SerializeField]
    private GameObject DisconnectedPanel;
    /// <summary>
    /// When true at Awake, it is cleared and a DisconnectedPanel is spawned.
    /// </summary>
    public static bool Disconnected=false;

    private static bool firstStart=true;

    public string firstMenu = "Main";
    public bool OnFirst = true;

  public void GoToHudLayoutTool()
    {
        SceneManager.LoadScene("hudlayoutTool");
    }

    public float addRotation;

    [SerializeField]
    private Emojitems emojitems;
    [SerializeField]
    private AnimationClip myclip;

    private AnimatorOverrideController aoc;
    private RuntimeAnimatorController RealController;

    /// <summary>
    /// Running OffEmojiW, kept so a new emote can stop the previous one.
    /// </summary>
    private Coroutine offemojic;

    public void ShowAnimation(int id)
    {
        var anim = CurrentCharacter.GetComponent<Animator>();

        // On the first emote the character's own controller is remembered. A call made while an
        // emote is still running instead drops the old override and stops its restore coroutine.
        if (!RealController)
        {
            RealController = anim.runtimeAnimatorController;
        }
        else
        {
            Destroy(aoc);
            Resources.UnloadUnusedAssets();
            StopCoroutine(offemojic);
        }
        // Snaps the character to the origin at a fixed yaw; Update's drift back to the origin is
        // off while RealController is set.
        CurrentCharacter.transform.position = Vector3.zero;
        CurrentCharacter.transform.rotation = Quaternion.Euler(0, 137.5f, 0);

        aoc = new AnimatorOverrideController(RealController);
        myclip = Resources.Load<AnimationClip>("E_" + emojitems.names[id]);
        var anims = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<AnimationClip, AnimationClip>>();
        // Replaces the clip at index 1 of the base controller with the clip loaded as "E_" plus
        // the emote name, so the controller must hold at least two clips.
        anims.Add(new System.Collections.Generic.KeyValuePair<AnimationClip, AnimationClip>(aoc.animationClips[1], myclip));
        aoc.ApplyOverrides(anims);
        anim.runtimeAnimatorController = aoc;

        offemojic = StartCoroutine(OffEmojiW(anim, CurrentCharacter));
        anim.SetTrigger("Emoji");
    }

    IEnumerator OffEmojiW(Animator animator, GameObject character)
    {
        // The first check comes only after the trigger has had time to move the animator into the
        // Emoji state.
        yield return new WaitForSeconds(0.2f);

        // Polls every 0.1 s until the character is destroyed or leaves the Emoji state.
        do
        {
            yield return new WaitForSeconds(0.1f);
        }
        while (character && animator.GetCurrentAnimatorStateInfo(0).IsName("Emoji"));

        if (character)
        {
            character.GetComponent<Animator>().runtimeAnimatorController = RealController;
            Destroy(aoc);
            Resources.UnloadUnusedAssets();
        }
        // Clearing this turns Update's drift back on and makes the next ShowAnimation capture the
        // controller again.
        RealController = null;
    }

    private void Update()
    {
        if (!RealController)
        {
            // Each frame moves a fraction of Time.deltaTime*3 toward the origin, about 5% per
            // frame at 60 fps.
            CurrentCharacter.transform.position =Vector3.Lerp( CurrentCharacter.transform.position,Vector3.zero,Time.deltaTime*3);
        }

        // addRotation is added as yaw each frame and then decays by a Time.deltaTime*10 fraction,
        // about 17% per frame at 60 fps.
        CurrentCharacter.transform.rotation *= Quaternion.Euler(0,addRotation,0);
        addRotation = Mathf.Lerp(addRotation, 0, Time.deltaTime*10);
    }

    private void Awake()
    {
        Debug.LogError("##########Daily#########" + SaveSystem.GetInt("Daily"));
        // A missing or non-positive "Daily" count starts at 1; otherwise the current save is
        // flushed to disk.
        if (SaveSystem.GetInt("Daily") <= 0)
        {
            Debug.LogError("##########firstStart#########");
            SaveSystem.SetInt("Daily", 1);
            firstStart = false;
        }
        else
        {
            SaveSystem.SaveToDisk();
        }
        if (PlayerPrefs.GetInt("getmoreopened") == 0)
		{
			InstagramAlert.SetActive(true);
		}

        // Writes a default hat for each index of startHat, but only where that "Hat" key does not
        // exist yet.
        for (int i = 0; i < startHat.Length; i++)
        {
            if (!SaveSystem.HasKey("Hat"+i))
       
                SaveSystem.SetInt("Hat" + i, startHat[i]);
            
        }

        // Today's midnight in the round-trip "O" format; this is the stamp that StartTime is
        // compared against.
        var todayTime = DateTime.Today.ToString("O");
        bool vizited = false;
        if (!SaveSystem.HasKey("StartTime"))
        {
            Debug.LogError("##########!SaveSystem.HasKeysrtarttime#########");
            SaveSystem.SetString("StartTime", todayTime);
        }
        else
        {
            vizited = true;
        }

        if (SaveSystem.HasKey("StartTime")) {
            Debug.LogError("have "+ SaveSystem.GetString("StartTime"));
            Debug.LogError("dfsd: " + SaveSystem.GetString("StartTime", todayTime));
            DateTime parsed = DateTime.Today;
            // If parsing fails, today's midnight is used, so the difference is only the hours
            // since midnight.
            if (!DateTime.TryParseExact(SaveSystem.GetString("StartTime", todayTime), "O", CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed))
            {
                Debug.LogError("Time Parse Error");
                parsed = DateTime.Today;
            }

            var currentTime = System.DateTime.Now;
            // Shifts the current time by debugTime hours; with 24, a visit later the same day
            // already counts as a new day.
            var diffTime = new TimeSpan(debugTime, 0, 0);
            TimeSpan difMinutes = currentTime.AddHours(diffTime.TotalHours) - parsed;

            Debug.Log(" Last claim was " + (long)difMinutes.TotalHours + " hours ago.");

            // Whole days from the absolute hour gap: a StartTime of yesterday's midnight and a
            // time of 10:00 give 34 h, which is 1 day. Because of Abs, a StartTime in the future
            // also counts.
            var faddays = (int)(Math.Abs(difMinutes.TotalHours) / 24);

            Debug.LogError("keramia " + faddays);

            // A new day resets "Share", raises "Daily" and restamps StartTime; the reward alert
            // flag is set only while "Daily" stays below 12.
            if (faddays >= 1)
            {
                SaveSystem.SetInt("Share",0);
                SaveSystem.SetInt("Daily", SaveSystem.GetInt("Daily") + 1);
                SaveSystem.SetString("StartTime", DateTime.Today.ToString("O"));
                Debug.LogError(SaveSystem.GetString("StartTime"));
                if (SaveSystem.GetInt("Daily") < 12)
                    PlayerPrefs.SetInt("DailyRewardOpened", 1);
            }
        }
        instatiate = this;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		CFCursor.lockState = CursorLockMode.None;
		CFCursor.visible = true;

		if (OnFirst)
		{
			ShowMenu(firstMenu);
		}
		// Inventory defaults are written only if slot 0 has never been saved.
		if(!PlayerPrefs.HasKey("inventory0"))
		{
			for (int i=0; i < FirstStartWeapons.Length; i++)
			{
				PlayerPrefs.SetInt("inventory"+i, FirstStartWeapons[i]);
			}
		}

		// Saves the character id back and spawns its "MPlayer" prefab.
		ChangeCharacter(SaveSystem.GetInt("Character",0));
		if (PhotonNetwork.connected)
		{
			print("photonDisconnect");
			PhotonNetwork.Disconnect();
		}
		if (ScreenW == 0)
		{
			var rezz = Screen.currentResolution;
			ScreenW = rezz.width;
			ScreenH = rezz.height;
		}

		// Runs once per install; quality is raised one level only if StartTime already existed
		// before this Awake.
		if (!PlayerPrefs.HasKey("lbCheck"))
		{
			PlayerPrefs.SetInt("lbCheck", 1);
			if (vizited)
			QualitySettings.SetQualityLevel(QualitySettings.GetQualityLevel() + 1, true);
		}

		if(Disconnected)
		{
            Disconnected = false;
			Instantiate(DisconnectedPanel);
		}

		// First-run quality by memory in MB: above 2700 gives level 5, above 2300 level 4, above
		// 2000 level 3, above 1350 level 2, above 1000 level 1 at 0.7 scale; anything lower gives
		// level 0 at 0.6 scale.
		if (!SaveSystem.HasKey("FirstStart"))
		{
			SaveSystem.SetInt("FirstStart", 1);
			if (SystemInfo.systemMemorySize > 2700)
			{
				QualitySettings.SetQualityLevel(5, true);
			}
			else if (SystemInfo.systemMemorySize > 2300)
			{
				QualitySettings.SetQualityLevel(4, true);
			}
			else if (SystemInfo.systemMemorySize > 2000)
			{
				QualitySettings.SetQualityLevel(3, true);
			}
			else if (SystemInfo.systemMemorySize > 1350)
			{
				QualitySettings.SetQualityLevel(2, true);
			}
			else if (SystemInfo.systemMemorySize > 1000)
			{
				QualitySettings.SetQualityLevel(1, true);

				var ma = 0.7f;

				// The scale is raised so the saved height is at least 320: with ScreenH 400,
				// 0.7*400=280, so ma becomes 0.8 and ResH becomes 320.
				if (ScreenH*ma < 320)
				{
					ma = 320f/ScreenH;
				}
				PlayerPrefs.SetInt("ResW", Mathf.RoundToInt(ScreenW*ma));
				PlayerPrefs.SetInt("ResH",  Mathf.RoundToInt(ScreenH*ma));
			}
			else
			{
				ErrorPopUp.Show("Not Enough Ram!\n Minimum 1000 MB");
				QualitySettings.SetQualityLevel(0, true);

				var ma = 0.6f;

				if (ScreenH*ma < 320)
				{
					ma = 320f/ScreenH;
				}

				PlayerPrefs.SetInt("ResW", Mathf.RoundToInt(ScreenW * ma));
				PlayerPrefs.SetInt("ResH", Mathf.RoundToInt(ScreenH * ma));
			}
		}

		// Once stored, the saved resolution is applied on every Awake.
		if (PlayerPrefs.HasKey("ResW"))
		{
			Screen.SetResolution(PlayerPrefs.GetInt("ResW"), PlayerPrefs.GetInt("ResH"), Screen.fullScreen);
		}
       
        StartCoroutine(MoneyAddWait());

			// Defaults to 1, so the reward alert shows when the key has never been written.
			if (PlayerPrefs.GetInt("DailyRewardOpened", 1) == 1)
			{
				RewardAlert.SetActive(true);
			}
	}

	/// <summary>
	/// After a second it may show an ad, then credits banked money ("wam"); after another second it
	/// credits banked XP ("wax"). Each bank is zeroed after crediting, so the next Awake does not
	/// credit it again.
	/// </summary>
	IEnumerator MoneyAddWait()
	{
		yield return new WaitForSeconds(1f);
		if(PlayerPrefs.GetInt("showAds", 0) == 1)
		{
			PlayerPrefs.SetInt("showAds", 0);
			UnityAds.ShowDefaultAd();
		}

		int saveMoney = SaveSystem.GetInt("wam");
		if (saveMoney > 0)
		{
			MoneyPanelScript.AddMoney(saveMoney, 0f);
			SaveSystem.SetInt("wam",0);
		}
		yield return new WaitForSeconds(1f);

		saveMoney = SaveSystem.GetInt("wax");
		if (saveMoney > 0)
		{
			MoneyPanelScript.AddXp(saveMoney, 0f);
			SaveSystem.SetInt("wax", 0);
		}
	}

	public void ShowHat(int id)
	{
		// -1 means the hat saved for the current character.
		if (id == -1)
		{
			id = SaveSystem.GetInt("Hat" + SaveSystem.GetInt("Character"));
		}
		if (CurrentCharacter)
		{
			CurrentCharacter.GetComponent<SkinManager>().ShowHat(id);
		}
	}

	public void ShowSkin(int id)
	{
		// -1 means the skin saved for the current character.
		if (id == -1)
		{
			id = SaveSystem.GetInt("Skin" + SaveSystem.GetInt("Character"));
		}
		if (CurrentCharacter)
		{
			CurrentCharacter.GetComponent<SkinManager>().ShowSkin(id);
		}
	}


    [Serializable]
    public enum ShopType
    {
        Character,
        Hat,
        ChainSaw,
        Horse,
        Skins
    }

    [SerializeField]
    private int[] startHat = { 1, 2, 3, 4, 5, 6, 7, 4, 3, 1, 2, 6, 6, 1, 4, 2, 6, 1 };

    public ShopType CurrentShopType;

	public int selectedID;
	public string selectedproductID;
    public int selectedcost;

    /// <summary>
    /// Key of the equipped item. Hat and skin keys are per character, for example "Hat3" when
    /// "Character" is 3.
    /// </summary>
    public string SelectedPrefName
    {
        get
        {
            switch (CurrentShopType)
            {
                case ShopType.Character:
                    {
                        return "Character";
                    }
                case ShopType.Hat:
                    {
                        return "Hat" + SaveSystem.GetInt("Character");
                    }
                case ShopType.ChainSaw:
                    {
                        return "ChainS";
                    }
                case ShopType.Horse:
                    {
                        return "HorseSkin";
                    }
                case ShopType.Skins:
                    {
                        return "Skin" + SaveSystem.GetInt("Character");
                    }
            }
            return string.Empty;
        }
    }

	/// <summary>
	/// Prefix of the owned flag; BuyItem appends the id, so a skin with character 2 and id 5 is
	/// stored under "Skinav2_5".
	/// </summary>
	public string AvailablePrefName
	{
		get
		{
			switch (CurrentShopType)
			{
				case ShopType.Character:
					{
						return "char";
					}
				case ShopType.Hat:
					{
						return "Hatav";
					}
				case ShopType.ChainSaw:
					{
						return "ChainSav";
					}
				case ShopType.Horse:
					{
						return "HorseSkinV";
					}
				case ShopType.Skins:
					{
						return "Skinav" + SaveSystem.GetInt("Character")+"_";
					}
			}
			return string.Empty;
		}
	}
    
    /// <summary>
    /// Equips and previews an item. Characters go through ChangeCharacter, which saves under
    /// "Character"; the other types save under SelectedPrefName.
    /// </summary>
    public void SetShopItem(int id)
    {
        switch (CurrentShopType)
        {
            case ShopType.Character:
                {
                    ChangeCharacter(id);
                    break;
                }
            case ShopType.Hat:
                {
                    SaveSystem.SetInt(SelectedPrefName, id);
                    ShowHat(id);
                    break;
                }
            case ShopType.ChainSaw:
                {
                    SaveSystem.SetInt(SelectedPrefName, id);
                    ShowShopItem( clothItems.ChainSawModels[id],0 );
                    break;
                }
            case ShopType.Horse:
                {
                    SaveSystem.SetInt(SelectedPrefName, id);
                    ShowShopItem(clothItems.HorseModels[id],1);
                    break;
                }
            case ShopType.Skins:
                {
                    SaveSystem.SetInt(SelectedPrefName, id);
                    ShowSkin(id);
                    break;
                }
        }
    }

    /// <summary>
    /// Preview only; nothing is saved.
    /// </summary>
    public void ShowShopItem(int id)
    {
        switch (CurrentShopType)
        {
            case ShopType.Character:
                {
                    ShowCharacter(id);
                    break;
                }
            case ShopType.Hat:
                {
                    ShowHat(id);
                    break;
                }
            case ShopType.ChainSaw:
                {
                    // Chainsaws are placed under child 0 of ItemShowPos and horses under child 1.
                    ShowShopItem(clothItems.ChainSawModels[id],0);
                    break;
                }
            case ShopType.Horse:
                {
                    ShowShopItem(clothItems.HorseModels[id],1);
                    break;
                }
            case ShopType.Skins:
                {
                    ShowSkin(id);
                    break;
                }
        }
    }

    [SerializeField]
    private Transform ItemShowPos;

    [SerializeField]
    private ClothItems clothItems;
    
    public void ShowShopItem(GameObject pref, int index)
    {
        // Horses (slot 1) get a reset rotation and a stopped animator; other slots keep the
        // animator running.
        if (index == 1)
        {
            ItemShowPos.rotation = Quaternion.identity;
            ItemShowPos.GetComponent<Animator>().enabled = false;
        }
        else
        {
            ItemShowPos.GetComponent<Animator>().enabled = true;
        }

        
        // Removes everything placed under each slot, which clears earlier previews.
        foreach (Transform child in ItemShowPos)
        {
            if (child.childCount > 0)
            {
                foreach (Transform kid in child)
                {
                    Destroy(kid.gameObject);
                }

            }
        }
        CurrentCharacter.SetActive(false);
        ItemShowPos.gameObject.SetActive(true);
        var item = Instantiate(pref, ItemShowPos.GetChild(index));

        // Turns off LodScript and sets the mesh to Lods[0], on the skinned renderer if there is
        // one and otherwise on the MeshFilter.
        var lod = item.GetComponentInChildren<LodScript>();
        if (lod)
        {
            lod.enabled = false;

            var sk = lod.GetComponent<SkinnedMeshRenderer>();

            if (sk)
            {
                sk.sharedMesh = lod.Lods[0];
            }
            else
            lod.GetComponent<MeshFilter>().sharedMesh = lod.Lods[0];

        }
    }

    /// <summary>
    /// Returns from an item preview to the character view.
    /// </summary>
    public void HideShopItem()
    {
        CurrentCharacter.SetActive(true);
        ItemShowPos.gameObject.SetActive(false);
    }

    public void BuyItem()
    {
        // If the money covers the cost, it is deducted as a negative AddMoney, the item is marked
        // owned, equipped and the shop is refreshed; otherwise the not-enough-money object is
        // shown.
        if (MoneyPanelScript.GetMoney() >= selectedcost)
        {
            MoneyPanelScript.AddMoney(-selectedcost, 0);
            SaveSystem.SetInt(AvailablePrefName + selectedID, 1);
            SetShopItem(selectedID);
            ClothItem.RefreshItems();
            BuyButton.SetActive(false);
        }
        else
        {
            Donthaveenught.SetActive(true);
        }
    }


    /// <summary>
    /// "Mode" defaults to 1. Mode 5 opens the Lobby with auto-connect and 6 without it; 7 and 8 do
    /// nothing; 4 spawns the map panel. Otherwise the bread infection flags reuse or create that
    /// panel, and any other case loads "Loading" offline.
    /// </summary>
    public void Play()
	{
		if (PlayerPrefs.GetInt("Mode", 1) == 5)
		{
			PhotonNetwork.offlineMode = false;
			LobbyNetwork.AutoConnect = true;
			SceneManager.LoadScene("Lobby");
		}
		else if (PlayerPrefs.GetInt("Mode", 1) == 6)
		{
			PhotonNetwork.offlineMode = false;
			LobbyNetwork.AutoConnect = false;
			SceneManager.LoadScene("Lobby");
		}
        else
        if (PlayerPrefs.GetInt("Mode", 1) == 7 ||
            PlayerPrefs.GetInt("Mode", 1) == 8)
        { }
        else
        if (PlayerPrefs.GetInt("Mode", 1) == 4)
        {
            Instantiate(LoadMapPanel);
        }
        else
        if (GameModes.Breadinfection || GameModes.BreadinfectionParty)
        {
            if (BIPInstance)
            {
                BIPInstance.SetActive(true);
            }
            else
            {
                BIPInstance = Instantiate(BreadInfectionPanel);
            }

        }
        else
        {
            PhotonNetwork.Disconnect();
            PhotonNetwork.offlineMode = true;
            PhotonNetwork.LoadLevel("Loading");

        }
    }

    [SerializeField]
    private GameObject BreadInfectionPanel;
    [SerializeField]
    private GameObject BIPInstance;

    public void ChangeItem(int Index)
    {
        ChangeItemIndex = Index;
    }

    [SerializeField]
    private GameObject logo;

	public void ShowCharacter(int Index)
	{
		// -1 means the saved character; the previous character object is destroyed before the
		// "MPlayer" prefab is spawned.
		if (Index == -1)
		{
			Index = SaveSystem.GetInt("Character");
		}
		if (CurrentCharacter)
		{
			Destroy(CurrentCharacter);
		}
		CurrentCharacter = Instantiate(Resources.Load<GameObject>("MPlayer" + Index));
	}

	public void ChangeCharacter(int Index)
	{
		SaveSystem.SetInt("Character", Index);
        ShowCharacter(Index);
    }

    public void ShowMenu(string menuName)
	{
		// Opening "GetMore" or "Options" clears the Instagram alert for good and hides the logo;
		// other menus show the logo.
		if (menuName == "GetMore" || menuName == "Options")
		{
			PlayerPrefs.SetInt("getmoreopened", 1);
			InstagramAlert.SetActive(false);
			logo.SetActive(false);
		}
		else
		{
			logo.SetActive(true);
		}

		if (menuName == "DailyReward")
		{
			PlayerPrefs.SetInt("DailyRewardOpened", 0);
            RewardAlert.SetActive(false);
        }

		var name = "";
		// Adds a space before each uppercase letter, so "DailyReward" is shown as "| Daily Reward
		// |".
		for (int i = 0; i < menuName.Length; i++)
		{
			if (char.IsLetter(menuName[i]) && char.IsUpper(menuName[i]))
				name += " ";
			
			name += menuName[i];
		}

		MenuName.text = "|"+name+" |";
		// Only a child whose name exactly matches menuName stays active; an unknown name hides all
		// children.
		for (int i = 0; i < transform.childCount; i++)
		{
			if (transform.GetChild(i).name == menuName)
			{
				transform.GetChild(i).gameObject.SetActive(true);
			}
			else
			{
				transform.GetChild(i).gameObject.SetActive(false);
			}
		}
	}
}
