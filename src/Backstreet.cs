/*
 * Plays a shooting ending. Execute starts the shot sound and the bandit and player animations and
 * releases the player's head Slice. If OnEnd has a subscriber at that moment, it is raised 1.5
 * seconds later, unless RemoveEvents has cleared it.
 */
using System;
using System.Collections;
using UnityEngine;

public class Backstreet : MonoBehaviour, IFinish
{
    public Animator bandit;
    public Animator player;
    public AudioSource pistilShootSound;

    public Slice playerHeadSliceComponent;

    [SerializeField]
    private Vector2 xForceRange;
    [SerializeField]
    private Vector2 yForceRange;

    public event EventHandler OnEnd;

    public void RemoveEvents()
    {
        OnEnd = null;
    }

    public void Execute()
    {
        pistilShootSound.Play();
        bandit.Play("shot");
        player.Play("die");

        playerHeadSliceComponent.WakeUP(xForceRange, yForceRange, true);

        if (OnEnd != null)
        {
            StartCoroutine(ShowScoreWindow());
        }
    }

    private IEnumerator ShowScoreWindow()
    {
        yield return new WaitForSeconds(1.5f);

        if (OnEnd != null)
        {
            OnEnd(null, null);
        }
    }
}
