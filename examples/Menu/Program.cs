// The start: does the engine's part for the menu scene (its objects, components and references, as the
// scene file would hold them), runs frames, presses "next mode" and prints what the screen shows.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;

/// <summary>
/// Builds the menu scene in code and then prints the texts that its components wrote.
/// </summary>
static class Program
{
    static MainScript main;
    static Text money;

    static void Main()
    {
        Player.AddResource("MPlayer0", MakeCharacterPrefab());
        Player.RegisterScene("Menu", BuildMenuScene);
        Player.SetBuildScenes("Menu", "Lobby", "Loading", "Western");
        SceneManager.LoadScene("Menu");
        // main and money are set only inside BuildMenuScene, so the reads below rely on that
        // builder having run during the load above.
        Player.Run(3f);

        Console.WriteLine("Mode:    " + main.GameModeText.text);
        Console.WriteLine("Record:  " + main.RecordText.text);
        // GameObject.Find looks up by name, and the "Next" button was given main.NextSelectMode as
        // its listener in BuildMenuScene.
        Player.Press(Find<Button>("Next"));
        Player.Step();
        Console.WriteLine("Next mode pressed");
        Console.WriteLine("Mode:    " + main.GameModeText.text);
        Console.WriteLine("Start:   " + (main.StartBtn.interactable ? "enabled" : "disabled"));
        Console.WriteLine("Money:   " + money.text);
        Console.WriteLine("Menu:    " + Find<MenuScript>("Menu").MenuName.text);
        // An empty or missing "PlayFabId" counts as not signed in.
        var id = PlayerPrefs.GetString("PlayFabId");
        Console.WriteLine("Sign-in: " + (string.IsNullOrEmpty(id) ? "not signed in" : "signed in as " + id));
        // Prints the message of each entry collected in Player.Exceptions.
        foreach (var e in Player.Exceptions)
        {
            Console.WriteLine("Error:   " + e.Message);
        }
    }

    static GameObject MakeCharacterPrefab()
    {
        var prefab = Player.Prefab("MPlayer0");
        prefab.AddComponent<Animator>();
        return prefab;
    }

    static void BuildMenuScene()
    {
        var canvas = new GameObject("Canvas");
        // Components added under an inactive object do not run Awake or OnEnable until it is
        // activated, so every reference is set before any of the menu scripts starts.
        canvas.SetActive(false);

        var modes = Child("Modes", canvas);
        main = modes.AddComponent<MainScript>();
        main.GameModeText = Child("ModeText", modes).AddComponent<Text>();
        main.RecordText = Child("RecordText", modes).AddComponent<Text>();
        main.StartBtn = Child("Start", modes).AddComponent<Button>();
        // Twelve entries, each an array holding one child object.
        main.ModeElements = new MainScript.Elements[12];
        for (int i = 0; i < main.ModeElements.Length; i++)
        {
            main.ModeElements[i] = new MainScript.Elements { e = new[] { Child("ModeImage" + i, modes) } };
        }
        Child("Next", modes).AddComponent<Button>().onClick.AddListener(main.NextSelectMode);
        Child("Prev", modes).AddComponent<Button>().onClick.AddListener(main.PrevSelectMode);

        var panel = Child("MoneyPanel", canvas);
        panel.AddComponent<MoneyPanelScript>();
        money = Child("Money", panel).AddComponent<Text>();
        // Set writes these fields through reflection, so they can be private, and each name must
        // match an existing field.
        Set(panel.GetComponent<MoneyPanelScript>(), "MoneyText", money);
        Set(panel.GetComponent<MoneyPanelScript>(), "XPText", Child("XP", panel).AddComponent<Text>());
        Set(panel.GetComponent<MoneyPanelScript>(), "LevelText", Child("Level", panel).AddComponent<Text>());

        var menuObject = Child("Menu", canvas);
        var menu = menuObject.AddComponent<MenuScript>();
        foreach (var name in new[] { "Main", "Shop", "DailyReward", "Options", "GetMore" })
        {
            Child(name, menuObject);
        }
        // The title and the alert objects are children of the canvas, not of the Menu object.
        menu.MenuName = Child("Title", canvas).AddComponent<Text>();
        menu.InstagramAlert = Child("InstagramAlert", canvas);
        menu.RewardAlert = Child("RewardAlert", canvas);
        menu.FriendAlert = Child("FriendAlert", canvas);
        menu.BuyButton = Child("Buy", canvas);
        menu.Donthaveenught = Child("NotEnough", canvas);
        Set(menu, "logo", Child("Logo", canvas));

        var playFab = new GameObject("PlayFab");
        playFab.SetActive(false);
        // syncRecords is set to an empty array while the object is still inactive, so the manager
        // finds it set when it wakes.
        playFab.AddComponent<PlayFabManager>().syncRecords = new PlayFabManager.SyncRecord[0];

        // Activating the roots runs the deferred Awake and OnEnable calls, the canvas's before
        // PlayFab's.
        canvas.SetActive(true);
        playFab.SetActive(true);
    }

    static GameObject Child(string name, GameObject parent)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go;
    }

    /// <summary>
    /// Looks up public and private instance fields. If no field has that name, GetField returns
    /// null and SetValue throws NullReferenceException.
    /// </summary>
    static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }

    /// <summary>
    /// GameObject.Find matches only active objects and returns the first object with that name, and
    /// the component lookup then runs on it.
    /// </summary>
    static T Find<T>(string name) where T : Component
    {
        return GameObject.Find(name).GetComponent<T>();
    }
}
