/*
 * Shows a score string in its Text label and exposes the AnimationManager that animates it; both
 * fields are set from outside.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreLabel : MonoBehaviour
{
    [SerializeField]
    private Text label;

    [SerializeField]
    private AnimationManager animationManager;

    public AnimationManager AnimationManager
    {
        get
        {
            return animationManager;
        }
    }

    public void SetText(string text)
    {
        label.text = text;
    }
}
