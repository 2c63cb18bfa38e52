using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A button of the location selector: a click loads its level.
/// </summary>
public class LocationButton : MonoBehaviour
{
    [SerializeField]
    private Level level;

    private void Awake()
    {
        GetComponent<Button>().onClick.AddListener(OnClick);
    }

    private void OnClick()
    {
        LevelManager.Instance.Load(level);
    }
}
