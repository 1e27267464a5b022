using UnityEngine;
using Photon.Pun.UtilityScripts;
using Photon.Pun;

public class ScoreHelper : MonoBehaviour {
    public int Score;
    private int _currentScore = 0;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		// Sends Score to the network only when it has changed and a local player exists.
		if(PhotonNetwork.LocalPlayer != null && Score != _currentScore) {
            _currentScore = Score;
            PhotonNetwork.LocalPlayer.SetScore(Score);
        }
	}
}
