/*
 * Exposes the player as a static Instance that Awake sets, and forwards break-apart requests to
 * its Slice component.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour 
{
    public Slice sliceComponent;

    private static PlayerController _instance;

    public static PlayerController Instance
    {
        get
        {
            return _instance;
        }
    }

    private void Awake()
    {
        _instance = this;
        // Replaces any inspector value with the Slice on this GameObject, or with null if there is
        // none.
        sliceComponent = GetComponent<Slice>();
    }

    public void DestroyEffect(Vector2 xForceRange, Vector2 yForceRange)
    {
        sliceComponent.WakeUP(xForceRange, yForceRange, true);
    }
}
