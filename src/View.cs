using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A dialog window with a title, a description and up to two buttons.
/// </summary>
public class View : MonoBehaviour
{
    public enum Window
    {
        Confirm,
        Alert
    }

    [SerializeField]
    private Text titleText;

    [SerializeField]
    private Text descriptionText;

    [SerializeField]
    private Button cancelBtn;

    [SerializeField]
    private Text cancelBtnText;

    [SerializeField]
    private Button confirmBtn;

    [SerializeField]
    private Text confirmBtnText;

    private System.Action _cancelAction;
    private System.Action _confirmAction;

    private void Awake()
    {
        cancelBtn.onClick.AddListener(OnCancelClick);
        confirmBtn.onClick.AddListener(OnConfirmClick);
    }

    /// <summary>
    /// A button whose text is empty is hidden. A pressed button closes the window, then runs its
    /// action when there is one.
    /// </summary>
    public void SetArgs(string title, string description, string cancelText, string confirmText, System.Action cancelAction, System.Action confirmAction)
    {
        titleText.text = title;
        descriptionText.text = description;
        cancelBtnText.text = cancelText;
        confirmBtnText.text = confirmText;
        cancelBtn.gameObject.SetActive(!string.IsNullOrEmpty(cancelText));
        confirmBtn.gameObject.SetActive(!string.IsNullOrEmpty(confirmText));
        _cancelAction = cancelAction;
        _confirmAction = confirmAction;
    }

    /// <summary>
    /// The alert: the texts and one button that closes the window.
    /// </summary>
    public void SetArgs(string title, string description)
    {
        SetArgs(title, description, "OK", string.Empty, null, null);
    }

    private void OnCancelClick()
    {
        Close(_cancelAction);
    }

    private void OnConfirmClick()
    {
        Close(_confirmAction);
    }

    private void Close(System.Action action)
    {
        gameObject.SetActive(false);

        if (action != null)
        {
            action();
        }
    }
}
