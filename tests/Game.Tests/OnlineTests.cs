/*
 * Xunit tests drive the game's online scripts inside a HostTest host: PlayFab sign-in, statistics
 * and friends, the Photon lobby and room screen, chat, the lobby player and scene loading.
 * PlayFabStandIn and PhotonNetwork.StandInServer are seeded with accounts, rooms, players and
 * offline or unreachable states before the scripts start. The builders at the top add a component,
 * wire its fields with Set and then Activate it. Some builders also run the host for a while so
 * that start-up requests finish before the caller asserts. Each test ends with NoErrors, so an
 * error logged anywhere during the run fails it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CoverShooter;
using PlayFab;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class OnlineTests : HostTest
{
    /// <summary>
    /// The host runs for 0.2 seconds so that login and the upload of the given sync records finish
    /// before the caller reads accounts or prefs. Calling it a second time still leaves a single
    /// PlayFabManager, as the sign-in test checks.
    /// </summary>
    static PlayFabManager SignIn(params PlayFabManager.SyncRecord[] records)
    {
        var pfm = Add<PlayFabManager>("PlayFab");
        pfm.syncRecords = records;
        Activate(pfm);
        Player.Run(0.2f);
        return pfm;
    }

    static MenuScript Menu()
    {
        // The MPlayer0 resource is registered before the menu is added, so the menu can find it
        // once it is activated.
        Player.AddResource("MPlayer0", Player.Prefab("MPlayer0"));
        var menu = Add<MenuScript>("Menu");
        menu.OnFirst = false;
        menu.InstagramAlert = Obj("Insta");
        menu.RewardAlert = Obj("Reward");
        menu.FriendAlert = Obj("Friends");
        menu.Donthaveenught = Obj("Poor");
        // Tests find the Disconnected prefab's instance by its "(Clone)" name after a dropped
        // connection.
        Set(menu, "DisconnectedPanel", Player.Prefab("Disconnected"));
        return Activate(menu);
    }

    /// <summary>
    /// Tests read the window and the message label back through ObjectOf and TextOf to check which
    /// errors reached the user.
    /// </summary>
    static ErrorPopUp Popup()
    {
        var popup = Add<ErrorPopUp>("ErrorPopUp");
        Set(popup, "popup", Obj("Window"));
        Set(popup, "message", Label("Message"));
        return Activate(popup);
    }

    /// <summary>
    /// The cast throws if the named field holds something other than a Text.
    /// </summary>
    static Text TextOf(object owner, string field) => (Text)Get(owner, field);

    static GameObject ObjectOf(object owner, string field) => (GameObject)Get(owner, field);

    static string Scene() => SceneManager.GetActiveScene().name;

    static CreateRoom Lobby(bool auto = true)
    {
        // LobbyNetwork.AutoConnect is static and is set before the component exists. With true the
        // run below connects and joins or creates a room. With false, as in the hidden-room test,
        // no room is joined.
        LobbyNetwork.AutoConnect = auto;
        var create = Add<CreateRoom>("Lobby");
        create.gameObject.AddComponent<LobbyNetwork>();
        Set(create, "_roomName", Label("RoomName"));
        create.connection = Obj("Connecting");
        // The connecting object starts active so that a failure test can see it being hidden.
        create.connection.SetActive(true);
        create.Failed = Add<Text>("Failed");
        Activate(create);
        // The 0.2 second run covers connecting and the automatic join, so PhotonNetwork.room is
        // ready on return.
        Player.Run(0.2f);
        return create;
    }

    // The Lobby scene's room screen, inactive until a join, and its player list beside it.
    static CurrentRoomCanvas RoomScreen()
    {
        var screen = Add<CurrentRoomCanvas>("Room");
        Set(screen, "playerHeader", Label("Header"));
        var list = Add<PlayerLayoutGroup>("Players");
        var row = Player.Prefab("Row");
        row.AddComponent<Text>();
        Set(list, "roomScreen", screen.gameObject);
        Set(list, "playerRow", row);
        // The player list is activated before its transform is handed to the screen; the room test
        // later reads the rows under that transform.
        Set(screen, "TransformPLG", Activate(list).transform);
        var start = Btn("Start");
        // The Start button calls OnClickStartSync. The hidden-room test presses it, and the room
        // test checks that it is not interactable.
        start.onClick.AddListener(screen.OnClickStartSync);
        screen.StartText = Label("StartText", start.transform);
        screen.StartText2 = Label("StartText2");
        Set(screen, "TipText", Label("Tip"));
        Set(screen, "Tip", "Invite friends");
        Set(screen, "GameTimeText", Add<Text>("GameTime"));
        var setTime = Obj("SetTime");
        // The minutes field under SetTime is active, so the hidden-room test can check that the
        // master can edit it.
        Add<InputField>("Minutes", setTime.transform).gameObject.SetActive(true);
        Set(screen, "SetGameTime", setTime);
        screen.RoomName = Label("RoomName");
        screen.StartIsAvailable = Obj("StartAvailable");
        return screen;
    }

    static DiffButton Diff(int id, int cost)
    {
        var button = Add<DiffButton>("Diff" + id);
        // Cost 0 leaves the button unlocked, as the easy button's hidden lock shows. A cost above
        // the player's money keeps the lock.
        Set(button, "id", id);
        Set(button, "cost", cost);
        Set(button, "CostImage", Label("Cost").gameObject);
        Set(button, "LockImage", Obj("Lock"));
        Set(button, "yourRecord", Label("Record"));
        Set(button, "onlineWeek", Label("Week"));
        return Activate(button);
    }

    [Fact]
    public void ZombieDifficulty_ShowsLocksBuysAndStarts()
    {
        // Only one weekly statistic is seeded. The mid button therefore shows "--" while the easy
        // button shows 42.
        PlayFabStandIn.AddAccount("Ann", new Dictionary<string, int> { ["infection weekly0"] = 42 });
        // Mode 11 selects the difficulty flow. Money of 150 sits between the costs 100 and 500, so
        // one purchase succeeds and one fails.
        SaveSystem.SetInt("infectonR1", 17);
        SaveSystem.SetInt("Money", 150);
        PlayerPrefs.SetInt("Mode", 11);
        LobbyNetwork.AutoConnect = true;
        var menu = Menu();
        SignIn();
        var easy = Diff(1, 0);
        var mid = Diff(2, 100);
        var hard = Diff(3, 500);
        Player.Run(0.2f);

        Assert.False(ObjectOf(easy, "LockImage").activeSelf);
        Assert.True(ObjectOf(hard, "LockImage").activeSelf);
        Assert.Equal("500", ObjectOf(hard, "CostImage").GetComponent<Text>().text);
        Assert.Contains("17", TextOf(easy, "yourRecord").text);
        // Only the end of the weekly text is checked; the part before the newline is left free.
        Assert.EndsWith("\n42 只", TextOf(easy, "onlineWeek").text);
        Assert.Equal("--", TextOf(mid, "onlineWeek").text);

        // 500 exceeds 150, so the not-enough-money object shows and the lock stays on. The 100
        // purchase then leaves 150 - 100 = 50.
        hard.Press();
        Assert.True(menu.Donthaveenught.activeSelf);
        Assert.True(ObjectOf(hard, "LockImage").activeSelf);
        mid.Press();
        Assert.False(menu.Donthaveenught.activeSelf);
        Assert.False(ObjectOf(mid, "LockImage").activeSelf);
        Assert.Equal(50, MoneyPanelScript.GetMoney());
        // A second press on an unlocked button starts the game. It loads Lobby, stores difficulty
        // 2 and turns off automatic connection.
        mid.Press();
        Player.Step();
        Assert.Equal("Lobby", Scene());
        Assert.Equal(2, PlayerPrefs.GetInt("biDifficult"));
        Assert.False(LobbyNetwork.AutoConnect);

        // With Mode 10 and PlayFab offline, the weekly figure still reads 42 and the press goes to
        // Loading with Photon in offline mode.
        PlayerPrefs.SetInt("Mode", 10);
        PlayFabStandIn.Offline = true;
        easy = Diff(1, 0);
        Player.Run(0.2f);
        Assert.EndsWith("\n42 只", TextOf(easy, "onlineWeek").text);
        easy.Press();
        Player.Step();
        Assert.Equal("Loading", Scene());
        Assert.True(PhotonNetwork.offlineMode);
        NoErrors();
    }

    [Fact]
    public void Leaderboard_ShowsRowsThenTheEmptyAndFailureNotes()
    {
        PlayFabStandIn.AddAccount("Ann", new Dictionary<string, int> { ["online weekly"] = 30 });
        // The account without a display name scores 50, so it ranks first and is listed as
        // "Player" plus digits.
        PlayFabStandIn.AddAccount(null, new Dictionary<string, int> { ["online weekly"] = 50 });
        var popup = Popup();
        SignIn();
        var board = Add<LeaderSpawn>("Board");
        board.Names = new[] { "online weekly", "online kills" };
        board.item = Obj("Rows");
        board.item.AddComponent<RectTransform>();
        var columns = new[] { "Rank", "Score", "Name" }.Select(n => Label(n, board.item.transform)).ToArray();
        board.Loading = Obj("Loading");
        var note = Label("Note", board.Loading.transform);
        var tabs = new[] { Add<Outline>("Tab0"), Add<Outline>("Tab1") };
        Set(board, "Buttons", tabs.Select(t => t.gameObject).ToArray());
        Activate(board);
        // After one frame the loading note shows. Results replace it only after the following 0.1
        // second run.
        Player.Step();
        Assert.Equal("加载中...", note.text);
        Player.Run(0.1f);

        Assert.False(board.Loading.activeSelf);
        Assert.True(board.item.activeSelf);
        Assert.Matches(@"^1 Player \d+\n2 Ann\n$", columns[0].text);
        Assert.Equal("50\n30\n", columns[1].text);
        // The name column holds an underscore per row, while the rank column carries the names.
        Assert.Equal("_\n_\n", columns[2].text);
        Assert.True(tabs[0].enabled);

        // Tab 1 is "online kills", which no account has, so the empty-data note shows and the
        // outline moves to that tab.
        board.SetState(1);
        Player.Run(0.1f);
        Assert.Equal("No data available!", note.text);
        Assert.True(tabs[1].enabled && !tabs[0].enabled);

        // Going offline before reloading tab 0 gives the failure note and also raises the error
        // popup with the host error.
        PlayFabStandIn.Offline = true;
        board.SetState(0);
        Player.Run(0.1f);
        Assert.Equal("Upps.. Failed to load!", note.text);
        Assert.Equal("Cannot resolve destination host\nPlease check your internet connection!", TextOf(popup, "message").text);
        Assert.True(ObjectOf(popup, "popup").activeSelf);
        NoErrors();
    }

    [Fact]
    public void SignIn_PushesTheNameRaisesTheFriendAlertAndUploadsRecords()
    {
        // The name Bob is taken by another account, so signing in with the preferred name Bob ends
        // with Bob plus two digits from 10 to 99.
        PlayFabStandIn.AddAccount("Bob");
        // This account is bound to the host's device id, so sign-in logs into it; the PlayFabId
        // pref proves that.
        var me = PlayFabStandIn.AddAccount("Old", null, Player.DeviceUniqueIdentifier);
        // A pending friend entry in user data raises the menu's friend alert and is copied to the
        // stored_friend pref.
        PlayFabStandIn.SetUserData(me, "friend", "X:requester");
        // "wins" is summed and "best" keeps the maximum, so the two record uploads can be told
        // apart.
        PlayFabStandIn.SetAggregation("wins", "Sum");
        PlayFabStandIn.SetAggregation("best", "Max");
        PlayerPrefs.SetString("yourname", "Bob");
        SaveSystem.SetInt("offlinerecord", 5);
        var menu = Menu();
        var popup = Popup();
        var field = Add<InputFieldName>("Name");
        var input = field.gameObject.AddComponent<InputField>();
        Activate(field);
        var record = new PlayFabManager.SyncRecord { Name = "offlinerecord", SumRecords = new[] { "wins" }, MaximumRecords = new[] { "best" } };
        SignIn(record);
        Player.Run(0.2f);

        Assert.Equal(me, PlayerPrefs.GetString("PlayFabId"));
        var name = PlayFabStandIn.GetDisplayName(me);
        Assert.Matches("^Bob[1-9][0-9]$", name);
        Assert.Equal(name, input.text);
        Assert.True(menu.FriendAlert.activeSelf);
        Assert.Equal("X:requester", PlayerPrefs.GetString("stored_friend"));
        Assert.Equal(5, PlayFabStandIn.GetStatistics(me)["wins"]);
        Assert.Equal(5, PlayFabStandIn.GetStatistics(me)["best"]);

        // After raising the record from 5 to 8 and signing in again, "wins" reads 8, not 5 + 8 =
        // 13. "best" reads 8 as well, and sync_offlinerecord holds the last value sent.
        SaveSystem.SetInt("offlinerecord", 8);
        SignIn(record);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<PlayFabManager>());
        Assert.Equal(8, PlayFabStandIn.GetStatistics(me)["wins"]);
        Assert.Equal(8, PlayFabStandIn.GetStatistics(me)["best"]);
        Assert.Equal(8, PlayerPrefs.GetInt("sync_offlinerecord"));

        // A two-letter name is rejected locally: the display name stays as it was and the popup
        // shows the length message.
        field.ChangeName("Al");
        Player.Run(0.2f);
        Assert.Equal(name, PlayFabStandIn.GetDisplayName(me));
        Assert.Equal("必须在3到15个字符之间", TextOf(popup, "message").text);
        NoErrors();
    }

    [Fact]
    public void RequestsBeforeSignInFailWithItOrRunAfterIt()
    {
        PlayFabStandIn.AddAccount("Top", new Dictionary<string, int> { ["kills"] = 9 });
        // While offline, login fails, so both requests made before sign-in call their error
        // handlers and fails reaches 2.
        PlayFabStandIn.Offline = true;
        var pfm = Add<PlayFabManager>("PlayFab");
        pfm.syncRecords = new PlayFabManager.SyncRecord[0];
        Activate(pfm);
        int fails = 0, named = 0, listed = 0;
        pfm.UpdateDisplayName("Zed", r => named++, e => fails++);
        pfm.GetPlayerLeaderboard("kills", PlayFabManager.Mode.OnlyFirst, () => listed++, e => fails++);
        Player.Run(0.2f);
        Assert.Equal(2, fails);

        PlayFabStandIn.Offline = false;
        // These requests go out while login is still pending and complete once the run signs in.
        // Each success counts once, and fails stays at 2.
        pfm.GetPlayerLeaderboard("kills", PlayFabManager.Mode.OnlyFirst, () => listed++);
        pfm.UpdateDisplayName("Zed", r => named++);
        Player.Run(0.2f);
        Assert.Equal(1, listed);
        Assert.Equal(1, named);
        Assert.Equal(2, fails);
        // OnlyFirst fills currentTop1LB with the top entry, Top's 9 kills.
        Assert.Equal(9, pfm.currentTop1LB[0].StatValue);
        Assert.Equal("Zed", PlayFabStandIn.GetDisplayName(PlayFabStandIn.LoggedInPlayFabId));
        NoErrors();
    }

    [Fact]
    public void Friends_AddAcceptAndRemoveThroughTheCloudScripts()
    {
        PlayFabStandIn.AddAccount("Alice", null, "alice-phone");
        PlayerPrefs.SetString("yourname", "Meg");
        var menu = Menu();
        var pfm = SignIn();
        var me = PlayFabStandIn.LoggedInPlayFabId;
        var log = new List<string>();
        // Each request is followed by a 0.1 second run, so its callback is logged before the next
        // request starts.
        void Call(Action<Action, Action<PlayFabError>> request)
        {
            request(() => log.Add("ok"), e => log.Add(e.ErrorMessage));
            Player.Run(0.1f);
        }
        string Friends()
        {
            string shown = null;
            pfm.GetFriends(r => shown = string.Join(",", r.Friends.Select(f => f.TitleDisplayName + ":" + f.Tags[0])), e => shown = e.ErrorMessage);
            Player.Run(0.1f);
            return shown;
        }

        Call((ok, fail) => pfm.AddFriend("Alice", ok, fail));
        // A repeated add and an add for an unknown name fail. Their messages land in the log as
        // "3" and "User not found".
        Call((ok, fail) => pfm.AddFriend("Alice", ok, fail));
        Call((ok, fail) => pfm.AddFriend("Nobody", ok, fail));
        Assert.Equal("Alice:requestee", Friends());

        PlayerPrefs.SetString("yourname", "Alice");
        // Switching the device id and logging in again signs the same manager in as Alice, who
        // sees Meg's request through the friend alert.
        Player.DeviceUniqueIdentifier = "alice-phone";
        pfm.Login();
        Player.Run(0.2f);
        Assert.True(menu.FriendAlert.activeSelf);
        Call((ok, fail) => pfm.AcceptFriend(me, ok, fail));
        Assert.Equal("Meg:confirmed", Friends());
        Call((ok, fail) => pfm.RemoveFriend(me, ok, fail));
        Assert.Equal("", Friends());
        // While offline, the removal fails with the host error, which is the last log entry.
        PlayFabStandIn.Offline = true;
        Call((ok, fail) => pfm.RemoveFriend(me, ok, fail));

        Assert.Equal(new[] { "ok", "3", "User not found", "ok", "ok", "Cannot resolve destination host" }, log);
        NoErrors();
    }

    [Fact]
    public void ConnectAndRooms_JoinsOrCreatesRoomsAndShowsFailures()
    {
        PlayerPrefs.SetInt("Mode", 5);
        PlayerPrefs.SetString("yourname", "Ann");
        // The hidden room and the closed room are both skipped by the automatic join, so a new
        // visible room is created. Its name starts with the shown prefix, and it carries Mode 5.
        PhotonNetwork.StandInServer.AddRoom("SECRET", visible: false);
        PhotonNetwork.StandInServer.AddRoom("CLOSED", open: false);
        var lobby = Lobby();
        Assert.Equal("(1)Ann", PhotonNetwork.playerName);
        var room = PhotonNetwork.room;
        Assert.StartsWith("房间", room.Name);
        Assert.True(room.IsVisible && PhotonNetwork.isMasterClient);
        Assert.Equal(5, room.CustomProperties["Mode"]);

        PhotonNetwork.LeaveRoom();
        // An open room with 2 players exists now, so the create button joins it instead of making
        // a new one, and the count becomes 3.
        PhotonNetwork.StandInServer.AddRoom("OPEN", playerCount: 2);
        Player.Step();
        lobby.OnClick_CreateRoom();
        Player.Run(0.1f);
        Assert.Equal("OPEN", PhotonNetwork.room.Name);
        Assert.Equal(3, PhotonNetwork.room.PlayerCount);

        PhotonNetwork.LeaveRoom();
        PlayerPrefs.SetInt("Mode", 11);
        PlayerPrefs.SetInt("biDifficult", 3);
        // The typed room name is upper-cased, and the private room is hidden. Because Mode is 11,
        // the room also carries the stored difficulty 3.
        TextOf(lobby, "_roomName").text = "abc";
        lobby.OnClick_CreatePrivateRoom();
        Player.Run(0.1f);
        room = PhotonNetwork.room;
        Assert.Equal("ABC", room.Name);
        Assert.False(room.IsVisible);
        Assert.Equal(3, room.CustomProperties["difficult"]);

        PhotonNetwork.LeaveRoom();
        // A room named TAKEN already exists, so creating "taken" fails. No room is joined, the
        // connecting object hides and the server's message is shown.
        PhotonNetwork.StandInServer.AddRoom("TAKEN");
        TextOf(lobby, "_roomName").text = "taken";
        lobby.OnClick_CreatePrivateRoom();
        Player.Run(0.1f);
        Assert.Null(PhotonNetwork.room);
        Assert.False(lobby.connection.activeSelf);
        Assert.Equal("创建房间失败: A game with the specified id already exist.", lobby.Failed.text);
        NoErrors();
    }

    [Fact]
    public void LostOrNoConnection_ShowsTheFailureAndLeavesForTheMenu()
    {
        Player.SetBuildScenes("Menu", "Lobby");
        Player.RegisterScene("Menu", () => Menu());
        RoomScreen();
        var lobby = Lobby();
        // A dropped connection shows the failure text at once. The next frame returns to Menu,
        // where the Disconnected panel is instantiated.
        PhotonNetwork.StandInServer.DropConnection();
        Assert.Equal("连接失败!\n请检查您的网络连接!", lobby.Failed.text);
        Player.Step();
        Assert.Equal("Menu", Scene());
        Assert.NotNull(GameObject.Find("Disconnected(Clone)"));

        // With the server unreachable, a fresh lobby never connects and shows the same failure
        // text.
        PhotonNetwork.StandInServer.Unreachable = true;
        lobby = Lobby();
        Assert.False(PhotonNetwork.connected);
        Assert.True(lobby.Failed.gameObject.activeSelf);
        Assert.Equal("连接失败!\n请检查您的网络连接!", lobby.Failed.text);
        NoErrors();
    }

    [Fact]
    public void RoomScreen_ShownOnTheJoinListsThePlayersCountsDownAndStartsOnce()
    {
        int loads = 0;
        Player.RegisterScene("Western", () => loads++);
        var overlay = Obj("Overlay", Activate(Add<LoadingCanvas>("LoadingCanvas")).transform);
        var screen = RoomScreen();
        Lobby();
        var room = PhotonNetwork.room;
        Assert.True(screen.gameObject.activeSelf);
        Assert.Equal("房间名称: " + room.Name, screen.RoomName.text);
        Assert.False(screen.StartButton.interactable);
        // With a second player the list gets a row each, and a countdown starts. After one second
        // it reads 3:24, and the game time of 6 minutes is written into the room properties.
        var bob = PhotonNetwork.StandInServer.AddPlayer("(3)Bob");
        Player.Run(1f);
        var list = (Transform)Get(screen, "TransformPLG");
        Assert.Equal(new[] { "Player", "Bob" }, list.Cast<Transform>().Select(t => t.GetComponent<Text>().text));
        Assert.Equal("等待更多玩家 (3:24)", screen.StartText.text);
        Assert.Equal(screen.StartText.text, screen.StartText2.text);
        Assert.Equal("玩家(2):", TextOf(screen, "playerHeader").text);
        Assert.Equal("游戏时间: 6 分钟", TextOf(screen, "GameTimeText").text);
        Assert.Equal(6, room.CustomProperties["GameTime"]);

        PhotonNetwork.StandInServer.RemovePlayer(bob.ID);
        // 3:24 is 204 seconds, so 210 seconds passes its end. With one player left the text
        // changes to the start prompt, but the room stays open and nothing loads.
        Player.Run(210f);
        Assert.Equal("开始游戏", screen.StartText.text);
        Assert.Equal("玩家(1):", TextOf(screen, "playerHeader").text);
        Assert.True(room.IsOpen && !overlay.activeSelf);
        // A joining player then starts the match within 2 seconds. The overlay shows, the room
        // closes and hides, and Western loads exactly once.
        PhotonNetwork.StandInServer.AddPlayer("(2)Cy");
        Player.Run(2f);
        Assert.True(overlay.activeSelf);
        Assert.False(room.IsOpen || room.IsVisible);
        Assert.Equal("Western", Scene());
        Assert.Equal(1, loads);
        NoErrors();
    }

    [Fact]
    public void HiddenRoom_TheMasterStartsWithTheButton()
    {
        Player.RegisterScene("Western", () => { });
        var screen = RoomScreen();
        // Without automatic connection no room is joined until the private-room button creates
        // one, which makes this client the master.
        var lobby = Lobby(false);
        Assert.Null(PhotonNetwork.room);
        lobby.OnClick_CreatePrivateRoom();
        Player.Run(0.1f);
        Assert.StartsWith("房间", PhotonNetwork.room.Name);
        Assert.Equal("开始", screen.StartText.text);
        Assert.Equal("Invite friends", TextOf(screen, "TipText").text);
        Assert.True(ObjectOf(screen, "SetGameTime").activeSelf);
        Assert.False(ObjectOf(screen, "SetGameTime").GetComponentInChildren<InputField>().readOnly);
        // The master's start press loads Western within 1.5 seconds.
        Assert.True(Player.Press(screen.StartButton));
        Player.Run(1.5f);
        Assert.Equal("Western", Scene());
        NoErrors();
    }

    [Fact]
    public void Chat_SendsNonBlankLinesNewestFirst()
    {
        Lobby();
        var chat = Add<ChatScript>("Chat");
        chat.gameObject.AddComponent<PhotonView>();
        var list = Obj("Lines").transform;
        list.gameObject.SetActive(true);
        var line = Add<Text>("Line", list);
        Set(chat, "MessageText", line.gameObject);
        var input = Add<InputField>("Input");
        Set(chat, "inputField", input);
        Activate(chat);
        Player.Step();

        // The blank middle entry is skipped. The 3 children are the Line template plus the two
        // sent messages, with the newest at index 0.
        foreach (var text in new[] { "hi", "   ", "yo" })
        {
            input.text = text;
            chat.Send();
        }
        Assert.Equal(3, list.childCount);
        Assert.Equal("(1)Player: yo", list.GetChild(0).GetComponent<Text>().text);
        Assert.Equal("(1)Player: hi", list.GetChild(1).GetComponent<Text>().text);
        Assert.Equal("", input.text);
        NoErrors();
    }

    [Fact]
    public void LobbyPlayer_SpawnsTheCharacterAndTheArrowFollowsIt()
    {
        // Character 2 selects the Player2 resource. Hat2, ChainS, HorseSkin and Skin2 are passed
        // as instantiation data in that order.
        SaveSystem.SetInt("Character", 2);
        SaveSystem.SetInt("Hat2", 5);
        SaveSystem.SetInt("ChainS", 1);
        SaveSystem.SetInt("HorseSkin", 3);
        SaveSystem.SetInt("Skin2", 4);
        var prefab = Player.Prefab("Player2");
        prefab.AddComponent<PhotonView>();
        prefab.AddComponent<CharacterMotor>();
        Player.AddResource("Player2", prefab);
        var manager = Add<IngameManager>("IngameManager");
        manager.isLobby = true;
        manager.ShowWhenJump = new GameObject[0];
        manager.Camera = Activate(Add<ThirdPersonCamera>("Camera"));
        Activate(manager);
        var spawner = Add<LobbyScript>("Spawner", RoomScreen().transform);
        spawner.gameObject.SetActive(true);
        var points = new[] { new Vector3(10, 0, 0), new Vector3(0, 0, 10) }.Select(p => { var t = new GameObject("Spawn").transform; t.position = p; return t; }).ToArray();
        Set(spawner, "SpawnPoints", points);
        var map = Add<LobbyMiniMap>("MiniMap");
        var arrow = new GameObject("Arrow").transform;
        Set(map, "Arrow", arrow);
        Activate(map);
        // No player exists before the lobby joins a room, so the camera has no target yet.
        Assert.Null(manager.Camera.Target);
        Lobby();

        var player = manager.Camera.Target;
        Assert.Equal("Player2(Clone)", player.name);
        Assert.Equal(new object[] { 5, 1, 3, 4 }, player.GetComponent<PhotonView>().instantiationData);
        Assert.Contains(player.transform.position, points.Select(p => p.position));
        // A yaw of 90 degrees turns the arrow to 360 - 90 = 270 degrees about z, compared to 2
        // decimal places.
        player.transform.rotation = Quaternion.Euler(0, 90, 0);
        Player.Step();
        Assert.Equal(270f, arrow.rotation.eulerAngles.z, 2);
        NoErrors();
    }

    [Fact]
    public void Loading_WaitsLoadsTheMatchAndReportsIt()
    {
        var keys = Player.Prefab("Keys");
        // Each scene builds its own keeper holding the same SecureKeysManager prefab; the end of
        // the test checks that only one copy exists.
        void Keep()
        {
            var keep = Add<KeepPrefabForAllLevels>("Keep");
            keep.SecureKeysManager = keys.transform;
            Activate(keep);
        }
        Player.RegisterScene("Loading", () =>
        {
            Keep();
            Activate(Add<Loading>("Loading")).loadname = "Western";
        });
        Player.RegisterScene("Western", () =>
        {
            Keep();
            Activate(Add<SceneLoaded>("SceneLoaded"));
        });
        Lobby();
        var network = Add<PlayerNetwork>("PlayerNetwork");
        network.gameObject.AddComponent<PhotonView>();
        Activate(network);
        // A second PlayerNetwork is added without a PhotonView; by the end only one PlayerNetwork
        // remains.
        Activate(Add<PlayerNetwork>("PlayerNetwork"));

        SceneManager.LoadScene("Loading");
        Player.Step();
        // Loading still shows after 1.9 seconds and has switched to Western 0.2 seconds later.
        // Western's SceneLoaded reports it, so PlayersInGame becomes 1.
        Player.Run(1.9f);
        Assert.Equal("Loading", Scene());
        Player.Run(0.2f);
        Assert.Equal("Western", Scene());
        Assert.Equal(1, network.PlayersInGame);

        // Reloading through loadScene reports again and raises the count to 2.
        Activate(Add<loadScene>("Reload"));
        Player.Run(0.1f);
        Assert.Equal(2, network.PlayersInGame);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<PlayerNetwork>());
        Assert.Single(UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.name == "SecureKeysManager"));
        NoErrors();
    }
}
