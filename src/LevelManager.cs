/*
 * Routes every level change through build scene 1: each LoadLevel overload stores its target and
 * loads that scene, and the target is read back through levelName or levelIndex. Each overload
 * sets only its own field, so the other keeps its last value.
 */
using UnityEngine;

using UnityEngine.SceneManagement;

//Level Scene Loader
public class LevelManager : Manager<LevelManager>
{
    /// <summary>
    /// Values are build indices; LoadLevel(Levels.Game) sets levelIndex to 3 and still loads scene
    /// 1 first.
    /// </summary>
    public enum Levels
    {
        MainMenu = 2,
        Game = 3
    }

    string _levelToLoad_name;

    public string levelName
    {
        get { return _levelToLoad_name; }
    }

    int levelToLoad_Index = 0;

    public int levelIndex
    {
        get { return levelToLoad_Index; }
    }

    public void LoadLevel(string level)
    {
        _levelToLoad_name = level;
        SceneManager.LoadScene(1);
    }

    public void LoadLevel(int level)
    {
        levelToLoad_Index = level;
        SceneManager.LoadScene(1);
    }

    public void LoadLevel(Levels level)
    {
        levelToLoad_Index = (int)level;
        SceneManager.LoadScene(1);
    }
}
