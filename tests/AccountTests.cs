/*
 * Exercises the account flow on the Login scene end to end through the host's typed and clicked
 * commands. Each test starts a fresh Game whose account data lives in its own folder.
 * Registration, username choice, login, password recovery and guest saving are checked by the text
 * the game prints, the panels that exist afterwards, the GameControl fields, and whether the
 * account file appears in that folder.
 */
using System.Collections.Generic;
using System.IO;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using Xunit;

public class AccountTests
{
    [Fact]
    public void LoginSceneStartsAndQuitGameEndsTheRun()
    {
        using var game = new Game();
        // Unknown object names and unknown verbs are reported as output rather than thrown, so the
        // run reaches QuitGame and sets the quit flag.
        var shown = game.Run("show", "click Nothing", "fly away", "click QuitGame");
        Assert.Contains("scene: Login", shown);
        Assert.Contains("Heading: Log in, or register a new account", shown);
        Assert.Contains("no active object named Nothing", shown);
        Assert.Contains("unknown command: fly", shown);
        Assert.True(Engine.quit);
    }

    [Fact]
    public void RegisterOpensThePanelRefusesAMismatchAndLogsTheNewPlayerIn()
    {
        using var game = new Game();
        // The confirm field exists only once the first Register click has opened the register
        // panel.
        Assert.Null(game.Find("ConfirmPassword"));
        game.Run("type Email amy@example.com", "type Password secret1", "click Register");
        Assert.NotNull(game.Find("ConfirmPassword"));

        Assert.Contains("Passwords do not match!", game.Run("type ConfirmPassword other", "click Register"));
        // A mismatch must stop before any account is stored, so no account file is written to the
        // run's folder.
        Assert.False(File.Exists(Path.Combine(game.Folder, "playfab.json")));

        game.Run("type ConfirmPassword secret1", "click Register");
        Assert.Null(game.Find("RegisterPanel"));
        Assert.NotNull(game.Find("LogInPanel"));
        Assert.False(string.IsNullOrEmpty(game.Control.playFabID));
        // A new account has no saved data: the defaults stay.
        Assert.Equal(2, game.Control.health);
        Assert.Equal(194.3503, game.Control.savedLocationX);
    }

    [Fact]
    public void UsernameIsSavedAndTheLiteralUsernameIsRefused()
    {
        using var game = new Game();
        game.Run("type Email amy@example.com", "type Password secret1", "click Register", "type ConfirmPassword secret1", "click Register");
        // The literal word Username is refused and the scene stays on Login with the panel still
        // open; any other name moves on to Title.
        Assert.Contains("Bad Username", game.Run("type Username Username", "click Continue"));
        Assert.Equal("Login", Engine.scene);
        Assert.NotNull(game.Find("LogInPanel"));

        game.Run("type Username Amy", "click Continue");
        Assert.Equal("Title", Engine.scene);
        Assert.Equal("Amy", game.Control.username);
    }

    [Fact]
    public void ALaterRunLogsInWithTheRightPasswordAndLoadsThePlayersData()
    {
        // The folder is shared by two runs, so the second Game sees the first run's account;
        // neither run owns it, and it is deleted by hand at the end.
        var folder = Game.NewFolder();
        using (var first = new Game(folder))
        {
            first.Register();
            // Writes user data straight through the client API while the first run is still logged
            // in, so the second run has data to load.
            PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest
            {
                Data = new Dictionary<string, string> { { "Health", "4" }, { "MaxHealth", "5" }, { "SavedLocation", "1, 2.5, 3" }, { "CapsuleData", "Meadow, 1, 2" } }
            }, null, null);
        }
        using var game = new Game(folder);
        var wrong = game.Run("type Email amy@example.com", "type Password nope", "click LogIn");
        Assert.Contains("/Client/LoginWithEmailAddress: Invalid email address or password", wrong);
        // After a failed login the next panel never appears.
        Assert.Null(game.Find("LogInPanel"));

        game.Run("type Password secret1", "click LogIn");
        Assert.NotNull(game.Find("LogInPanel"));
        var control = game.Control;
        Assert.Equal(("Amy", 4f, 5f), (control.username, control.health, control.maxHealth));
        Assert.Equal((1.0, 2.5, 3.0), (control.savedLocationX, control.savedLocationY, control.savedLocationZ));
        Assert.Equal("Meadow, 1, 2", control.healthCapsuleManager.getCapsuleData());
        // Capsule data is copied as stored, while the world data gives the area's total, 3 for
        // Meadow, not how many were collected.
        Assert.Equal("Meadow, 3", control.healthCapsuleManager.worldCapsuleData);

        // Registering the same email again on a later run is refused by the service.
        var taken = game.Run("click Register", "type ConfirmPassword secret1", "click Register");
        Assert.Contains("/Client/RegisterPlayFabUser: Email address not available", taken);
        Directory.Delete(folder, true);
    }

    [Fact]
    public void ForgotPasswordAnswersForAKnownEmailOnly()
    {
        using var game = new Game();
        game.Run("type Email amy@example.com", "type Password secret1", "click Register", "type ConfirmPassword secret1", "click Register");
        Assert.Contains("Successfully sent the account recovery email", game.Run("click ForgotPassword"));
        Assert.Contains("/Client/SendAccountRecoveryEmail: User not found", game.Run("type Email bob@example.com", "click ForgotPassword"));
        // Typing with no text leaves the email empty, and the service rejects that as invalid
        // input rather than as an unknown user.
        Assert.Contains("/Client/SendAccountRecoveryEmail: Invalid input parameters", game.Run("type Email", "click ForgotPassword"));
    }

    [Fact]
    public void QuitRegisterClosesTheRegisterPanel()
    {
        using var game = new Game();
        game.Run("click Register", "click QuitRegister");
        Assert.Null(game.Find("RegisterPanel"));
    }

    [Fact]
    public void AGuestSavesNothing()
    {
        using var game = new Game();
        // Saving without a login prints the guest message, writes no account file and does not
        // quit.
        Assert.Contains("This is a guest account, so nothing was saved!", game.Call(game.Control.save));
        Assert.False(File.Exists(Path.Combine(game.Folder, "playfab.json")));
        Assert.False(Engine.quit);
    }
}
