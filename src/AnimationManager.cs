/*
 * Plays the animator state named by stateName each time PlayAnimation is called.
 */
using UnityEngine;

public class AnimationManager : MonoBehaviour
{
    [SerializeField]
    private Animator animator;

    [SerializeField]
    private string stateName;

    public void PlayAnimation()
    {
        animator.Play(stateName);
    }
}
