/*
 * Saves the name typed into the input field as the player's "Username" user data on PlayFab, reads
 * it back, stores it on the shared GameControl and then loads the title scene. The continue button
 * wired in Start begins the chain. The read runs only after the write succeeds, and the scene
 * change only after the read succeeds, so either failure just logs and leaves the player on this
 * screen.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using PlayFab.ClientModels;
using PlayFab;

public class LoggedInWindowView : MonoBehaviour {
    public GameControl gameControl;
    public string titleScreenName;
	public InputField Username;
	public Button continueButton;
    private PlayFabAuthService _AuthService = PlayFabAuthService.Instance;

    private void Start () {
		continueButton.onClick.AddListener(OnContinueClicked);
	}

    void OnContinueClicked () {
        // Only text exactly equal to the literal word "Username" is refused; any other value,
        // empty text included, is sent.
        if(string.Compare(Username.text, "Username") == 0) {
            print("Bad Username, enter a different Username");
            return;
        }

        UpdateUserDataRequest request = new UpdateUserDataRequest {
            Data = new Dictionary<string, string> {
                {"Username", Username.text}
            }
        };

        PlayFabClientAPI.UpdateUserData(request, result => {
            Debug.Log("Successfully updated user data");
            retrieveData();
        },
        error => {
            Debug.Log("Got error setting user data Ancestor to Arthur");
            Debug.Log(error.GenerateErrorReport());
        });
	}

    void retrieveData () {
        List <string> keySet = new List<string>();
        keySet.Add("Username");
        
        PlayFabClientAPI.GetUserData(new GetUserDataRequest() {PlayFabId = gameControl.playFabID, Keys = keySet }, dataResult => {
            Debug.Log("Got user data:");
            // A missing Data map or key sets the stored username to null instead of failing, and
            // the title scene still loads.
            if(dataResult.Data == null || !dataResult.Data.ContainsKey("Username")) {
                Debug.Log("No Username");
                gameControl.username = null;
            }
            else {
                Debug.Log("Username: "+dataResult.Data["Username"].Value);
                gameControl.username = dataResult.Data["Username"].Value;
            }
            SceneManager.LoadScene(titleScreenName);
        }, error => {
            Debug.Log("Got error retrieving user data:");
            Debug.Log(error.GenerateErrorReport());
        });
    }
}
