using System.Linq;
using ControlFreak2;
using CoverShooter;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The fields are filled by Scene and hold the objects the tests press, aim or assert on; the save
/// test resets the engine and calls Scene a second time, which replaces them.
/// </summary>
public class BuildTests : HostTest
{
    BuildSystem bs;
    BuildBtn btn;
    BuildObjGui items;
    GameObject editOn, editOff, hud;
    Material mat;
    Image bar, fireBtn;
    /// <summary>
    /// The sprite BuildBtn gets as PutSprite; the build test checks by reference that it ends up on
    /// the fire button in build mode.
    /// </summary>
    Sprite put = new Sprite();
    CharacterMotor me;
    Transform cam;
    Transform[] cars;
    MergeMesh house;
    LevelSaveSystem saver;

    /// <summary>
    /// Adds a child box collider shaped as a wall panel or a floor slab, chosen by whether the
    /// parent's name contains Wall: under Wall12 it sits 2.5 forward and is 5 by 3.75 by 0.2, under
    /// Plane0 it sits 1.875 down and is 5 by 0.2 by 5. trigger makes it a trigger, and shown false
    /// leaves out the MeshRenderer, as for the BlockPoint child.
    /// </summary>
    static void Slab(string name, GameObject root, bool trigger, bool shown = true)
    {
        bool wall = root.name.Contains("Wall");
        var c = Player.Prefab(name, root.transform);
        c.transform.localPosition = wall ? new Vector3(0, 0, 2.5f) : new Vector3(0, -1.875f, 0);
        if (shown)
        {
            c.AddComponent<MeshRenderer>();
        }
        var b = c.AddComponent<BoxCollider>();
        b.size = wall ? new Vector3(5, 3.75f, .2f) : new Vector3(5, .2f, 5);
        b.isTrigger = trigger;
    }

    /// <summary>
    /// Registers the prefab under its own name, so game code that loads by name, such as
    /// Resources.Load, finds it.
    /// </summary>
    static GameObject Res(string name)
    {
        var p = Player.Prefab(name);
        Player.AddResource(name, p);
        return p;
    }

