using Photon.Pun;
using UnityEngine;

// Manages the loading of sectors

public class WorldManagerScript : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        loadTerrain();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    // Loads spawn terrain
    private void loadTerrain()
    {
        // The spawn sector is loaded from Resources by this exact name. A missing asset returns
        // null.
        Object terrain = Resources.Load("Terrain/1,-1;");
        Instantiate(terrain);
    }
}
