using System;
using UnityEngine;

/// <summary>
/// A sheet of localised strings: a row a key, a column a language.
/// </summary>
public class GoogleSheetData : ScriptableObject
{
    public string[] languages;
    public Row[] rows;

    private string _currentLanguage;

    public string CurrentLanguage
    {
        get
        {
            return _currentLanguage;
        }

        set
        {
            _currentLanguage = value;
        }
    }

    /// <summary>
    /// The key's text in the current language, or the key itself when the sheet has no such row.
    /// </summary>
    public string GetLocValue(string key)
    {
        var column = Array.IndexOf(languages, _currentLanguage);

        foreach (var row in rows)
        {
            if (row.key == key)
            {
                return row.values[column];
            }
        }

        return key;
    }

    [Serializable]
    public class Row
    {
        public string key;
        public string[] values;
    }
}
