/*
 * Refreshes the HUD every frame from the scene's GameControl. The username is set once when
 * GameControl is first found, health and max health update every frame, and the status text shows
 * either the online player count or "Offline" from Photon's state.
 */
using UnityEngine;
using UnityEngine.UI;
using Photon.Pun;
using Photon.Chat;
using ExitGames.Client.Photon;

public class UserUI : MonoBehaviour
{
    private GameControl gameControl;

    public Text usernameText;
    public Text HPValueText;
    public Text maxHPValueText;
    public Text onlineOfflineTest;

    // Update is called once per frame
    void Update()
    {
        if (gameControl == null) {
            gameControl = FindObjectOfType<GameControl>();
            usernameText.text = gameControl.username;
            maxHPValueText.text = "" + gameControl.maxHealth;
            HPValueText.text = "" + gameControl.health;
        }
        else
        {
            maxHPValueText.text = "" + gameControl.maxHealth;
            HPValueText.text = "" + gameControl.health;
        }

        if (!PhotonNetwork.OfflineMode)
        {
            // PlayerList counts everyone in the current room, this client included. For example,
            // with two others present it shows "Online: 3".
            onlineOfflineTest.text = "Online: " + PhotonNetwork.PlayerList.Length;
        } else
        {
            onlineOfflineTest.text = "Offline";
        }
    }
}