    // The match scene of the building tests: ground, camera, HUD, build system, a local player at (1,0,1) in cell (1,1,1).
    void Scene(int mode)
    {
        PlayerPrefs.SetInt("Mode", mode);
        IngameManager.isBattleRoyale = mode != 4;
        // Offline mode plus a created room lets PhotonNetwork.Instantiate and RPCs run locally
        // without a server.
        PhotonNetwork.offlineMode = true;
        PhotonNetwork.CreateRoom("r");
        // For each of the four piece types: the ghost prefab, whose Shape child is a trigger so it
        // blocks nothing, and the editor prefab that Edit spawns for that type.
        foreach (var t in new[] { "Plane", "Ramp", "Wall", "Roof" })
        {
            var f = Res("Fake" + t + "0");
            f.AddComponent<FakeObjectScript>();
            Slab("Shape", f, true);
            if (t == "Ramp") Res("EditRamp").AddComponent<EditRampScript>();
            else Res("Edit" + t).AddComponent<EditObjectScript>();
        }
        // Placeable pieces: the number after the type is the variation, and the tests expect
        // Wall12 to spawn with vID 12. Each has a solid Model slab and an invisible trigger
        // BlockPoint slab.
        foreach (var n in new[] { "Plane0", "Plane1", "Wall0", "Wall12", "Roof0" })
        {
            var p = Res(n);
            p.AddComponent<PhotonView>();
            p.AddComponent<BuildObjScript>();
            Slab("Model", p, false);
            Slab("BlockPoint", p, true, false);
        }
        // The local player prefab; it is instantiated through Photon only at the end of Scene,
        // after everything else is active.
        var pl = Res("Player0");
        pl.AddComponent<PhotonView>();
        pl.AddComponent<CharacterMotor>();
        pl.AddComponent<ThirdPersonInput>();

        // Tagged MainCamera so Camera.main returns it; Aim rotates this transform to choose the
        // cell a test builds in.
        var c = Obj("Camera");
        c.tag = "MainCamera";
        c.AddComponent<Camera>();
        cam = c.transform;
        // A 200 by 1 by 200 box whose top face is at y=0, where the player stands; the edit test
        // later disables it before leaving edit mode.
        var ground = Add<BoxCollider>("Ground");
        ground.size = new Vector3(200, 1, 200);
        ground.transform.position = new Vector3(0, -.5f, 0);

        // Only the GuiManager fields the building code touches are set; TreeHealth is an Image
        // under BarParent, so the piece test can check that the parent gets shown on a hit.
        var gm = Add<GuiManager>("Gui");
        gm.Scope = Add<Image>("Scope");
        gm.ResetButton = Obj("Reset");
        Set(gm, "DamageTexts", new Text[0]);
        var barParent = Obj("BarParent");
        barParent.AddComponent<RectTransform>();
        Set(gm, "TreeHealth", bar = Add<Image>("Bar", barParent.transform));
        gm.WoodText = Label("Wood", Obj("WoodPanel").transform);
        gm.EditModeOn = new[] { editOn = Obj("EditOn") };
        gm.EditModeOff = new[] { editOff = new GameObject("EditOff") };
        gm.BuildItems = items = Add<BuildObjGui>("Items");
        // Four item slots at x=0 to 3, so the Selected marker's position shows which slot is
        // chosen: slot 2 puts it at (2,0,0).
        Set(items, "Items", Enumerable.Range(0, 4).Select(i => new GameObject("Item" + i) { transform = { position = Vector3.right * i } }.transform).ToArray());
        Set(items, "Selected", new GameObject("Selected").transform);

        bs = Add<BuildSystem>("Build");
        // The single ghost material; the build test reads its colour, red at half alpha when no
        // wood is left and white at half alpha when there is.
        Set(bs, "FakeMaterials", new[] { mat = new Material(Shader.Find("s")) });
        bs.buildMaterial = new PhysicMaterial();
        // BuildBtn hides Hud, shows the item bar and puts PutSprite on the fire button in build
        // mode, and undoes all three when build mode ends.
        btn = Add<BuildBtn>("BuildBtn");
        fireBtn = Add<Image>("Fire");
        fireBtn.gameObject.AddComponent<TouchButtonSpriteAnimator>();
        Set(btn, "Hide", new[] { hud = new GameObject("Hud") });
        Set(btn, "Show", new[] { items.gameObject });
        Set(btn, "FireButtons", new[] { fireBtn });
        Set(btn, "PutSprite", put);

        // Two cars and a MergeMesh house with two parts counted once each; the house's mesh lists
        // are empty and isAsync is off. The save test expects a destroyed part 1 to come back as
        // MeshConnectCount[1]=0 with Meshtrans[1] destroyed.
        saver = Add<LevelSaveSystem>("Saver");
        cars = new[] { new GameObject("Car0").transform, new GameObject("Car1").transform };
        Set(saver, "Vehicles", cars);
        house = Add<MergeMesh>("House1");
        house.Meshtrans = new[] { new GameObject("N0").transform, new GameObject("N1").transform };
        house.MeshConnectCount = new[] { 1, 1 };
        house.gameObject.AddComponent<MeshFilter>().sharedMesh = new Mesh { subMeshCount = 0 };
        Set(house, "Lods", new[] { new Mesh { subMeshCount = 0 } });
        Set(house, "MeshNames", new string[0]);
        Set(house, "isAsync", false);
        var none = new[] { new MergeMesh.IntW2 { i = new MergeMesh.IntW[0] } };
        Set(house, "MeshTrisIndex", none);
        Set(house, "MeshTrisM", none);

        // Activated together only after every field is set, as a scene load would do; editOn and
        // the item bar stay inactive until the game shows them.
        foreach (Component x in new Component[] { cam, ground, gm, bs, btn, fireBtn, saver, house })
        {
            x.gameObject.SetActive(true);
        }
        // Spawned last, through Photon as in a match, once the build system and GUI are already
        // active.
        me = PhotonNetwork.Instantiate("Player0", new Vector3(1, 0, 1), Quaternion.identity, 0).GetComponent<CharacterMotor>();
    }

    /// <summary>
    /// Unity Euler pitch is positive looking down; yaw 0 faces +Z and yaw 90 faces +X.
    /// </summary>
    void Aim(float yaw, float pitch) => cam.rotation = Quaternion.Euler(pitch, yaw, 0);

