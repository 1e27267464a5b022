/*
 * Tests the in-game chat in the Adventure scene: connecting and announcing the player, refusing an
 * empty chat app id, focus and sending from the input field, trimming, the six-line limit, the
 * channel view, and whether the panel takes raycasts. Messages are sent by typing into ChatInput
 * and read back from the ChatText and ChatGui texts.
 */
using System.Linq;
using Photon.Chat;
using Photon.Pun;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ChatTests
{
    [Fact]
    public void EnteringConnectsToChatAndAnnouncesThePlayer()
    {
        using var game = Game.InAdventure();
        // The join notice arrives as the first line, so the text begins with a newline.
        Assert.Equal("\n[][][]Amy has joined the game!", game.Text("ChatText"));
    }

    [Fact]
    public void AnEmptyChatAppIdIsRefused()
    {
        using var game = new Game();
        game.Register();
        // Clearing the chat app id before entering makes the chat refuse to connect, and no text
        // is shown.
        PhotonNetwork.PhotonServerSettings.AppSettings.AppIdChat = "";
        var printed = game.Run("click Adventure", "wait 1");
        Assert.Contains("Chat app id set: False", printed);
        Assert.Contains("I AM THE DISCONNECTED!!!!!!", printed);
        Assert.Equal("", game.Text("ChatText"));
    }

    [Fact]
    public void TypingFocusesTheChatBlocksMovementAndEnterSends()
    {
        using var game = Game.InAdventure();
        var before = game.Position("Body");
        // T focuses the chat input, and while it has focus movement keys do nothing.
        game.Run("key T", "key W 20");
        Assert.Equal(before, game.Position("Body"));

        game.Run("type ChatInput hello there");
        Assert.EndsWith("\nAmy: hello there", game.Text("ChatText"));
        // Sending clears the input and gives focus back to movement, so W moves the body again.
        Assert.Equal("", game.Get<InputField>("ChatInput").text);
        game.Run("key W 20");
        Assert.NotEqual(before, game.Position("Body"));

        // Back in the scene a second time, the chat still sends and shows.
        game.Run("key Escape", "click MainMenu", "click Adventure", "wait 1", "type ChatInput again");
        Assert.EndsWith("\nAmy: again", game.Text("ChatText"));
    }

    [Fact]
    public void MessagesAreTrimmedEmptyOnesAreNotSentAndOnlySixLinesStay()
    {
        using var game = Game.InAdventure();
        var chatText = game.Get<ChatTextScript>("ChatPanel");
        chatText.input.text = "  padded  ";
        // Sends directly with spaces around the text; the message shows trimmed as padded.
        chatText.sendMessageToServer();
        // Typing nothing sends nothing, so no empty line is added.
        game.Run("type ChatInput", "wait 0.1");
        Assert.Equal("\n[][][]Amy has joined the game!\nAmy: padded", game.Text("ChatText"));

        game.Run(Enumerable.Range(2, 7).Select(i => "type ChatInput m" + i).ToArray());
        // Seven more messages make nine lines; only the last six, m3 to m8, remain.
        Assert.Equal(string.Concat(Enumerable.Range(3, 6).Select(i => "\nAmy: m" + i)), game.Text("ChatText"));
    }

    [Fact]
    public void ChannelSelectorShowsItsChannelInTheChatView()
    {
        using var game = Game.InAdventure();
        Assert.Equal("Public", game.Text("ChannelPublic"));
        game.Run("type ChatInput hello", "click ChannelPublic");
        // The channel view shows the same lines without the leading newline.
        Assert.Equal("[][][]Amy has joined the game!\nAmy: hello", game.Get<Text>("ChatGui").text);
    }

    [Fact]
    public void InactiveChatPanelLetsRaycastsThrough()
    {
        using var game = Game.InAdventure();
        var filter = game.Get<IgnoreUiRaycastWhenInactive>("ChatPanel");
        Assert.True(filter.IsRaycastLocationValid(new Vector2(1, 1), null));
        game.Run("key Escape", "click Multiplayer", "click Disconnect", "wait 0.1");
        // After disconnecting, the inactive panel reports raycasts as not valid at the same point.
        Assert.False(filter.IsRaycastLocationValid(new Vector2(1, 1), null));
    }
}
