using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using System.Net.Sockets;

public partial class NetworkManagerScript : MonoBehaviour {

    public Text usernameText;
    public Text HPValueText;
    public Text maxHPValueText;

    NetworkManager net;

    // Use this for initialization
    public void Start() {

        // Needs a NetworkManager component on the same GameObject.
        net = gameObject.GetComponent<NetworkManager>();

        if (net.matchMaker == null) {
            net.StartMatchMaker();
        }

        enterMultiplayerMode();

    }

    private void enterMultiplayerMode() {
        // The listing answers later, so onListingMatches hosts when there is no match to join.
        attemptToJoinServer();
        print("hap4");
    }

    public void startHosting() {
        startRoom();
    }

    private bool joinedMatch;
    private bool attemptToJoinServer() {
        joinedMatch = false;
        // ListMatches answers through a callback, so joinedMatch is still false when checked just
        // below and this method returns false; the callback joins or hosts.
        net.matchMaker.ListMatches(0, 20, "", false, 0, 0, onListingMatches);
        if (joinedMatch) {
            print("Joined Room");
            return true;
        } else {
            return false;
        }
    }

    private void startRoom() {
        net.matchMaker.CreateMatch("Room", 4, true, "", "", "", 0, 0, net.OnMatchCreate);
    }

    private void onListingMatches(bool success, string extendedInfo, List<MatchInfoSnapshot> matches) {
        clearList();
        if (success && matches.Count > 0) {
            // Joins the first match listed.
            net.matchMaker.JoinMatch(matches[0].networkId, "", "", "", 0, 0, net.OnMatchJoined);
            joinedMatch = true;
        } else {
            print("hap3");
            startHosting();
            print("Started Room");
        }
    }

    private List<GameObject> listOfRooms = new List<GameObject>();

    private void clearList() {
        for (int i=0; i<listOfRooms.Count; i++) {
            Destroy(listOfRooms[i]);
        }
        listOfRooms.Clear();
    }

    public void switchToSinglePlayerMode() {

    }

    private GameControl gameControl;
    public void checkToSwitchToMultiplayer()
    {
    }

}
