/*
 * Flies the camera with keyboard and mouse by writing its transform directly. Update moves it: W
 * and S along its facing, A and D sideways on the flat plane, Space and LeftShift along its up
 * axis, and the wheel in jumps. Key moves are scaled by frame time and by a multiplier that rises
 * to 3 while LeftControl is down. LateUpdate rebuilds the rotation from stored yaw and pitch.
 */
using UnityEngine;



public class WorldBuilderCameraController : MonoBehaviour
{
    private Rigidbody self;
    private float cameraSpeed = 7.0f;
    private float flyingSpeed = 4.0f;
    private float turningSpeed = 5.0f;

    private float xRotation;
    private float yRotation;

    /// <summary>
    /// Multiplies every key move: 1 normally, accelloratorMax while LeftControl is held.
    /// </summary>
    private float accellorator = 1.0f;
    private float accelloratorMax = 3.0f;

    private float yClamp = 90.0f;

    private float scrollSpeed = 8.0f;

    private void Start()
    {
        self = GetComponent<Rigidbody>();
        xRotation = 0.0f;
        yRotation = 0.0f;
    }

    private void Update()
    {
        if (Input.GetKey(KeyCode.W))
        {
            transform.position += transform.forward * Time.deltaTime * cameraSpeed * accellorator;
        }

        if (Input.GetKey(KeyCode.S))
        {
            transform.position -= transform.forward * Time.deltaTime * cameraSpeed * accellorator;
        }

        if (Input.GetKey(KeyCode.Space))
        {
            transform.position += transform.up * Time.deltaTime * flyingSpeed * accellorator;
        }

        if (Input.GetKey(KeyCode.LeftShift))
        {
            transform.position -= transform.up * Time.deltaTime * flyingSpeed * accellorator;
        }

        if (Input.GetKey(KeyCode.A))
        {
            // Forward is turned a quarter turn about the vertical axis, so forward (0,0,1) gives
            // (1,0,0). Its length shrinks as the camera pitches up or down.
            Vector3 sideways = new Vector3(transform.forward.z, 0.0f, -transform.forward.x);
            transform.position -= sideways * Time.deltaTime * cameraSpeed * accellorator;
        }

        if (Input.GetKey(KeyCode.D))
        {
            Vector3 sideways = new Vector3(transform.forward.z, 0.0f, -transform.forward.x);
            transform.position += sideways * Time.deltaTime * cameraSpeed * accellorator;
        }

        if (Input.GetKeyDown(KeyCode.LeftControl))
        {
            // Key down and key up each fire only on their own frame, so the value stays set
            // between them.
            accellorator = accelloratorMax;
        } else if (Input.GetKeyUp(KeyCode.LeftControl))
        {
            accellorator = 1.0f;
        }

        float scroll = Input.GetAxis("Mouse ScrollWheel");

        // There is no frame-time factor here, so each scroll step jumps a fixed distance.
        transform.position += transform.forward * scroll * scrollSpeed;
    }

    private void LateUpdate()
    {
        if (Input.GetMouseButton(1))
        {
            xRotation += Input.GetAxis("Mouse X") * turningSpeed;
            yRotation += Input.GetAxis("Mouse Y") * turningSpeed;

            yRotation = Mathf.Clamp(yRotation, -yClamp, yClamp);
        }
        
        // Pitch is negated so that moving the mouse up tilts the view up. The rotation is rebuilt
        // every frame, even when the button is not held.
        transform.rotation = Quaternion.Euler(-yRotation, xRotation, 0);
    }
}
