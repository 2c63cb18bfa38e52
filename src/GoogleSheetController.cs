/*
 * Loads a GoogleSheetData asset named "sheetData" from Resources and sets its current language.
 */
using UnityEngine;

public class GoogleSheetController : MonoBehaviour
{
    private GoogleSheetData _sheetData;

    public GoogleSheetData SheetData { get { return _sheetData; } }

    public bool LoadData()
    {
        // The as cast gives null when the asset is missing or of another type, so LoadData returns
        // false.
        _sheetData = Resources.Load("sheetData") as GoogleSheetData;

        return _sheetData != null;
    }

    public void SetLanguage(string language)
    {
        // This requires a successful LoadData first.
        _sheetData.CurrentLanguage = language;
    }
}