    /// <summary>
    /// Holds the control-pad button for exactly one frame: code polling it sees it down in that
    /// frame and released from the next.
    /// </summary>
    static void Tap(string button)
    {
        CF2Input.Press(button);
        Player.Step();
        CF2Input.Release(button);
    }

    /// <summary>
    /// Holds Fire1 for the given frames and steps once more after release, so code reacting to the
    /// release runs before the test asserts.
    /// </summary>
    static void Fire(int frames)
    {
        CF2Input.Press("Fire1");
        for (int i = 0; i < frames; i++) Player.Step();
        CF2Input.Release("Fire1");
        Player.Step();
    }

    /// <summary>
    /// Unlike Fire, no frame runs after the release; the next step sees the key up.
    /// </summary>
    static void Key(KeyCode key)
    {
        Player.PressKey(key);
        Player.Step();
        Player.ReleaseKey(key);
    }

    static BuildObjScript[] Pieces() => Object.FindObjectsOfType<BuildObjScript>();

    static FakeObjectScript[] Fakes() => Object.FindObjectsOfType<FakeObjectScript>();

    /// <summary>
    /// Positions match within 0.01 in distance, which absorbs float error from rotations.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 0.01f, expected + " != " + actual);

    /// <summary>
    /// Single throws unless exactly one piece lies within 0.01 of p, so it also asserts that no
    /// duplicate piece shares the cell.
    /// </summary>
    static BuildObjScript At(Vector3 p) => Pieces().Single(b => (b.transform.position - p).magnitude < 0.01f);

    [Fact]
    public void Build_PlacesTheAimedPieceAndSpendsWood()
    {
        Scene(1);
        Player.Step();
        // One wood allows only the first piece; the wood text reads 0 after it.
        bs.SetWood(1);
        // Weapon 2 is held going in: build mode switches to weapon 0 and leaving it restores 2.
        me.CurrentWeapon = 2;
        // While falling, the build button does nothing, so isOn stays false until Falling is
        // cleared.
        me.Falling = true;
        btn.PressBtn();
        Assert.False(btn.isOn);
        me.Falling = false;
        btn.PressBtn();
        Aim(0, 45);
        Player.Step();
        // Entering build mode and aiming spawns 15 ghosts in one frame, and only the one at the
        // aimed cell has its renderer enabled.
        var fakes = Fakes();
        Assert.Equal(15, fakes.Length);
        // The ghosts include cells 3.75 above and below the first floor: 2.075+3.75=5.825 and
        // 2.075-3.75=-1.675, the floor height seen in the Grid test.
        foreach (var p in new[] { new Vector3(2.5f, 2.075f, 2.5f), new Vector3(7.5f, 2.075f, -2.5f), new Vector3(2.5f, 5.825f, 2.5f), new Vector3(-2.5f, -1.675f, 2.5f) })
        {
            Assert.Contains(fakes, f => (f.transform.position - p).magnitude < 0.01f);
        }
        var shown = Assert.Single(fakes, f => f.GetComponentInChildren<MeshRenderer>().enabled);
        Near(new Vector3(2.5f, 2.075f, 2.5f), shown.transform.position);
        Assert.False(hud.activeSelf);
        Assert.Equal(0, me.CurrentWeapon);
        Assert.Same(put, fireBtn.sprite);

        // Firing places Plane0 at the visible ghost's cell and spends the only wood.
        Fire(6);
        Assert.Equal("Plane0(Clone)", Assert.Single(Pieces()).name);
        At(new Vector3(2.5f, 2.075f, 2.5f));
        Assert.Equal("0", GuiManager.instance.WoodText.text);

        // Alpha1 selects index 2, which SpawnObject's first argument maps to the Wall prefabs; the
        // marker moves to slot 2 at x=2.
        Key(KeyCode.Alpha1);
        Assert.Equal(2, bs.selectedObject);
        Assert.Equal(Vector3.right * 2, ((Transform)Get(items, "Selected")).position);
        // Aiming lower picks the wall cell; with no wood left firing builds nothing and the ghost
        // turns red.
        Aim(0, 11.3f);
        Fire(4);
        Assert.Single(Pieces());
        Assert.Equal(new Color(1, 0, 0, .5f), mat.color);

        // With two wood the wall is built and the ghost goes back to white; then one Rotation tap
        // at yaw 90 gives a wall turned to 270 degrees at (7.5,2.075,2.5), which spends the last
        // wood.
        bs.SetWood(2);
        Fire(4);
        Assert.Equal(new Color(1, 1, 1, .5f), mat.color);
        Assert.Equal(2, Pieces().Length);
        Aim(90, 11.3f);
        Tap("Rotation");
        Fire(4);
        var flipped = At(new Vector3(7.5f, 2.075f, 2.5f));
        Assert.Equal(270, Mathf.RoundToInt(flipped.transform.eulerAngles.y));
        Assert.Equal(3, Pieces().Length);
        Assert.Equal("0", GuiManager.instance.WoodText.text);

        // Pressing item slot 3 in the GUI selects the roof just as a key would.
        items.Press(3);
        Assert.Equal(3, bs.selectedObject);
        Assert.Equal(Vector3.right * 3, ((Transform)Get(items, "Selected")).position);
        // Pressing the build button again leaves build mode: one frame later every ghost is gone,
        // the HUD is back and weapon 2 is held again.
        btn.PressBtn();
        Player.Step();
        Assert.Empty(Fakes());
        Assert.True(hud.activeSelf);
        Assert.Equal(2, me.CurrentWeapon);
        NoErrors();
    }

