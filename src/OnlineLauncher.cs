/*
 * Connects to Photon with the project settings on start, or again through Restart, and then tries
 * to join any room. If joining fails and no rooms exist, it creates a visible, open room for up to
 * 18 players under a random name and retries when creation fails. If rooms exist but none could be
 * joined, it disconnects through NetworkRoomController and switches PhotonNetwork to offline mode
 * in the disconnect callback.
 */
using UnityEngine;
using Photon.Pun;
using Photon.Realtime;

public class OnlineLauncher : MonoBehaviourPunCallbacks
{
    private bool enterOfflineMode = false;

    public void Restart()
    {
        Start();
    }

    void Start()
    {
        PhotonNetwork.ConnectUsingSettings();
    }

    public override void OnConnectedToMaster()
    {
        print("Connected to the master server.");
        PhotonNetwork.AutomaticallySyncScene = false;
        PhotonNetwork.JoinRandomRoom();
    }

    public override void OnJoinRandomFailed(short returnCode, string message)
    {
        print("Unable to join a random room. " + message);
        // A nonzero room count here means rooms exist but none accepted this client, and that case
        // is treated as every room being full.
        if (PhotonNetwork.CountOfRooms == 0)
        {
            CreateRoom();
        } else
        {
            print("All rooms full, entering into offline mode...");
            if (PhotonNetwork.OfflineMode)
            {
                print("The game is already in offline mode!");
                return;
            }

            // This flag lets OnDisconnected switch to offline mode only for a disconnect that
            // follows this path.
            enterOfflineMode = true;

            NetworkRoomController networkRoomControl = FindObjectOfType<NetworkRoomController>();
            networkRoomControl.quitMultiplayer();
        }
    }

    public override void OnDisconnected(DisconnectCause cause)
    {
        base.OnDisconnected(cause);

        if (enterOfflineMode)
        {
            print("Entered offline mode.");
            PhotonNetwork.OfflineMode = true;
            enterOfflineMode = false;
        }
    }

    void CreateRoom()
    {
        // The int overload of Random.Range excludes its upper bound, so names run from "Room 0" to
        // "Room 29999". A name clash fails creation and is retried with a new random name.
        int randomRoomName = Random.Range(0, 30000);
        RoomOptions roomOptions = new RoomOptions()
        {
            IsVisible = true,
            IsOpen = true,
            MaxPlayers = 18
        };
        PhotonNetwork.CreateRoom("Room " + randomRoomName, roomOptions);
    }

    public override void OnCreateRoomFailed(short returnCode, string message)
    {
        print("Failed to create room. Retrying...");
        CreateRoom();
    }

    public override void OnCreatedRoom()
    {
        base.OnCreatedRoom();
        print("Successfully created room!");
    }
}
