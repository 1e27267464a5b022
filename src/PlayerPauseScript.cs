/*
 * Runs the in-game pause menu and the switch between online and offline play. Escape toggles pause
 * through Time.timeScale and the static isGamePaused flag, and resume also closes the multiplayer
 * panel. Going to the main menu or quitting leaves Photon through NetworkRoomController and saves
 * through GameControl. disconnect sets a flag so that Photon's disconnect callback turns on
 * offline mode and hides chat, while connectOnline removes the offline player and restarts the
 * OnlineLauncher connection.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using Photon.Pun;
using Photon.Realtime;

public class PlayerPauseScript : MonoBehaviourPunCallbacks
{
    public static bool isGamePaused = false;
    private bool enterOfflineMode = false;

    NetworkManager networkManager;

    public string mainMenuScene;
    public GameObject usernameText;

    public GameObject pauseUI;
    public GameObject MultiplayerUI;
    public GameObject chatPanel;

    // Start is called before the first frame update
    void Start()
    {
        networkManager = NetworkManager.singleton;
        // Calling resume at start gives unpaused time and hidden menus, whatever value the static
        // flag kept from an earlier scene.
        resume();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (isGamePaused)
            {
                resume();
            } else
            {
                pause();
            }
        }
    }

    void pause()
    {
        // A timeScale of 0 stops scaled time, physics included, but Update still runs, so Escape
        // can still resume.
        Time.timeScale = 0f;
        isGamePaused = true;
        pauseUI.SetActive(true);
    }

    void resume()
    {
        Time.timeScale = 1f;
        isGamePaused = false;
        pauseUI.SetActive(false);
        MultiplayerUI.SetActive(false);
        usernameText.SetActive(true);
    }

    public void multiplayer()
    {
        pauseUI.SetActive(false);
        MultiplayerUI.SetActive(true);
    }

    public void mainMenu()
    {
        // timeScale carries over across scene loads, so normal time is restored before leaving.
        Time.timeScale = 1f;

        quitMultiplayer();

        FindObjectOfType<GameControl>().save();

        SceneManager.LoadScene(mainMenuScene);
    }

    public void quit()
    {
        FindObjectOfType<GameControl>().saveAndQuit();
    }

    private NetworkRoomController networkRoomControl;
    private void quitMultiplayer()
    {
        if (networkRoomControl == null)
        {
            networkRoomControl = FindObjectOfType<NetworkRoomController>();
        }
        // The controller is cached on first use, and this call needs a NetworkRoomController to
        // exist.
        networkRoomControl.quitMultiplayer();
    }
    private void OnApplicationQuit()
    {
        quitMultiplayer();
    }

    public void multiplayerMenuBack()
    {
        pauseUI.SetActive(true);
        MultiplayerUI.SetActive(false);
    }

    public void connectOnline()
    {
        // Works only from offline mode. It records the current position, deletes the offline
        // player and reconnects, so OnlineLauncher joins or creates a room and
        // NetworkRoomController spawns the player at the saved coordinates.
        if (!PhotonNetwork.OfflineMode)
        {
            print("The game is already in multiplayer mode!");
            return;
        }

        resume();
        GameControl gc = FindObjectOfType<GameControl>();
        // The saved coordinates are updated before the player is deleted or the connection
        // changes, because spawning reads them.
        gc.updatePlayerSavedCords();

        gc.deletePlayer();

        FindObjectOfType<OnlineLauncher>().Restart();
    }

    public void disconnect()
    {
        if (PhotonNetwork.OfflineMode)
        {
            print("The game is already in offline mode!");
            return;
        }

        resume();
        GameControl gc = FindObjectOfType<GameControl>();
        gc.updatePlayerSavedCords();

        // The flag is set before quitMultiplayer so that the resulting OnDisconnected call
        // recognises this requested disconnect and switches to offline mode.
        enterOfflineMode = true;

        quitMultiplayer();
    }

    public override void OnDisconnected(DisconnectCause cause)
    {
        base.OnDisconnected(cause);

        if (enterOfflineMode)
        {
            print("Entered offline mode.");
            PhotonNetwork.OfflineMode = true;
            enterOfflineMode = false;
            chatPanel.gameObject.SetActive(false);
        }
    }

    public override void OnConnected()
    {
        // The chat panel is shown again on any Photon connection, undoing the hiding done on an
        // offline switch.
        chatPanel.gameObject.SetActive(true);
    }

    public void reserveTime()
    {
        
    }

}
