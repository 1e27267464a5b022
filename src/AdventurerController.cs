/*
 * Moves the active player's character with a CharacterController, relative to where the camera
 * faces. FixedUpdate handles the chat shortcut and the horizontal steps, which are blocked only
 * when isObstacleInFront finds something. LateUpdate runs the vertical side: ground detection,
 * jump and double jump, and gravity. These share verticalVelocity, jumpsPerformed, inLaunch and
 * onFirmGround. The material turns green when grounded and blue in the air. Touching a health
 * capsule trigger reports it to GameControl and hides the capsule.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class AdventurerController : MonoBehaviour
{
    public GameObject camera;
    CharacterController charController;
    public GameObject player;
    NetworkIdentity pid;
    float movementSpeed = 5;
    float turningSpeed = 4;
    float verticalVelocity;
    float gravity = 18;
    float forceOfJump = 10;
    /// <summary>
    /// Counts the jumps since the last landing; a double jump is only allowed when this is exactly
    /// 1.
    /// </summary>
    int jumpsPerformed;
    bool readyToDoubleJump;
    /// <summary>
    /// Extra length past the collider's half-height that the downward ground rays reach.
    /// </summary>
    double raycastLimit = 0.4;
    /// <summary>
    /// Extra length past the collider's z half-extent that the obstacle rays reach.
    /// </summary>
    double frontalRaycastLimit = 0.1;
    GameControl gameControl;
    Renderer renderer;
    /// <summary>
    /// Only its world height is used: it sets the height of the angled obstacle rays.
    /// </summary>
    public GameObject forwardMovementMarker;
    InputField chatInput;
    /// <summary>
    /// True from a jump until the character stops rising; while set, isGrounded reports false so
    /// the jump is not cancelled on the first frame.
    /// </summary>
    bool inLaunch;
    /// <summary>
    /// Set once a landing has reset vertical speed, and cleared by a jump.
    /// </summary>
    bool onFirmGround;

    // Start is called before the first frame update
    void Start()
    {
        gameControl = FindObjectOfType<GameControl>();
        pid = player.GetComponent<NetworkIdentity>();
        charController = GetComponent<CharacterController>();
        // Starting at 2 blocks any air jump until the first landing resets the count to 0.
        jumpsPerformed = 2;
        readyToDoubleJump = false;
        inLaunch = false;
        onFirmGround = false;
        renderer = GetComponent<Renderer>();
        chatInput = FindObjectOfType<ChatTextScript>().input;
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void moveToPosition(float x, float y, float z)
    {
        // The controller is switched off around the teleport so that the new transform position is
        // not overridden by its own movement handling.
        charController.enabled = false;
        charController.transform.position = new Vector3(x, y, z);
        charController.enabled = true;
    }

    // Fixed Update is better for anything that has to do with physics
    void FixedUpdate()
    {
        if (!player.GetComponent<PlayerEntityScript>().isActive()) {
            return;
        }
        // Slash or T focuses the chat field; it stays available while typing is flagged, but the
        // move keys below are not.
        if (Input.GetKey(KeyCode.Slash) || Input.GetKey(KeyCode.T))
        {
            if (!gameControl.isTyping)
            {
                chatInput.ActivateInputField();
            }
        }

        // Every pressed key turns the character and moves it once, in this order, so W with Up
        // moves twice. Setting transform.forward makes Move use a unit vector whatever the
        // camera's pitch: with movementSpeed 5 and a 0.02 s fixed step, that is 0.1 units per key.
        if (Input.GetKey(KeyCode.UpArrow) && !gameControl.isTyping)
        {
            Vector3 adjustedForward = new Vector3(camera.transform.forward.x, 0, camera.transform.forward.z);
            transform.forward = adjustedForward;
            if (!isObstacleInFront())
            {
                charController.Move(transform.forward * Time.deltaTime * movementSpeed);
            }
        }

        if (Input.GetKey(KeyCode.DownArrow) && !gameControl.isTyping)
        {
            Vector3 adjustedForward = new Vector3(camera.transform.forward.x, 0, camera.transform.forward.z);
            transform.forward = -adjustedForward;
            if (!isObstacleInFront())
            {
                charController.Move(transform.forward * Time.deltaTime * movementSpeed);
            }
        }

        if (Input.GetKey(KeyCode.W) && !gameControl.isTyping)
        {
            Vector3 adjustedForward = new Vector3(camera.transform.forward.x, 0, camera.transform.forward.z);
            transform.forward = adjustedForward;
            if (!isObstacleInFront())
            {
                charController.Move(transform.forward * Time.deltaTime * movementSpeed);
            }
        }

        if (Input.GetKey(KeyCode.S) && !gameControl.isTyping)
        {
            Vector3 adjustedForward = new Vector3(camera.transform.forward.x, 0, camera.transform.forward.z);
            transform.forward = -adjustedForward;
            if (!isObstacleInFront())
            {
                charController.Move(transform.forward * Time.deltaTime * movementSpeed);
            }
        }

        if (Input.GetKey(KeyCode.A) && !gameControl.isTyping)
        {
            // (fz, 0, -fx) is the flattened camera forward turned 90 degrees clockwise seen from
            // above, so D faces right and A faces left.
            Vector3 sideways = new Vector3(camera.transform.forward.z, 0, -camera.transform.forward.x);
            transform.forward = -sideways;
            if (!isObstacleInFront())
            {
                charController.Move(transform.forward * Time.deltaTime * movementSpeed);
            }

        }

        if (Input.GetKey(KeyCode.D) && !gameControl.isTyping)
        {
            Vector3 sideways = new Vector3(camera.transform.forward.z, 0, -camera.transform.forward.x);
            transform.forward = sideways;
            if (!isObstacleInFront())
            {
                charController.Move(transform.forward * Time.deltaTime * movementSpeed);
            }
        }
    }

    void LateUpdate()
    {
        if (!player.GetComponent<PlayerEntityScript>().isActive()) {
            return;
        }
        // If the player is grounded, they can reset their vertical velocity
        if (isGrounded() && !inLaunch)
        {
            // The material color shows the ground state: green here, blue in the air.
            renderer.material.SetColor("_Color", Color.green);
            // This second portion will simulate gravity when grounded without an insane velocity being needed
            if (onFirmGround || verticalVelocity == 0 || charController.isGrounded)
            {
                // A small downward speed each frame keeps the controller pressed to the ground. It
                // is only applied once landing is confirmed, so a fall whose ground ray already
                // reaches the floor keeps its speed.
                verticalVelocity = (-gravity) * Time.deltaTime;
                onFirmGround = true;
            }

            jumpsPerformed = 0;
            if (Input.GetKeyDown(KeyCode.Space) && !gameControl.isTyping)
            {
                // With forceOfJump 10 and gravity 18, the rise lasts about 0.56 s and reaches
                // about 2.8 units.
                verticalVelocity = forceOfJump;
                jumpsPerformed += 1;
                readyToDoubleJump = false;
                inLaunch = true;
                onFirmGround = false;
            }
        }
        // Otherwise, gravity applies for a dramatic downward pullj
        else
        {
            renderer.material.SetColor("_Color", Color.blue);
            verticalVelocity -= gravity * Time.deltaTime;
            if (Input.GetKeyUp(KeyCode.Space))
            {
                // Space has to be released before a second press can count as the double jump.
                readyToDoubleJump = true;
            }

            // Walking off a ledge leaves jumpsPerformed at 0, so no air jump is possible then;
            // only a jump made from the ground allows a second one.
            if (jumpsPerformed == 1 && Input.GetKeyDown(KeyCode.Space) && readyToDoubleJump && !gameControl.isTyping)
            {
                verticalVelocity = forceOfJump;
                jumpsPerformed += 1;
                inLaunch = true;
                onFirmGround = false;
            }


            // When ascending, the leg collider area doesn't collide with ledges
            if (verticalVelocity <= 0)
            {
                inLaunch = false;
            }
        }
        Vector3 jumpForce = new Vector3(0, verticalVelocity, 0);
        // Both branches end here, so vertical motion is applied exactly once per frame.
        charController.Move(jumpForce * Time.deltaTime);
    }


    bool isGrounded()
    {
        if (inLaunch)
        {
            return false;
        }
        // Casts five downward rays, from the centre and from the four corners of the collider's
        // bounds, each reaching raycastLimit below the half-height. Any single hit counts as
        // ground.
        if (Physics.Raycast(transform.position, -Vector3.up, (float)(GetComponent<Collider>().bounds.extents.y + raycastLimit)))
        {
            return true;
        }
        if (Physics.Raycast(new Vector3(transform.position.x + GetComponent<Collider>().bounds.extents.x, transform.position.y, transform.position.z + GetComponent<Collider>().bounds.extents.z), -Vector3.up, (float)(GetComponent<Collider>().bounds.extents.y + raycastLimit)))
        {
            return true;
        }
        if (Physics.Raycast(new Vector3(transform.position.x - GetComponent<Collider>().bounds.extents.x, transform.position.y, transform.position.z + GetComponent<Collider>().bounds.extents.z), -Vector3.up, (float)(GetComponent<Collider>().bounds.extents.y + raycastLimit)))
        {
            return true;
        }
        if (Physics.Raycast(new Vector3(transform.position.x + GetComponent<Collider>().bounds.extents.x, transform.position.y, transform.position.z - GetComponent<Collider>().bounds.extents.z), -Vector3.up, (float)(GetComponent<Collider>().bounds.extents.y + raycastLimit)))
        {
            return true;
        }
        if (Physics.Raycast(new Vector3(transform.position.x - GetComponent<Collider>().bounds.extents.x, transform.position.y, transform.position.z - GetComponent<Collider>().bounds.extents.z), -Vector3.up, (float)(GetComponent<Collider>().bounds.extents.y + raycastLimit)))
        {
            return true;
        }
        return false;
    }


    bool isObstacleInFront()
    {
        // While grounded, this reports no obstacle, so these rays only stop horizontal steps in
        // the air.
        if (isGrounded())
        {
            return false;
        }
        if (Physics.Raycast(transform.position, transform.forward, (float)(GetComponent<Collider>().bounds.extents.z + frontalRaycastLimit)))
        {
            return true;
        }
        // The rays from the marker's height point straight ahead and at 45 and 60 degrees to both
        // sides. Like the first ray, each is as long as the z extent plus frontalRaycastLimit.
        if (Physics.Raycast(new Vector3(transform.position.x, forwardMovementMarker.transform.position.y, transform.position.z), transform.forward, (float)(GetComponent<Collider>().bounds.extents.z + frontalRaycastLimit)))
        {
            return true;
        }
        if (Physics.Raycast(new Vector3(transform.position.x, forwardMovementMarker.transform.position.y, transform.position.z), Quaternion.AngleAxis(45, Vector3.up) * transform.forward, (float)(GetComponent<Collider>().bounds.extents.z + frontalRaycastLimit)))
        {
            return true;
        }
        if (Physics.Raycast(new Vector3(transform.position.x, forwardMovementMarker.transform.position.y, transform.position.z), Quaternion.AngleAxis(-45, Vector3.up) * transform.forward, (float)(GetComponent<Collider>().bounds.extents.z + frontalRaycastLimit)))
        {
            return true;
        }
        if (Physics.Raycast(new Vector3(transform.position.x, forwardMovementMarker.transform.position.y, transform.position.z), Quaternion.AngleAxis(60, Vector3.up) * transform.forward, (float)(GetComponent<Collider>().bounds.extents.z + frontalRaycastLimit)))
        {
            return true;
        }
        if (Physics.Raycast(new Vector3(transform.position.x, forwardMovementMarker.transform.position.y, transform.position.z), Quaternion.AngleAxis(-60, Vector3.up) * transform.forward, (float)(GetComponent<Collider>().bounds.extents.z + frontalRaycastLimit)))
        {
            return true;
        }
        return false;
    }

    void OnTriggerEnter(Collider other) 
    {
        if (other.gameObject.CompareTag("HealthCapsule")) {
            HealthCapsule capsule = other.GetComponent<HealthCapsule>();
            print("HP Capsule Obtained!");
            FindObjectOfType<GameControl>().addCapsule(capsule.capsuleAreaName, capsule.capsuleNumber);
            // Deactivating the capsule stops it from triggering again, so it is counted once.
            other.gameObject.SetActive(false);
        }
    }
}
