/*
 * Plays a chain-break ending in which a car drives off. Execute swaps the sounds, starts the car
 * animation, releases two Slice parts and marks the car as moving. Update then glides the car
 * toward the destination each frame. If OnEnd has a subscriber when Execute runs, it is raised 1.5
 * seconds later with a null sender and null arguments, unless RemoveEvents clears it in the
 * meantime.
 */
using System;
using System.Collections;
using UnityEngine;

public class Autodump : MonoBehaviour, IFinish
{
    [Header("Sounds")]
    public AudioSource carIdleSound;
    public AudioSource carSpinSound;
    public AudioSource chainBreakSound;

    public GameObject car;
    public Transform carDestination;
    public Animator carAnimator;

    public Slice playerSliceComponent;
    public Slice sChainSliceComponent;

    [SerializeField]
    private Vector2 xForceRange;
    [SerializeField]
    private Vector2 yForceRange;

    private bool _isCarMoving;

    public event EventHandler OnEnd;

    public void Execute()
    {
        chainBreakSound.Play();
        carIdleSound.Stop();
        carSpinSound.Play();
        carAnimator.Play("car_move");
        _isCarMoving = true;

        sChainSliceComponent.WakeUP(xForceRange, yForceRange, true);
        playerSliceComponent.WakeUP(xForceRange, yForceRange, true);

        if (OnEnd != null)
        {
            StartCoroutine(ShowScoreWindow());
        }
    }

    public void RemoveEvents()
    {
        OnEnd = null;
    }

	private void Update()
    {
        // The stop test comes before the move, so the car halts as soon as it passes the
        // threshold. With the destination at x = 20, movement ends once the car's x exceeds 16.
        if (car.transform.position.x > carDestination.transform.position.x - 4.0f)
        {
            _isCarMoving = false;
        }

        if (_isCarMoving)
        {
            // Only x comes from the destination, and z becomes 0, so the Lerp also pulls z toward
            // 0.
            var destination = new Vector3(carDestination.position.x, car.transform.position.y);

            // Each frame the car covers a Time.deltaTime share of the remaining gap, so it slows
            // as it nears the end; at 60 fps that is about one sixtieth per frame.
            car.transform.position = Vector3.Lerp(car.transform.position, destination, Time.deltaTime);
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
