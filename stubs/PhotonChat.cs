// Stand-in for Photon Chat (Photon.Chat) and the chat view of its demo (ChatGui): an in-process
// chat server whose channels keep their messages. A client's callbacks reach its listener only
// inside Service().
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.UI;

namespace Photon.Chat
{
    public enum ChatState { Disconnected, ConnectedToFrontEnd }

    public static class ChatUserStatus
    {
        public const int Online = 2;
    }

    public class AuthenticationValues
    {
        public string UserId;
        public AuthenticationValues(string userId) { UserId = userId; }
    }

    public interface IChatClientListener
    {
        void DebugReturn(DebugLevel level, string message);
        void OnChatStateChange(ChatState state);
        void OnConnected();
        void OnDisconnected();
        void OnGetMessages(string channelName, string[] senders, object[] messages);
        void OnSubscribed(string[] channels, bool[] results);
        void OnPrivateMessage(string sender, object message, string channelName);
        void OnStatusUpdate(string user, int status, bool gotMessage, object message);
        void OnUnsubscribed(string[] channels);
    }

    public class ChatClient
    {
        internal static Dictionary<string, List<object>> channels = new Dictionary<string, List<object>>();
        static List<ChatClient> clients = new List<ChatClient>();

        IChatClientListener listener;
        List<Action> pending = new List<Action>();
        HashSet<string> subscribed = new HashSet<string>();
        string userId;
        bool connected;

        public string ChatRegion { get; set; }

        /// <summary>
        /// The protocol argument is ignored here; Photon Chat uses it to choose the transport to
        /// the chat server.
        /// </summary>
        public ChatClient(IChatClientListener listener, ConnectionProtocol protocol) { this.listener = listener; }

        internal static void Reset() { channels.Clear(); clients.Clear(); }

        /// <summary>An empty app id is refused: no connection, and OnDisconnected in the next Service().</summary>
        public bool Connect(string appId, string appVersion, AuthenticationValues authValues)
        {
            if (string.IsNullOrEmpty(appId))
            {
                pending.Add(() => listener.DebugReturn(DebugLevel.ERROR, "Connect refused: the chat app id is empty."));
                pending.Add(listener.OnDisconnected);
                return false;
            }
            userId = authValues.UserId;
            connected = true;
            clients.Add(this);
            pending.Add(() => listener.OnChatStateChange(ChatState.ConnectedToFrontEnd));
            pending.Add(listener.OnConnected);
            return true;
        }

        public void Service()
        {
            var now = pending;
            pending = new List<Action>();
            foreach (var callback in now) callback();
        }

        public bool Subscribe(string[] channelNames)
        {
            if (!connected) return false;
            foreach (var name in channelNames)
            {
                subscribed.Add(name);
                if (!channels.ContainsKey(name)) channels[name] = new List<object>();
            }
            pending.Add(() => listener.OnSubscribed(channelNames, channelNames.Select(_ => true).ToArray()));
            return true;
        }

        /// <summary>Keeps the message in the channel and sends it to every subscriber, the sender too.</summary>
        public bool PublishMessage(string channelName, object message)
        {
            if (!connected || !channels.ContainsKey(channelName)) return false;
            channels[channelName].Add(message);
            foreach (var client in clients.Where(c => c.subscribed.Contains(channelName)))
                client.pending.Add(() => client.listener.OnGetMessages(channelName, new[] { userId }, new[] { message }));
            return true;
        }

        /// <summary>
        /// Nothing is sent and no OnStatusUpdate follows; Photon Chat sends the status to the chat
        /// server, which passes it on to the user's friends.
        /// </summary>
        public bool SetOnlineStatus(int status) => connected;
    }

    /// <summary>The chat view: shows the chosen channel's messages in its Text.</summary>
    public class ChatGui : MonoBehaviour
    {
        public Text CurrentChannelText;

        public void ShowChannel(string channelName)
        {
            if (ChatClient.channels.TryGetValue(channelName, out var messages))
                CurrentChannelText.text = string.Join("\n", messages);
        }
    }
}
