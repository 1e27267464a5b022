/*
 * Tests the pause menu, multiplayer menu, saving and quitting from each scene, the title screen's
 * map graphic and the World Builder's pause. Pausing sets the time scale to zero, so movement and
 * game-time waits stop until Escape resumes. Save checks rely on the printed success text, and the
 * save-and-restore test writes in one run and reads back in a second run over the same folder.
 */
using System.Globalization;
using System.IO;
using Photon.Pun;
using UnityEngine;
using Xunit;

public class MenuTests
{
    [Fact]
    public void EscapePausesFreezingPhysicsAndCoroutinesAndResumes()
    {
        using var game = Game.InAdventure();
        // An extra player object with no owner, which the game removes after half a second of game
        // time.
        var copy = Object.Instantiate((GameObject)Resources.Load("PhotonPrefabs/Player"));
        var before = game.Position("Body");
        game.Run("key Escape", "key W 20", "wait 1");
        Assert.NotNull(game.Find("PauseMenu"));
        Assert.Equal(0, Time.timeScale);
        // With time stopped, neither W nor a one-second wait moves the body or removes the copy.
        Assert.Equal(before, game.Position("Body"));
        // The ownerless copy is cleaned up half a second of game time after it starts.
        Assert.False(copy == null);

        game.Run("click Multiplayer");
        Assert.Null(game.Find("PauseMenu"));
        game.Run("click Back");
        Assert.Null(game.Find("MultiplayerMenu"));
        // Resuming and waiting 0.6 s lets the half-second cleanup finish.
        game.Run("key Escape", "wait 0.6");
        Assert.Null(game.Find("PauseMenu"));
        Assert.Equal(1, Time.timeScale);
        Assert.True(copy == null);
    }

    [Fact]
    public void DisconnectGoesOfflineOnceAndThePlayerStillMoves()
    {
        using var game = Game.InAdventure();
        game.Run("key Escape", "click Multiplayer", "click Disconnect", "wait 0.1");
        Assert.Equal("Offline", game.Text("OnlineStatus"));
        Assert.Null(game.Find("ChatPanel"));
        Assert.False(PhotonNetwork.IsConnected);
        var before = game.Position("Body");
        game.Run("key W 10");
        // Offline, ten W steps still move the body 1 unit forward.
        Assert.Equal(before.z + 1, game.Position("Body").z, 2);

        Assert.Contains("The game is already in offline mode!", game.Run("key Escape", "click Multiplayer", "click Disconnect"));
    }

    [Fact]
    public void ConnectOnlineRespawnsThePlayerWhereItWasOnlyWhenOffline()
    {
        using var game = Game.InAdventure();
        Assert.Contains("The game is already in multiplayer mode!", game.Run("key Escape", "click Multiplayer", "click ConnectOnline"));
        game.Run("click Disconnect", "wait 0.1", "key W 10");
        var where = game.Position("Body");

        // Reconnecting from offline respawns one player at the position it had reached, not at the
        // saved location.
        game.Run("key Escape", "click Multiplayer", "click ConnectOnline", "wait 1");
        Assert.Equal("Online: 1", game.Text("OnlineStatus"));
        Assert.NotNull(game.Find("ChatPanel"));
        Assert.Single(Object.FindObjectsOfType<PlayerEntityScript>());
        Assert.Equal(where.z, game.Position("Body").z, 2);
    }

