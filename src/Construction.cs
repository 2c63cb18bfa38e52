/*
 * Drops a structure onto the player. Awake caches the arsenal's Rigidbody2D, and Execute plays the
 * fall sound and turns kinematic mode off so that physics moves the body. A subscribed OnEnd is
 * raised 2 seconds later.
 */
using System;
using System.Collections;
using UnityEngine;

public class Construction : MonoBehaviour, IFinish
{
    private Rigidbody2D _arsenalRigidbody;

    public GameObject arsenal;
    public AudioSource playerCrushSound;
    public AudioSource plankFallSound;
    public AudioSource plankCollideWithGround;

    public event EventHandler OnEnd;

    public void RemoveEvents()
    {
        OnEnd = null;
    }
    
    public void Execute()
    {
        plankFallSound.Play();
        // Awake must have run first, or the cached body is null.
        _arsenalRigidbody.isKinematic = false;

        if (OnEnd != null)
        {
            StartCoroutine(ShowScoreWindow());
        }
    }

    void Awake()
    {
        _arsenalRigidbody = arsenal.GetComponent<Rigidbody2D>();
    }
    
    private IEnumerator ShowScoreWindow()
    {
        yield return new WaitForSeconds(2.0f);

        if (OnEnd != null)
        {
            OnEnd(null, null);
        }
    }
}
