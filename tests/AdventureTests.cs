/*
 * Plays the Adventure scene as a logged-in player and checks networking, movement, jumping,
 * respawn, camera, capsules and score. Most tests start from Game.InAdventure, so the player is
 * registered as Amy, online in a room and spawned at the default saved location. Positions are
 * compared with a small tolerance because movement runs through simulated frames. Movement amounts
 * follow from key step counts, for example 50 W steps moving 5 units, which is 0.1 per step.
 */
using System;
using System.Linq;
using Photon.Pun;
using UnityEngine;
using Xunit;

public class AdventureTests
{
    /// <summary>
    /// The default saved location, matching the x a new account gets in AccountTests; y is the
    /// height the body rests at on the ground.
    /// </summary>
    static readonly Vector3 spawn = new Vector3(194.3503f, 2.1f, 28.87674f);

    /// <summary>
    /// Compares by distance, so one tolerance of 0.05 units covers all three axes at once.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual, float within = 0.05f) =>
        Assert.True(Vector3.Distance(expected, actual) <= within, $"expected {expected}, was {actual}");

    [Fact]
    public void EnteringGoesOnlineAndSpawnsThePlayerOnTheGroundAtTheSavedLocation()
    {
        using var game = Game.InAdventure();
        var shown = game.Run("show");
        Assert.Contains("OnlineStatus: Online: 1", shown);
        Assert.Contains("HP: 2", shown);
        Assert.Contains("MaxHP: 2", shown);
        Assert.Contains("Username: Amy", shown);
        Assert.Equal("Amy", PhotonNetwork.NickName);
        Near(spawn, game.Position("Body"));
        // Entering must not duplicate the world or the player: exactly one terrain and one player
        // entity exist.
        Assert.Single(UnityEngine.Object.FindObjectsOfType<Terrain>());
        Assert.Single(UnityEngine.Object.FindObjectsOfType<PlayerEntityScript>());
    }

    [Fact]
    public void WhenEveryRoomIsFullTheGameGoesOffline()
    {
        using var game = new Game();
        game.Register();
        // Adds a room held by other players that is already at its limit, so joining finds no
        // space.
        PhotonNetwork.AddRoomOfOthers("Full", 2, 2);
        var printed = game.Run("click Adventure", "wait 1");
        Assert.Contains("All rooms full, entering into offline mode...", printed);
        Assert.True(PhotonNetwork.OfflineMode);
        Assert.Equal("Offline", game.Text("OnlineStatus"));
    }

    [Fact]
    public void ARoomNameTakenOnTheServerIsRetried()
    {
        using var game = Game.InAdventure();
        PhotonNetwork.LeaveRoom();
        PhotonNetwork.AddRoomOfOthers("Room 7", 1, 4);
        // Asks for a room name that the server already holds, so the first create fails and the
        // game must pick again.
        PhotonNetwork.CreateRoom("Room 7", new Photon.Realtime.RoomOptions { MaxPlayers = 18 });
        var printed = game.Run("wait 0.1");
        Assert.Contains("Failed to create room. Retrying...", printed);
        Assert.Contains("Successfully created room!", printed);
        // The retried room is a new one holding only the local player.
        Assert.Single(PhotonNetwork.PlayerList);
    }

    [Fact]
    public void KeysMoveTheBodyRelativeToTheCamera()
    {
        using var game = Game.InAdventure();
        game.Run("key W 50");
        Near(spawn + new Vector3(0, 0, 5), game.Position("Body"));
        game.Run("key A 20");
        Near(spawn + new Vector3(-2, 0, 5), game.Position("Body"));
        // Turning 45 steps and then 10 steps forward moves the body 1 unit along -x, so the turn
        // was 90 degrees, 2 degrees per step, and forward is taken from the camera.
        game.Run("key LeftArrow 45", "key UpArrow 10");
        Near(spawn + new Vector3(-3, 0, 5), game.Position("Body"));
    }

    /// <summary>
    /// Runs the given commands and then 150 waits of 0.02 s, three seconds in all, recording the
    /// highest body height seen at any step; three seconds is enough to land again.
    /// </summary>
    static float Peak(Game game, params string[] commands)
    {
        float peak = 0;
        foreach (var command in commands.Concat(Enumerable.Repeat("wait 0.02", 150)))
        {
            game.Run(command);
            peak = Math.Max(peak, game.Position("Body").y);
        }
        return peak;
    }

