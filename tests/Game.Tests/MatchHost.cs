using System.Linq;
using CoverShooter;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using UnityStandardAssets.Cameras;

/// <summary>
/// The protected fields hold what tests assert on; Scene assigns them, and they stay null until it
/// runs.
/// </summary>
public abstract class MatchHost : HostTest
{
    protected IngameManager IM;
    protected IngameScript IngameScript;
    protected GuiManager Gui;
    protected ThirdPersonCamera Cam;
    protected PlayerCounterGui Counter;
    protected MiniMapScript Map;
    protected SpawnEnemies Spawner;
    protected PlaneScript Plane;
    protected Transform Storm, Ground;
    protected Text TimeText, Hp, Armor, Left, KillCam, Winner, Killed, Kills, Feed;
    protected GameObject EndScreen, JumpButton, Joystick, Enter;
    /// <summary>
    /// Five spawn points 60 above the ground; Scene hands IngameScript a copy of the array.
    /// </summary>
    protected Vector3[] Spawns = { new(-40, 60, 0), new(40, 60, 0), new(0, 60, -40), new(0, 60, 40), new(30, 60, 30) };

    /// <summary>
    /// Centre of the MapBound object; Scene reads it when placing the bound, so a subclass can
    /// change it before calling Scene.
    /// </summary>
    protected Vector3 BoundAt = new(0, 0, 50);
    /// <summary>
    /// Reads the text of the Feed object's first child, which is the Row label when Scene builds
    /// it.
    /// </summary>
    protected string FeedTop => Feed.transform.parent.GetChild(0).GetComponent<Text>().text;
    protected static CharacterMotor Me => CharacterMotor.myPlayer;
    /// <summary>
    /// Recomputed on each read from IngameManager's motor list, keeping only those marked as bots.
    /// </summary>
    protected CharacterMotor[] Bots => IM.CharacterMotors.Where(m => m.isBot).ToArray();

    /// <summary>
    /// Adds a component and fills each named field through Set, private ones too, as a scene file
    /// would; a wrong field name throws MissingFieldException.
    /// </summary>
    static T Put<T>(GameObject g, params (string f, object v)[] fields) where T : Component
    {
        var c = g.AddComponent<T>();
        foreach (var (f, v) in fields) Set(c, f, v);
        return c;
    }

    static GameObject Prefab(string name, Transform parent = null, string tag = "Untagged")
    {
        var g = Player.Prefab(name, parent);
        g.tag = tag;
        return g;
    }

    /// <summary>
    /// A pickup prefab registered by name; the ids given match the positions of Pistol (0) and
    /// Medkit (3) in the WeaponItems list Scene builds, and Wood2 gets -1.
    /// </summary>
    static void Pickup(string name, int id)
    {
        var p = Prefab(name);
        p.AddComponent<PhotonView>();
        p.AddComponent<BoxCollider>();
        p.AddComponent<PickUpWeapon>().weaponID = id;
        var mesh = Prefab("Mesh", p.transform);
        mesh.AddComponent<MeshRenderer>();
        mesh.AddComponent<ParticleSystem>();
        mesh.AddComponent<LodScript>();
        Player.AddResource(name, p);
    }

    /// <summary>
    /// Each entry gets its own gun prefab with a Gun component, marked as a chainsaw only for the
    /// ChainSaw type.
    /// </summary>
    static Item WeaponEntry(string name, WeaponType type, string rarity)
    {
        var gun = Prefab(name);
        gun.AddComponent<Gun>().isChainSaw = type == WeaponType.ChainSaw;
        return new Item { name = name, prefab = gun, type = type, rarity = rarity };
    }

    /// <summary>
    /// The RectTransform is added while the object is still inactive, and active then sets its
    /// final state.
    /// </summary>
    protected static GameObject Ui(string name, bool active = true, Transform parent = null)
    {
        var g = Obj(name, parent);
        g.AddComponent<RectTransform>();
        g.SetActive(active);
        return g;
    }

