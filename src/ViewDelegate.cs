using UnityEngine;

/// <summary>
/// Holds the dialog windows, in the order of View.Window, and shows them.
/// </summary>
public class ViewDelegate : MonoBehaviour
{
    [SerializeField]
    private View[] windows;

    private static ViewDelegate _instance;

    public static ViewDelegate Instance
    {
        get
        {
            return _instance;
        }
    }

    private void Awake()
    {
        _instance = this;
    }

    public View GetWindow(View.Window window)
    {
        return windows[(int)window];
    }

    public void AddSubview(View view)
    {
        view.gameObject.SetActive(true);
    }
}
