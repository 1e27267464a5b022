/*
 * Serves as the root of a networked player. On start, it stamps the local player's nickname, moves
 * to GameControl's saved coordinates and places the body and camera from there. Each frame it
 * follows the body's position, and Photon serialization streams the body's facing to other
 * clients. Half a second after start, it destroys any player object whose PhotonView has no owner.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine.UI;

public class PlayerEntityScript : MonoBehaviour, IPunObservable
{
    public GameObject body;
    public GameObject camera;

    private PhotonView photonView;
    private bool firstNetworkTime = true;

    // Start is called before the first frame update
    void Start()
    {
        // Only the local Player entry is renamed; remote entries keep the nicknames their own
        // clients set.
        foreach (Player p in PhotonNetwork.PlayerList)
        {
            if (p.IsLocal)
            {
                p.NickName = FindObjectOfType<GameControl>().username;
            }
        }

        AdjustPositionOnStart();
        // This fixed offset puts the camera above and behind the body. For example, a body at (0,
        // 0, 0) places the camera at (0.3, 3.07, -8.21).
        Vector3 cam_diff = new Vector3(0.3f, 3.07f, -8.21f);
        body.transform.position = this.transform.position;
        camera.transform.position = body.transform.position + cam_diff;

        StartCoroutine(cleanDuplicates());

        StartCoroutine(assignPlayerUsernames());
    }

    IEnumerator cleanDuplicates() {
        yield return new WaitForSeconds(0.5f);

        PlayerEntityScript[] pes = FindObjectsOfType<PlayerEntityScript>();
        foreach (PlayerEntityScript pe in pes) {
            // Every player object without an owner is destroyed on each client that runs this
            // check.
            if (pe.GetComponent<PhotonView>().Owner == null) {
                Destroy(pe.gameObject);
            }
        }
    }

    IEnumerator assignPlayerUsernames() {
        yield return new WaitForSeconds(0.5f);
    }

    // Update is called once per frame
    void Update()
    {
        // Falling below y = -10 moves the body to (0, 30, 0), and the root follows on the next
        // line.
        if (this.transform.position.y < -10)
        {
            body.GetComponent<AdventurerController>().moveToPosition(0, 30, 0);
        }

        this.transform.position = body.transform.position;
    }

    private void AdjustPositionOnStart()
    {

        GameControl gameControl = FindObjectOfType<GameControl>();
        Vector3 newPosition = new Vector3(gameControl.savedLocationX, gameControl.savedLocationY, gameControl.savedLocationZ);
        this.transform.SetPositionAndRotation(newPosition, Quaternion.identity);

    }

    public bool isActive()
    {
        if (photonView == null)
        {
            photonView = GetComponent<PhotonView>();
        }
        // Returns true for this client's own player, and for every player while Photon is not
        // connected. PlayerCanvas uses this to choose which camera its label faces.
        return photonView.IsMine || !PhotonNetwork.IsConnected;
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        // The owner writes the body's forward vector and observers apply it, so this stream
        // carries only facing.
        if (stream.IsWriting)
        {
            stream.SendNext(body.transform.forward);
        }
        else
        {
            body.transform.forward = (Vector3) stream.ReceiveNext();
        }
    }
}
