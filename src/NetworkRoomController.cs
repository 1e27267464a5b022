/*
 * Acts as the Photon room handler and persists across scene loads. When the local client joins a
 * room, it records the player list and count, sets the Photon nickname from GameControl's username
 * and spawns the networked player prefab at GameControl's saved coordinates. OnPlayerEnteredRoom
 * keeps the count current, and quitMultiplayer leaves the room and disconnects.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Photon.Pun;
using Photon.Realtime;

public class NetworkRoomController : MonoBehaviourPunCallbacks, IInRoomCallbacks
{
    public static NetworkRoomController room;
    private PhotonView view;

    public bool isGameLoaded;
    public int currentScene;

    private Player[] photonPlayers;
    public int playersInRoom;
    public int myNumberInRoom;

    public int playerInGame;

    private bool readyToCount;
    private bool readyToStart;
    public float startingTime;
    private float lessThanMaxPlayer;
    private float atMaxPlayer;
    private float timeToStart;

    void Awake()
    {
        // A newer instance replaces an existing one: the older object is destroyed and the static
        // room then points to this one.
        if (NetworkRoomController.room == null)
        {
            NetworkRoomController.room = this;
        } else
        {
            if (NetworkRoomController.room != this)
            {
                Destroy(NetworkRoomController.room.gameObject);
                NetworkRoomController.room = this;
            }
        }
        DontDestroyOnLoad(this.gameObject);
    }

    void Start()
    {
        view = GetComponent<PhotonView>();
        readyToCount = false;
        readyToStart = false;
        lessThanMaxPlayer = startingTime;
        atMaxPlayer = 6;
        timeToStart = startingTime;
    }

    void Update()
    {
        
    }

    public override void OnJoinedRoom()
    {
        base.OnJoinedRoom();
        print("Successfully entered a room!");
        photonPlayers = PhotonNetwork.PlayerList;
        playersInRoom = photonPlayers.Length;
        // The list length is taken at join time. For example, joining a room that already holds
        // two players gives 3.
        myNumberInRoom = playersInRoom;
        // The nickname is set before spawning, so the new player's PhotonView owner already
        // carries the username.
        PhotonNetwork.NickName = FindObjectOfType<GameControl>().username;

        StartGame();
    }

    public override void OnPlayerEnteredRoom(Player newPlayer)
    {
        base.OnPlayerEnteredRoom(newPlayer);
        print("A new player has joined the room!");
        photonPlayers = PhotonNetwork.PlayerList;
        playersInRoom++;
    }

    void StartGame()
    {
        isGameLoaded = true;

        // This is called as a plain method, not sent as an RPC, so each client instantiates only
        // its own player and PhotonNetwork.Instantiate replicates it to the others.
        RPC_CreatePlayer();
    }

    [PunRPC]
    private void RPC_CreatePlayer()
    {
        GameControl gameControl = FindObjectOfType<GameControl>();
        Vector3 newPosition = new Vector3(gameControl.savedLocationX, gameControl.savedLocationY, gameControl.savedLocationZ);
        // PUN loads the prefab by this path from a Resources folder, so the Player prefab must sit
        // under PhotonPrefabs there.
        PhotonNetwork.Instantiate(System.IO.Path.Combine("PhotonPrefabs", "Player"), newPosition, Quaternion.identity, 0);
    }

    public void quitMultiplayer()
    {
        // Each step runs only when the client is actually in that state: the room is left first,
        // then the connection is closed.
        if (PhotonNetwork.InRoom) { PhotonNetwork.LeaveRoom(); }
        if (PhotonNetwork.IsConnected) { PhotonNetwork.Disconnect(); }
    }

}
