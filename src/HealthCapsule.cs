using UnityEngine;

/// <summary>
/// A pickup is identified by its area name and number, which are passed to GameControl.addCapsule.
/// </summary>
public class HealthCapsule : MonoBehaviour
{
    public string capsuleAreaName;
    public int capsuleNumber;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