    /// <summary>
    /// A 200 by 20 bar with an Image, active at once; Scene uses it for the health, armor and
    /// revive sliders.
    /// </summary>
    static RectTransform Bar(GameObject g)
    {
        var r = g.AddComponent<RectTransform>();
        r.sizeDelta = new Vector2(200, 20);
        g.AddComponent<Image>();
        g.SetActive(true);
        return r;
    }

    /// <summary>
    /// Presses the jump button and runs 0.2 seconds of frames.
    /// </summary>
    protected void Jump()
    {
        IM.JumpBtnPress();
        Player.Run(0.2f);
    }

    /// <summary>
    /// Lets a second pass, reports contact with Ground to the local player directly through
    /// OnCollisionStay, then runs 2.1 seconds more.
    /// </summary>
    protected void Land()
    {
        Player.Run(1);
        Me.SendMessage("OnCollisionStay", new Collision(Ground.GetComponent<Collider>()));
        Player.Run(2.1f);
    }

    protected void Online(int mode, int others, ExitGames.Client.Photon.Hashtable room = null)
    {
        PhotonNetwork.StandInServer.AddRoom("Room", playerCount: others, customProperties: room);
        PhotonNetwork.ConnectUsingSettings("1");
        Player.Run(0.05f);
        PhotonNetwork.JoinRoom("Room");
        Player.Step();
        Activate(Add<PlayerNetwork>("PlayerNetwork"));
        Scene(mode);
    }

    /// <summary>What Photon does when another client's player appears.</summary>
    protected static CharacterMotor Remote(int owner, Vector3 pos)
    {
        // The prefab's own view gets the owner and instantiation data only around the Instantiate
        // call and is reset right after, so later spawns from Player0 start with owner 0 and no
        // data again.
        var view = Resources.Load<GameObject>("Player0").GetComponent<PhotonView>();
        view.ownerId = owner;
        view.instantiationData = new object[] { 0, 0, 0, 0 };
        var motor = Object.Instantiate(view.gameObject, pos, Quaternion.identity).GetComponent<CharacterMotor>();
        view.ownerId = 0;
        view.instantiationData = null;
        return motor;
    }

    /// <summary>
    /// Places the local player back metres behind t along the player's own facing and one metre
    /// lower: facing +Z, t at (0,1,10) and back 2 give (0,0,8).
    /// </summary>
    protected static void Near(Transform t, float back)
    {
        Me.transform.position = t.position - Me.transform.forward * back - Vector3.up;
    }

    /// <summary>
    /// The RPC goes to all clients with a zero hit point, the damage and the attacker's player id.
    /// </summary>
    protected static void Hit(CharacterMotor target, float damage, int attacker)
    {
        target.photonView.RPC("OnHitPhoton", PhotonTargets.All, Vector3.zero, damage, attacker);
    }

    /// <summary>
    /// Buttons is the canvas's first child, so button picks the pickup button among its children;
    /// the pointer event data passed is null.
    /// </summary>
    protected void Press(int button, bool down = true)
    {
        var b = Gui.transform.GetChild(0).GetChild(button).GetComponent<PickUpBtn>();
        if (down) b.OnPointerDown(null); else b.OnPointerUp(null);
    }

