/*
 * Builds menu screens piece by piece from bare GameObjects, filling private fields with Set and
 * reading them back with Get, and checks how each menu component acts on values saved in
 * SaveSystem and PlayerPrefs. Helpers such as Menu, MoneyPanel, Day and ShareButton put together
 * the shared pieces; each fact activates them, steps frames and checks texts, active flags and
 * saved keys. Calls out to the device, such as Android bridge calls, opened URLs, shares and ads,
 * are asserted afterwards from recorded lists such as Player.AndroidCalls and NatShare.Shared.
 */
using System;
using System.Linq;
using CoverShooter;
using GoogleMobileAds.Api;
using NatShareU;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class MenuTests : HostTest
{
    /// <summary>
    /// Twelve mode element groups, each with one GameObject, indexed by mode number; a mode counts
    /// as shown when its object is active.
    /// </summary>
    MainScript ModeScreen(out GameObject[] elements)
    {
        var main = Add<MainScript>("Main");
        main.GameModeText = Label("Mode");
        main.RecordText = Label("Record");
        main.StartBtn = Btn("Start");
        elements = new GameObject[12];
        main.ModeElements = new MainScript.Elements[12];
        for (int i = 0; i < 12; i++)
        {
            elements[i] = new GameObject("Mode" + i);
            main.ModeElements[i] = new MainScript.Elements { e = new[] { elements[i] } };
        }
        return main;
    }

    // The menu scene's MenuScript with its pages, alerts and buttons; the character prefab MPlayer0 in Resources.
    MenuScript Menu()
    {
        // The character prefab needs an Animator with Idle and Emoji states, because the emote
        // fact checks Emoji playback and swaps the controller.
        var ch = Player.Prefab("MPlayer0");
        ch.AddComponent<Animator>().runtimeAnimatorController = Player.Controller("C", Player.AnimClip("Idle", 1), Player.AnimClip("Emoji", 1));
        Player.AddResource("MPlayer0", ch);
        var m = Add<MenuScript>("Menu");
        foreach (var page in new[] { "Main", "Shop", "DailyReward" })
        {
            Obj(page, m.transform);
        }
        m.MenuName = Label("Title");
        m.InstagramAlert = Obj("InstaAlert");
        m.RewardAlert = Obj("RewardAlert");
        m.Donthaveenught = Obj("NotEnough");
        var buy = Btn("Buy");
        buy.onClick.AddListener(m.BuyItem);
        // The buy button starts hidden, so checks that it becomes active do not pass just because
        // it started that way.
        buy.gameObject.SetActive(false);
        m.BuyButton = buy.gameObject;
        Set(m, "logo", Obj("Logo"));
        Set(m, "DisconnectedPanel", Player.Prefab("Disconnected"));
        return m;
    }

    /// <summary>
    /// Read through the static instance, so this only works once a MoneyPanelScript has been
    /// activated.
    /// </summary>
    static Text MoneyText => (Text)Get(MoneyPanelScript.instance, "MoneyText");

    MoneyPanelScript MoneyPanel()
    {
        var p = Add<MoneyPanelScript>("MoneyPanel");
        foreach (var f in new[] { "MoneyText", "XPText", "LevelText" })
        {
            Set(p, f, Label(f, p.transform));
        }
        // The money pop-up colors its text green or red depending on whether money was added or
        // taken, as the money fact checks.
        var money = Player.Prefab("MoneyAnim").AddComponent<AddmoneyAnim>();
        Set(money, "text", money.gameObject.AddComponent<Text>());
        Set(money, "increseColor", Color.green);
        Set(money, "degreseColor", Color.red);
        var xp = Player.Prefab("XPAnim").AddComponent<AnimDestroyer>();
        Player.Prefab("Text", xp.transform).AddComponent<Text>();
        var up = Player.Prefab("LevelUp").AddComponent<AnimDestroyer>();
        Set(up, "isLevelUp", true);
        Set(p, "MoneyAnim", money.gameObject);
        Set(p, "XPAnim", xp.gameObject);
        Set(p, "LevelUpAnim", up.gameObject);
        return Activate(p);
    }

    static int Money => MoneyPanelScript.GetMoney();

    [Fact]
    public void PickAMode_CyclesThroughTheSelectableModesAndSavesIt()
    {
        SaveSystem.SetInt("offlinerecord", 3);
        var main = Activate(ModeScreen(out var elements));
        // With no saved mode, mode 1 is picked by default and its record line includes the offline
        // record of 3.
        Player.Step();

        Assert.Equal(1, PlayerPrefs.GetInt("Mode"));
        Assert.True(elements[1].activeSelf);
        Assert.False(elements[0].activeSelf);
        Assert.Contains("3", main.RecordText.text);

        // The next-mode order is 1 → 10 → 0, so only some modes can be picked; from 0, the
        // previous mode wraps back to 10.
        main.NextSelectMode();
        Assert.Equal(10, PlayerPrefs.GetInt("Mode"));
        Assert.True(elements[10].activeSelf);
        Assert.False(elements[1].activeSelf);
        main.NextSelectMode();
        Assert.Equal(0, PlayerPrefs.GetInt("Mode"));
        main.PrevSelectMode();
        Assert.Equal(10, PlayerPrefs.GetInt("Mode"));
        Assert.True(main.StartBtn.interactable);
        NoErrors();
    }

    [Fact]
    public void SavedMode_ShowsItsRecordAndDisablesStartFor7And8()
    {
        SaveSystem.SetInt("multirecord", 4);
        SaveSystem.SetInt("playwfrecord", 6);
        // Mode 5 shows the multiplayer record and mode 6 the playwf record. Modes 7 and 8 show no
        // record and keep Start turned off, and mode 2 shows no record but can be started.
        foreach (var (mode, record, start) in new[] { (5, "4", true), (6, "6", true), (7, "", false), (8, "", false), (2, "", true) })
        {
            PlayerPrefs.SetInt("Mode", mode);
            var main = Activate(ModeScreen(out var elements));
            Player.Step();
            Assert.True(elements[mode].activeSelf);
            Assert.Equal(record == "" ? "" : "记录: " + record + " 胜", main.RecordText.text);
            Assert.Equal(start, main.StartBtn.interactable);
        }
        NoErrors();
    }

    [Fact]
    public void MenuStartUp_FirstRunSettingsAndPageNavigation()
    {
        SaveSystem.SetInt("Hat1", 9);
        // 1200 MB of system memory should give quality level 1.
        Player.SystemMemorySize = 1200;
        // An 800×400 screen is scaled to 640×320, that is by 0.8, once ScreenW has been reset to
        // 0.
        Player.SetScreenSize(800, 400);
        MenuScript.ScreenW = 0;
        MenuScript.Disconnected = true;
        var m = Activate(Menu());

        Assert.Equal(1, SaveSystem.GetInt("Daily"));
        Assert.Equal(DateTime.Today.ToString("O"), SaveSystem.GetString("StartTime"));
        // The hat saved beforehand keeps its 9, while unset hats get their first-run defaults.
        Assert.Equal(new[] { 1, 9, 3, 1 }, new[] { 0, 1, 2, 17 }.Select(i => SaveSystem.GetInt("Hat" + i)));
        Assert.Equal(new[] { 73, 11, 2, 51, 40, 21 }, Enumerable.Range(0, 6).Select(i => PlayerPrefs.GetInt("inventory" + i)));
        Assert.Equal(1, QualitySettings.GetQualityLevel());
        Assert.Equal((640, 320), (Screen.width, Screen.height));
        // Because Disconnected is set, the panel is created; the second menu below must not make a
        // second copy.
        Assert.NotNull(GameObject.Find("Disconnected(Clone)"));
        Assert.Equal("MPlayer0(Clone)", m.CurrentCharacter.name);
        Assert.True(m.RewardAlert.activeSelf);
        Assert.True(m.InstagramAlert.activeSelf);
        Assert.True(m.transform.Find("Main").gameObject.activeSelf);

        m.ShowMenu("DailyReward");
        Assert.Equal("| Daily Reward |", m.MenuName.text);
        Assert.Equal(new[] { false, false, true }, new[] { "Main", "Shop", "DailyReward" }.Select(n => m.transform.Find(n).gameObject.activeSelf));
        Assert.False(m.RewardAlert.activeSelf);
        // Opening any other page, here Options, hides the current page and clears the Instagram
        // alert.
        m.ShowMenu("Options");
        Assert.False(m.InstagramAlert.activeSelf);
        Assert.False(m.transform.Find("DailyReward").gameObject.activeSelf);

        Activate(Menu());
        Assert.False(MenuScript.instatiate.RewardAlert.activeSelf);
        Assert.False(MenuScript.instatiate.InstagramAlert.activeSelf);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<Transform>(), t => t.name == "Disconnected(Clone)");
        NoErrors();
    }

    [Fact]
    public void DayCounter_CountsWholeDaysOnceAndRaisesTheAlertBelow12()
    {
        PlayerPrefs.SetInt("DailyRewardOpened", 0);
        SaveSystem.SetInt("Daily", 3);
        SaveSystem.SetInt("Share", 2);
        SaveSystem.SetString("StartTime", DateTime.Today.ToString("O"));
        Assert.False(Activate(Menu()).RewardAlert.activeSelf);
        Assert.Equal((3, 2), (SaveSystem.GetInt("Daily"), SaveSystem.GetInt("Share")));

        // Two days have passed, but Daily goes up by only one (3 to 4). Share is reset to 0 and
        // StartTime moves to today.
        SaveSystem.SetString("StartTime", DateTime.Today.AddDays(-2).ToString("O"));
        Assert.True(Activate(Menu()).RewardAlert.activeSelf);
        Assert.Equal((4, 0), (SaveSystem.GetInt("Daily"), SaveSystem.GetInt("Share")));
        Assert.Equal(DateTime.Today.ToString("O"), SaveSystem.GetString("StartTime"));

        PlayerPrefs.SetInt("DailyRewardOpened", 0);
        // Going from 11 to 12 days gives no alert, so the alert only shows while Daily is below
        // 12.
        SaveSystem.SetInt("Daily", 11);
        SaveSystem.SetString("StartTime", DateTime.Today.AddDays(-1).ToString("O"));
        Assert.False(Activate(Menu()).RewardAlert.activeSelf);
        Assert.Equal(12, SaveSystem.GetInt("Daily"));
        NoErrors();
    }

    [Fact]
    public void Shop_PreviewsSelectsAndBuysItems()
    {
        SaveSystem.SetInt("Money", 100);
        var items = ScriptableObject.CreateInstance<ClothItems>();
        items.ChainSawSprites = new[] { new Sprite(), new Sprite(), new Sprite() };
        // The three saws cost 0, 50 and 500 against 100 money, so saw 0 is owned, saw 1 can be
        // bought and saw 2 is too dear.
        items.ChainSawCost = new[] { 0, 50, 500 };
        items.ChainSawModels = new[] { Player.Prefab("Saw0"), Player.Prefab("Saw1"), Player.Prefab("Saw2") };
        var m = Menu();
        var show = Add<Animator>("ShowPos");
        Obj("Pos0", show.transform);
        Obj("Pos1", show.transform);
        Set(m, "ItemShowPos", show.transform);
        Set(m, "clothItems", items);
        var spawn = Add<SpawnClothItem>("List", m.transform.Find("Shop"));
        spawn.shopType = MenuScript.ShopType.ChainSaw;
        Set(spawn, "clothitems", items);
        var item = Add<ClothItem>("Item", spawn.transform);
        item.Selected = Obj("Selected", item.transform);
        item.Cost = Label("Cost", item.transform);
        item.image = Activate(Add<Image>("Image", item.transform));
        Set(spawn, "Item", item.gameObject);
        spawn.gameObject.SetActive(true);
        Activate(m);
        m.ShowMenu("Shop");
        Player.Step();
        // Two frames are stepped so the spawned item list is built before it is read.
        Player.Step();

        var list = spawn.GetComponentsInChildren<ClothItem>();
        Assert.Equal(3, list.Length);
        Assert.Equal(new[] { true, false, false }, list.Select(c => c.Selected.activeSelf));
        Assert.Equal(new[] { false, true, true }, list.Select(c => c.Cost.gameObject.activeSelf));
        Assert.Equal("500", list[2].Cost.text);
        Assert.False(m.CurrentCharacter.activeSelf);
        Assert.Equal("Saw0(Clone)", show.transform.GetChild(0).GetChild(0).name);

        // Tapping an item you can't afford previews it in the first show slot, replacing the old
        // model, and shows the not-enough note instead of Buy.
        list[2].Press();
        Player.Step();
        Assert.True(m.Donthaveenught.activeSelf);
        Assert.False(m.BuyButton.activeSelf);
        Assert.Equal("Saw2(Clone)", show.transform.GetChild(0).GetChild(0).name);
        Assert.Equal(1, show.transform.GetChild(0).childCount);

        list[1].Press();
        Assert.True(m.BuyButton.activeSelf);
        Assert.False(m.Donthaveenught.activeSelf);
        // With 40 money the 50 cost fails and nothing is saved; with 100 money the buy takes 50,
        // leaving 50, and selects the saw.
        SaveSystem.SetInt("Money", 40);
        Player.Press(m.BuyButton.GetComponent<Button>());
        Assert.True(m.Donthaveenught.activeSelf);
        Assert.False(SaveSystem.HasKey("ChainSav1"));
        SaveSystem.SetInt("Money", 100);
        Player.Press(m.BuyButton.GetComponent<Button>());
        Assert.Equal(50, Money);
        Assert.Equal(1, SaveSystem.GetInt("ChainS"));
        Assert.Equal(new[] { false, true, false }, list.Select(c => c.Selected.activeSelf));
        Assert.False(m.BuyButton.activeSelf);

        // Re-selecting an owned saw only changes the ChainS choice; money stays at 50.
        list[0].Press();
        Assert.Equal(0, SaveSystem.GetInt("ChainS"));
        list[1].Press();
        Assert.Equal(1, SaveSystem.GetInt("ChainS"));
        Assert.Equal(50, Money);

        m.HideShopItem();
        Assert.True(m.CurrentCharacter.activeSelf);
        Assert.False(show.gameObject.activeSelf);
        Player.AddResource("MPlayer2", Player.Prefab("MPlayer2"));
        // char2 is saved as owned, so selecting the 200-cost character costs nothing and switches
        // CurrentCharacter to MPlayer2.
        SaveSystem.SetInt("char2", 1);
        var character = CharacterEntry(2, 200, m.transform.Find("Shop"));
        Player.Step();
        character.Press();
        Assert.False(m.Donthaveenught.activeSelf);
        Assert.True(character.Selected.activeSelf);
        Assert.Equal((2, "MPlayer2(Clone)"), (SaveSystem.GetInt("Character"), m.CurrentCharacter.name));
        NoErrors();
    }

    static CharacterItem CharacterEntry(int id, int cost, Transform tab = null)
    {
        var ch = Add<CharacterItem>("Char" + id, tab);
        ch.Selected = Obj("Selected", ch.transform);
        ch.Cost = Label("Cost", ch.transform);
        ch.id = id;
        ch.cost = cost;
        return Activate(ch);
    }

    [Fact]
    public void MoneyAndXp_SavedRewardsArePaidOnceWithPopups()
    {
        SaveSystem.SetInt("Money", 20);
        // wam and wax are rewards waiting to be paid: 30 money and 150 XP.
        SaveSystem.SetInt("wam", 30);
        SaveSystem.SetInt("wax", 150);
        var panel = MoneyPanel();
        Activate(Menu());
        Player.Step();
        Assert.Equal("20", MoneyText.text);
        Assert.Equal("1", ((Text)Get(panel, "LevelText")).text);

        // The money is saved about a second after the menu opens, but the text stays at 20 until
        // the pop-up calls Destroyer.
        Player.Run(1.1f);
        Assert.Equal(50, Money);
        var pop = panel.GetComponentInChildren<AddmoneyAnim>();
        Assert.Equal("30", pop.GetComponent<Text>().text);
        Assert.Equal(Color.green, pop.GetComponent<Text>().color);
        Assert.Equal("20", MoneyText.text);
        pop.SendMessage("Destroyer");
        Player.Step();
        Assert.Equal("50", MoneyText.text);
        Assert.Null(panel.GetComponentInChildren<AddmoneyAnim>());

        Player.Run(1f);
        var pops = panel.GetComponentsInChildren<AnimDestroyer>();
        Assert.Equal(2, pops.Length);
        // 150 XP fills level 1 (100) with 50 left over, so the XP text reads 50/100. The level
        // text goes to 2 only when the level-up pop-up finishes.
        Assert.Equal("+150 XP", pops[0].GetComponentInChildren<Text>().text);
        pops[0].SendMessage("Destroyer");
        Assert.Equal(("50/100", "1"), (((Text)Get(panel, "XPText")).text, ((Text)Get(panel, "LevelText")).text));
        pops[1].SendMessage("Destroyer");
        Assert.Equal("2", ((Text)Get(panel, "LevelText")).text);
        // The waiting rewards are cleared once paid, so the second menu below pays nothing and
        // shows no pop-ups.
        Assert.Equal((0, 0), (SaveSystem.GetInt("wam"), SaveSystem.GetInt("wax")));

        Activate(Menu());
        Player.Run(2.5f);
        Assert.Equal(50, Money);
        Assert.Empty(panel.GetComponentsInChildren<AnimDestroyer>());
        // A negative amount shows the money pop-up in red.
        MoneyPanelScript.AddMoney(-5, 0);
        Player.Step();
        Assert.Equal(Color.red, panel.GetComponentInChildren<AddmoneyAnim>().GetComponent<Text>().color);
        NoErrors();
    }

    DailyItem Day(int id, int reward)
    {
        var d = Add<DailyItem>(id.ToString());
        Set(d, "id", id);
        Set(d, "Reward", reward);
        Set(d, "DayText", Label("Day", d.transform));
        Set(d, "reWardText", Label("Reward", d.transform));
        Set(d, "image", Activate(Add<Image>("Image", d.transform)));
        return Activate(d);
    }

    static Text DayText(DailyItem d) => (Text)Get(d, "DayText");

    [Fact]
    public void DailyReward_ReachableDayAsksForAVideoAndItsCallbackPays()
    {
        SaveSystem.SetInt("Daily", 6);
        SaveSystem.SetInt("DailyUsed1", 1);
        var days = new[] { Day(1, 10), Day(6, 60), Day(7, 70) };
        Player.Step();
        // Day text color shows state: gray for days already claimed (day 1 is used), green for the
        // current day 6, and white for days not yet reached.
        Assert.Equal(new[] { Color.gray, Color.green, Color.white }, days.Select(d => DayText(d).color));
        Assert.Equal("或   70", ((Text)Get(days[2], "reWardText")).text);

        days[0].Press();
        days[2].Press();
        Assert.Empty(Player.AndroidCalls);
        // Only the current unclaimed day asks for a video, passing its day number to the Android
        // bridge; no money is paid until the callback.
        days[1].Press();
        var call = Assert.Single(Player.AndroidCalls);
        Assert.Equal(("com.xiaomiad.ADManager", "ShowVideo", "6"), (call.Class, call.Method, (string)call.Args[0]));
        Assert.Equal(0, Money);

        // The video callback pays the day's reward, saves the DailyUsed key and grays the day, so
        // a second press makes no further call.
        days[1].SendMessage("Vediosucess", "6");
        Assert.Equal(60, Money);
        Assert.True(SaveSystem.HasKey("DailyUsed6"));
        Assert.Equal(Color.gray, DayText(days[1]).color);
        days[1].Press();
        Assert.Single(Player.AndroidCalls);
        NoErrors();
    }

    [Fact]
    public void Day7_UnlocksCharacter3InsteadOfMoney()
    {
        SaveSystem.SetInt("Daily", 7);
        Activate(Menu());
        var ch = CharacterEntry(3, 500);
        var day = Day(7, 70);
        Player.Step();
        Assert.True(ch.Cost.gameObject.activeSelf);

        day.Press();
        // Day 7 unlocks character 3 instead of paying its 70 money, and that character's cost
        // label hides.
        day.SendMessage("Vediosucess", "7");
        Assert.Equal(1, SaveSystem.GetInt("char3"));
        Assert.Equal(0, Money);
        Assert.False(ch.Cost.gameObject.activeSelf);
        NoErrors();
    }

    [Fact]
    public void Coupon_RightCodeInAnyCasePaysOnceWrongCodeShowsTheNote()
    {
        var prefab = Player.Prefab("CouponPanel");
        var p = prefab.AddComponent<CuponCodePanel>();
        Set(p, "inputField", Player.Prefab("Input", prefab.transform).AddComponent<InputField>());
        var bad = Player.Prefab("BadCode", prefab.transform);
        bad.SetActive(false);
        Set(p, "BadCode", bad);
        var code = Add<CuponCode>("Coupon");
        Set(code, "CouponPanel", prefab);
        Activate(code).Press();

        var panel = UnityEngine.Object.FindObjectOfType<CuponCodePanel>();
        var input = panel.GetComponentInChildren<InputField>();
        // The code check ignores case: "200MoneY" is accepted and pays 200, while "100money" only
        // shows the bad-code note.
        input.text = "100money";
        panel.Send();
        Assert.True(panel.transform.Find("BadCode").gameObject.activeSelf);
        Assert.Equal(0, Money);

        input.text = "200MoneY";
        panel.Send();
        Player.Step();
        Assert.Equal(200, Money);
        // A used coupon destroys both the panel and the coupon button, and a coupon button made
        // later destroys itself.
        Assert.True(code == null);
        Assert.True(panel == null);

        var again = Activate(Add<CuponCode>("Coupon"));
        Player.Step();
        Assert.True(again == null);
        NoErrors();
    }

    Share ShareButton(out SharePanel panel)
    {
        Player.AddResource("ShareImage", new Texture2D(2, 2));
        var share = Add<Share>("Share");
        share.gameObject.AddComponent<Button>();
        panel = Add<SharePanel>("SharePanel");
        Set(panel, "share", share);
        Set(share, "SharePanel", panel.gameObject);
        Set(share, "ShareText", "Play!");
        return Activate(share);
    }

    [Fact]
    public void Share_FirstShareOpensThePanelLaterSharesPay()
    {
        var share = ShareButton(out var panel);
        // The button is turned off while the share runs and turned back on about 2 s later.
        share.PressShare();
        Assert.False(share.GetComponent<Button>().interactable);
        Assert.Equal("Play! https://www.instagram.com/examplegame/", NatShare.Shared[0].Message);
        Assert.NotNull(NatShare.Shared[0].Image);
        Player.Run(2.1f);
        Assert.True(panel.gameObject.activeSelf);
        // The first share only counts (Share = 1) and opens the panel; later shares each pay 10.
        Assert.Equal((1, 0), (SaveSystem.GetInt("Share"), Money));
        Assert.True(share.GetComponent<Button>().interactable);

        panel.ShareAgain();
        Assert.False(panel.gameObject.activeSelf);
        Player.Run(2.1f);
        Assert.Equal((2, 10), (SaveSystem.GetInt("Share"), Money));
        Assert.Equal(NatShare.Shared[0].Message, NatShare.Shared[1].Message);
        Assert.False(panel.gameObject.activeSelf);
        NoErrors();
    }

    [Fact]
    public void ShareLimit_FourRewardedSharesRemoveTheButtonForGood()
    {
        // Starting at 3 shares, four more rewarded shares reach 7 and pay 4 × 10 = 40, after which
        // the button destroys itself, now and on every later load.
        SaveSystem.SetInt("Share", 3);
        var share = ShareButton(out _);
        for (int i = 0; i < 4; i++)
        {
            Assert.True(share != null);
            share.PressShare();
            Player.Run(2.1f);
        }
        Assert.True(share == null);
        Assert.Equal((7, 40), (SaveSystem.GetInt("Share"), Money));
        share = ShareButton(out _);
        Player.Step();
        Assert.True(share == null);
        NoErrors();
    }

    [Fact]
    public void Emotes_OneButtonPerEmotePlaysItAndRestoresTheController()
    {
        var emotes = ScriptableObject.CreateInstance<Emojitems>();
        emotes.names = new[] { "Wave", "Dance", "Laugh" };
        emotes.sprites = new[] { new Sprite(), new Sprite(), new Sprite() };
        Player.AddResource("E_Dance", Player.AnimClip("Dance", 2));
        Player.AddResource("E_Laugh", Player.AnimClip("Laugh", 2));
        var m = Menu();
        Set(m, "emojitems", emotes);
        Activate(m);
        var spawn = Add<SpawnEmojiItem>("Emotes");
        var item = Obj("Item", spawn.transform);
        Activate(Add<Image>("Icon", item.transform));
        var label = Obj("Label", item.transform);
        label.SetActive(true);
        Label("Name", label.transform);
        Set(spawn, "Item", item);
        Set(spawn, "emojitems", emotes);
        // startID 1 and len 2 make buttons for emotes 1 and 2 only (Dance and Laugh); they are
        // named from 1, and the template item is hidden.
        Set(spawn, "startID", 1);
        Set(spawn, "len", 2);
        Activate(spawn);
        item.SetActive(true);
        Player.Step();

        var buttons = Enumerable.Range(1, 2).Select(i => spawn.transform.GetChild(i)).ToArray();
        Assert.Equal(new[] { "1", "2" }, buttons.Select(b => b.name));
        Assert.Equal("Laugh", buttons[1].GetChild(1).GetChild(0).GetComponent<Text>().text);
        Assert.Same(emotes.sprites[2], buttons[1].GetChild(0).GetComponent<Image>().sprite);
        Assert.False(item.activeSelf);

        var anim = m.CurrentCharacter.GetComponent<Animator>();
        var real = anim.runtimeAnimatorController;
        // An emote swaps in a controller holding its clip. With the 2 s clips, the original
        // controller is expected back after the 1.5 s run that follows.
        spawn.PressButton(buttons[0].gameObject);
        Player.Run(1f);
        spawn.PressButton(buttons[1].gameObject);
        Player.Run(1f);
        Assert.NotEmpty(anim.runtimeAnimatorController.animationClips);
        Assert.True(anim.GetCurrentAnimatorStateInfo(0).IsName("Emoji"));
        Assert.NotSame(real, anim.runtimeAnimatorController);
        Player.Run(1.5f);
        Assert.Same(real, anim.runtimeAnimatorController);
        NoErrors();
    }

    [Fact]
    public void WeaponsList_ListsWeaponsWithPrefabsAndEquipsIntoTheChosenSlot()
    {
        var w = ScriptableObject.CreateInstance<WeaponItems>();
        w.ItemBgs = Enumerable.Range(0, 6).Select(_ => new Sprite()).ToArray();
        w.Items = new[]
        {
            new Item { prefab = Player.Prefab("Gun"), rarity = "Rare", replacedName = "Gun", damage = 30 },
            new Item { rarity = "Common", replacedName = "Wood" },
            new Item { prefab = Player.Prefab("Saw"), rarity = "Legendary", replacedName = "Saw", damage = 90 },
        };
        Player.AddResource("WeaponItems", w);
        // The cached static WeaponItems is cleared so the asset added to Resources above is
        // loaded.
        typeof(MenuItemG).GetField("weaponItems", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        MenuItemG Slot(string name, Transform parent, bool select)
        {
            var s = Add<MenuItemG>(name, parent);
            s.SelectItem = select;
            s.ItemImage = s.itembg = Activate(Add<Image>("Bg", s.transform));
            s.itemsprite = Activate(Add<Image>("Icon", s.transform));
            s.ButtonText = Label("Name", s.transform);
            s.ButtonText2 = Label("Rarity", s.transform);
            s.ButtonText3 = Label("Damage", s.transform);
            return s;
        }
        // inventory −1 means an empty slot, shown with the empty label; inventory1 = 0 holds the
        // Gun.
        PlayerPrefs.SetInt("inventory0", -1);
        PlayerPrefs.SetInt("inventory1", 0);
        var slots = new[] { Slot("Slot0", null, false), Slot("Slot1", null, false) };
        slots[1].index = 1;
        Array.ForEach(slots, s => Activate(s));
        var details = Add<WeaponDetails>("Details");
        Set(details, "panel", Obj("Panel"));
        Set(details, "item", Activate(Slot("Shown", null, true)));
        Set(details, "equipButton", Obj("Equip"));
        Activate(details);
        var list = Add<SpawnWeaponItem>("List");
        list.Item = Slot("Item", list.transform, true).gameObject;
        list.Item.SetActive(true);
        Activate(list);
        Player.Step();
        Player.Step();

        Assert.Equal(new[] { "空", "Gun" }, slots.Select(s => s.ButtonText.text));
        var entries = list.GetComponentsInChildren<MenuItemG>();
        Assert.Equal(new[] { "空", "Gun", "Saw" }, entries.Select(e => e.ButtonText.text));
        // Legendary rarity is shown as "Gold" with its damage line, and the Rare item uses
        // background sprite 3.
        Assert.Equal(("Gold", "伤害: 90"), (entries[2].ButtonText2.text, entries[2].ButtonText3.text));
        Assert.Same(w.ItemBgs[3], entries[1].itembg.sprite);
        Assert.False(entries[0].itemsprite.gameObject.activeSelf);

        // ChangeItem(1) sets the target slot, so equipping the Saw (item 2) writes inventory1 and
        // refreshes the slot labels.
        Activate(Menu()).ChangeItem(1);
        entries[2].Select();
        Assert.True(((GameObject)Get(details, "panel")).activeSelf);
        Assert.Equal("Saw", ((MenuItemG)Get(details, "item")).ButtonText.text);
        details.Equip();
        Assert.Equal(2, PlayerPrefs.GetInt("inventory1"));
        Assert.Equal(new[] { "空", "Saw" }, slots.Select(s => s.ButtonText.text));
        Assert.False(((GameObject)Get(details, "panel")).activeSelf);
        NoErrors();
    }

    [Fact]
    public void Settings_TogglesTapModeTutorialsRoomNameRotationClickAndVersion()
    {
        var toggle = Add<ToggleGui>("Aim");
        toggle.text = Label("T", toggle.transform);
        toggle.Title = "Aim";
        toggle.PlayerPrefname = "aim";
        var events = "";
        foreach (var e in new[] { "OnEvent", "OffEvent" })
        {
            var ev = new UnityEngine.Events.UnityEvent();
            ev.AddListener(() => events += e);
            Set(toggle, e, ev);
        }
        Activate(toggle);
        Player.Step();
        Assert.Equal("Aim: 开", toggle.text.text);
        toggle.Toggle();
        // The toggle starts on. Each toggle saves 0 or 1, updates ThirdPersonInput.onAim and fires
        // the Off or On event, so the events run Off then On.
        Assert.Equal(("Aim: 关", 0, false), (toggle.text.text, SaveSystem.GetInt("aim"), ThirdPersonInput.onAim));
        toggle.Toggle();
        Assert.Equal(("Aim: 开", 1, true), (toggle.text.text, SaveSystem.GetInt("aim"), ThirdPersonInput.onAim));
        Assert.Equal("OffEventOnEvent", events);

        Activate(Add<InputSettings>("Input"));
        var ask = Activate(Add<AskTapMode>("Ask"));
        var tut = Add<controlTutorial>("ControlTutorial");
        // Answering the tap-mode question saves TapMode 0 and AskedTapMode 1 and destroys the
        // question. The control tutorial stays only while TapMode is 0.
        ask.SetTapMode(false);
        Activate(tut);
        Player.Step();
        Assert.True(ask == null);
        Assert.Equal((0, 1), (PlayerPrefs.GetInt("TapMode"), PlayerPrefs.GetInt("AskedTapMode")));
        Assert.True(tut.gameObject.activeSelf);
        PlayerPrefs.SetInt("TapMode", 1);
        tut.gameObject.SetActive(false);
        tut.gameObject.SetActive(true);
        Player.Step();
        Assert.True(tut == null);

        PlayerPrefs.SetInt("Mode", 2);
        var hint = Add<Tutorial>("Hint");
        hint.gameObject.AddComponent<Text>();
        // The hint text is picked by the Mode value: mode 2 shows "Fly!", and mode 1's empty text
        // makes the hint destroy itself.
        hint.TutorialTexts = new[] { "a", "", "Fly!" };
        Activate(hint);
        Player.Step();
        PlayerPrefs.SetInt("Mode", 1);
        var none = Add<Tutorial>("None");
        none.TutorialTexts = hint.TutorialTexts;
        Activate(none);
        Player.Step();
        Assert.Equal("Fly!", hint.GetComponent<Text>().text);
        Assert.True(none == null);

        var room = Add<RoomName>("Room");
        var field = room.gameObject.AddComponent<InputField>();
        Activate(room);
        Player.Step();
        // With no saved room name, a name of the form Room1 to Room9999 is made up; Change saves
        // whatever is typed.
        Assert.Matches("^Room[1-9][0-9]{0,3}$", field.text);
        field.text = "Mine";
        room.Change();
        Assert.Equal("Mine", PlayerPrefs.GetString("RoomName"));

        var m = Activate(Menu());
        var rot = Activate(Add<RotateCharacter>("Drag"));
        var click = Add<ClickHelper>("Click");
        click.gameObject.AddComponent<AudioSource>();
        Activate(click);
        var btn = Btn("Any");
        btn.gameObject.AddComponent<ClickSound>();
        var version = Label("Version");
        version.gameObject.AddComponent<ShowVersion>();
        Player.Step();
        m.addRotation = 0;
        rot.OnDrag(new PointerEventData { delta = new Vector2(10, 0) });
        // A 10-pixel horizontal drag changes addRotation by −3, so the factor is −0.3 per pixel.
        Assert.Equal(-3f, m.addRotation, 3);
        Player.Press(btn);
        Assert.True(click.GetComponent<AudioSource>().isPlaying);
        Assert.Equal("Ver " + Application.version, version.text);
        NoErrors();
    }

    [Fact]
    public void SavedMaps_ListsUntilTheFirstGapAndLoadsNewOrListedMaps()
    {
        // Maps are saved at slots 0, 1 and 3; the list stops at the gap at slot 2, so only two
        // rows appear.
        foreach (var i in new[] { 0, 1, 3 })
        {
            PlayerPrefs.SetString("MapName" + i, "Map" + i);
            PlayerPrefs.SetString("MapDate" + i, "Day" + i);
        }
        InputField name = null;
        LoadMap Maps()
        {
            var load = Add<LoadMap>("LoadMap");
            var content = Obj("Content", load.transform);
            content.SetActive(true);
            var row = Add<MapButton>("Row", content.transform);
            Label("Name", row.transform);
            Label("Date", row.transform);
            row.gameObject.SetActive(true);
            Set(load, "Content", content.transform);
            Set(load, "Mapname", name = Activate(Add<InputField>("MapName", load.transform)));
            return Activate(load);
        }
        var load = Maps();
        Player.Step();
        var rows = load.GetComponentsInChildren<MapButton>();
        Assert.Equal(new[] { "Map0", "Map1" }, rows.Select(r => r.transform.GetChild(0).GetComponent<Text>().text));
        Assert.Equal(("Day1", 1), (rows[1].transform.GetChild(1).GetComponent<Text>().text, rows[1].id));

        rows[1].Press();
        Player.Step();
        // Loading a listed map opens the Western scene offline with CurrentMap set to that row's
        // id.
        Assert.Equal(("Western", 1, true), (SceneManager.GetActiveScene().name, PlayerPrefs.GetInt("CurrentMap"), PhotonNetwork.offlineMode));

        load = Maps();
        Player.Step();
        name.text = "Castle";
        // A new map name goes into the first free slot, 2, and opens the Loading scene.
        load.PressStart();
        Player.Step();
        Assert.Equal(("Castle", 2), (PlayerPrefs.GetString("MapName2"), PlayerPrefs.GetInt("CurrentMap")));
        Assert.Equal("Loading", SceneManager.GetActiveScene().name);
        load = Maps();
        load.PressBack();
        Player.Step();
        Assert.True(load == null);
        NoErrors();
    }

    [Fact]
    public void AdsAndLinks_RewardsPayFiveAndLinksGoToTheBridge()
    {
        Player.RegisterScene("Menu", () => Activate(Add<AdScript>("Ads")));
        SceneManager.LoadScene("Menu");
        Player.Run(0.05f);
        AdScript.instantitate.ShowInterstitial();
        // Showing an interstitial makes one banner, which can be hidden and shown again.
        var banner = Assert.Single(BannerView.StandInViews);
        AdScript.DestroyBanner();
        Assert.True(banner.StandInHidden);
        AdScript.ShowBanner();
        Assert.False(banner.StandInHidden);
        // With noads saved, ShowBanner keeps the banner hidden. Loading the menu again must not
        // make a second banner.
        SaveSystem.SetInt("noads", 1);
        AdScript.DestroyBanner();
        AdScript.ShowBanner();
        Assert.True(banner.StandInHidden);
        SceneManager.LoadScene("Menu");
        Player.Run(0.05f);
        Assert.Single(BannerView.StandInViews);
        // A reward of 50 from the video ad is expected to add 5 money.
        RewardBasedVideoAd.Instance.StandInReward(50);
        Assert.Equal(5, Money);
        AdScript.instantitate.ShowRewardVideo();

        var video = Activate(Add<RewardVideo>("Video"));
        video.ShowRewardedAd();
        // Finish reports false while no ad is ready. A skipped ad pays nothing; a finished one
        // pays another 5, for 10 in all.
        Assert.False(Advertisement.StandInFinish(ShowResult.Finished));
        Advertisement.StandInReady = true;
        video.ShowRewardedAd();
        Advertisement.StandInFinish(ShowResult.Skipped);
        Assert.Equal(5, Money);
        video.ShowRewardedAd();
        Advertisement.StandInFinish(ShowResult.Finished);
        Assert.Equal(10, Money);

        video.PressVideo();
        Activate(Add<PrivacyPolicy>("Privacy")).Press();
        Assert.Equal(new[] { "ShowVideo", "ShowYinSi" }, Player.AndroidCalls.Select(c => c.Method));
        Assert.Equal("RedioWard", Player.AndroidCalls[0].Args[0]);

        // Binding to port 0 gets a free port from the OS. It is freed at once so the HttpListener
        // below can use it, though another process could take it in between.
        var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        probe.Start();
        int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        using var server = new System.Net.HttpListener();
        server.Prefixes.Add("http://localhost:" + port + "/");
        server.Start();
        server.GetContextAsync().ContinueWith(t =>
        {
            // The reply splits on "!'": the first piece is the pop-up text and the second is the
            // link that OpenLink opens.
            var body = System.Text.Encoding.UTF8.GetBytes("Sale today!'https://shop.example/!'");
            t.Result.Response.OutputStream.Write(body, 0, body.Length);
            t.Result.Response.Close();
        });
        var tiny = Add<TinyMessage>("Tiny");
        tiny.url2 = "http://localhost:" + port + "/";
        tiny.PupUp = Obj("PopUp");
        tiny.PupUp.SetActive(true);
        tiny.PupUpBG = Obj("Back").AddComponent<RectTransform>();
        tiny.PupUpText = Label("Message");
        Activate(tiny);
        // The fetch finishes on another thread, so this waits up to 300 × 10 ms = 3 s, stepping
        // frames until the text arrives.
        for (int i = 0; i < 300 && string.IsNullOrEmpty(tiny.PupUpText.text); i++)
        {
            System.Threading.Thread.Sleep(10);
            Player.Step();
        }
        Assert.Equal("Sale today", tiny.PupUpText.text);
        Assert.Equal(1, SaveSystem.GetInt("Instagarmsecond"));
        // Opening the link sends the parsed URL out and closes the pop-up.
        tiny.OpenLink();
        Assert.Equal(new[] { "https://shop.example/" }, Player.OpenedUrls);
        Assert.False(tiny.PupUp.activeSelf);
        NoErrors();
    }
}
