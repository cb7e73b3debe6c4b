/*
 * Drives gameplay components through short simulated runs and checks what they leave behind in
 * scenes, terrain, meshes, lightmaps, saves and files. Builder helpers assemble each fixture from
 * bare GameObjects: Scene for the match HUD and local player, Zombies on top of it for waves, Part
 * and Houses for breakable buildings, Land and Tree for terrain trees, Character and Cloth for
 * cosmetics. Tests then advance time with Player.Step or Player.Run before asserting. The gui and
 * me fields are filled only by Scene, so a test reads them only after calling Scene or Zombies.
 * Each test ends with NoErrors.
 */
using System.IO;
using System.Linq;
using ControlFreak2;
using CoverShooter;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class WorldTests : HostTest
{
    /// <summary>
    /// An empty SaveData subclass, written to the save file only by the Saves test; that test
    /// expects a file holding it to be refused as a whole on load.
    /// </summary>
    [System.Serializable]
    class ForgedData : SaveData
    {
    }

    /// <summary>
    /// Filled by Scene. Tests read TimeText, StartWaveText and endScreenGui from it, and its
    /// private TreeHealth image through Get.
    /// </summary>
    GuiManager gui;
    /// <summary>
    /// The local player that Scene spawns through PhotonNetwork.Instantiate. It stays null in tests
    /// that never call Scene.
    /// </summary>
    GameObject me;

    // What the match scenes hold for these modes: camera, HUD, effect pool, counters, an IngameManager
    // (lobby-configured, so its match start stays out), the offline room and the local player spawned by name.
    void Scene(int mode, bool online = false)
    {
        // The mode is 10 for the zombie tests, 2 for the rocket ride and 1 for the tree and house
        // tests. It is written before any scene object is activated.
        PlayerPrefs.SetInt("Mode", mode);
        // A static, so it is reset here and a value left over from an earlier test cannot leak
        // into this one.
        IngameManager.isBattleRoyale = false;
        var cam = Cam();
        var g = Obj("Scene");
        gui = g.AddComponent<GuiManager>();
        gui.Scope = Add<Image>("Scope", g.transform);
        // TreeHealth is private, so Set assigns it. The tree and house tests read its fillAmount
        // as the health bar.
        Set(gui, "TreeHealth", Add<Image>("Fill", Obj("Bar", g.transform).AddComponent<RectTransform>()));
        Set(gui, "DamageTexts", new[] { Label("Damage", g.transform) });
        var hit = Add<HitMarker>("Hit", g.transform);
        hit.gameObject.AddComponent<Image>();
        Set(hit, "Camera", cam.transform);
        Set(gui, "hitmarker", hit);
        gui.TimeText = Label("Time", g.transform);
        gui.StartWaveText = Obj("Wave", g.transform).transform;
        gui.buildBtn = g.AddComponent<BuildBtn>();
        // A single End object fills all three fields, so its activeSelf reflects a SetActive made
        // through any of them.
        gui.ResetButton = gui.MenuButton = gui.endScreenGui = Obj("End", g.transform);
        Set(gui, "EndScreenHide", new GameObject[0]);
        var fx = new Pool.Effect { objs = new[] { Obj("Fx") } };
        // All five effect slots share one entry, so any effect index from 0 to 4 resolves to the
        // same Fx object.
        Set(g.AddComponent<Pool>(), "effects", new[] { fx, fx, fx, fx, fx });
        var im = Manager(g);
        im.SpawnHelper = g.transform;
        // The zombie test looks for Gong(Clone) once the boss dies.
        im.WinGong = Player.Prefab("Gong");
        g.AddComponent<KillAndDeathCounter>();
        Set(g.AddComponent<PlayerCounterGui>(), "text", Label("Count", g.transform));
        Set(g.AddComponent<EventDisp>(), "EventText", Obj("Event", g.transform).AddComponent<Text>().gameObject);
        g.SetActive(true);
        // Online mode registers room w on the local server, connects and runs 0.05 s so the
        // connection can settle before the join. Offline mode creates the room directly.
        if (online)
        {
            PhotonNetwork.StandInServer.AddRoom("w");
            PhotonNetwork.ConnectUsingSettings("1");
            Player.Run(0.05f);
            PhotonNetwork.JoinRoom("w");
            Player.Step();
        }
        else
        {
            PhotonNetwork.offlineMode = true;
            PhotonNetwork.CreateRoom("w");
        }
        // PhotonNetwork.Instantiate loads prefabs by resource name, so the player prefab is
        // registered as Player0 before it is spawned.
        var p = Player.Prefab("Player0");
        p.AddComponent<PhotonView>();
        p.AddComponent<CharacterMotor>();
        p.AddComponent<CharacterHealth>();
        Player.AddResource("Player0", p);
        // Four zeros as instantiation data, the same shape Character gives its remote copy.
        me = PhotonNetwork.Instantiate("Player0", Vector3.zero, Quaternion.identity, 0, new object[] { 0, 0, 0, 0 });
        IngameManager.myPlayer = me.transform;
    }

    static Camera Cam()
    {
        var cam = Add<Camera>("Camera");
        // The tag lets Camera.main find this camera for the LOD, fog and rendering-path
        // assertions.
        cam.gameObject.tag = "MainCamera";
        return Activate(cam);
    }

    /// <summary>
    /// Builds a visible object (MeshFilter plus a MeshRenderer with a Standard material) at a given
    /// position. If T is already present, as MeshFilter is, the existing one is returned instead of
    /// a duplicate being added.
    /// </summary>
    static T Look<T>(string name, Vector3 at = default) where T : Component
    {
        var go = Obj(name);
        go.transform.position = at;
        go.AddComponent<MeshFilter>();
        go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    /// <summary>
    /// Two hats, two saws and one character skin with three materials. Their shader names Red, Blue
    /// and Green tell the tests which skin index was applied, so index 2 shows as Green and index 1
    /// as Blue.
    /// </summary>
    static ClothItems Cloth()
    {
        var items = ScriptableObject.CreateInstance<ClothItems>();
        items.HatModels = new[] { Player.Prefab("Cap"), Player.Prefab("Helmet") };
        items.ChainSawModels = new[] { Player.Prefab("Saw0"), Player.Prefab("Saw1") };
        var skins = new[] { "Red", "Blue", "Green" }.Select(n => new ClothItems.SkinDat { SkinMaterial = new Material(Shader.Find(n)) });
        items.CharacterSkins = new[] { new ClothItems.CharacterSkin { skinDats = skins.ToArray() } };
        return items;
    }

    // A character as its prefab holds it: a skinned body with hair, a head bone and the hat poses per hat.
    static SkinManager Character(string name, ClothItems items, params object[] data)
    {
        var c = Obj(name);
        c.AddComponent<Animator>();
        // Only characters given data get a PhotonView. In the cosmetics test, Remote passes four
        // zeros while Preview and the others pass none.
        if (data.Length > 0)
        {
            c.AddComponent<PhotonView>().instantiationData = data;
        }
        Obj("Head", c.transform).SetActive(true);
        // The body mesh is named Hair so a swap to the NoHairModel mesh named Bald can be seen by
        // name.
        Activate(Add<SkinnedMeshRenderer>("Body", c.transform)).sharedMesh = new Mesh { name = "Hair" };
        var sm = c.AddComponent<SkinManager>();
        Set(sm, "clothItems", items);
        // Hat index 1 (Helmet) has a scale of 2 and NoHair set. A saved Hat0 of 1 should therefore
        // show a double-size helmet over the Bald mesh.
        Set(sm, "HatPoses", new[] { Vector3.zero, Vector3.up });
        Set(sm, "HatAngles", new[] { Quaternion.identity, Quaternion.identity });
        Set(sm, "HatScale", new[] { Vector3.one, Vector3.one * 2 });
        Set(sm, "NoHair", new[] { false, true });
        Set(sm, "NoHairModel", new Mesh { name = "Bald" });
        return sm;
    }

    static IngameManager Manager(GameObject g)
    {
        var im = g.AddComponent<IngameManager>();
        // The lobby flag keeps the match start out. ShowWhenJump is set to an empty array.
        im.isLobby = true;
        im.ShowWhenJump = new GameObject[0];
        return im;
    }

    static void Near(Vector3 expected, Vector3 actual)
    {
        // Vectors count as equal within 0.01 units of distance. The message shows both values when
        // the check fails.
        Assert.True(Vector3.Distance(expected, actual) < 0.01f, expected + " != " + actual);
    }

    /// <summary>
    /// Builds a closed rectangle of waypoints. Tracing the loop: P0 (0,0,0), P1 (20,0,0), P2
    /// (20,0,10), P3 (0,0,10). Closing back to P0 gives a 60-unit loop.
    /// </summary>
    static TrainManager Loop(GameObject g)
    {
        var loop = g.AddComponent<TrainManager>();
        var points = new Transform[4];
        for (int i = 0; i < 4; i++)
        {
            points[i] = Obj("P" + i).transform;
            points[i].position = new Vector3(i == 1 || i == 2 ? 20 : 0, 0, i > 1 ? 10 : 0);
        }
        Set(loop, "WayPoint", points);
        return loop;
    }

    // A 100 x 50 x 100 terrain at the origin with two tree prototypes and trees at the given normalized spots.
    static Terrain Land(params Vector3[] spots)
    {
        var land = Add<Terrain>("Terrain");
        land.terrainData = new TerrainData { size = new Vector3(100, 50, 100) };
        land.terrainData.treePrototypes = new[] { new TreePrototype { prefab = Tree("Oak") }, new TreePrototype { prefab = Tree("Pine") } };
        // Spots with x > 0.5 use prototype 1 (Pine), all others prototype 0 (Oak). A width of 2,
        // height of 3 and rotation of π/2 should give planted trees a scale of (2,3,2) and a 90°
        // yaw.
        land.terrainData.treeInstances = System.Array.ConvertAll(spots, v => new TreeInstance
        {
            position = v, prototypeIndex = v.x > 0.5f ? 1 : 0, color = new Color32(200, 100, 50, 255), widthScale = 2, heightScale = 3, rotation = Mathf.PI / 2
        });
        return land;
    }

    static GameObject Tree(string name)
    {
        var tree = Player.Prefab(name);
        tree.AddComponent<PhotonView>();
        tree.AddComponent<TreeScript>();
        return tree;
    }

    // A house part as the baking tool leaves it: one sub-mesh per LOD where tris[lod] holds each node's first triangle and
    // last-triangle offset, links as (part, node) pairs with -1 for the ground, the count of a node's links as its support.
    static MergeMesh Part(string name, string[] nodes, int[][] tris, int[][] links, params string[] keep)
    {
        var mm = Obj(name).AddComponent<MergeMesh>();
        mm.gameObject.AddComponent<PhotonView>();
        mm.gameObject.AddComponent<MeshRenderer>();
        int n = nodes.Length;
        Set(mm, "MeshNames", nodes);
        Set(mm, "noDestroy", keep);
        // Each flat link array is split into pairs. Even slots become mid (the part) and odd slots
        // become id (the node). For example {0,0, 0,2, 1,0} yields mid {0,0,1} and id {0,2,0}.
        mm.connections = links.Select(l => new MergeMesh.Connections { mid = l.Where((_, k) => k % 2 == 0).ToArray(), id = l.Where((_, k) => k % 2 == 1).ToArray() }).ToArray();
        // The support count is the number of pairs, so the example above gives 3.
        mm.MeshConnectCount = links.Select(l => l.Length / 2).ToArray();
        mm.Meshtrans = nodes.Select(x => Activate(Add<BoxCollider>(x, mm.transform)).transform).ToArray();
        // Each LOD's (first, offset) array is wrapped in a single inner IntW, the nesting
        // MergeMesh reads.
        Set(mm, "MeshTrisIndex", tris.Select(t => new MergeMesh.IntW2 { i = new[] { new MergeMesh.IntW { i = t } } }).ToArray());
        // One zeroed array per LOD, one slot per node.
        Set(mm, "MeshTrisM", tris.Select(t => new MergeMesh.IntW2 { i = new[] { new MergeMesh.IntW { i = new int[n] } } }).ToArray());
        Set(mm, "MeshHealth", Enumerable.Repeat(10f, n).ToArray());
        Set(mm, "MeshMaxHealth", Enumerable.Repeat(10f, n).ToArray());
        // Seven zero points per node.
        Set(mm, "MeshRandomPoints", new Vector3[7 * n]);
        // The Houses test expects LodIndex 1 once the camera is 100 units away, and LOD 0 at the
        // origin.
        Set(mm, "distances", new[] { 250f, 10000f });
        Set(mm, "isAsync", false);
        // Each LOD mesh gets indices 1..3m, where m is the largest first+offset+1 over its nodes.
        // Walls LOD 0, {0,1,2,1,4,1}, gives m = max(2,4,6) = 6, so there are 18 indices and
        // triangles 0..5. Indices start at 1 so that Left can skip zeros.
        Set(mm, "Lods", tris.Select(t => new Mesh { triangles = Enumerable.Range(1, 3 * Enumerable.Range(0, t.Length / 2).Max(k => t[2 * k] + t[2 * k + 1] + 1)).ToArray() }).ToArray());
        // The renderer starts on LOD 0.
        mm.gameObject.AddComponent<MeshFilter>().sharedMesh = ((Mesh[])Get(mm, "Lods"))[0];
        return mm;
    }

    /// <summary>
    /// Lists the triangle numbers still in the current mesh. It takes each triangle's first index,
    /// drops zeros and maps v to (v−1)/3. So index 13 becomes triangle 4, and an intact walls LOD 0
    /// reads "0 1 2 3 4 5".
    /// </summary>
    static string Left(MergeMesh mm)
    {
        var t = mm.GetComponent<MeshFilter>().sharedMesh.triangles;
        return string.Join(" ", t.Where((v, k) => k % 3 == 0 && v > 0).Select(v => (v - 1) / 3));
    }

    static void Houses(params MergeMesh[] parts)
    {
        // Parts are listed in the order they are passed here. A link's part number is an index
        // into that order, so in the house tests walls is part 0 and roof is part 1.
        Activate(Add<DestroyHelper>("Houses")).mergeMeshes = parts;
        foreach (var mm in parts)
        {
            mm.gameObject.SetActive(true);
        }
        // One step lets the parts run their start-up before the test damages them.
        Player.Step();
    }

    /// <summary>
    /// One-second clips named c0 up to c(n−1). The wave test expects a chasing bot's clip to be one
    /// of c0..c2.
    /// </summary>
    static AudioClip[] Clips(int n)
    {
        var clips = new AudioClip[n];
        for (int i = 0; i < n; i++)
        {
            clips[i] = Player.Clip("c" + i, 1);
        }
        return clips;
    }

    // The zombie mode's scene part: the enemy prefab in Resources and the BotManager.
    BotManager Zombies(int difficulty, bool online = false)
    {
        // The difficulty is saved before Scene(10) activates anything. The wave tests use 1 and 7.
        PlayerPrefs.SetInt("biDifficult", difficulty);
        Scene(10, online);
        var z = Player.Prefab("Zombie");
        foreach (var t in new[] { typeof(PhotonView), typeof(NavMeshAgent), typeof(Animator), typeof(AudioSource), typeof(CapsuleCollider), typeof(Rigidbody) })
        {
            z.AddComponent(t);
        }
        // A Hips → Spine → UpperChest bone chain is placed under the zombie prefab.
        Player.Prefab("UpperChest", Player.Prefab("Spine", Player.Prefab("Hips", z.transform).transform).transform);
        Set(z.AddComponent<Bot>(), "Sounds", Clips(7));
        Player.AddResource("Zombie", z);
        // Everything the wave code loads by name is registered as a resource. The ambient and boss
        // clips are 60 seconds long.
        Player.AddResource("Fire", Player.Prefab("Fire"));
        Player.AddResource("FX_Steam", Player.Prefab("Steam"));
        Player.AddResource("biambient", Player.Clip("biambient", 60));
        Player.AddResource("bossclip", Player.Clip("bossclip", 60));
        var bm = Obj("Bots").AddComponent<BotManager>();
        bm.gameObject.AddComponent<PhotonView>();
        bm.gameObject.AddComponent<AudioSource>();
        // Enemies names the resource registered above.
        Set(bm, "Enemies", new[] { "Zombie" });
        return Activate(bm);
    }

    static void Hit(Bot bot, float damage)
    {
        // Sends the hit to every client with a zero hit position, so damage goes through the same
        // RPC path in offline and online runs.
        bot.GetComponent<PhotonView>().RPC("OnHitPhoton", PhotonTargets.All, Vector3.zero, damage, 1);
    }

    [Fact]
    public void ZombieWaves_AWaveChasesAndFallsThenTheBossFight()
    {
        // A second character, owner 2, stands 300 units away so bots have two targets to choose
        // the nearer from.
        var mate = Obj("Mate");
        mate.AddComponent<PhotonView>().ownerId = 2;
        mate.AddComponent<CharacterMotor>();
        mate.AddComponent<CharacterHealth>();
        mate.transform.position = new Vector3(300, 0, 0);
        mate.SetActive(true);
        var bm = Zombies(1);
        var kills = Label("Kills");
        kills.gameObject.AddComponent<KillCounterGui>();
        var health = me.GetComponent<CharacterHealth>();
        var gun = Add<Gun>("Gun", me.transform);
        me.GetComponent<CharacterMotor>().Weapons[0].Item = Activate(gun).gameObject;
        Player.Step();
        // After the first step, difficulty 1 sets the fog end to 400 and the main camera clears to
        // a solid colour.
        Assert.Equal(400, RenderSettings.fogEndDistance);
        Assert.Equal(CameraClearFlags.SolidColor, Camera.main.clearFlags);
        // During the 2 s before the first wave, health climbs back from 30 to 100 and the empty
        // clip refills to MaxClip.
        health.Health = 30;
        gun.Clip = 0;
        Player.Run(2);
        Assert.Equal(100, health.Health);
        Assert.Equal(gun.MaxClip, gun.Clip);
        Assert.Equal("下一波: 0:29", gui.TimeText.text);
        Assert.Empty(bm.Bots);

        // At about 35 s in, the wave has begun: the fog closes in below 110, the wave banner
        // shows, and 20 bots are live out of the 30 counted in the text.
        Player.Run(33);
        Assert.True(RenderSettings.fogEndDistance < 110);
        Assert.True(gui.StartWaveText.gameObject.activeSelf);
        Assert.Equal(20, bm.Bots.Count);
        Assert.Equal("波数: 1\t 僵尸: 30", gui.TimeText.text);
        var bot = bm.Bots[0];
        Vector3 botAt = bot.transform.position;
        var door = Add<DoorScript>("House");
        Obj("Door", door.transform).SetActive(true);
        // A door is placed 3 units from the second bot. After the first bot dies it is expected to
        // be open.
        door.transform.position = bm.Bots[1].transform.position + Vector3.right * 3;
        Activate(door);
        // Spawns keep at least 40 units from every character motor.
        Assert.All(IngameManager.instance.CharacterMotors, m => Assert.True(Vector3.Distance(m.transform.position, botAt) >= 40));
        // The first bot's path goes to whichever of me and mate is nearer its spawn. After me
        // moves to 0.5 units from it, the path retargets to me within 1.2 s.
        var near = Vector3.Distance(botAt, me.transform.position) < Vector3.Distance(botAt, mate.transform.position) ? me : mate;
        Assert.Equal(near.transform.position, bot.GetComponent<NavMeshAgent>().path.corners[1]);
        me.transform.position = botAt + Vector3.right * 0.5f;
        Player.Run(1.2f);
        Assert.Equal(me.transform.position, bot.GetComponent<NavMeshAgent>().path.corners[1]);
        Assert.Contains(bot.GetComponent<AudioSource>().clip.name, new[] { "c0", "c1", "c2" });
        bot.SendMessage("Attack");
        // At difficulty 1 a single Attack costs 12 health.
        Assert.Equal(100 - 12, health.Health);

        // Instantiation slot 1 holds the id the bot is keyed by in CharacterOwners.
        int id = (int)bot.GetComponent<PhotonView>().instantiationData[1];
        Hit(bot, 30);
        // The first hit's damage appears in the pooled damage label as "30".
        Assert.Equal("30", gui.GetComponentInChildren<Text>().text);
        // The hits total 30 + 40 + 40 = 110. That kills the bot, adds 1 to the kill label and the
        // infectonR1 save, grants one potion and lowers the zombie count from 30 to 29.
        Hit(bot, 40);
        Hit(bot, 40);
        Assert.Equal("1", kills.text);
        Assert.Equal(1, SaveSystem.GetInt("infectonR1"));
        Assert.Equal(1, me.GetComponent<CharacterMotor>().Potion);
        Assert.Equal("波数: 1\t 僵尸: 29", gui.TimeText.text);
        // Within 4 s the dead bot's object is gone and its owner entry removed. Queued bots refill
        // the live list back to 20.
        Player.Run(4);
        Assert.False(bot);
        Assert.True(door.isOpen);
        Assert.False(IngameManager.instance.CharacterOwners.ContainsKey(id));
        Assert.Equal(20, bm.Bots.Count);
        // Kills every live bot every 0.5 s, for at most 40 rounds, until neither live nor queued
        // (waveBots) bots remain.
        for (int i = 0; i < 40 && bm.Bots.Count + bm.waveBots > 0; i++)
        {
            foreach (var z in bm.Bots.ToArray())
            {
                Hit(z, 100);
            }
            Player.Run(0.5f);
        }
        Player.Run(1.5f);
        // The boss arrives alone with 390 max health, the boss label and the second AudioSource
        // playing. After 1 s it has grown to a scale of 2.6.
        var boss = Assert.Single(bm.Bots);
        Assert.Equal(390, boss.MaxHealth);
        Assert.Equal("波数: 1\t 终极怪: 1", gui.TimeText.text);
        Assert.True(bm.GetComponents<AudioSource>()[1].isPlaying);
        Player.Run(1);
        Assert.Equal(2.6f, boss.transform.localScale.x, 3);
        // 400 damage exceeds the boss's 390. One second later the countdown to the next wave is
        // back and the gong has spawned.
        Hit(boss, 400);
        Player.Run(1);
        Assert.StartsWith("下一波: 0:", gui.TimeText.text);
        Assert.NotNull(GameObject.Find("Gong(Clone)"));
        NoErrors();
    }

    [Fact]
    public void OnlineBot_DiesAndGoesByItsOwnersMessagesOnly()
    {
        var bm = Zombies(1, true);
        // Eight instantiation values, with id 3001 in slot 1, and the bot's owner set to 1.
        var bot = PhotonNetwork.Instantiate("Zombie", new Vector3(60, 0, 0), Quaternion.identity, 0, new object[] { 0, 3001, 0, 0, 1f, 40f, 2.5f, 10f });
        bot.GetComponent<PhotonView>().ownerId = 1;
        bot.SetActive(true);
        Player.Step();
        // A lethal hit alone does not remove this bot, even after 4 s. Only the OnDeadPhoton RPC
        // takes it out of Bots, and the object itself still exists 4 s after that.
        Hit(bot.GetComponent<Bot>(), 100);
        Player.Run(4);
        Assert.Contains(bot.GetComponent<Bot>(), bm.Bots);
        bot.GetComponent<PhotonView>().RPC("OnDeadPhoton", PhotonTargets.All, Vector3.zero, 1);
        Assert.Empty(bm.Bots);
        Player.Run(4);
        Assert.True(bot);
        NoErrors();
    }

    [Fact]
    public void WaveFormulas_GrowWithTheDifficultyUpToTheSpeedCap()
    {
        // Difficulty 7 against 1 raises the zombie count from 30 to 90. Each bot gets 155 health,
        // 72 damage and a speed capped at 3.7.
        var bm = Zombies(7);
        Player.Run(33);
        Assert.Equal("波数: 1\t 僵尸: 90", gui.TimeText.text);
        Assert.All(bm.Bots, z =>
        {
            Assert.Equal(155, z.MaxHealth);
            Assert.Equal(72f, Get(z, "Damage"));
            Assert.Equal(3.7f, z.GetComponent<NavMeshAgent>().speed);
        });
        // Eighteen rounds of lethal hits 0.12 s apart, about 2.16 s in total. Afterwards the
        // second audio source is not playing.
        for (int i = 0; i < 18; i++)
        {
            foreach (var z in bm.Bots.ToArray())
            {
                Hit(z, 1000);
            }
            Player.Step(0.12f);
        }
        Assert.False(bm.GetComponents<AudioSource>()[1].isPlaying);
        NoErrors();
    }

    [Fact]
    public void RocketRide_RocketsBoxesScoreAndDeath()
    {
        Scene(2);
        // A stored record of 1 means a score of 1 does not show the new-record text and a score of
        // 2 does.
        SaveSystem.SetInt("rocketrecord", 1);
        me.tag = "Player";
        // This capsule is the collider handed to each box's OnTriggerEnter.
        var body = me.AddComponent<CapsuleCollider>();
        var rocket = Player.Prefab("RpgBullet");
        rocket.AddComponent<PhotonView>();
        rocket.AddComponent<Projectile>();
        Player.AddResource("RpgBullet", rocket);
        var ride = Add<RocketRideScript>("Ride");
        ride.ModeText = Label("Score");
        ride.NewRecordText = Obj("Record");
        ride.actor = me.GetComponent<Actor>();
        // Six boxes along x at 100, 80, 60, 40, 20 and 0.
        ride.Boxes = new Transform[6];
        for (int i = 0; i < 6; i++)
        {
            ride.Boxes[i] = Obj("Box").transform;
            ride.Boxes[i].position = new Vector3(100 - 20 * i, 0, 0);
            ride.Boxes[i].gameObject.AddComponent<BoxScript>();
            ride.Boxes[i].gameObject.SetActive(true);
        }
        me.transform.position = new Vector3(100, 5, 0);
        Activate(ride);
        Assert.Equal("0 Score", ride.ModeText.text);
        // After 2.5 s, two rockets in rocket-ride mode exist. They fly along −x and belong to the
        // ride's actor.
        Player.Run(2.5f);
        var rockets = System.Array.FindAll(Object.FindObjectsOfType<Projectile>(), r => r.RocketRideMode);
        Assert.Equal(2, rockets.Length);
        Assert.Equal(Vector3.left, rockets[0].Direction);
        Assert.Same(ride.actor, rockets[0].actor);

        // With the player at x = 65, box 2 drops to y = −200, box 3 moves to x = 100, and box 1
        // sits at x = 20 with the name "1".
        me.transform.position = new Vector3(65, 5, 0);
        Player.Step();
        Assert.Equal(-200, ride.Boxes[2].position.y);
        Assert.Equal(new Vector3(100, 0, 0), ride.Boxes[3].position);
        Assert.Equal(new Vector3(20, 0, 0), ride.Boxes[1].position);
        Assert.Equal("1", ride.Boxes[1].name);
        // Two triggers by the same box score once, raising the score from 0 to 1. A trigger by
        // another box makes it 2, which beats the record of 1.
        ride.Boxes[1].SendMessage("OnTriggerEnter", body);
        ride.Boxes[1].SendMessage("OnTriggerEnter", body);
        Assert.Equal("1 Score", ride.ModeText.text);
        Assert.False(ride.NewRecordText.activeSelf);
        ride.Boxes[0].SendMessage("OnTriggerEnter", body);
        Assert.Equal("2 Score", ride.ModeText.text);
        Assert.True(ride.NewRecordText.activeSelf);

        // At y = 1 the player dies within 4 s and the end screen shows.
        me.transform.position = new Vector3(65, 1, 0);
        Player.Run(4);
        Assert.False(me.GetComponent<CharacterMotor>().IsAlive);
        Assert.True(gui.endScreenGui.activeSelf);
        NoErrors();
    }

    [Fact]
    public void Train_CarsFollowTheLoopByServerTime()
    {
        var g = Obj("Train");
        var loop = Loop(g);
        var train = g.AddComponent<TrainScript>();
        var cars = new[] { Obj("Car0").transform, Obj("Car1").transform };
        // Car 1 starts 5 units from car 0. After 0.5 s they sit at loop distances 1.5 and 56.5 of
        // 60, which is still 5 apart around the closed loop, and face +x and −z respectively.
        cars[1].position = new Vector3(0, 0, 5);
        var wheel = Obj("Wheel").transform;
        Set(train, "trainManager", loop);
        Set(train, "trains", cars);
        Set(train, "bdists", new[] { 2f, 2f });
        Set(train, "Wheels", new[] { wheel });
        Manager(g);
        g.SetActive(true);
        Player.Step(0.5f);
        Near(new Vector3(1.5f, 0, 0), cars[0].position);
        Near(Vector3.right, cars[0].forward);
        Near(new Vector3(0, 0, 3.5f), cars[1].position);
        Near(Vector3.back, cars[1].forward);
        // At 19.75 s in total, car 0 is expected near (0.125, 0, 0.875) and the wheel at 39.5°
        // about z.
        Player.Step(19.25f);
        Near(new Vector3(0.125f, 0, 0.875f), cars[0].position);
        Assert.Equal(39.5f, wheel.localEulerAngles.z, 2);
        NoErrors();
    }

    [Fact]
    public void GetPoint_InterpolatesAlongTheLoopAndClosesIt()
    {
        var loop = Activate(Loop(Obj("Loop")));
        Player.Step();
        // 20 + 10 + 20 + 10 around the rectangle. GetPoint(25) passes the first 20-unit edge and
        // goes 5 up the next, giving (20,0,5). GetPoint(55) passes 50 units and goes 5 down the
        // closing edge from (0,0,10), giving (0,0,5).
        Assert.Equal(60, loop.allDistance);
        Near(Vector3.zero, loop.GetPoint(0));
        Near(new Vector3(20, 0, 0), loop.GetPoint(20));
        Near(new Vector3(20, 0, 5), loop.GetPoint(25));
        Near(new Vector3(0, 0, 5), loop.GetPoint(55));
    }

    [Fact]
    public void Trees_AHitMakesAnImpostorTheFallHidesTheTreeAndClearsShadow()
    {
        Scene(1);
        // A 10×10 lightmap with one red texel at (2,2). The shadow steps below expect red at (3,3)
        // and (5,5) once shadows are restored.
        var map = new Texture2D(10, 10);
        map.SetPixel(2, 2, Color.red);
        LightmapSettings.lightmaps = new[] { new LightmapData { lightmapColor = map } };
        var land = Land(Vector3.zero, Vector3.zero, new Vector3(0.9f, 0, 0.9f));
        land.lightmapIndex = 0;
        var trees = new TreeScript[2];
        for (int i = 0; i < 2; i++)
        {
            // Two Oak trees with ids 0 and 1 at (20,5,30) and (60,5,30).
            trees[i] = Object.Instantiate(Tree("Oak"), new Vector3(20 + 40 * i, 5, 30), Quaternion.identity).GetComponent<TreeScript>();
            trees[i].id = i;
        }
        var shadows = land.gameObject.AddComponent<ManageShadowOnTerrain>();
        Set(shadows, "repairTrees", trees);
        var meshes = new[] { new Mesh(), new Mesh() };
        Set(shadows, "TreeMeshes", meshes);
        Set(shadows, "TreeMaterials", new[] { new Material(Shader.Find("Leaves")), null });
        land.gameObject.SetActive(true);
        // On activation, terrain trees 0 and 1 move to their scene trees in normalized terms, for
        // example 20/100, 5/50 and 30/100 giving (0.2, 0.1, 0.3). Tree 2 has no scene tree and
        // stays put.
        Near(new Vector3(0.2f, 0.1f, 0.3f), land.terrainData.treeInstances[0].position);
        Near(new Vector3(0.6f, 0.1f, 0.3f), land.terrainData.treeInstances[1].position);
        Near(new Vector3(0.9f, 0, 0.9f), land.terrainData.treeInstances[2].position);

        // A 100-damage hit swaps in the impostor mesh and tints it 0.9 times the terrain colour
        // (200,100,50)/255. It shrinks the tree to 0.8 and leaves the bar at 50/150.
        trees[0].Damage(100, true);
        Assert.Same(meshes[0], trees[0].GetComponent<MeshFilter>().sharedMesh);
        Assert.Equal(new Color(0.9f * 200 / 255, 0.9f * 100 / 255, 0.9f * 50 / 255, 1), trees[0].GetComponent<MeshRenderer>().material.color);
        Assert.Equal(0.8f, trees[0].transform.localScale.x, 3);
        Assert.Equal(50f / 150, ((Image)Get(gui, "TreeHealth")).fillAmount, 3);
        // After 1.2 s the scale is back to 1 and the matching terrain instance is sunk below y =
        // −100.
        Player.Run(1.2f);
        Assert.Equal(1, trees[0].transform.localScale.x, 3);
        Assert.True(land.terrainData.treeInstances[0].position.y < -100);
        // The second hit destroys tree 0, and a network destroy sinks tree 1's instance. Tree 2 is
        // still untouched.
        trees[0].Damage(100, false);
        PhotonNetwork.Destroy(trees[1].gameObject);
        Player.Run(0.1f);
        Assert.False(trees[0]);
        Assert.True(land.terrainData.treeInstances[1].position.y < -100);
        Assert.Equal(0.9f, land.terrainData.treeInstances[2].position.x);

        var footprint = Add<ManageShadow>("House");
        // A square footprint from 20 to 60 on both x and z, plus a diagonal fence line. The fence
        // is removed before it has run for a full frame.
        footprint.data = new[] { new Vector3(20, 0, 20), new Vector3(60, 0, 20), new Vector3(60, 0, 60), new Vector3(20, 0, 60) };
        var line = Add<ManageShadow>("Fence");
        line.data = new[] { Vector3.zero, new Vector3(90, 0, 90) };
        Activate(footprint);
        Activate(line);
        Object.Destroy(line.gameObject);
        Player.Run(0.7f);
        // While the footprint exists, texel (3,3) is cleared.
        Assert.Equal(Color.clear, LightmapSettings.lightmaps[0].lightmapColor.GetPixel(3, 3));
        Object.Destroy(footprint.gameObject);
        Player.Run(0.7f);
        var shaded = LightmapSettings.lightmaps[0].lightmapColor;
        // Once the footprint is gone, the lightmap is a different texture object from the original
        // map. Texels (3,3) and (5,5) are red and (7,7) is clear.
        Assert.NotSame(map, shaded);
        Assert.Equal(Color.red, shaded.GetPixel(3, 3));
        Assert.Equal(Color.red, shaded.GetPixel(5, 5));
        Assert.Equal(Color.clear, shaded.GetPixel(7, 7));
        NoErrors();
    }

    [Fact]
    public void TreeTools_CopyPlantAndThinTheTerrainTrees()
    {
        var spots = new[] { new Vector3(0.1f, 0, 0.2f), new Vector3(0.9f, 0, 0.5f), new Vector3(0.3f, 0, 0.7f), new Vector3(0.7f, 0, 0.4f) };
        var source = Land(spots);
        // copytrees copies every source tree onto a fresh empty terrain, keeping each position.
        var copy = source.gameObject.AddComponent<copytrees>();
        copy.sourceTerrain = source;
        copy.workTerain = Land();
        var plant = source.gameObject.AddComponent<CreateTreeInstance>();
        Set(plant, "prefabs", System.Array.ConvertAll(source.terrainData.treePrototypes, t => t.prefab));
        // A scene tree with id 1 already exists before planting, so planting is expected to leave
        // only one tree with that id.
        Object.Instantiate(Tree("Oak")).GetComponent<TreeScript>().id = 1;
        var thin = Land(spots);
        // With percent 50, two of the four trees keep a non-zero width. Each kept tree matches a
        // source tree in position and prototype.
        thin.gameObject.AddComponent<RemoveTree>().percent = 50;
        Activate(thin);
        source.gameObject.SetActive(true);
        Player.Step();
        var all = source.terrainData.treeInstances;
        var copied = copy.workTerain.terrainData.treeInstances;
        Assert.Equal(4, copied.Length);
        Assert.All(new[] { 0, 1, 2, 3 }, i => Assert.Equal(all[i].position, copied[i].position));
        var kept = System.Array.FindAll(thin.terrainData.treeInstances, t => t.widthScale > 0);
        Assert.Equal(2, kept.Length);
        Assert.All(kept, t => Assert.Contains(all, a => a.position == t.position && a.prototypeIndex == t.prototypeIndex));

        plant.Create();
        var trees = Object.FindObjectsOfType<TreeScript>();
        // Three planted trees plus the existing one. Tree 0 lands at (0.1·100, 0·50, 0.2·100) =
        // (10,0,20) with a 90° yaw and a scale of (2,3,2). Tree 3 (x = 0.7) is a Pine.
        Assert.Equal(4, trees.Length);
        var first = System.Array.Find(trees, t => t.id == 0).transform;
        Near(new Vector3(10, 0, 20), first.position);
        Assert.Equal(90, first.eulerAngles.y, 2);
        Near(new Vector3(2, 3, 2), first.localScale);
        Assert.Equal("Pine(Clone)", System.Array.Find(trees, t => t.id == 3).name);
        Assert.Single(trees, t => t.id == 1);
        NoErrors();
    }

    [Fact]
    public void Houses_ABrokenWallCutsItsTrianglesAndTakesWhatItHeld()
    {
        Scene(1);
        // Walls LOD 0: Floor uses triangles 0–1, Wall 2–3 and Shelf 4–5. LOD 1: Floor uses 0, Wall
        // 1–2 and Shelf 3–4. Floor links to Wall; Wall links to Floor, Shelf and the roof's node
        // 0; Shelf links to Wall. Floor is kept from destruction.
        var walls = Part("Walls", new[] { "Floor", "Wall", "Shelf" }, new[] { new[] { 0, 1, 2, 1, 4, 1 }, new[] { 0, 0, 1, 1, 3, 1 } },
            new[] { new[] { 0, 1 }, new[] { 0, 0, 0, 2, 1, 0 }, new[] { 0, 1 } }, "Floor");
        // Roof uses triangles 0–1 and Chimney 2–4. Roof links to the walls' Wall and to Chimney;
        // Chimney links to Roof.
        var roof = Part("Roof", new[] { "Roof", "Chimney" }, new[] { new[] { 0, 1, 2, 2 } }, new[] { new[] { 0, 1, 1, 1 }, new[] { 1, 0 } });
        Houses(walls, roof);
        var wall = walls.Meshtrans[1].gameObject;
        // Damage returns 1 for the wall and sets the bar to 0.5. It returns −1 for the kept Floor,
        // even at 6000.
        Assert.Equal(1, walls.Damage(600, wall, true));
        Assert.Equal(0.5f, ((Image)Get(gui, "TreeHealth")).fillAmount);
        Assert.Equal(-1, walls.Damage(6000, walls.Meshtrans[0].gameObject, true));
        // With the flag true the mesh stays whole. With it false the wall's triangles 2–3 are cut,
        // leaving four triangles (12 indices), and node 1 is listed as destroyed.
        walls.Damage(600, wall, true);
        Assert.Equal("0 1 2 3 4 5", Left(walls));
        walls.Damage(600, wall, false);
        Assert.Equal("0 1 4 5", Left(walls));
        Assert.Equal(12, walls.GetComponent<MeshFilter>().sharedMesh.triangles.Length);
        Assert.Equal(new[] { 1 }, walls.Destroyed);
        Player.Step();
        Assert.False(wall);
        // Unsupported nodes follow, in stages. After 2 s the Shelf is gone, leaving "0 1", and the
        // roof has lost Roof, leaving "2 3 4". After 2 more seconds the Chimney is gone too, while
        // Floor stays.
        Player.Run(2);
        Assert.Equal("0 1", Left(walls));
        Assert.Equal("2 3 4", Left(roof));
        Player.Run(2);
        Assert.Equal("", Left(roof));
        Assert.True(walls.Meshtrans[0]);

        // At 100 units the walls switch to LOD 1, where only Floor (triangle 0) is left. Back at
        // the origin they return to LOD 0 with "0 1".
        Camera.main.transform.position = new Vector3(0, 0, 100);
        Player.Run(0.2f);
        Assert.Equal(1, walls.LodIndex);
        Assert.Equal("0", Left(walls));
        Camera.main.transform.position = Vector3.zero;
        Player.Run(0.2f);
        Assert.Equal("0 1", Left(walls));
        NoErrors();
    }

    [Fact]
    public void Bookkeeping_LoadStartDestroyAndRootsAcrossParts()
    {
        Scene(1);
        // A uses triangles 0–1 and B uses 2–3. A links to B and to Q's C, and B links back to A.
        var p = Part("P", new[] { "A", "B" }, new[] { new[] { 0, 1, 2, 1 } }, new[] { new[] { 0, 1, 1, 0 }, new[] { 0, 0 } });
        // C uses triangles 0–1 and Sign 2–3. C links to A and to the ground (−1, −1); Sign has no
        // links.
        var q = Part("Q", new[] { "C", "Sign" }, new[] { new[] { 0, 1, 2, 1 } }, new[] { new[] { 0, 0, -1, -1 }, new int[0] });
        // Sign is removed at start, and the missing name Nope causes no error, so Q first reads "0
        // 1".
        Set(q.gameObject.AddComponent<StartDestroy>(), "Names", new[] { "Sign", "Nope" });
        Houses(p, q);
        Assert.Equal("0 1", Left(q));
        // After node 1 is loaded as destroyed and HideObject is called with 7, beyond P's two
        // nodes, only A's triangles remain.
        p.Load(new[] { 1 }, new[] { 1 });
        p.HideObject(7, default);
        Assert.Equal("0 1", Left(p));
        // B's object is destroyed after 2.1 s and nothing is left pending in DelayDestroy.
        Player.Run(2.1f);
        Assert.False(p.Meshtrans[1]);
        Assert.Equal("0 1", Left(p));
        Assert.Empty(p.DelayDestroy);
        q.HideObject(0, default);
        Assert.Equal("", Left(q));
        // With both B and C hidden, A has none of its links left and P empties after 2.1 s.
        Player.Run(2.1f);
        Assert.Equal("", Left(p));
        NoErrors();
    }

    [Fact]
    public void LodsAndLightmaps_MeshBySquaredDistanceAndSlotsAfterTheScenes()
    {
        Cam();
        var meshes = new[] { new Mesh(), new Mesh() };
        // Both objects share one material and start on meshes[1]. The first step swaps their
        // shared material to a single Mobile/Diffuse instance.
        var lods = new[] { Look<LodScript>("Far", new Vector3(0, 0, 100)), Look<LodScript>("Near", new Vector3(0, 0, 70)) };
        var shared = lods[0].GetComponent<Renderer>().sharedMaterial;
        foreach (var l in lods)
        {
            l.Lods = meshes;
            Set(l, "MaterialLod", true);
            l.GetComponent<Renderer>().sharedMaterial = shared;
            l.GetComponent<MeshFilter>().sharedMesh = meshes[1];
        }
        var maps = System.Array.ConvertAll(new int[4], _ => new Texture2D(1, 1));
        LightmapSettings.lightmaps = new[] { new LightmapData { lightmapColor = maps[0] } };
        var adds = Obj("Maps").AddComponent<AddLightMaps>();
        Set(adds, "textures", new[] { maps[1] });
        var pre = ScriptableObject.CreateInstance<PreLightMaps>();
        pre.lightMaps = new[] { maps[0], maps[2] };
        pre.LightMapNames = new[] { "Rock", "Hut" };
        var baked = new[] { "Rock", "Hut", "Odd" }.Select(n => Look<AddPreLightmaps>(n)).ToArray();
        foreach (var b in baked)
        {
            Set(b, "preLightMaps", pre);
        }
        var skin = Add<SkinnedMeshRenderer>("Skin").gameObject.AddComponent<AddLightMap>();
        skin.texture = maps[3];
        var ligo = Look<ligo>("Ligo");
        foreach (var c in new Component[] { lods[0], lods[1], adds, baked[0], baked[1], baked[2], skin, ligo })
        {
            c.gameObject.SetActive(true);
        }
        Player.Step();
        Assert.Equal("Mobile/Diffuse", lods[0].GetComponent<Renderer>().sharedMaterial.shader.name);
        Assert.Same(lods[0].GetComponent<Renderer>().sharedMaterial, lods[1].GetComponent<Renderer>().sharedMaterial);
        // Near moves to z = 10 and gets meshes[0] and the original material. Far, at z = 100,
        // keeps meshes[1].
        lods[1].transform.position = new Vector3(0, 0, 10);
        Player.Run(0.2f);
        Assert.Same(meshes[0], lods[1].GetComponent<MeshFilter>().sharedMesh);
        Assert.Same(shared, lods[1].GetComponent<Renderer>().sharedMaterial);
        Assert.Same(meshes[1], lods[0].GetComponent<MeshFilter>().sharedMesh);

        // The scene's single map keeps slot 0, which is why originalLenght is 1. AddLightMaps
        // appends maps[1], the preset's second map lands in slot 2, and the skin's texture in slot
        // 3.
        Assert.Equal(new[] { maps[0], maps[1], maps[2], maps[3] }, LightmapSettings.lightmaps.Select(d => d.lightmapColor));
        // Rock reuses slot 0 and Hut uses slot 2. Odd, with no preset name, gets −1. The skinned
        // renderer gets 3.
        Assert.Equal(new[] { 0, 2, -1, 3, 14 }, baked.Select(b => b.GetComponent<Renderer>().lightmapIndex).Append(skin.GetComponent<Renderer>().lightmapIndex).Append(ligo.GetComponent<Renderer>().lightmapIndex));
        Assert.Equal(1, AddLightMaps.originalLenght);

        // Toggling the pooled object off and on keeps the first LOD distance it had after
        // activation.
        Player.SystemMemorySize = 512;
        var pooled = Look<LodScript>("Pooled");
        pooled.Lods = meshes;
        Set(pooled, "isAsync", true);
        Activate(pooled);
        float threshold = pooled.distances[0];
        pooled.gameObject.SetActive(false);
        pooled.gameObject.SetActive(true);
        Assert.Equal(threshold, pooled.distances[0]);
        NoErrors();
    }

    [Fact]
    public void Motion_EachFrameAddsItsTurnOrOffset()
    {
        var turn = Look<RotateObject>("Turn");
        Set(turn, "Rotate", new Vector3(0, 2, 0));
        var joint = Look<RotateJoint>("Joint");
        Set(joint, "Rotate", new Vector3(0, 0, 1));
        var bone = Look<BoneRotateHelper>("Bone");
        Set(bone, "offset", Quaternion.Euler(1, 0, 0));
        var wheel = Look<spin>("Spin");
        wheel.RotationSpeed = 90;
        var jump = Look<ugralas>("Jump", new Vector3(0, 5, 0));
        var marker = Look<SpawnP>("Marker", new Vector3(10, 3, 0));
        var wobble = Look<AddMustRotate>("Wobble");
        var water = Look<MaterialOffsetAnim>("Water");
        water.AddOffsetX = 30;
        foreach (var c in new Component[] { turn, joint, bone, wheel, jump, marker, wobble, water })
        {
            c.gameObject.SetActive(true);
        }
        Player.Run(1);
        Assert.Equal(100, turn.transform.eulerAngles.y, 1);
        Assert.Equal(60, joint.transform.eulerAngles.z, 1);
        Assert.Equal(60, bone.transform.eulerAngles.x, 1);
        Assert.Equal(90, wheel.transform.eulerAngles.y, 1);
        // After 1 s the height is 5 + sin(3·1)·20.
        Assert.Equal(5 + Mathf.Sin(1 * 3) * 20, jump.transform.position.y, 2);
        Near(Vector3.left, marker.transform.forward);
        // The wobble has turned away from forward by between 0.01° and 1°.
        Assert.InRange(Vector3.Angle(Vector3.forward, wobble.transform.forward), 0.01f, 1);
        Player.Run(3);
        Assert.Equal(20, water.GetComponent<Renderer>().material.GetTextureOffset("_MainTex").x, 1);
        NoErrors();
    }

    [Fact]
    public void Cosmetics_ChosenFromSavesDataOrChanceAtStart()
    {
        var items = Cloth();
        // Saves pick hat 1 (Helmet), skin 2 (Green) and saw 1. Preview, which has no network data,
        // follows them. Remote follows its zero data and gets Cap, Saw0 and no skin material.
        SaveSystem.SetInt("Hat0", 1);
        SaveSystem.SetInt("Skin0", 2);
        SaveSystem.SetInt("ChainS", 1);
        var preview = Character("Preview", items);
        var remote = Character("Remote", items, 0, 0, 0, 0);
        var saws = new[] { preview, remote }.Select(c => Add<SpawnChainSaw>("Hand", c.transform)).ToArray();
        foreach (var saw in saws)
        {
            Set(saw, "clothItems", items);
            saw.gameObject.SetActive(true);
        }
        var ai = Character("Bot", items).gameObject.AddComponent<AiSkinManager>();
        Set(ai, "clothItems", items);
        var random = Look<RandomTexture>("Crate");
        random.Materials = new[] { new Material(Shader.Find("A")), new Material(Shader.Find("B")) };
        var audio = Add<AudioSource>("Fan");
        audio.clip = Player.Clip("fan", 10);
        audio.gameObject.AddComponent<AudioCycleRandom>();
        var bake = Character("Statue", items).gameObject.AddComponent<Bakemesh>();
        bake.Targetmesh = Look<MeshFilter>("Pose");
        var prop = Look<BeToOne>("Props");
        var rock = Look<MeshFilter>("Rock_01");
        rock.transform.SetParent(prop.transform);
        var model = Look<MeshFilter>("Rock");
        model.sharedMesh = new Mesh();
        Set(prop, "models", new[] { model.gameObject });
        foreach (var c in new Component[] { preview, remote, ai, random, audio, bake, prop, rock })
        {
            c.gameObject.SetActive(true);
        }
        Player.Step();
        var body = preview.GetComponentInChildren<SkinnedMeshRenderer>();
        Assert.Equal("Helmet(Clone)", preview.transform.Find("Head").GetChild(0).name);
        Assert.Equal(Vector3.one * 2, preview.transform.Find("Head").GetChild(0).localScale);
        Assert.Equal("Green", body.sharedMaterial.shader.name);
        Assert.Equal("Bald", body.sharedMesh.name);
        // ShowHat(0) leaves a single Cap under Head and restores the Hair mesh.
        preview.ShowHat(0);
        Player.Step();
        Assert.Equal("Cap(Clone)", ((Transform)Assert.Single(preview.transform.Find("Head"))).name);
        Assert.Equal("Hair", body.sharedMesh.name);
        Assert.Null(remote.GetComponentInChildren<SkinnedMeshRenderer>().sharedMaterial);
        Assert.Equal("Cap(Clone)", remote.transform.Find("Head").GetChild(0).name);
        Assert.Equal("Saw1(Clone)", saws[0].transform.GetChild(0).name);
        Assert.Equal("Saw0(Clone)", saws[1].transform.GetChild(0).name);
        Assert.Contains(ai.GetComponentInChildren<SkinnedMeshRenderer>().sharedMaterial, items.CharacterSkins[0].skinDats.Select(d => d.SkinMaterial));
        Assert.Contains(random.GetComponent<Renderer>().sharedMaterial, random.Materials);
        // The 10 s clip starts at a random point no later than 7 s.
        Assert.InRange(audio.time, 0, 7);
        Assert.NotSame(bake.GetComponentInChildren<SkinnedMeshRenderer>().sharedMesh, bake.Targetmesh.sharedMesh);
        // The child Rock_01 gets the mesh of the model named Rock, and the parent's own mesh is
        // cleared.
        prop.StartReplace();
        Assert.Same(model.sharedMesh, rock.sharedMesh);
        Assert.Null(prop.GetComponent<MeshFilter>().sharedMesh);
        NoErrors();
    }

    /// <summary>
    /// Wraps an action in a UnityEvent with that single listener, for fields set by reflection.
    /// </summary>
    static UnityEvent Call(UnityAction action)
    {
        var e = new UnityEvent();
        e.AddListener(action);
        return e;
    }

    [Fact]
    public void ButtonsAndKeys_DoWhatTheyAreWiredTo()
    {
        Cam();
        int android = 0, ios = 0, modo = 0;
        var platform = Add<PlatformEvents>("Platform");
        Set(platform, "AndroidEvent", Call(() => android++));
        Set(platform, "IOSEvent", Call(() => ios++));
        var stick = Activate(Add<Image>("Stick"));
        Activate(Add<HideJoyStick>("Hider")).HideImages = new[] { stick };
        var shot = Obj("Shot");
        var key = Add<PlayAnimOnKeyUp>("Key");
        key.mainProjectile = shot;
        Player.Particles(key.mainParticleSystem = shot.AddComponent<ParticleSystem>(), 1);
        Activate(key);
        Activate(platform);
        Player.Step();
        // Only the Android event fires, once. PlatformEvents then removes itself.
        Assert.Equal((1, 0), (android, ios));
        Assert.Null(platform.GetComponent<PlatformEvents>());
        // Holding the HideJoy button disables the stick image, and releasing it enables the image
        // again.
        CF2Input.Press("HideJoy");
        Player.Step();
        Assert.False(stick.enabled);
        CF2Input.Release("HideJoy");
        Player.Step();
        Assert.True(stick.enabled);
        // Space takes effect on key-up, showing the shot. It is hidden again within 1.1 s, a
        // little after the 1-second particle duration.
        Player.PressKey(KeyCode.Space);
        Player.Step();
        Player.ReleaseKey(KeyCode.Space);
        Player.Step();
        Assert.True(shot.activeSelf);
        Player.Run(1.1f);
        Assert.False(shot.activeSelf);
        Add<deferred>("Deferred").Press();
        Assert.Equal(RenderingPath.DeferredShading, Camera.main.renderingPath);
        Add<DebugButtons>("Debug").PressResetGame();
        Assert.True(Player.QuitRequested);

        // Modo counts presses in a private static, so it is reset to 0 before the scene loads.
        typeof(Modo).GetField("count", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, 0);
        Player.RegisterScene("Western", () =>
        {
            Cam();
            var m = Add<Modo>("Modo");
            Label("Text", m.transform);
            m.unityEvents = new[] { Call(() => modo = 1), Call(() => modo = 2) };
            Activate(m);
        });
        SceneManager.LoadScene("Western");
        Player.Run(0.1f);
        // Loading runs event 0. Each press advances the text, first to "Modo: 1" and then, with no
        // events left, to "Modo: Fin".
        Assert.Equal(1, modo);
        Object.FindObjectOfType<Modo>().PressModo();
        Player.Run(0.1f);
        Assert.Equal("Modo: 1", Object.FindObjectOfType<Text>().text);
        Assert.Equal(2, modo);
        Object.FindObjectOfType<Modo>().PressModo();
        Player.Run(0.1f);
        Assert.Equal("Modo: Fin", Object.FindObjectOfType<Text>().text);
        Activate(Add<ResetBtn>("Reset"));
        // Reset loads the Reset scene and makes exactly one Android call, ShowInsert.
        CF2Input.Press("Reset");
        Player.Run(0.1f);
        Assert.Equal("Reset", SceneManager.GetActiveScene().name);
        Assert.Equal("ShowInsert", Assert.Single(Player.AndroidCalls).Method);
        Add<RefletionG>("Reflect").Press();
        Player.Step();
        Assert.Equal("Ingame 1", SceneManager.GetActiveScene().name);
        NoErrors();
    }

    [Fact]
    public void Captures_OnePngPerChildAndSkinWithAlphaFromTwoRenders()
    {
        var cam = Cam();
        // A 4×2 screen makes every PNG tiny enough to check byte by byte.
        Player.SetScreenSize(4, 2);
        var items = Cloth();
        var shots = Add<TransparencyCaptureToFile>("Shots");
        shots.isSkinCapture = true;
        // With two skin ids, each child is captured once per skin, named "<child> (<skin>)". The
        // children are named by their full path under DataDir, so files land there.
        shots.skinIDLenght = 2;
        Set(shots, "clothItems", items);
        foreach (var n in new[] { "A", "B" })
        {
            Character(Path.Combine(DataDir, n), items).transform.SetParent(shots.transform);
        }
        Activate(Add<TransparencyCaptureToFile>("Empty"));
        foreach (Transform c in shots.transform)
        {
            c.gameObject.SetActive(true);
        }
        Activate(shots);
        Player.Run(0.2f);
        // The Empty capturer, which has no children, adds no files. The last skin applied, index
        // 1, is Blue.
        Assert.Equal(new[] { "A (0).png", "A (1).png", "B (0).png", "B (1).png" }, Directory.GetFiles(DataDir, "*.png").Select(Path.GetFileName).OrderBy(f => f));
        Assert.Equal("Blue", shots.GetComponentInChildren<SkinnedMeshRenderer>().sharedMaterial.shader.name);
        var png = File.ReadAllBytes(Path.Combine(DataDir, "B (1).png"));
        // Bytes 19 and 23 are the low bytes of the IHDR width and height in the PNG layout.
        Assert.Equal((4, 2), (png[19], png[23]));
        var pixels = new MemoryStream();
        // The chunk after IHDR starts at byte 33. Its length is at bytes 35–36 and its data from
        // byte 41. Inflating it gives 2 rows of 17 bytes: a filter byte plus 4 RGBA pixels.
        new System.IO.Compression.ZLibStream(new MemoryStream(png, 41, png[36] + 256 * png[35]), System.IO.Compression.CompressionMode.Decompress).CopyTo(pixels);
        // All zeros means filter none and fully transparent pixels, the alpha taken from the two
        // renders.
        Assert.Equal(new byte[2 * 17], pixels.ToArray());
        // The camera's clear flags are restored to Skybox after capture. Pressing C later captures
        // B (2).png.
        Assert.Equal(CameraClearFlags.Skybox, cam.clearFlags);
        Assert.Equal(Color.clear, zzTransparencyCapture.captureScreenshot().GetPixel(0, 0));
        Player.PressKey(KeyCode.C);
        Player.Run(0.2f);
        Assert.True(File.Exists(Path.Combine(DataDir, "B (2).png")));
        NoErrors();
    }

    [Fact]
    public void Saves_SurviveARestartAndRefuseAForeignFile()
    {
        SaveSystem.SetInt("Hat0", 3);
        SaveSystem.SetString("yourname", "Ann");
        // Setting Hat0 as a string after it was set as an int means that after a restart GetInt
        // falls back to its default of 7. The name survives the restart.
        SaveSystem.SetString("Hat0", "x");
        Restart();
        Assert.Equal("Ann", SaveSystem.GetString("yourname"));
        Assert.Equal(7, SaveSystem.GetInt("Hat0", 7));
        SaveSystem.SetInt("Hat0", 4);
        Restart();
        Assert.Equal(4, SaveSystem.GetInt("Hat0"));

        var forged = new DataState();
        forged.AddItem(new ForgedData { Key = "Hat0", Value = "9" });
        // The save file is replaced with one holding a ForgedData item. After a restart every key
        // is gone and the name reads empty.
        SerializatorBinary.SaveBinary(forged, Path.Combine(Application.persistentDataPath, "save.dat"));
        Restart();
        Assert.False(SaveSystem.HasKey("Hat0"));
        Assert.Equal("", SaveSystem.GetString("yourname"));

        // The first draw after seed 5 is taken as the score, then the generator is reseeded so
        // EncryptTest draws the same value. "Combined" is expected to hold "3" followed by that
        // score, and FloatTest's newFloat to be 1.
        Random.InitState(5);
        int score = Random.Range(0, 10000);
        Random.InitState(5);
        Activate(Add<EncryptTest>("Encrypt"));
        var floats = Activate(Add<FloatTest>("Float"));
        Player.Step();
        Assert.True(PlayerPrefsElite.CompareEncrypt("Combined", "3" + score));
        Assert.Equal(1f, floats.newFloat);
        NoErrors();
    }
}
