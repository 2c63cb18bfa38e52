/*
 * Keeps one level scene loaded additively at a time. It remembers that level in PlayerPrefs under
 * "cLevel" and exposes itself through a static Instance that Awake sets.
 */
using System;
using System.Collections;
using UnityEngine;

public sealed class LevelManager : MonoBehaviour
{
    private static LevelManager _instance;
    private Level _currentLevel;

    private LevelManager() {}

    public static LevelManager Instance
    {
        get
        {
            return _instance;
        }
    }

    public Level CurrentLevel
    {
        get
        {
            return _currentLevel;
        }
    }

    private void Awake()
    {
        _instance = this;
        // An unset key reads as 0, which is then cast to Level.
        _currentLevel = (Level)PlayerPrefs.GetInt("cLevel");
    }

    public void Load(Level level, Action callback = null)
    {
        // When no level is loaded, the requested level is replaced by Construction. Moving from
        // Backstreet to Autodump unloads scene "Backstreet" and then loads "Autodump".
        if(_currentLevel != Level.None)
        {
            Application.UnloadLevel(_currentLevel.ToString());
        }
        else
        {
            level = Level.Construction;
        }

        StartCoroutine(LoadLevelAsync(level.ToString(), callback));
        // The level is recorded and saved at once, before the async load finishes; only the
        // callback marks completion.
        _currentLevel = level;
        PlayerPrefs.SetInt("cLevel", (int)_currentLevel);
    }

    private IEnumerator LoadLevelAsync(string levelName, Action callback)
    {
        yield return Application.LoadLevelAdditiveAsync(levelName);

        if (callback != null)
        {
            callback();
        }
    }
}
