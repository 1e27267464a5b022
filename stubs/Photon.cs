// Stand-in for Photon PUN 2 (Photon.Pun, Photon.Realtime, Photon.Pun.UtilityScripts,
// ExitGames.Client.Photon): an in-process server with rooms and one local player. Calls change the
// server at once; the callbacks reach every active MonoBehaviourPunCallbacks on a later frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using Photon.Realtime;

namespace ExitGames.Client.Photon
{
    public enum ConnectionProtocol { Udp }
    public enum DebugLevel { ERROR }
}

namespace Photon.Realtime
{
    public class Player
    {
        public string NickName;
        public bool IsLocal { get; internal set; }
        public Dictionary<string, object> CustomProperties = new Dictionary<string, object>();
    }

    public class RoomOptions
    {
        public bool IsVisible = true, IsOpen = true;
        public byte MaxPlayers;
    }

    public class AppSettings
    {
        public string AppIdChat { get; set; }
    }

    public enum DisconnectCause { DisconnectByClientLogic }

    public interface IInRoomCallbacks
    {
        void OnPlayerEnteredRoom(Player newPlayer);
    }
}

namespace Photon.Pun
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class PunRPC : Attribute { }

    public struct PhotonMessageInfo { }

    public interface IPunObservable
    {
        void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
    }

    /// <summary>A writing stream collects values; a reading stream gives them back in order.</summary>
    public class PhotonStream
    {
        Queue<object> values;
        public bool IsWriting { get; }
        public PhotonStream(bool write, object[] incoming = null) { IsWriting = write; values = new Queue<object>(incoming ?? new object[0]); }
        public void SendNext(object obj) => values.Enqueue(obj);
        public object ReceiveNext() => values.Dequeue();
    }

    public class PhotonView : MonoBehaviour
    {
        public Player Owner { get; internal set; }
        public bool IsMine => Owner != null && Owner == PhotonNetwork.LocalPlayer;
    }

    public class ServerSettings
    {
        public AppSettings AppSettings { get; set; }
    }

    public class MonoBehaviourPunCallbacks : MonoBehaviour, IInRoomCallbacks
    {
        public virtual void OnConnected() { }
        public virtual void OnConnectedToMaster() { }
        public virtual void OnDisconnected(DisconnectCause cause) { }
        public virtual void OnJoinRandomFailed(short returnCode, string message) { }
        public virtual void OnCreateRoomFailed(short returnCode, string message) { }
        public virtual void OnCreatedRoom() { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnPlayerEnteredRoom(Player newPlayer) { }
    }

    public static class PhotonNetwork
    {
        class Room { public string name; public RoomOptions options; public List<Player> players = new List<Player>(); }

        static List<Room> rooms = new List<Room>();
        static Room room;
        static bool connected, offline;
        static List<Action<MonoBehaviourPunCallbacks>> pending = new List<Action<MonoBehaviourPunCallbacks>>();

        public static ServerSettings PhotonServerSettings { get; private set; }
        public static Player LocalPlayer { get; private set; }
        public static bool AutomaticallySyncScene { get; set; }
        public static bool IsConnected => connected;
        public static bool InRoom => room != null;
        public static int CountOfRooms => rooms.Count;
        public static Player[] PlayerList => room?.players.ToArray() ?? new Player[0];
        public static string NickName { get => LocalPlayer.NickName; set => LocalPlayer.NickName = value; }

        /// <summary>A flag only: setting it raises no callback; connecting clears it.</summary>
        public static bool OfflineMode { get => offline; set => offline = value; }

        internal static void Reset()
        {
            rooms.Clear(); pending.Clear();
            room = null; connected = offline = AutomaticallySyncScene = false;
            LocalPlayer = new Player { IsLocal = true, NickName = "" };
            PhotonServerSettings = JsonSerializer.Deserialize<ServerSettings>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "PhotonServerSettings.json")));
        }

        static void Later(Action<MonoBehaviourPunCallbacks> callback) => pending.Add(callback);

        internal static void DeliverCallbacks()
        {
            var now = pending;
            pending = new List<Action<MonoBehaviourPunCallbacks>>();
            foreach (var callback in now)
                foreach (var target in UnityEngine.Object.FindObjectsOfType<MonoBehaviourPunCallbacks>())
                    Engine.Safely(() => callback(target));
        }

        /// <summary>Hands each owned view's observers a writing stream, as a send to the room would.</summary>
        internal static void SerializeViews()
        {
            // Views are sent every frame while in a room, where PUN sends at its serialization
            // rate. There is no reading side, so no observer ever gets a reading stream.
            if (!InRoom) return;
            foreach (var view in UnityEngine.Object.FindObjectsOfType<PhotonView>().Where(v => v.IsMine))
                foreach (var observer in view.gameObject.components.OfType<IPunObservable>())
                    Engine.Safely(() => observer.OnPhotonSerializeView(new PhotonStream(true), new PhotonMessageInfo()));
        }

        /// <summary>For tests: a room of other players on the server.</summary>
        public static void AddRoomOfOthers(string name, int players, byte maxPlayers)
        {
            var r = new Room { name = name, options = new RoomOptions { MaxPlayers = maxPlayers } };
            for (int i = 0; i < players; i++) r.players.Add(new Player { NickName = "Other " + i });
            rooms.Add(r);
        }

        /// <summary>
        /// This always succeeds, even when already connected, unlike PUN, which warns and returns
        /// false when the client is not disconnected.
        /// </summary>
        public static bool ConnectUsingSettings()
        {
            offline = false;
            connected = true;
            Later(c => c.OnConnected());
            Later(c => c.OnConnectedToMaster());
            return true;
        }

        public static bool JoinRandomRoom()
        {
            var free = rooms.FirstOrDefault(r => r.options.IsOpen && r.options.IsVisible && r.players.Count < r.options.MaxPlayers);
            // A missing free room returns false here, while PUN returns true once the request is
            // sent and reports the failure only through the callback.
            if (!connected || room != null || free == null) { Later(c => c.OnJoinRandomFailed(32760, "No match found")); return false; }
            Join(free);
            return true;
        }

        public static bool CreateRoom(string roomName, RoomOptions roomOptions)
        {
            if (!connected || room != null || rooms.Any(r => r.name == roomName))
            {
                Later(c => c.OnCreateRoomFailed(32766, "A game with the specified id already exist."));
                return false;
            }
            var created = new Room { name = roomName, options = roomOptions };
            rooms.Add(created);
            Later(c => c.OnCreatedRoom());
            Join(created);
            return true;
        }

        static void Join(Room r)
        {
            room = r;
            r.players.Add(LocalPlayer);
            Later(c => c.OnJoinedRoom());
        }

        /// <summary>
        /// No OnLeftRoom callback is raised, unlike PUN. An emptied room is removed from the
        /// server.
        /// </summary>
        public static bool LeaveRoom()
        {
            if (room == null) return false;
            room.players.Remove(LocalPlayer);
            if (room.players.Count == 0) rooms.Remove(room);
            room = null;
            return true;
        }

        public static void Disconnect()
        {
            LeaveRoom();
            connected = false;
            Later(c => c.OnDisconnected(DisconnectCause.DisconnectByClientLogic));
        }

        /// <summary>Clones the registered prefab; its views belong to the local player.</summary>
        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group = 0)
        {
            // This clones even outside a room, unlike PUN, which logs an error and returns null
            // there. Other players get no copy.
            var prefab = (GameObject)Resources.Load(prefabName);
            var clone = (GameObject)Engine.Clone(prefab, position, rotation);
            foreach (var view in clone.Tree().SelectMany(g => g.components).OfType<PhotonView>()) view.Owner = LocalPlayer;
            return clone;
        }
    }
}

namespace Photon.Pun.UtilityScripts
{
    public static class PunPlayerScores
    {
        public static void SetScore(this Player player, int newScore) => player.CustomProperties["score"] = newScore;
    }
}