    [Fact]
    public void Edit_RebuildsThePieceAndRestoresTheSettings()
    {
        Scene(4);
        Player.Step();
        // Before build mode is on, Edit leaves EditMode false.
        Tap("Edit");
        Assert.False(bs.EditMode);
        btn.PressBtn();
        Aim(0, 45);
        // Builds a floor, then taps Rotation twice; the editor still opens at rotationID 0, and
        // after the edit RotationId[0] is 2 again, so editing leaves the build settings as they
        // were.
        Fire(3);
        Tap("Rotation");
        Tap("Rotation");
        var old = Assert.Single(Pieces());
        // Entering edit hides the piece, removes every ghost and puts an EditObjectScript with id
        // 0 where the piece is.
        Tap("Edit");
        var eos = Object.FindObjectOfType<EditObjectScript>();
        Assert.True(bs.EditMode);
        Assert.True(editOn.activeSelf);
        Assert.False(editOff.activeSelf);
        Assert.False(old.GetComponentInChildren<MeshRenderer>().enabled);
        Assert.Empty(Fakes());
        Near(old.transform.position, eos.transform.position);
        Assert.Equal(0, eos.rotationID);
        Assert.Equal(0, eos.id);

        // Variation 1 and one Rotate rebuild the piece as Plane1 with vID 1 at the same spot
        // turned 90 degrees; a frame after leaving edit the 15 ghosts are back and the editor is
        // destroyed.
        eos.SelectVariation(1);
        eos.Rotate();
        Tap("Edit");
        Player.Step();
        var p = Assert.Single(Pieces());
        Assert.Equal("Plane1(Clone)", p.name);
        Assert.Equal(1, p.vID);
        Near(old.transform.position, p.transform.position);
        Assert.Equal(90, Mathf.RoundToInt(p.transform.eulerAngles.y));
        Assert.Equal(2, bs.RotationId[0]);
        Assert.Equal(0, bs.VariationID[0]);
        Assert.False(bs.EditMode);
        Assert.True(editOff.activeSelf);
        Assert.Equal(15, Fakes().Length);
        Assert.Null(Object.FindObjectOfType<EditObjectScript>());

        // With the wall selected, one Rotation and yaw 90, Edit opens a wall editor already
        // flipped to 270 degrees with rotationID 3; after Flip, leaving edit stores 0 in
        // RotationId[2].
        Key(KeyCode.Alpha1);
        Tap("Rotation");
        Aim(90, 11.3f);
        Player.Step();
        Tap("Edit");
        eos = Object.FindObjectOfType<EditObjectScript>();
        Near(new Vector3(7.5f, 2.075f, 2.5f), eos.transform.position);
        Assert.Equal(270, Mathf.RoundToInt(eos.transform.eulerAngles.y));
        Assert.True(eos.fliped);
        Assert.Equal(3, eos.rotationID);
        eos.Flip();
        Tap("Edit");
        Assert.Equal(0, bs.RotationId[2]);

        // Alpha3 selects the ramp; its editor opens at (-2.5,2.075,2.5) with rotationID 3, one
        // Rotate stores 1 in RotationId[1], and neither this edit nor the wall edit adds a piece.
        Key(KeyCode.Alpha3);
        Aim(270, 66);
        Player.Step();
        Tap("Edit");
        var ers = Object.FindObjectOfType<EditRampScript>();
        Near(new Vector3(-2.5f, 2.075f, 2.5f), ers.transform.position);
        Assert.Equal(3, ers.rotationID);
        ers.Rotate();
        Tap("Edit");
        Assert.Equal(1, bs.RotationId[1]);
        Assert.Single(Pieces());

        // Editing the floor again and leaving with the Ground disabled keeps the very same piece
        // object and shows it again rather than replacing it.
        Key(KeyCode.Alpha2);
        Aim(0, 45);
        Player.Step();
        Tap("Edit");
        Assert.False(p.GetComponentInChildren<MeshRenderer>().enabled);
        GameObject.Find("Ground").SetActive(false);
        Tap("Edit");
        Player.Step();
        Assert.Same(p, Assert.Single(Pieces()));
        Assert.True(p.GetComponentInChildren<MeshRenderer>().enabled);
        NoErrors();
    }

