/*
 * Drives match scenarios through MatchHost: each fact builds a match with Scene or Online,
 * advances frames with Player.Run or Player.Step, and injects hits, presses, collisions and
 * room-property changes. It then reads the HUD, bots and IM to check the outcome. Pushing a
 * startTime property into IM.OnPhotonCustomRoomPropertiesChanged moves the match clock at once, so
 * storm and timer states are reached without waiting. Every fact ends with NoErrors, so it also
 * fails on logged errors when all its asserts pass.
 */
using System.Linq;
using CoverShooter;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class MatchTests : MatchHost
{
    [Fact]
    public void MatchSetup()
    {
        // The enemy count is read from PlayerPrefs when the scene is built, so it must be set
        // before Scene; here it gives the three bots checked below.
        PlayerPrefs.SetInt("numofenemies", 3);
        Scene(0, true);
        Assert.Equal(new[] { -200f, 200f, -100f, 200f }, IM.MapBounds);
        Assert.True(PhotonNetwork.offlineMode && PhotonNetwork.room != null);
        // Both sides are sorted by x, then by z, so the check is that the same set of spawn points
        // is used, whatever order they were shuffled into.
        Assert.Equal(Spawns.OrderBy(v => v.x).ThenBy(v => v.z), IngameScript.SpawnPoints.OrderBy(v => v.x).ThenBy(v => v.z));
        Assert.Equal(3, Bots.Length);
        // The bot is expected at spawn slot 2 and the local player at slot 1.
        Assert.Equal(IngameScript.SpawnPoints[2], Bots[0].transform.position);
        Assert.Equal(2, Bots[0]._actor.Side);
        Assert.Equal(IngameScript.SpawnPoints[1], Me.transform.position);
        Assert.True(JumpButton.activeSelf);
        Assert.False(Joystick.activeSelf);
        // The players-left count includes the local player: 3 bots plus 1 gives "4".
        Assert.Equal("4", Left.text);
        NoErrors();
    }

    [Fact]
    public void StormShrinksAndHurts()
    {
        Scene(1);
        Player.Run(1.2f);
        // After 1.2 s the timer reads 6:58, which fits a 7:00 match with the seconds truncated
        // (418.8 s shows as 6:58).
        Assert.Equal("6:58", TimeText.text);
        Assert.InRange(Storm.localScale.x, 350, 352);
        var hp = Me.GetComponent<CharacterHealth>();
        Assert.Equal(100f, hp.Health);
        var material = Storm.GetComponent<Renderer>().material;
        // This puts startTime 370 s in the past; after the 2 s run below, 372 s have passed and
        // 420 − 372 = 48 s remain, which shows as "0:48".
        IM.OnPhotonCustomRoomPropertiesChanged(new ExitGames.Client.Photon.Hashtable { { "startTime", PhotonNetwork.ServerTimestamp - 370000 } });
        Player.Run(2);
        Assert.Equal("0:48", TimeText.text);
        Assert.True(Gui.EndRevival.activeSelf);
        // In this late stage the storm ring has shrunk to a scale of about 32, and the noise
        // texture tiling is expected to follow it at 0.32.
        Assert.Equal(32f, Storm.localScale.x, 1);
        Assert.Equal(0.32f, material.GetTextureScale("_NoiseTex").x, 2);
        Assert.True(((GameObject)Get(IM, "stromImage")).activeSelf);
        // The player has stood outside the ring, so storm damage has taken health from 100 to 80.
        Assert.Equal(80f, hp.Health);
        // A startTime far in the past runs the clock out: the timer clamps to "0:00" and the ring
        // scale to 0.
        IM.OnPhotonCustomRoomPropertiesChanged(new ExitGames.Client.Photon.Hashtable { { "startTime", -500000 } });
        Player.Step();
        Assert.Equal("0:00", TimeText.text);
        Assert.Equal(0f, Storm.localScale.x);
        NoErrors();
    }

    [Fact]
    public void PlaneAndJump()
    {
        Scene(1, true);
        // The plane's heading is taken from the room's shared random number mod 360, so every
        // client flies the same course.
        Assert.Equal(IM.RandomNum % 360, Plane.transform.root.eulerAngles.y, 1);
        var horse = FindHorse();
        Assert.True(Me.HorseStart);
        var from = Plane.transform.position;
        Player.Run(1);
        // Within the tolerance of 0, the plane covers 75 units in 1 s of simulated time.
        Assert.Equal(75f, Vector3.Distance(from, Plane.transform.position), 0);
        // Before the jump, the player rides along at the horse's position.
        Assert.Equal(horse.transform.position, Me.transform.position);
        var aim = ((Transform)Get(horse, "Arrow")).forward;
        Jump();
        Assert.False(JumpButton.activeSelf);
        Assert.False(Me.HorseStart);
        Assert.True(Me.Falling);
        Assert.Contains(Me.GetMyID(), IM.Jumped);
        var body = Me.GetComponent<Rigidbody>();
        Assert.False(body.isKinematic);
        // The jump throws the body along the horse's Arrow direction; up to 2 degrees of drift is
        // allowed.
        Assert.InRange(Vector3.Angle(aim, body.velocity), 0, 2);
        // A ground collision is sent by hand before the run, so the fall can go on to the
        // parachute phase.
        Me.SendMessage("OnCollisionStay", new Collision(Ground.GetComponent<Collider>()));
        Player.Run(2.5f);
        Assert.True(Me.Parachute);
        Assert.False(Joystick.activeSelf);
        Land();
        Assert.False(Me.Falling);
        Assert.Equal(1, Me.CurrentWeapon);
        Assert.True(Joystick.activeSelf);
        // Landing destroys the horse, so the Unity null check on it fails.
        Assert.False(horse);
        NoErrors();
    }

    static HorseScript FindHorse() => Object.FindObjectOfType<HorseScript>();

    [Fact]
    public void Loot()
    {
        Scene(1);
        Player.Run(3);
        Assert.Equal(15, Bots.Length);
        // Each pickup's PickUpWeapon holds weaponID; in these checks −1 is wood, 0 and 1 are the
        // weapons in the z = 100 row, and 3 is the remaining group of 15.
        var loot = IM.PickUpWeapons.Select(t => t.GetComponent<PickUpWeapon>()).ToList();
        Assert.Equal(63, loot.Count);
        var weapons = loot.Where(p => p.transform.position.z == 100).ToList();
        // A position asked for near a wood pickup must match a pickup that holds a real weapon
        // (weaponID not −1).
        var spot = IM.GetRandomWeaponPos(loot.First(p => p.weaponID == -1).transform.position, true);
        Assert.Contains(loot, p => p.transform.position == spot && p.weaponID != -1);
        // The 30 weapons in the z = 100 row all sit at different x positions.
        Assert.Equal(30, weapons.Select(p => p.transform.position.x).Distinct().Count());
        Assert.All(weapons, p => Assert.InRange(p.weaponID, 0, 1));
        Assert.Equal(16, loot.Count(p => p.weaponID == -1));
        Assert.Equal(15, loot.Count(p => p.weaponID == 3));
        Jump();
        var wood = loot.First(p => p.weaponID == -1).transform;
        // At 3 units from the wood, picking it up needs a button press, and the wood count is then
        // expected to show 3.
        Near(wood, 3);
        Player.Run(1);
        Press(0);
        Assert.Equal("3", Gui.WoodText.text);
        var gun = weapons[0].transform;
        // At 0.5 units the gun is picked up with no press, so the pickup object is destroyed and
        // the pistol goes into slot 0.
        Near(gun, 0.5f);
        Player.Run(1);
        Assert.False(gun);
        Assert.Equal("Pistol", Me.Weapons[0].Item.name);
        // The bots are expected to have equipped slot 1 by now.
        Assert.All(Bots, b => Assert.Equal(1, b.CurrentWeapon));
        NoErrors();
    }

    [Fact]
    public void Hud()
    {
        Scene(1);
        Assert.Equal("50|50", Hp.text);
        Assert.Equal("50|50", Armor.text);
        var bot = Bots[0];
        // A hit with attacker −1 has no source, so no hit marker should point anywhere.
        Hit(Me, 20, -1);
        Player.Step();
        Assert.False(Gui.GetComponentInChildren<HitMarker>());
        // Armor takes damage first. 20 + 40 = 60 damage: 50 drains the armor to 0 and 10 takes
        // health from 50 to 40, which are the texts expected below.
        Hit(Me, 40, bot.GetMyID());
        Player.Step();
        Assert.Equal("40|50", Hp.text);
        Assert.Equal("0|50", Armor.text);
        Assert.Same(bot.transform, Gui.GetComponentInChildren<HitMarker>().Target);
        var numbers = (UnityEngine.UI.Text[])Get(Gui, "DamageTexts");
        foreach (var d in new[] { 10, 20, 30 }) Hit(bot, d, Me.GetMyID());
        // Only two damage numbers show. The newest (30) comes first, the next (20) second, and the
        // oldest (10) is pushed out.
        Assert.Equal(new[] { "30", "20" }, numbers.Select(t => t.text));
        Player.Run(1.1f);
        // The damage numbers hide themselves after about a second.
        Assert.All(numbers, t => Assert.False(t.gameObject.activeSelf));
        NoErrors();
    }

    [Fact]
    public void DamageAndDeath()
    {
        Scene(1);
        int me = Me.GetMyID();
        var bot = Bots[0];
        int id = bot.GetMyID();
        // Two 100-damage hits get through the bot's armor and health, so it dies and the kill is
        // credited to the local player's ID.
        Hit(bot, 100, me);
        Hit(bot, 100, me);
        Player.Step();
        Assert.False(bot.IsAlive);
        Assert.Equal("1", Kills.text);
        Assert.Equal("你杀死: " + bot.PlayerName, Killed.text);
        Assert.Equal("Player 杀死 " + bot.PlayerName, FeedTop);
        Assert.Equal(1, KillAndDeathCounter.instance.Kills[me]);
        Assert.Equal(1, KillAndDeathCounter.instance.Deaths[id]);
        var drop = IM.PickUpWeapons.Single().GetComponent<PickUpWeapon>();
        // A killed bot drops its weapon with 90 reserve ammo and a 30-round clip.
        Assert.Equal((90, 30), (drop.allclip, drop.clip));
        Player.Run(5.5f);
        // The bot is looked up again by its ID because it respawns as a new object after the 5.5 s
        // run.
        Assert.True(Bots.Single(b => b.GetMyID() == id).IsAlive);
        Assert.Equal("16", Left.text);
        Hit(Me, 150, id);
        Player.Run(5.5f);
        Assert.True(Me.IsAlive);
        // A death that the local player survives by respawning resets the kill counter shown in
        // the HUD.
        Assert.Equal("0", Kills.text);
        Hit(Me, 150, -1);
        Player.Run(3.5f);
        // The second death is final: the player count drops to 15, the end screen opens, and no
        // offline win is saved.
        Assert.Equal("15", Left.text);
        Assert.True(EndScreen.activeSelf);
        Assert.Equal(0, SaveSystem.GetInt("offlinerecord"));
        NoErrors();
    }

    [Fact]
    public void Revive()
    {
        Online(8, 1);
        // The remote teammate is placed 3 units in front of the local player, close enough for the
        // revive checks below.
        var mate = Remote(1, Me.transform.position + Me.transform.forward * 3);
        Player.Step();
        Assert.Contains(mate, IM.TeamMate);
        Hit(Me, 150, -1);
        Player.Run(3);
        // With a teammate alive, 150 damage puts the player in the revive state rather than
        // killing them.
        Assert.True(Me.isRevive && Me.IsAlive);
        Assert.Equal(180f, ((RectTransform)Gui.Revive.transform.GetChild(0)).sizeDelta.x, 0);
        Me.photonView.RPC("RevivePhoton", PhotonTargets.All);
        Assert.False(Me.isRevive);
        // Being revived brings the player back with 25 health.
        Assert.Equal(25f, Me.GetComponent<CharacterHealth>().Health);
        mate.photonView.RPC("EmojiPhoton", PhotonTargets.All, 48);
        Player.Run(1);
        // The hold is broken by the release in between; the teammate is only expected to be in the
        // revive state after the second press has been held for 2 s.
        Press(0);
        Player.Run(1);
        Press(0, false);
        Player.Run(1);
        Press(0);
        Player.Run(2);
        Assert.True(mate.isRevive);
        Player.Run(1.1f);
        Assert.False(mate.isRevive);
        // Once the teammate's revive ends, no action buttons are left under the first GUI child.
        Assert.Equal(0, Gui.transform.GetChild(0).childCount);
        NoErrors();
    }

    [Fact]
    public void Spectate()
    {
        PlayerPrefs.SetInt("numofenemies", 3);
        Scene(0);
        var b = Bots;
        // The winner text is set at once, but the winner object stays hidden while the local
        // player is alive.
        IM.GetComponent<PhotonView>().RPC("ShowWinner", PhotonTargets.All, "Bot 9");
        Assert.False(Winner.gameObject.activeSelf);
        Hit(Me, 150, b[1].GetMyID());
        Player.Step();
        // After dying, the camera follows the killer and the kill-cam label shows the killer's
        // name.
        Assert.Same(b[1], Cam.Target);
        Assert.Equal(b[1].PlayerName, KillCam.text);
        Assert.Equal("获胜者: Bot 9", Winner.text);
        Hit(b[1], 10, -1);
        Player.Step();
        // While spectating, the armor text shows the watched bot's armor, not the local player's.
        Assert.Equal("37|50", Armor.text);
        IM.NextCam();
        Assert.Same(b[2], Cam.Target);
        Hit(b[2], 200, -1);
        Player.Run(3.1f);
        // Killing the watched bot makes the camera move on by itself after about 3 s, here to
        // b[0].
        Assert.Same(b[0], Cam.Target);
        IM.GetComponent<PhotonView>().RPC("ShowWinner", PhotonTargets.All, "Bot 1");
        Assert.Equal("获胜者: Bot 1", Winner.text);
        NoErrors();
    }

    [Fact]
    public void PlayersLeft()
    {
        Scene(1);
        // The first pass kills every bot and they respawn within 5.5 s, so the count is back at
        // 16. After the second pass none come back and only the player is left.
        for (int round = 0; round < 2; round++)
        {
            Assert.Equal("16", Left.text);
            foreach (var b in Bots) Hit(b, 200, -1);
            Player.Run(5.5f);
        }
        Assert.Equal("1", Left.text);
        Assert.True(Counter.win && EndScreen.activeSelf);
        // An offline win is saved as a record of 1.
        Assert.Equal(1, SaveSystem.GetInt("offlinerecord"));
        Player.Reset();
        Online(5, 1);
        Assert.Equal("2", Left.text);
        // When the only other player leaves, the local player wins without a fight and a
        // disconnect line appears in the feed.
        PhotonNetwork.StandInServer.RemovePlayer(1);
        Player.Step();
        Assert.Equal("1", Left.text);
        Assert.True(Counter.win);
        Assert.Equal("Player1 Disconnected", FeedTop);
        Player.Run(6);
        Assert.True(EndScreen.activeSelf);
        Assert.Equal(1, SaveSystem.GetInt("multirecord"));
        Player.Reset();
        Online(5, 1);
        // Two deaths with no teammate end the online match as a loss, so the multiplayer record
        // stays at 1.
        for (int death = 0; death < 2; death++)
        {
            Hit(Me, 200, -1);
            Player.Run(5.5f);
        }
        Assert.False(Counter.win);
        Assert.True(EndScreen.activeSelf);
        Assert.Equal(1, SaveSystem.GetInt("multirecord"));
        NoErrors();
    }

    [Fact]
    public void MiniMap()
    {
        PlayerPrefs.SetInt("numofenemies", 2);
        Scene(0);
        Player.Run(0.4f);
        var b = Bots;
        Assert.Equal(b.Select(x => x.transform), Map.enemies);
        Assert.Equal(b, Spawner.enemiesCM);
        var marks = Map.GetComponentsInChildren<Transform>().Where(t => t.name == "EnemyPoint(Clone)").ToList();
        Assert.Equal(2, marks.Count);
        // Minimap markers use the offset from the player times 0.1, with world x,z mapped to
        // marker x,y. For example, a bot 30 units east and 10 north gives a marker at (3, 1, 0).
        var d = (b[0].transform.position - Me.transform.position) * 0.1f;
        Assert.Equal(new Vector3(d.x, d.z, 0), marks[0].localPosition);
        // The minimap circle copies the storm ring's scale.
        Assert.Equal(Storm.localScale.x, Map.transform.Find("Circle").localScale.x);
        var wall = Add<BoxCollider>("Wall");
        // The box is placed halfway between the camera and the bot, so it blocks the line of sight
        // and the bot's renderer should be switched off.
        wall.transform.position = Vector3.Lerp(Cam.transform.position, b[0].transform.position, 0.5f);
        wall.transform.localScale = Vector3.one * 5;
        Activate(wall);
        Player.Run(0.2f);
        Assert.False(b[0].GetComponentInChildren<Renderer>().enabled);
        wall.gameObject.SetActive(false);
        Player.Run(0.2f);
        Assert.True(b[0].GetComponentInChildren<Renderer>().enabled);
        Hit(b[1], 200, -1);
        Player.Step();
        Assert.Single(Map.enemies);
        // The dead bot drops off the minimap until it respawns, then its marker is added back.
        Player.Run(5.5f);
        Assert.Equal(2, Map.enemies.Count);
        Assert.Equal(2, Map.GetComponentsInChildren<Transform>().Count(t => t.name == "EnemyPoint(Clone)"));
        // ShowMap toggles between the full map (720 wide) and the corner map (118 wide).
        Map.ShowMap();
        Assert.Equal(720f, Map.GetComponent<RectTransform>().sizeDelta.x);
        Map.ShowMap();
        Assert.Equal(118f, Map.GetComponent<RectTransform>().sizeDelta.x);
        Assert.Same(Map.transform, Map.transform.Find("Full").parent);
        NoErrors();
    }

    [Fact]
    public void Vehicles()
    {
        Scene(1);
        Jump();
        var car = Obj("Car");
        car.AddComponent<PhotonView>();
        var sync = car.AddComponent<SynchronizeVehicle>();
        var ve = car.AddComponent<VehicleEnter>();
        ve.VehicleID = 7;
        // The Front trigger gets the vehicle sync reference, so damage it deals is linked to the
        // vehicle's current driver.
        Add<DamageTrigger>("Front", car.transform).syncVehicle = sync;
        Add<VehicleCharacterCollider>("Body", car.transform);
        car.transform.position = Me.transform.position + Vector3.right * 2;
        Activate(car.transform.GetChild(0));
        Activate(car.transform.GetChild(1));
        Activate(ve);
        // This first Enter does nothing because the player has not yet come into the car's
        // trigger.
        ve.Enter();
        Assert.False(Me.VehicleMode);
        car.SendMessage("OnTriggerEnter", Me.GetComponent<Collider>());
        Assert.True(Enter.activeSelf);
        ve.Enter();
        Player.Run(0.2f);
        Assert.True(Me.VehicleMode && Me.VehicleID == 7 && sync.User == Me);
        Assert.False(Enter.activeSelf || Joystick.activeSelf || Me.GetComponentInChildren<Renderer>().enabled);
        Assert.Same(car.transform, ((UnityStandardAssets.Cameras.AutoCam)Get(IM, "VehicleAutoCamera")).Target);
        // While driving, the camera sits 4 units behind the vehicle.
        Assert.Equal(new Vector3(0, 0, -4), Cam.transform.localPosition);
        var bot = Bots[0];
        car.transform.GetChild(0).SendMessage("OnTriggerStay", bot.GetComponent<Collider>());
        // A bot struck by the front trigger takes 50 × 1.33 = 66.5 damage, leaving 33.5 health.
        Assert.Equal(100 - 50 * 1.33f, bot.GetComponent<CharacterHealth>().Health, 2);
        // When the body collider touches the ground the driver is thrown out, the camera is
        // unparented, and the player is put 2.5 units to the car's local left.
        car.transform.GetChild(1).SendMessage("OnTriggerEnter", Ground.GetComponent<Collider>());
        Player.Step();
        Assert.False(Me.VehicleMode);
        Assert.True(Joystick.activeSelf && Me.GetComponentInChildren<Renderer>().enabled);
        Assert.Null(Cam.transform.parent);
        Assert.Equal(car.transform.TransformPoint(new Vector3(-2.5f, 0, 0)), Me.transform.position);
        NoErrors();
    }

    [Fact]
    public void Doors()
    {
        Scene(1);
        Jump();
        // Each door is a House object holding a child Door; the GUI rotates that child when the
        // door is used.
        DoorScript Door(Vector3 at, bool open)
        {
            var d = Add<DoorScript>("House");
            d.isOpen = open;
            Obj("Door", d.transform).SetActive(true);
            d.transform.position = at;
            return Activate(d);
        }
        var near = Door(Me.transform.position + Me.transform.forward * 2, false);
        var far = Door(Me.transform.position + Me.transform.forward * 20, true);
        Player.Run(0.6f);
        // Only closed doors near the player are tracked. The far door is both open and 20 units
        // away, so only the near one is listed.
        Assert.Equal(new[] { near.transform }, IM.closedDoors);
        Press(0);
        Assert.Empty(IM.closedDoors);
        // Opening turns the door child 90 degrees about y and takes the door off the closed list;
        // a second press closes it and adds it back.
        Assert.Equal(90f, near.transform.GetChild(0).localEulerAngles.y, 1);
        Press(0);
        Assert.Equal(new[] { near.transform }, IM.closedDoors);
        Assert.Equal(1, Gui.transform.GetChild(0).childCount);
        NoErrors();
    }

    [Fact]
    public void StormStages()
    {
        Scene(1);
        // GameTime is set to 100 before the stage loop, so the stage scales and heights below
        // apply under that setting.
        IM.OnPhotonCustomRoomPropertiesChanged(new ExitGames.Client.Photon.Hashtable { { "GameTime", 100 } });
        foreach (var (left, width, y) in new[] { (0.875f, 0.77f, -123.78f), (0.7f, 0.66f, 1.22f), (0.58f, 0.5278f, 1.22f), (0.45f, 0.41f, 1.22f), (0.285f, 0.245f, 1.22f), (0.12f, 0.08f, 1.22f), (0.05f, 0.08f, 1.22f), (0.02f, 0.0592f, 1.22f) })
        {
            // Each stage is reached by moving startTime back by (1 − left) × 6,000,000 ms. For
            // example, left 0.875 moves it back 750,000 ms, and the expected ring scale is 0.77 ×
            // 400 = 308.
            IM.OnPhotonCustomRoomPropertiesChanged(new ExitGames.Client.Photon.Hashtable { { "startTime", PhotonNetwork.ServerTimestamp - (int)((1 - left) * 6000000) } });
            Player.Step();
            Assert.Equal(width * 400, Storm.localScale.x, 0);
            Assert.Equal(y, Storm.position.y, 0);
            // A point 40 units out is in the storm once the ring radius, width × 200 × RadiusFix,
            // falls below 40.
            Assert.Equal(width * 200 * IM.RadiusFix < 40, IngameManager.isOnStorm(new Vector3(40, 0, 0)));
        }
        NoErrors();
    }

    [Fact]
    public void SpawnShuffle()
    {
        // Twelve spawn points that can be told apart, with x values 0, 10, …, 110, so the order
        // they are shuffled into can be compared.
        Spawns = Enumerable.Range(0, 12).Select(i => new Vector3(i * 10, 60, i % 3)).ToArray();
        Vector3[] Order(int room, int seed)
        {
            Player.Reset();
            // Unity's random seed is set before each match to show that the shuffle depends on the
            // room's random value, not on the Unity seed.
            Random.InitState(seed);
            Online(5, 1, new ExitGames.Client.Photon.Hashtable { { "random", room } });
            return IngameScript.SpawnPoints;
        }
        var a = Order(77, 1);
        Assert.Equal(Spawns.OrderBy(v => v.x), a.OrderBy(v => v.x));
        // Same room value with a different seed gives the same order; a different room value gives
        // a different order.
        Assert.Equal(a, Order(77, 2));
        var b = Order(78, 1);
        Assert.NotEqual(a, b);
        Assert.Equal(b[2], Me.transform.position);
        NoErrors();
    }

    [Fact]
    public void MapBoundsAndRandomPoints()
    {
        // Moving the bounds marker to x = 220 moves the map bounds with it: x from 20 to 420 is
        // 220 ± 200.
        BoundAt = new Vector3(220, 0, 0);
        Scene(1);
        Assert.Equal(new[] { 20f, 420f, -150f, 150f }, IM.MapBounds);
        IM.OnPhotonCustomRoomPropertiesChanged(new ExitGames.Client.Photon.Hashtable { { "startTime", PhotonNetwork.ServerTimestamp - 250000 } });
        Player.Step();
        for (int i = 0; i < 40; i++)
        {
            var p = IM.GetRandomPoint();
            // Random points must stay inside the left bound, above y = −5, and outside the storm;
            // the point is printed if the check fails.
            Assert.True(p.x >= 20 && p.y > -5 && !IngameManager.isOnStorm(p), p.ToString());
        }
        IM.OnPhotonCustomRoomPropertiesChanged(new ExitGames.Client.Photon.Hashtable { { "startTime", -500000 } });
        Player.Step();
        // When the storm has closed fully there is nowhere left, and Vector3.zero comes back.
        Assert.Equal(Vector3.zero, IM.GetRandomPoint());
        NoErrors();
    }

    [Fact]
    public void KillCamOrder()
    {
        PlayerPrefs.SetInt("numofenemies", 3);
        Scene(0);
        var b = Bots;
        // b[0] is already dead when it kills the player, so the kill cam skips it and starts at
        // b[1].
        Hit(b[0], 200, -1);
        Hit(Me, 150, b[0].GetMyID());
        Player.Step();
        Assert.Same(b[1], Cam.Target);
        // PrevCam from b[1] wraps to b[2], and NextCam goes back to b[1].
        IM.PrevCam();
        Assert.Same(b[2], Cam.Target);
        IM.NextCam();
        Assert.Same(b[1], Cam.Target);
        Hit(b[1], 200, -1);
        Hit(b[2], 200, -1);
        IM.NextCam();
        // With every bot dead the end screen does not open at once; it waits about 3 s.
        Assert.False(EndScreen.activeSelf);
        Player.Run(3.1f);
        Assert.True(EndScreen.activeSelf);
        NoErrors();
    }

    [Fact]
    public void PickUpDistances()
    {
        Scene(1);
        Player.Run(3.3f);
        Jump();
        var loot = IM.PickUpWeapons.ToList();
        // Only weapons with ID 0 or 1 are used, so each pickup below is an equippable gun.
        var guns = loot.Where(t => t.GetComponent<PickUpWeapon>().weaponID is 0 or 1).ToList();
        Assert.False(guns[0].GetChild(0).gameObject.activeSelf);
        int Buttons() => Gui.transform.GetChild(0).childCount;
        void Go(Transform t, float back)
        {
            Near(t, back);
            Player.Run(1.6f);
        }
        // At 4.4 units the pickup's first child shows, but no pickup button appears yet.
        Go(guns[0], 4.4f);
        Assert.True(guns[0].GetChild(0).gameObject.activeSelf);
        Assert.Equal(0, Buttons());
        for (int i = 0; i < 6; i++)
        {
            // At 3.4 units a button appears and one press takes the gun; six pickups fill every
            // empty slot.
            Go(guns[i], 3.4f);
            Assert.Equal(1, Buttons());
            Press(0);
            Player.Step();
        }
        Assert.False(Me.emptySlot);
        // With no empty slot, standing at 1.3 units does not pick up the gun by itself.
        Go(guns[6], 1.3f);
        Assert.True(guns[6]);
        var wood = loot.First(t => t.GetComponent<PickUpWeapon>().weaponID == -1);
        // Wood at 1.5 units is not picked up by itself, but at 1.3 units it is.
        Go(wood, 1.5f);
        Assert.True(wood);
        Go(wood, 1.3f);
        Assert.False(wood);
        NoErrors();
    }
}
