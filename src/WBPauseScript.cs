/*
 * Runs the pause menu for the world builder scene. Escape toggles Time.timeScale between 0 and 1
 * together with the static isGamePaused flag and the pause panel. The menu buttons load the main
 * menu or quit the application without saving or touching the network.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Photon.Pun;
using Photon.Realtime;

public class WBPauseScript : MonoBehaviour
{
    public static bool isGamePaused = false;

    public string mainMenuScene;

    public GameObject pauseUI;

    // Start is called before the first frame update
    void Start()
    {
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
            }
            else
            {
                pause();
            }
        }
    }

    void pause()
    {
        Time.timeScale = 0f;
        isGamePaused = true;
        pauseUI.SetActive(true);
    }

    void resume()
    {
        Time.timeScale = 1f;
        isGamePaused = false;
        pauseUI.SetActive(false);
    }

    public void mainMenu()
    {
        // Normal time is restored before loading, because timeScale carries over into the next
        // scene.
        Time.timeScale = 1f;

        SceneManager.LoadScene(mainMenuScene);
    }

    public void quit()
    {
        Application.Quit();
    }
}
