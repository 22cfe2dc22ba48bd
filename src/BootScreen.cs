using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Boot scene: hears AuthManager's early login. On success the main menu level loads through the
/// loading scene; an old version or a failed login shows its message instead.
/// </summary>
public class BootScreen : MonoBehaviour
{
	public Text messageText;

	// Start, not Awake: AuthManager must have set its instance. Its answers come on later frames.
	void Start()
	{
		AuthManager.GetInstance().OnEarlyLogin_SUCCESS += LoadMainMenu;
		AuthManager.GetInstance().OnOldVersion += OldVersion;
		AuthManager.GetInstance().OnEarlyLogin_FAIL += ShowMessage;
	}

	void OnDestroy()
	{
		AuthManager.GetInstance().OnEarlyLogin_SUCCESS -= LoadMainMenu;
		AuthManager.GetInstance().OnOldVersion -= OldVersion;
		AuthManager.GetInstance().OnEarlyLogin_FAIL -= ShowMessage;
	}

	void LoadMainMenu()
	{
		LevelManager.GetInstance().LoadLevel(LevelManager.Levels.MainMenu);
	}

	void OldVersion()
	{
		ShowMessage("A new version is out. Please update the game.");
	}

	void ShowMessage(string message)
	{
		messageText.text = message;
	}
}