    /// <summary>The "Western" scene: what the match tests touch, placeholders for art.</summary>
    protected void Scene(int mode, bool nullInJump = false)
    {
        PlayerPrefs.SetInt("Mode", mode);
        // Statics persist across tests in one process, so isBattleRoyale and the private
        // stormState are reset by hand.
        IngameManager.isBattleRoyale = false;
        typeof(IngameManager).GetField("stormState", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
        var items = ScriptableObject.CreateInstance<WeaponItems>();
        // Five items: two Pistol entries differing only in rarity, a chainsaw, a medkit, and a
        // Slot entry with no prefab or type.
        items.Items = new[] { WeaponEntry("Pistol", WeaponType.Pistol, "Common"), WeaponEntry("Pistol", WeaponType.Pistol, "Uncommon"), WeaponEntry("Saw", WeaponType.ChainSaw, "Common"), WeaponEntry("Medkit", WeaponType.Medkit, "Common"), new Item { name = "Slot", rarity = "Rare" } };
        Player.AddResource("WeaponItems", items);
        Pickup("Pistol", 0);
        Pickup("Medkit", 3);
        Pickup("Wood2", -1);

        // Seven character skins with one empty SkinDat each and one horse model; the horse prefab
        // holds an Arrow child and the same cloth list, with its AudioSource disabled.
        var cloth = ScriptableObject.CreateInstance<ClothItems>();
        var horseModel = Prefab("HorseModel");
        horseModel.AddComponent<Animator>();
        cloth.HorseModels = new[] { horseModel };
        cloth.CharacterSkins = Enumerable.Range(0, 7).Select(_ => new ClothItems.CharacterSkin { skinDats = new ClothItems.SkinDat[1] }).ToArray();
        var horse = Prefab("Horse");
        Put<HorseScript>(horse, ("Arrow", Prefab("Arrow", horse.transform).transform), ("clothItems", cloth));
        horse.AddComponent<AudioSource>().enabled = false;

        var enemy = Prefab("Enemy", null, "Enemy");
        var player = Prefab("Player0", null, "Player");
        player.AddComponent<PhotonView>();
        player.AddComponent<Rigidbody>();
        player.AddComponent<CapsuleCollider>();
        // Player and enemy share layer 13, and each gets a Body child with a SkinnedMeshRenderer.
        player.layer = enemy.layer = 13;
        player.AddComponent<CharacterMotor>().HorsePrefab = horse;
        player.AddComponent<CharacterHealth>();
        player.AddComponent<Inventory>();
        player.AddComponent<ResetOnDeath>();
        player.AddComponent<StormState>();
        Prefab("Body", player.transform).AddComponent<SkinnedMeshRenderer>();
        Player.AddResource("Player0", player);
        // A trigger sphere of radius 1 carrying its own canvas and revive slider, registered so
        // game code can spawn it by name.
        var revive = Prefab("ReviveCollider");
        var sphere = revive.AddComponent<SphereCollider>();
        sphere.isTrigger = true;
        sphere.radius = 1;
        var rc = Prefab("Canvas", revive.transform);
        Put<ReviveGui>(Prefab("Gui", rc.transform), ("Slider", Bar(Prefab("Bar", rc.transform))));
        Put<ReviveCollider>(revive, ("ReviveCanvas", rc.transform));
        Player.AddResource("ReviveCollider", revive);

        enemy.AddComponent<PhotonView>();
        enemy.AddComponent<CapsuleCollider>();
        enemy.AddComponent<CharacterMotor>();
        enemy.AddComponent<CharacterHealth>();
        Prefab("Body", enemy.transform).AddComponent<SkinnedMeshRenderer>();
        Put<AIInventory>(enemy, ("WeaponPlaceTransform", Prefab("Hand", enemy.transform).transform));
        // The same enemy prefab is registered as Enemy0 to Enemy6, so any of the seven names loads
        // it.
        for (int i = 0; i < 7; i++) Player.AddResource("Enemy" + i, enemy);
        var gong = Prefab("WinGong");

        var camGo = Obj("Camera");
        camGo.tag = "MainCamera";
        camGo.AddComponent<Camera>();
        Cam = Activate(camGo.AddComponent<ThirdPersonCamera>());
        // Scaled 1000 by 1 by 1000 with its top at y=0; Land reports collisions with this
        // collider.
        Ground = Add<BoxCollider>("Ground").transform;
        Ground.localScale = new Vector3(1000, 1, 1000);
        Ground.position = new Vector3(0, -0.5f, 0);
        Ground.gameObject.SetActive(true);

        // The canvas stays inactive until GuiManager's fields are set; Buttons must remain its
        // first child, since Press looks for pickup buttons under GetChild(0).
        var canvas = Ui("Gui", false);
        Ui("Buttons", true, canvas.transform);
        var tree = Ui("TreeHealth", false, canvas.transform);
        var scope = Add<Image>("Scope", canvas.transform);
        var pickBtn = Prefab("PickUpButton");
        pickBtn.AddComponent<RectTransform>();
        pickBtn.AddComponent<PickUpBtn>();
        EndScreen = Obj("EndScreen", canvas.transform);
        EndScreen.AddComponent<EndScreenGui>();
        EndScreen.AddComponent<Animator>().enabled = false;
        Enter = Ui("Enter", false, canvas.transform);
        var reviveGui = Ui("Revive", true, canvas.transform);
        Put<ReviveGui>(reviveGui, ("Slider", Bar(Obj("Bar", reviveGui.transform))));
        var marker = Obj("HitMarker", canvas.transform);
        marker.AddComponent<Image>();
        var wood = Ui("WoodPanel", true, canvas.transform);
        Joystick = Ui("Joystick", true, canvas.transform);
        // All of GuiManager's serialized fields are set at once while the canvas is still
        // inactive.
        Gui = Put<GuiManager>(canvas, ("Scope", scope), ("TreeHealth", Add<Image>("Fill", tree.transform)), ("DamageTexts", new[] { Label("D0", canvas.transform), Label("D1", canvas.transform) }),
            ("endScreenGui", EndScreen), ("ResetButton", Ui("Reset")), ("MenuButton", Ui("Menu")), ("EnterButton", Enter), ("buildBtn", Add<BuildBtn>("Build", canvas.transform)),
            ("KilledText", Killed = Label("Killed", canvas.transform)), ("WinnerText", Winner = Label("Winner", canvas.transform)), ("EndScreenHide", new GameObject[0]),
            ("hitmarker", Put<HitMarker>(marker, ("Camera", camGo.transform))), ("Revive", reviveGui.GetComponent<ReviveGui>()), ("EndRevival", Ui("EndRevival", false, canvas.transform)),
            ("WoodText", Label("Wood", wood.transform)), ("PickUpButtonPrefab", pickBtn), ("PlayerControllsG", new[] { Joystick }), ("VehicleControllsG", new[] { Ui("Wheel", false, canvas.transform) }));
        // Winner is hidden before the canvas goes active, so the GUI starts without it showing.
        Winner.gameObject.SetActive(false);
        canvas.SetActive(true);
        Activate(Gui.buildBtn);
        Activate(Add<BuildSystem>("BuildSystem"));

        // The pool has one effect whose only object is the inactive Fx.
        var fx = Ui("Fx", false);
        Activate(Put<Pool>(Obj("Pool"), ("effects", new[] { new Pool.Effect { objs = new[] { fx } } })));
        Counter = Activate(Put<PlayerCounterGui>(Obj("Players"), ("text", Left = Label("Count"))));
        Activate(Put<KillCounterGui>(Obj("Kills"), ("text", Kills = Label("KillCount"))));
        Activate(Add<KillAndDeathCounter>("KD"));
        // Row is created inactive and handed to EventDisp as EventText.
        var feed = Obj("Feed");
        Feed = Label("Row", feed.transform);
        Feed.gameObject.SetActive(false);
        Activate(Put<EventDisp>(feed, ("EventText", Feed.gameObject)));
        // The same SpawnHelper is shared by the spawner and the IngameManager.
        var spawnHelper = Obj("SpawnHelper").transform;
        Spawner = Add<SpawnEnemies>("SpawnEnemies");
        Set(Spawner, "clothItems", cloth);
        Spawner.SpawnHelper = spawnHelper;

        var mapGo = Obj("MiniMap");
        mapGo.AddComponent<RectTransform>().sizeDelta = new Vector2(118, 118);
        mapGo.AddComponent<Image>();
        var full = Ui("Full", true, mapGo.transform);
        full.AddComponent<Image>();
        var stormBg = Ui("StormBG", false, mapGo.transform);
        stormBg.AddComponent<Image>();
        // MiniMapScript and SpawnEnemies reference each other, so both links are set before the
        // spawner is activated; the map itself is activated only at the end of Scene.
        Map = Put<MiniMapScript>(mapGo, ("Arrow", Ui("Arrow", true, mapGo.transform).GetComponent<RectTransform>()), ("EnemyPoint", Prefab("EnemyPoint")),
            ("stormCircle", Ui("Circle", false, mapGo.transform).GetComponent<RectTransform>()), ("stormBG", stormBg), ("Map", full.GetComponent<RectTransform>()), ("FullMapOff", Ui("Off", false)));
        Map.spawnEnemies = Spawner;
        Spawner.miniMapScript = Map;
        Activate(Spawner);

        // IngameScript, PhotonView, the scene controller, the ambient AudioSource and
        // IngameManager share this object, which stays inactive until every IngameManager field is
        // set.
        var imGo = Obj("IngameManager");
        IngameScript = Put<IngameScript>(imGo, ("spawnPoints", Spawns.ToArray()));
        imGo.AddComponent<PhotonView>();
        imGo.AddComponent<MSSceneControllerFree>();
        // MapBound is centred at BoundAt and scaled 400 by 300; the storm cylinder is 400 across
        // and its material tiles the noise texture 4 times each way.
        var bound = Obj("MapBound").transform;
        bound.position = BoundAt;
        bound.localScale = new Vector3(400, 1, 300);
        Storm = Obj("Storm").transform;
        Storm.localScale = new Vector3(400, 100, 400);
        var mat = new Material(Shader.Find("Storm"));
        mat.SetTextureScale("_NoiseTex", new Vector2(4, 4));
        Storm.gameObject.AddComponent<MeshRenderer>().sharedMaterial = mat;
        Storm.gameObject.AddComponent<TilingX>();
        var plane = Obj("Plane", Obj("PlaneRoot").transform);
        Plane = plane.AddComponent<PlaneScript>();
        plane.transform.parent.gameObject.SetActive(true);
        var amb = imGo.AddComponent<AudioSource>();
        amb.clip = Player.Clip("Wind", 30);
        var autoCam = Obj("AutoCam");
        Obj("Rig", autoCam.transform).SetActive(true);
        JumpButton = Ui("Jump", false, canvas.transform);
        // WeaponRandomPos holds 32 points at z=100 from x=-160 to 150, and WeaponSpawnPoints 33
        // points at z=-100 from x=-160 to 160, all 10 apart.
        IM = Put<IngameManager>(imGo, ("MapBound", bound), ("stromImage", Ui("StormImage", false, canvas.transform)), ("JumpButton", JumpButton), ("VehicleAutoCamera", autoCam.AddComponent<AutoCam>()), ("WeaponRandomPos", Enumerable.Range(0, 32).Select(i => new Vector3(i * 10 - 160, 1, 100)).ToArray()),
            ("WeaponSpawnPoints", Enumerable.Range(0, 33).Select(i => new Vector3(i * 10 - 160, 1, -100)).ToArray()));
        // The kill-cam text is handed to IngameManager and then hidden.
        KillCam = Label("KillCamText", canvas.transform);
        Set(IM, "KillCamDisp", KillCam.gameObject);
        KillCam.gameObject.SetActive(false);
        IM.Camera = Cam;
        IM.TimeText = TimeText = Label("Time", canvas.transform);
        IM.StormCylinder = Storm;
        IM.MapCenter = Obj("MapCenter").transform;
        IM.pivot = Obj("Pivot").transform;
        IM.SpawnHelper = spawnHelper;
        IM.ambient = amb;
        IM.WinGong = gong;
        IM.ShowWhenJump = nullInJump ? new[] { null, Joystick } : new[] { Joystick };
        // The IngameManager object becomes active before the plane's.
        imGo.SetActive(true);
        plane.SetActive(true);

        // Health and armor GUIs each get their own text and Bar.
        Activate(Put<HealthGui>(Obj("Health"), ("text", Hp = Label("Hp")), ("Slider", Bar(Obj("Bar")))));
        Activate(Put<ArmorGui>(Obj("Armor"), ("text", Armor = Label("ArmorText")), ("Slider", Bar(Obj("Bar")))));
        Activate(Map);
        // 0.3 seconds of frames let every activated object finish starting up before the test
        // continues.
        Player.Run(0.3f);
    }
}
