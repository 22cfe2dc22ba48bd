using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loading scene: loads the level that LevelManager stored before it opened this scene.
/// </summary>
public class LoadingScreen : MonoBehaviour
{
	void Start()
	{
		SceneManager.LoadScene(LevelManager.GetInstance().levelIndex);
	}
}