    [Fact]
    public void SpaceJumpsThenDoubleJumpsInTheAirButNotAThirdTime()
    {
        using var game = Game.InAdventure();
        var single = Peak(game, "key Space");
        Assert.InRange(single, 4.6f, 5.1f);
        Assert.Equal(spawn.y, game.Position("Body").y, 2);
        // The body is green while grounded and turns blue once in the air.
        Assert.Equal(Color.green, game.Get<Renderer>("Body").material.GetColor("_Color"));

        game.Run("key Space", "wait 0.1");
        Assert.Equal(Color.blue, game.Get<Renderer>("Body").material.GetColor("_Color"));
        // Lets the previous jump land before measuring the double jump from the ground.
        game.Run("wait 2");
        var twice = Peak(game, "key Space", "wait 0.3", "key Space");
        Assert.True(twice > single + 1, $"double jump peak {twice}, single {single}");
        // A third press in the air adds nothing, so the peak matches the double jump to one
        // decimal.
        var thrice = Peak(game, "key Space", "wait 0.3", "key Space", "wait 0.3", "key Space");
        Assert.Equal(twice, thrice, 1);

        // Landed, the fall speed is gone: walking off the ground's edge (z 115) starts from rest.
        game.Get<AdventurerController>("Body").moveToPosition(spawn.x, spawn.y, 113);
        // 35 steps of W move 3.5 units from z 113 to 116.5, past the edge, and the short drop of
        // 0.1 to 1 unit shows the fall began at zero speed.
        game.Run("wait 0.1", "key W 35");
        Assert.InRange(game.Position("Body").y, spawn.y - 1, spawn.y - 0.1f);
    }

    [Fact]
    public void FallingBelowTheWorldPutsTheBodyBackAbove()
    {
        using var game = Game.InAdventure();
        // Places the body 20 units below the ground.
        game.Get<AdventurerController>("Body").moveToPosition(0, -20, 0);
        game.Run("wait 0.04");
        // One frame later the body has been lifted to between 29 and 30 units, then it falls back
        // and rests on the ground at y 2.1.
        Assert.InRange(game.Position("Body").y, 29f, 30f);
        game.Run("wait 3");
        Near(new Vector3(0, 2.1f, 0), game.Position("Body"));
    }

    [Fact]
    public void CameraFollowsTurnsWithinItsPitchAndOnlyTheLocalOneIsOn()
    {
        using var game = Game.InAdventure();
        var distance = Vector3.Distance(game.Position("Camera"), game.Position("Body"));
        game.Run("key LeftArrow 45");
        var forward = game.Find("Camera").transform.forward;
        // Facing -x after the 90 degree turn, an x of -cos 20 degrees means the camera looks 20
        // degrees downward.
        Assert.Equal(-Math.Cos(20 * Math.PI / 180), forward.x, 2);
        Assert.Equal(distance, Vector3.Distance(game.Position("Camera"), game.Position("Body")), 2);
        // The name canvas turns with the camera so it faces the same way.
        Assert.Equal(forward.x, game.Find("PlayerCanvas").transform.forward.x, 2);
        Assert.Equal("Amy", game.Text("PlayerName"));

        game.Run("drag 0 -100 2");
        // A large drag one way ends at 85 degrees down and the other way at 45 degrees up, so the
        // pitch is held inside those bounds.
        Assert.Equal(-Math.Sin(85 * Math.PI / 180), game.Find("Camera").transform.forward.y, 3);
        game.Run("drag 0 100 2");
        Assert.Equal(Math.Sin(45 * Math.PI / 180), game.Find("Camera").transform.forward.y, 3);

        // A second player object made locally is not the local player, so its camera stays off.
        var other = UnityEngine.Object.Instantiate((GameObject)Resources.Load("PhotonPrefabs/Player"));
        game.Run("wait 0.02");
        var otherEntity = other.GetComponent<PlayerEntityScript>();
        Assert.False(otherEntity.camera.GetComponent<Camera>().enabled);
        Assert.True(game.Get<Camera>("Camera").enabled);
        // Offline every player is active: the other camera now follows its own body from behind.
        game.Run("key Escape", "click Multiplayer", "click Disconnect", "wait 0.04");
        Assert.True(otherEntity.camera.GetComponent<Camera>().enabled);
        // Once offline, the other player's camera keeps the same distance from its body as the
        // local camera does.
        Assert.Equal(distance, Vector3.Distance(otherEntity.camera.transform.position, otherEntity.body.transform.position), 2);
    }

