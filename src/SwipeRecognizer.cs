/*
 * Turns the first touch's movement into one Swipe event per gesture. The event is static, so any
 * listener can subscribe without a reference to this component.
 */
using System;
using UnityEngine;

public class SwipeRecognizer : MonoBehaviour 
{    
    public enum Direction
    {
        Tap,
        Up,
        Down,
        Left,
        Right,
        UpLeft,
        UpRight,
        DownLeft,
        DownRight
    }

    public static event Action<Direction> Swipe;

    private bool _isSwiping;
    private bool _isEventSent;
    private Vector2 _lastPosition;

	private void Update()
    {
        if (Input.touchCount == 0)
        {
            return;
        }

        // Any movement this frame counts. A frame with a touch but no movement ends the gesture
        // and clears both flags, while a frame with no touch leaves them as they were.
        if (Math.Abs(Input.GetTouch(0).deltaPosition.sqrMagnitude) > 0.0f)
        {
            if (!_isSwiping)
            {
                _isSwiping = true;
                // The first moving frame only records the start point; the direction comes from a
                // later moving frame.
                _lastPosition = Input.GetTouch(0).position;
            }
            else if (!_isEventSent && Swipe != null)
            {
                var difference = Input.GetTouch(0).position - _lastPosition;

                // The larger axis wins and ties go to vertical: a difference of (30, -50) gives
                // Down, and (40, 40) gives Up. Only the four axis directions are raised.
                if (Mathf.Abs(difference.x) > Mathf.Abs(difference.y))
                {
                    if (difference.x > 0)
                    {
                        Swipe(Direction.Right);
                    }
                    else
                    {
                        Swipe(Direction.Left);
                    }
                }
                else if (difference.y > 0)
                {
                    Swipe(Direction.Up);
                }
                else
                {
                    Swipe(Direction.Down);
                }

                _isEventSent = true;
            }
        }
        else
        {
            _isSwiping = false;
            _isEventSent = false;
        }
    }
}