    [Fact]
    public void Pieces_TakeTheirTypeFromTheNameSettleAndBreak()
    {
        Scene(4);
        // The prefabs are changed after Scene registered them; pieces spawned afterwards carry the
        // added components.
        var w = (GameObject)Resources.Load("Wall12");
        w.AddComponent<BuildingAnimator>();
        w.AddComponent<ColliderStart>();
        w.transform.GetChild(0).gameObject.AddComponent<ColliderStartHelper>();
        var r = (GameObject)Resources.Load("Roof0");
        r.AddComponent<BuildingAnimator>();
        r.AddComponent<Animator>();
        r.transform.GetChild(0).gameObject.AddComponent<ColliderStartHelper>();
        // Body is a Player-tagged rigidbody with a capsule, Ghost a Player-tagged box without one;
        // the wall's collider stays a trigger while Body touches it and turns solid once only
        // Ghost does.
        var body = Add<Rigidbody>("Body");
        body.tag = "Player";
        var bodyCol = body.gameObject.AddComponent<CapsuleCollider>();
        var ghost = Add<BoxCollider>("Ghost");
        ghost.tag = "Player";
        Activate(body);
        Activate(ghost);
        Player.Step();
        // The second argument adds quarter turns to the given rotation: the roof with 1 and
        // identity ends at 90 degrees.
        var wall = bs.SpawnObject(2, 0, 12, new Vector3(2.5f, 2.075f, 2.5f), Quaternion.identity).GetComponent<BuildObjScript>();
        var roof = bs.SpawnObject(3, 1, 0, new Vector3(7.5f, 2.075f, 2.5f), Quaternion.identity).GetComponent<BuildObjScript>();
        Assert.Equal((2, 12), (wall.id, wall.vID));
        Assert.Equal((3, 0), (roof.id, roof.vID));
        Assert.Equal(90, Mathf.RoundToInt(roof.transform.eulerAngles.y));

        var model = wall.transform.GetChild(0);
        var col = model.GetComponent<BoxCollider>();
        // After four 0.02-second frames with Body inside, the model stands above y=2.5, higher
        // than its resting 2.075, and is still a trigger using the build physic material.
        for (int i = 0; i < 4; i++)
        {
            Player.Step(0.02f);
            model.SendMessage("OnTriggerStay", bodyCol);
        }
        Assert.True(model.position.y > 2.5f);
        Assert.True(col.isTrigger);
        Assert.Same(bs.buildMaterial, col.material);
        // The roof prefab got a helper but no ColliderStart, and by now its helper is already
        // gone.
        Assert.Null(roof.GetComponentInChildren<ColliderStartHelper>());
        Player.Step(0.02f);
        model.SendMessage("OnTriggerStay", ghost);
        Player.Step(0.02f);
        Assert.False(col.isTrigger);
        Assert.Null(wall.GetComponent<ColliderStart>());

        // DestroyAnimator strips both Animator and BuildingAnimator from the roof; after a second
        // the wall's model rests 2.5 in front of the piece, at (2.5,2.075,5), and its
        // BuildingAnimator is gone.
        roof.GetComponent<BuildingAnimator>().DestroyAnimator();
        Player.Run(1);
        Near(new Vector3(2.5f, 2.075f, 5), model.position);
        Assert.Null(wall.GetComponent<BuildingAnimator>());
        Assert.Null(roof.GetComponent<Animator>());
        Assert.Null(roof.GetComponent<BuildingAnimator>());

        var view = wall.GetComponent<PhotonView>();
        // 30 damage from the local player halves the bar, so full health is 60. A hit of 29 from
        // player 3001 leaves the bar alone and the piece standing at 59 total; one more point
        // reaches 60 and destroys the wall but not the roof.
        view.RPC("OnHitPhoton", PhotonTargets.All, Vector3.zero, 30f, PhotonNetwork.player.ID);
        Assert.Equal(.5f, bar.fillAmount, 3);
        Assert.True(bar.transform.parent.gameObject.activeSelf);
        view.RPC("OnHitPhoton", PhotonTargets.All, Vector3.zero, 29f, 3001);
        Player.Step();
        Assert.Equal(.5f, bar.fillAmount, 3);
        Assert.True(wall);
        view.RPC("OnHitPhoton", PhotonTargets.All, Vector3.zero, 1f, 3001);
        Player.Step();
        Assert.False(wall);
        Assert.True(roof);
        NoErrors();
    }

