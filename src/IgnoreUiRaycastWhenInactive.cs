using UnityEngine;
using UnityEngine.UI;


/// <summary>Simple helper component for Raycast-clicks in the demo. Add to inactive elements which should not block clicks for active ones.</summary>
public class IgnoreUiRaycastWhenInactive : MonoBehaviour, ICanvasRaycastFilter
{
    public bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
    {
        // Inactive elements reject every point, so clicks pass through to active ones.
        return this.gameObject.activeInHierarchy;
    }
}
