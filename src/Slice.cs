using UnityEngine;

/// <summary>
/// A sliced object: its pieces are the children with a Rigidbody2D, held still until WakeUP.
/// </summary>
public class Slice : MonoBehaviour
{
    /// <summary>
    /// Every piece stops being kinematic. With addForce, each also gets a force whose x is drawn from
    /// xForceRange and y from yForceRange (x..y of each range); without, the pieces only fall.
    /// </summary>
    public void WakeUP(Vector2 xForceRange, Vector2 yForceRange, bool addForce)
    {
        foreach (var piece in GetComponentsInChildren<Rigidbody2D>())
        {
            piece.isKinematic = false;

            if (addForce)
            {
                piece.AddForce(new Vector2(Random.Range(xForceRange.x, xForceRange.y), Random.Range(yForceRange.x, yForceRange.y)));
            }
        }
    }
}