    [Fact]
    public void SaveAndLoad_RestoresPiecesHousesAndVehicles()
    {
        // CurrentMap 2 puts the save under SaveLevel2; saving before the first frame writes
        // nothing.
        PlayerPrefs.SetInt("CurrentMap", 2);
        Scene(4);
        saver.Save();
        Assert.False(PlayerPrefs.HasKey("SaveLevel2"));
        Player.Step();
        bs.SpawnObject(0, 0, 0, new Vector3(2.5f, 2.075f, 2.5f), Quaternion.identity);
        bs.SpawnObject(2, 2, 0, new Vector3(2.5f, 5.825f, 2.5f), Quaternion.Euler(0, 90, 0));
        // The noSave roof is left out, so only two pieces come back after loading.
        bs.SpawnObject(3, 0, 0, new Vector3(12.5f, 2.075f, 2.5f), Quaternion.identity).GetComponent<BuildObjScript>().noSave = true;
        house.Destroyed.Add(1);
        cars[0].position = new Vector3(12.3456f, 1, -3);
        cars[0].eulerAngles = new Vector3(0, 33.3f, 0);
        // Pausing the application is what writes the save here.
        Player.SendToAll("OnApplicationPause", true);
        Assert.True(PlayerPrefs.HasKey("SaveLevel2"));

        // Player.Reset wipes the scene while PlayerPrefs keeps the save, so the rebuilt scene
        // reads it on its first frame.
        Player.Reset();
        Scene(4);
        var loader = Add<PracticeEditingLoader>("Practice");
        var practice = Player.Prefab("PracticeEditing");
        practice.AddComponent<PracticeEditing>();
        Set(loader, "PracticeEditing", practice);
        Set(loader, "PracticeEditingButton", Obj("PracticeBtn"));
        Activate(loader);
        Player.Step();
        // Loaded pieces sit 0.025 lower than built (2.05 against 2.075), and the wall spawned at
        // (2.5,5.825,2.5) with 90 degrees plus two turns comes back at (7.5,5.8,2.5) facing 270.
        Assert.Equal(2, Pieces().Length);
        Assert.Equal(0, Mathf.RoundToInt(At(new Vector3(2.5f, 2.05f, 2.5f)).transform.eulerAngles.y));
        Assert.Equal(270, Mathf.RoundToInt(At(new Vector3(7.5f, 5.8f, 2.5f)).transform.eulerAngles.y));
        Near(new Vector3(12.346f, 1, -3), cars[0].position);
        Assert.Equal(33.3f, cars[0].eulerAngles.y, 3);
        // The destroyed house part 1 is restored as destroyed: its count is 0 and its transform is
        // gone, while part 0 stays.
        Assert.Equal(new[] { 1 }, house.Destroyed);
        Assert.Equal(0, house.MeshConnectCount[1]);
        Assert.False(house.Meshtrans[1]);
        Assert.True(house.Meshtrans[0]);

        // The practice button is shown after loading; opening practice editing twice leaves two
        // editors and hides the crosshair, and pressing back on both removes them and shows it
        // again.
        IngameManager.instance = Add<IngameManager>("Manager");
        IngameManager.instance.Camera = Add<ThirdPersonCamera>("View");
        Assert.True(((GameObject)Get(loader, "PracticeEditingButton")).activeSelf);
        loader.ShowPracticeEditing();
        Tap("Practice");
        var editors = Object.FindObjectsOfType<PracticeEditing>();
        Assert.Equal(2, editors.Length);
        Assert.False(IngameManager.instance.Camera.IsCrosshairEnabled);
        editors[0].PressBack();
        editors[1].PressBack();
        Player.Step();
        Assert.Empty(Object.FindObjectsOfType<PracticeEditing>());
        Assert.True(IngameManager.instance.Camera.IsCrosshairEnabled);
        NoErrors();
    }

