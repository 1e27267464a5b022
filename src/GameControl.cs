using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;

/// <summary>
/// Single persistent instance that holds player state and loads and saves it through PlayFab.
/// </summary>
public class GameControl : MonoBehaviour
{
    public static GameControl controller;


    /// <summary>
    /// These defaults remain for guests and for any key missing from the loaded data.
    /// </summary>
    public string username = "Guest";
    public float maxHealth = 2;
    public float health = 2;
    public double savedLocationX = 194.3503;
    public double savedLocationY = 2.1;
    public double savedLocationZ = 28.87674;
    public HealthCapsuleManager healthCapsuleManager;
    public string playFabID;
    public bool isTyping;
    NetworkRoomController networkRoomControl;
    CharacterController player;
    // This boolean will be true if the menu is open and saving needs to be done, then quit
    bool quitAfterSave = false;

    // Awake is called before Start() when the instance is being set up
    // We check if an instance already exists, is so then we need to destroy the duplicate
    void Awake()
    {
        if (controller == null)
        {
            // The first instance survives scene loads; later copies destroy themselves.
            DontDestroyOnLoad(gameObject);
            controller = this;
        } else if (controller != this)
        {
            Destroy(gameObject);
        }
        Screen.fullScreen = false;
    }


    

    // Start is called before the first frame update
    void Start()
    {
        isTyping = false;
    }

    /// <summary>
    /// The two requests below are independent and asynchronous, so their callbacks may finish in
    /// either order. Needs playFabID and healthCapsuleManager set first.
    /// </summary>
    public void getLoginData()
    {
        List<string> loginKeys = new List<string>();
        loginKeys.Add("Username");
        loginKeys.Add("MaxHealth");
        loginKeys.Add("Health");
        loginKeys.Add("SavedLocation");
        loginKeys.Add("CapsuleData");

        // Requests a return of the specified play fab ID, also the callback for success
        PlayFabClientAPI.GetUserData(new GetUserDataRequest()
        {
            PlayFabId = playFabID,
            Keys = loginKeys

        },
        dataResult =>
        {
            if (dataResult.Data == null)
            {
                Debug.Log("Missing Data Values, fix this!!!");
                return;
            }
            if (dataResult.Data.ContainsKey("Username"))
            {
                username = dataResult.Data["Username"].Value;
            }
            else
            {
                Debug.Log("Missing a data value");
            }
            if (dataResult.Data.ContainsKey("Health"))
            {
                // float.Parse throws on a non-numeric value, which stops the remaining fields in
                // this callback from loading.
                health = float.Parse(dataResult.Data["Health"].Value);
            }
            else
            {
                Debug.Log("Missing a data value");
            }
            if (dataResult.Data.ContainsKey("MaxHealth"))
            {
                maxHealth = float.Parse(dataResult.Data["MaxHealth"].Value);
            }
            else
            {
                Debug.Log("Missing a data value");
            }
            if (dataResult.Data.ContainsKey("SavedLocation")) {

                // Reads the "x, y, z" form that save writes, with '.' decimals whatever the
                // locale; double.Parse accepts the leading spaces. Fewer than three parts throws.
                string[] coords = dataResult.Data["SavedLocation"].Value.Split(',');
                savedLocationX = double.Parse(coords[0], CultureInfo.InvariantCulture);
                savedLocationY = double.Parse(coords[1], CultureInfo.InvariantCulture);
                savedLocationZ = double.Parse(coords[2], CultureInfo.InvariantCulture);
            } else {
                Debug.Log("Missing a data value");
            }
            if (dataResult.Data.ContainsKey("CapsuleData")) 
            {
                healthCapsuleManager.setCapsuleData(dataResult.Data["CapsuleData"].Value);
            }
        },
            error =>
            {
                Debug.Log("Got error retrieving user data:");
                Debug.Log(error.GenerateErrorReport());
            }
        );
        // Title data is shared by all players, unlike the per-player data above.
        PlayFabClientAPI.GetTitleData(new GetTitleDataRequest(), result => 
        {
            if (result.Data == null || !result.Data.ContainsKey("WorldCapsuleData")) 
            { 
                Debug.Log("No MonsterName");
                return;
            }
            healthCapsuleManager.setWorldCapsuleData(result.Data["WorldCapsuleData"]);
        }, 
        error => 
        {
            Debug.Log("Got error getting titleData:");
            Debug.Log(error.GenerateErrorReport());
        });
    }

    // Saves the player's data to PlayFab
    // And also quits the game
    public void saveAndQuit()
    {
        // Set before saving so the success callback knows to quit; a failed upload clears it.
        quitAfterSave = true;
        save();
    }
    public void save()
    {
        // Guests upload nothing and quit at once if asked, without leaving the multiplayer room.
        if (!PlayFabAuthenticationAPI.IsEntityLoggedIn())
        {
            print("This is a guest account, so nothing was saved!");
            if (quitAfterSave)
            {
                Application.Quit();
            }
            return;
        }
        // Records the active player's position, when there is one, before it is saved below.
        updateCurrentPlayer();
        if (player != null)
        {
            updatePlayerSavedCords();
        }
        UpdateUserDataRequest query = new UpdateUserDataRequest()
        {
            Data = new Dictionary<string, string>() {
            {"Username", username},
            {"MaxHealth", "" + maxHealth},
            {"Health", "" + health},
            {"SavedLocation", savedLocationX.ToString(CultureInfo.InvariantCulture) + ", " + savedLocationY.ToString(CultureInfo.InvariantCulture) + ", " + savedLocationZ.ToString(CultureInfo.InvariantCulture) },
            {"CapsuleData", healthCapsuleManager.getCapsuleData() }

            }



        };
        PlayFabClientAPI.UpdateUserData(query,
            result =>
            {
                Debug.Log("Successfully saved user data");
                if (quitAfterSave)
                {
                    // Leaves the room only after the upload succeeds; on error the game stays
                    // open.
                    FindObjectOfType<NetworkRoomController>().quitMultiplayer();
                    Application.Quit();
                }
            },
            error =>
            {
                Debug.Log("Got error:");
                Debug.Log(error.GenerateErrorReport());
                quitAfterSave = false;
            });
    }

    public void addCapsule(string capsuleAreaName, int capsuleNumber) 
    {
        healthCapsuleManager.addCapsule(capsuleAreaName, capsuleNumber);
    }

    /// <summary>
    /// Keeps the live position, which save writes and a new player spawns at.
    /// </summary>
    public void updatePlayerSavedCords() 
    {
        updateCurrentPlayer();
        savedLocationX = player.transform.position.x;
        savedLocationY = player.transform.position.y;
        savedLocationZ = player.transform.position.z;
    }

    // This function will find the local player if "player" isn't set already
    private void updateCurrentPlayer() 
    {
        // A destroyed object compares equal to null here, so a new search runs after the cached
        // player is destroyed.
        if (player != null)
        {
            return;
        }
        PlayerEntityScript[] playerList =  FindObjectsOfType<PlayerEntityScript>();

        foreach (PlayerEntityScript player in playerList) {
            if (player.isActive()) {
                this.player = player.body.GetComponent<CharacterController>();
                return;
            }
        }
    }

    public void deletePlayer() 
    {
        // Relies on updateCurrentPlayer having already cached a player.
        Destroy(player.GetComponent<AdventurerController>().player);
    }

}
