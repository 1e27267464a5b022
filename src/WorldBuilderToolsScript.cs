/*
 * Saves the scene's Terrain and an object list into a serializable MapData, writing it as JSON to
 * playerInfo.dat under the persistent data path. On load it reads that file back, replaces the
 * Terrain in the scene, and instantiates the stored terrain and objects.
 */
using Photon.Pun;
using Photon.Realtime;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

public class WorldBuilderToolsScript : MonoBehaviour
{
    [System.Serializable]
    private class MapData
    {
        [SerializeField] public Terrain sectorTerrain;
        [SerializeField] public List<GameObject> sectorObjects;
    }

    [SerializeField] private Terrain terrain;
    [SerializeField] private List<GameObject> objects;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void saveMap()
    {
        MapData data = new MapData();

        terrain = FindObjectOfType<Terrain>();
        // The list is replaced with an empty one on each save, so the file records no objects.
        objects = new List<GameObject>();

        data.sectorTerrain = terrain;
        data.sectorObjects = objects;

        // Overwrites any earlier save at the same path.
        File.WriteAllText(Application.persistentDataPath + "/playerInfo.dat", JsonUtility.ToJson(data));
        print("Saved Sucessfully!");
    }

    public void loadMap()
    {
        if (File.Exists(Application.persistentDataPath + "/playerInfo.dat"))
        {
            MapData data = JsonUtility.FromJson<MapData>(File.ReadAllText(Application.persistentDataPath + "/playerInfo.dat"));

            Terrain existingTerrain = FindObjectOfType<Terrain>();

            if (existingTerrain != null)
            {
                // Only the first Terrain found is removed.
                Destroy(existingTerrain.gameObject);
            }

            Instantiate(data.sectorTerrain);

            foreach (GameObject sectorObject in data.sectorObjects)
            {
                Instantiate(sectorObject);
            }
            print("Loaded map!");
        }
        else
        {
            // Nothing in the scene changes when no save file exists.
            print("Load path missing");
        }
    }

    public void uploadMap()
    {

    }
}
