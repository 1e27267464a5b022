/*
 * Keeps a camera orbiting the body object of the active player. Arrow keys and a right-mouse drag
 * change yaw and pitch, and the camera is placed a fixed distance from the body along its own view
 * line. Start and Update turn the Camera component off while the player is inactive, and back on
 * once it is active.
 */
using UnityEngine;
using UnityEngine.Networking;

public class AdventurerCameraController : MonoBehaviour
{
    public GameObject body;
    public GameObject player;
    NetworkIdentity pid;
    GameControl gameControl;

    float numDegreesRotating = 15;
    public float offset;
    float pitch = 20;
    float yaw = 0;
    public float turnSpeed = 10;
    public float arrowTurnSpeed;

    Vector3 rotation;

    void Start()
    {
        gameControl = FindObjectOfType<GameControl>();
        pid = player.GetComponent<NetworkIdentity>();
        // The follow distance comes from where the camera sits in the scene at start and stays
        // constant afterwards, also for a player that only becomes active later.
        offset = Vector3.Distance(body.transform.position, transform.position);
        if (!player.GetComponent<PlayerEntityScript>().isActive()) {
            GetComponent<Camera>().enabled = false;
            return;
        }
    }

    void Update() {
        if (!player.GetComponent<PlayerEntityScript>().isActive()) {
            GetComponent<Camera>().enabled = false;
            return;
        }

        if (!GetComponent<Camera>().enabled)
        {
            GetComponent<Camera>().enabled = true;
        }
    }

    void FixedUpdate()
    {
        if (player.GetComponent<PlayerEntityScript>().isActive()) {
        }
    }

    void LateUpdate()
    {
        if (!player.GetComponent<PlayerEntityScript>().isActive()) {
            return;
        }
        float arrowInput = 0;

        // If both arrows are held, the right arrow wins because its assignment runs second; arrow
        // keys are ignored while chat typing is flagged, but the mouse is not.
        if (Input.GetKey(KeyCode.LeftArrow) && !gameControl.isTyping) {
            arrowInput = -1;
        }
        if (Input.GetKey(KeyCode.RightArrow) && !gameControl.isTyping) {
            arrowInput = 1;
        }
        yaw += arrowInput * arrowTurnSpeed;
        if (Input.GetMouseButton(1)) {
            yaw += Input.GetAxis("Mouse X") * turnSpeed;
            pitch -= Input.GetAxis("Mouse Y") * turnSpeed;
        }
        // Pitch is kept between 45 degrees up and 85 degrees down; yaw is left unbounded.
        pitch = Mathf.Clamp(pitch, -45, 85);
        transform.eulerAngles = new Vector3(pitch, yaw);
        // With offset 5 and pitch 20, the camera sits about 1.7 above and 4.7 behind the body,
        // looking at it.
        transform.position = body.transform.position - (transform.forward * offset);
    }
}