    [Fact]
    public void Grid_CellsAndTheFlippedWall()
    {
        Scene(4);
        Player.Step();
        // These cases match PosToGrid as the ceiling of x/5, y/3.75 and z/5: 7/5=1.4 gives 2,
        // 3.8/3.75 gives 2, -5/5 gives -1. GridToPos multiplies back, so (2,1,-1) is (10,3.75,-5).
        Assert.Equal(new Vector3Int(2, 1, 0), bs.PosToGrid(new Vector3(7, 3.75f, -0.1f)));
        Assert.Equal(new Vector3Int(1, 2, -1), bs.PosToGrid(new Vector3(0.01f, 3.8f, -5)));
        Assert.Equal(new Vector3(10, 3.75f, -5), bs.GridToPos(new Vector3Int(2, 1, -1)));
        // Yaw is the given angle plus 90 per turn in the second argument, and walls may also move
        // to a neighbouring cell edge: 95 degrees gives 275 at x=5, and 180 plus two turns gives 0
        // at z=-5, while the plane at 90 plus two turns only turns, to 270.
        bs.ChangeObject(2);
        var cases = new[]
        {
            (bs.SpawnSimpleObject(2, 0, Vector3.zero, Quaternion.Euler(0, 95, 0)), new Vector3(5, 0, 0), 275),
            (bs.SpawnObject(2, 2, 0, Vector3.zero, Quaternion.Euler(0, 180, 0)), new Vector3(0, 0, -5), 0),
            (bs.SpawnObject(2, 0, 0, Vector3.zero, Quaternion.Euler(0, 180, 0)), Vector3.zero, 180),
            (bs.SpawnObject(0, 2, 0, Vector3.zero, Quaternion.Euler(0, 90, 0)), Vector3.zero, 270),
        };
        foreach (var (go, pos, yaw) in cases)
        {
            Near(pos, go.transform.position);
            // The modulo keeps a yaw that rounds to 360 equal to 0.
            Assert.Equal(yaw, Mathf.RoundToInt(go.transform.eulerAngles.y) % 360);
        }
        NoErrors();
    }

    [Fact]
    public void Save_SnapsEachPieceToAQuarterTurn()
    {
        Scene(4);
        Player.Step();
        // Each floor goes one cell further along x, so each saved entry can be traced to its
        // piece.
        var yaws = new[] { 268f, 44f, 46f, 181f, -30f };
        for (int i = 0; i < yaws.Length; i++)
        {
            bs.SpawnObject(0, 0, 0, new Vector3(2.5f + 5 * i, 2.075f, 2.5f), Quaternion.Euler(0, yaws[i], 0));
        }
        // CurrentMap is never set in this test, and the quit save is read from SaveLevel0.
        Player.SendToAll("OnApplicationQuit");
        var save = JsonUtility.FromJson<LevelSaveSystem.SaveClass>(PlayerPrefs.GetString("SaveLevel0"));
        // Piece i sits at x=2.5+5i, whose cell x is i+1 by the ceiling rule, so buildPoses[i*3]-1
        // recovers which piece an entry belongs to. Expected turns are yaw/90 rounded and wrapped:
        // 268 gives 2.98 and 3, 46 gives 0.51 and 1, -30 gives -0.33 and 0.
        var turns = new[] { 3, 0, 1, 2, 0 };
        for (int i = 0; i < yaws.Length; i++)
        {
            Assert.Equal(turns[save.buildPoses[i * 3] - 1], save.buildRotations[i]);
        }
        NoErrors();
    }
}
