using UnityEngine;
using UnityEngine.SceneManagement;
using Photon.Pun;

public class MainMenu : MonoBehaviour
{
    public string adventurerScene;
    public string worldBuilderScene;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    //When the adventure button is clicked
    public void adventure()
    {
        // The scene name is set in the Inspector and must be in the build settings.
        SceneManager.LoadScene(adventurerScene);
    }

    public void worldBuild()
    {
        // Same requirement for the world builder scene.
        SceneManager.LoadScene(worldBuilderScene);
    }
}