    [Fact]
    public void CollectingEveryCapsuleOfTheAreaRaisesHealthOnce()
    {
        using var game = Game.InAdventure();
        var printed = game.Run("key W 110");
        // Walking 11 units forward collects three capsules, so the message appears three times; HP
        // and MaxHP both go from 2 to 3 once the area is complete.
        Assert.Equal(3, printed.Split("HP Capsule Obtained!").Length - 1);
        Assert.Null(game.Find("Capsule1"));
        Assert.Equal(("3", "3"), (game.Text("HP"), game.Text("MaxHP")));
        // The data lists the area, the count collected, then the capsule numbers in ascending
        // order.
        Assert.Equal("Meadow, 3, 1, 2, 3", game.Control.healthCapsuleManager.getCapsuleData());

        // Adding a capsule that is already held changes nothing, so health stays at 3.
        game.Control.addCapsule("Meadow", 2);
        Assert.Equal((3f, 3f), (game.Control.health, game.Control.maxHealth));
    }

    [Fact]
    public void CapsuleNumbersStayAscendingWithoutDuplicates()
    {
        using var game = new Game();
        var manager = game.Control.healthCapsuleManager;
        // Areas are separated by semicolons, each giving a name and its total capsule count.
        manager.setWorldCapsuleData("Meadow, 3;Cave, 2;Well, 1");
        manager.setCapsuleData("Meadow, 1, 3");
        // A number already in the list is ignored.
        manager.addCapsule("Meadow", 3);
        Assert.Equal("Meadow, 1, 3", manager.getCapsuleData());
        manager.addCapsule("Meadow", 1);
        // Number 1 is inserted ahead of 3 and the count rises to 2.
        Assert.Equal("Meadow, 2, 1, 3", manager.getCapsuleData());
        manager.addCapsule("Cave", 5);
        // An area not yet listed is appended with count 1; an incomplete area does not raise max
        // health.
        Assert.Equal("Meadow, 2, 1, 3;Cave, 1, 5", manager.getCapsuleData());
        Assert.Equal(2f, game.Control.maxHealth);
        manager.addCapsule("Meadow", 2);
        // The third Meadow capsule completes 3 of 3 and raises health and max health from 2 to 3.
        Assert.Equal("Meadow, 3, 1, 2, 3;Cave, 1, 5", manager.getCapsuleData());
        Assert.Equal((3f, 3f), (game.Control.health, game.Control.maxHealth));
        // The only capsule of an area completes it at once, and only once.
        manager.addCapsule("Well", 1);
        manager.addCapsule("Well", 1);
        Assert.Equal((4f, 4f), (game.Control.health, game.Control.maxHealth));
    }

    [Fact]
    public void ScoreReachesTheLocalPlayersProperties()
    {
        using var game = Game.InAdventure();
        game.Get<ScoreHelper>("HUD").Score = 7;
        game.Run("wait 0.02");
        // The score reaches the local player's custom properties within one frame.
        Assert.Equal(7, PhotonNetwork.LocalPlayer.CustomProperties["score"]);
    }

    [Fact]
    public void MultiplayerSettingsKeepsOneInstanceAcrossScenes()
    {
        using var game = new Game();
        game.Register();
        var first = UnityEngine.Object.FindObjectOfType<MultiplayerSettings>();
        game.Run("click Adventure", "wait 0.1", "key Escape", "click MainMenu", "wait 0.1");
        Assert.Equal("Title", Engine.scene);
        // Returning to Title and loading it again keeps the first MultiplayerSettings instance,
        // and no second one is made.
        Assert.Same(first, Assert.Single(UnityEngine.Object.FindObjectsOfType<MultiplayerSettings>()));
    }
}