    [Fact]
    public void MainMenuSavesAndALaterRunRestoresThePlayer()
    {
        // Under a locale that writes decimals with a comma.
        var culture = CultureInfo.CurrentCulture;
        var comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        (comma.NumberFormat.NumberDecimalSeparator, comma.NumberFormat.NumberGroupSeparator) = (",", ".");
        CultureInfo.CurrentCulture = comma;
        var folder = Game.NewFolder();
        using (var first = new Game(folder))
        {
            first.Register();
            // Walking 11 units collects the three Meadow capsules before saving from the pause
            // menu.
            first.Run("click Adventure", "wait 1", "key W 110");
            Assert.Contains("Successfully saved user data", first.Run("key Escape", "click MainMenu"));
            Assert.Equal("Title", Engine.scene);
            Assert.Equal(1, Time.timeScale);
        }
        using var game = new Game(folder);
        game.LogIn();
        game.Run("click Adventure", "wait 1");
        Assert.Equal(("3", "3"), (game.Text("HP"), game.Text("MaxHP")));
        Assert.Equal("Meadow, 3, 1, 2, 3", game.Control.healthCapsuleManager.getCapsuleData());
        // The restored body stands 11 units further along z than the spawn at 28.877, and the
        // saved x keeps its 194.35 under the comma locale.
        Assert.Equal(28.877f + 11, game.Position("Body").z, 1);
        Assert.Equal(194.35, game.Control.savedLocationX, 2);
        Directory.Delete(folder, true);
        CultureInfo.CurrentCulture = culture;
    }

    [Fact]
    public void QuitInThePauseMenuSavesThenQuits()
    {
        using var game = Game.InAdventure();
        Assert.Contains("Successfully saved user data", game.Run("key Escape", "click Quit"));
        Assert.True(Engine.quit);
        Assert.False(PhotonNetwork.IsConnected);
    }

    [Fact]
    public void AGuestQuitsAtOnce()
    {
        using var game = new Game();
        // Loads Adventure without logging in, so the player is a guest and quitting saves nothing.
        UnityEngine.SceneManagement.SceneManager.LoadScene("Adventure");
        var printed = game.Run("wait 1", "key Escape", "click Quit");
        Assert.Contains("This is a guest account, so nothing was saved!", printed);
        Assert.True(Engine.quit);
    }

    [Fact]
    public void TitleQuitQuitsWithoutAGameBehindIt()
    {
        using var game = new Game();
        game.Register();
        // Quitting from Title before any game was played prints no save message.
        Assert.DoesNotContain("saved", game.Run("click Quit"));
        Assert.True(Engine.quit);
    }

    [Fact]
    public void TitleQuitSavesAfterAGameWasLeft()
    {
        using var game = Game.InAdventure();
        game.Run("key W 10", "key Escape", "click MainMenu", "wait 0.1");
        // Having left a game, Title's Quit saves before quitting.
        Assert.Contains("Successfully saved user data", game.Run("click Quit"));
        Assert.True(Engine.quit);
    }

    [Fact]
    public void MapGraphicGrowsEverySecondAndStartsAgainAfterFive()
    {
        using var game = new Game();
        game.Register();
        bool Shown(string name) => game.Get<Renderer>(name).enabled;
        game.Run("wait 0.02");
        // At first only the small cylinder shows, after a second the medium one, after two the
        // large one, and after five all but the small one are hidden again.
        Assert.Equal((true, false, false), (Shown("CylinderSmall"), Shown("CylinderMedium"), Shown("CylinderLarge")));
        game.Run("wait 1.02");
        Assert.Equal((true, false), (Shown("CylinderMedium"), Shown("CylinderLarge")));
        game.Run("wait 1");
        Assert.True(Shown("CylinderLarge"));
        game.Run("wait 3.04");
        Assert.Equal((false, false), (Shown("CylinderMedium"), Shown("CylinderLarge")));
    }

    [Fact]
    public void WorldBuilderPausesResumesAndLeaves()
    {
        using var game = new Game();
        game.Register();
        // In the World Builder, Escape pauses, a second Escape resumes, and MainMenu returns to
        // Title with time running.
        game.Run("click WorldBuilder", "key Escape");
        Assert.Equal(0, Time.timeScale);
        game.Run("key Escape");
        Assert.Null(game.Find("PauseMenu"));
        game.Run("key Escape", "click MainMenu");
        Assert.Equal(("Title", 1f), (Engine.scene, Time.timeScale));
        game.Run("click WorldBuilder", "key Escape", "click Quit");
        Assert.True(Engine.quit);
    }
}
