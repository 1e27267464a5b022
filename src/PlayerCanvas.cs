using UnityEngine;
using UnityEngine.UI;
using Photon.Pun;

public class PlayerCanvas : MonoBehaviour
{
    public Text usernameText;
    public PlayerEntityScript Player;

    private Camera camera;

    // Start is called before the first frame update
    void Start()
    {
        usernameText.text = Player.GetComponent<PhotonView>().Owner?.NickName;
        findActiveCamera();
    }

    // Update is called once per frame
    void Update()
    {
        //If the camera has not been found for this player entity, find them
        if (camera == null)
        {
            findActiveCamera();
        }

        // Turns the name label to face the active camera, once one is found.
        if (camera != null)
        {
            transform.forward = camera.transform.forward;
        }
    }

    private void findActiveCamera()
    {
        AdventurerCameraController[] acc = FindObjectsOfType<AdventurerCameraController>();
        foreach (AdventurerCameraController a in acc)
        {
            // Takes the camera whose player is locally owned, or any when not connected.
            if (a.player.GetComponent<PlayerEntityScript>().isActive()) {
                camera = a.GetComponent<Camera>();
            }
        }
    }
}
