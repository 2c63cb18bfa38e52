/*
 * Shows and hides a tutorial overlay through animator states, and deactivates the object once the
 * hide animation has had time to play.
 */
using UnityEngine;
using System.Collections;

public class TutorialController : MonoBehaviour
{
    private Animator _animator;

    private void Awake()
    {
        _animator = GetComponent<Animator>();
    }

    public void Show()
    {
        // Cancels any pending DisableAfter, so a quick Hide followed by Show cannot turn the
        // overlay off.
        StopAllCoroutines();
        gameObject.SetActive(true);
        _animator.Play("Tutorial_Show");
    }

    public void Hide()
    {
        // Skipped while inactive, because Unity cannot start a coroutine on an inactive object.
        if (gameObject.activeInHierarchy)
        {
            _animator.Play("Tutorial_Hide");
            StartCoroutine(DisableAfter(0.45f));
        }
    }

    private IEnumerator DisableAfter(float delay)
    {
        yield return new WaitForSeconds(delay);
        gameObject.SetActive(false);
    }
}
