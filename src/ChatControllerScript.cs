/*
 * Keeps one Photon Chat connection alive across scene loads and relays public-channel traffic to
 * whichever ChatTextScript has set itself in chatTextScript. Start connects with the chat app id
 * from the Photon server settings and uses PhotonNetwork.NickName as the user id. Update pumps the
 * client every frame so that its callbacks fire. Once connected, it subscribes to "Public" and
 * announces the join, chatMessage publishes lines prefixed with the username, and received
 * messages are appended to the chat view.
 */
using UnityEngine;
using Photon.Pun;
using Photon.Chat;
using ExitGames.Client.Photon;

public class ChatControllerScript : MonoBehaviour, IChatClientListener
{
    public static ChatControllerScript chatControllerScript;
    public ChatTextScript chatTextScript;

    private ChatClient chatClient;

    void Awake()
    {
        // The first instance becomes the static reference and survives scene loads. Later copies
        // destroy their own object, so only one chat client connects.
        if (chatControllerScript == null)
        { //first instance
            DontDestroyOnLoad(this.gameObject);
            chatControllerScript = this;
        }
        else if (chatControllerScript != this)
        { //the second instance
            Destroy(this.gameObject);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        print("Chat app id set: " + !string.IsNullOrEmpty(PhotonNetwork.PhotonServerSettings.AppSettings.AppIdChat));

        chatClient = new ChatClient(this, ConnectionProtocol.Udp);
        chatClient.ChatRegion = "US";
        // The user id is read from PhotonNetwork.NickName at this moment, so it reflects whatever
        // nickname was set before Start runs.
        chatClient.Connect(PhotonNetwork.PhotonServerSettings.AppSettings.AppIdChat, "something", new AuthenticationValues(PhotonNetwork.NickName));
    }

    // Update is called once per frame
    void Update()
    {
        // ChatClient does its work only inside Service. Without this per-frame call, no
        // connection, subscription or message callbacks arrive.
        chatClient.Service();
    }

    public void DebugReturn(DebugLevel level, string message)
    {
    }

    public void OnChatStateChange(ChatState state)
    {
    }

    public void OnConnected()
    {
        print("()()()()()() Chat Connected!");
        chatClient.Service();
        chatClient.Subscribe(new string[] { "Public" });
        // Both this announcement and chatMessage read username from the scene's GameControl, so
        // one must be present when they run.
        chatClient.PublishMessage("Public", "[][][]" + FindObjectOfType<GameControl>().username + " has joined the game!");
        chatClient.SetOnlineStatus(ChatUserStatus.Online);
    }

    public void chatMessage(string message)
    {
        chatClient.PublishMessage("Public", FindObjectOfType<GameControl>().username + ": " + message);
    }

    public void OnDisconnected()
    {
        print("I AM THE DISCONNECTED!!!!!!");
    }

    public void OnGetMessages(string channelName, string[] senders, object[] messages)
    {
        // senders and messages are parallel arrays. Each message is cast to string and appended in
        // arrival order, which needs chatTextScript to have been set already.
        for (int x = 0; x < senders.Length; x++)
        {
            chatTextScript.addMessageToChat((string)messages[x]);
        }
    }

    public void OnSubscribed(string[] channels, bool[] results)
    {
        print("Subscribed to channels!");
    }

    public void OnPrivateMessage(string sender, object message, string channelName)
    {
    }

    public void OnStatusUpdate(string user, int status, bool gotMessage, object message)
    {
    }

    public void OnUnsubscribed(string[] channels)
    {
    }
}
