/*
 * Shows and edits sound, music, camera sensitivity and camera effect. Open reads the current
 * values, and each handler writes its change straight to SoundManager or UserManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingPage : Page 
{
	public Text soundText;
	public Text musicText;

	public Text sensitivityText;
	public Slider sensitivitySlider;
	public Dropdown camEffect;
	
	public void ToggleSound()
	{
		// toggleSound returns the new state, which setText shows as ON or OFF.
		bool _val = SoundManager.toggleSound();
		setText(soundText, _val);
	}

	public void ToogleMusic()
	{
		bool _val = SoundManager.toggleMusic();
		setText(musicText, _val);
	}

	public void SetSensitivity()
	{
		UserManager.GetInstance().SetSensitivity(sensitivitySlider.value);
		// The label reads the value back from UserManager, not from the slider, so it shows what
		// was stored.
		sensitivityText.text = UserManager.GetInstance().getCameraSensitivity().ToString();
	}

	public void SetCameraEffect()
	{
		UserManager.GetInstance().SetCameraEffect(camEffect.value);
	}

	public override void Open (int index = 0)
	{
		setText(soundText, SoundManager.Instance.soundOn);
		setText(musicText, SoundManager.Instance.musicOn);
		sensitivitySlider.value = UserManager.GetInstance().getCameraSensitivity();
		sensitivityText.text = sensitivitySlider.value.ToString();

		camEffect.value = UserManager.GetInstance().getCameraEffect();
		gameObject.SetActive(true);
	}
	
	public override void Close ()
	{
		gameObject.SetActive(false);
	}

	void setText(Text iText, bool isON)
	{
		iText.text = isON ? "ON" : "OFF";
	}

	public void LogOut()
	{
		AuthManager.GetInstance().LogOut();
	}

}
