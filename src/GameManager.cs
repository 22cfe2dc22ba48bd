/*
 * Keeps one manager alive across scene loads and listens for each scene load. On the first main
 * menu load it initializes advertisements and opens the home page; on later main menu loads it
 * asks the auth manager to reload data.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class GameManager : Manager<GameManager> 
{
	public bool isMultiplayer = true;

	protected override void ManagerAwake()
	{
		base.ManagerAwake();

		DontDestroyOnLoad(this);
	}

	public void OnEnable()
	{
		UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnSceneLoaded;
	}

	public void OnDisable()
	{
		UnityEngine.SceneManagement.SceneManager.sceneLoaded -= OnSceneLoaded;
	}

	public void Begin()
	{
		if(isMultiplayer)
		{
		}
		else
		{
		}
	}
	/// <summary>
	/// Set on the first main menu load, so the ad setup and home page opening run once for this
	/// object's lifetime.
	/// </summary>
	bool isInit = false;
	void OnSceneLoaded(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
	{
		if (scene.buildIndex == (int)LevelManager.Levels.MainMenu) 
		{
			if (!isInit)
			{
				Advertisement.Initialize("YOUR_ADS_GAME_ID");
				isInit = true;
				MainMenu.GetInstance().OpenPage(MainMenu.Pages.HomePage);
			}
			else
			{
				AuthManager.GetInstance().ReloadData();
			}
		}
	}
}
