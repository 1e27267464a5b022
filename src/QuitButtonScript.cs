using UnityEngine;

public class QuitButtonScript : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    //If the player decided to quit the game, their scene will be saved and game exited.
    public void quit()
    {
        // Saves only when a room controller exists, meaning a game is running; otherwise it just
        // exits.
        if (FindObjectOfType<NetworkRoomController>() != null)
        {
            FindObjectOfType<GameControl>().saveAndQuit();
        }
        else
        {
            Application.Quit();
        }
    }
}
