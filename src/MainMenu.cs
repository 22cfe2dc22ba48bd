using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Main menu scene: its pages, a short fade over page changes, the loading popup and the message and
/// confirm popups.
/// </summary>
public class MainMenu : Manager<MainMenu>
{
	public enum Pages { HomePage, MainPage, StorePage, LoadoutPage, SettingPage, MultiplayerPage }

	[System.Serializable]
	public class PageMenu
	{
		public Page page;
		public Pages pageType;
	}

	public delegate void voidEvent();

	public List<PageMenu> allPageMenu;
	public CanvasGroup fadeGroup;

	[Header("Loading PopUp")]
	public GameObject loadingPopUp;
	public Text loadingText;

	[Header("Message PopUp")]
	public GameObject messagePopUp;
	public Text messageText;
	public Button okButton;

	[Header("Confirm PopUp")]
	public GameObject confirmPopUp;
	public Text confirmText;
	public Button yesButton;
	public Button noButton;

	private Dictionary<Pages, Page> pageMenu = new Dictionary<Pages, Page>();
	private Page currentPage = null;
	private voidEvent onYes;
	private voidEvent onNo;

	protected override void ManagerAwake()
	{
		for (int i = 0; i < allPageMenu.Count; i++)
		{
			allPageMenu[i].page.HardClose();
			allPageMenu[i].page.Initialize();
			pageMenu.Add(allPageMenu[i].pageType, allPageMenu[i].page);
		}

		okButton.onClick.AddListener(() => messagePopUp.SetActive(false));
		// The callbacks are read when the button is clicked, so each confirm uses its own.
		yesButton.onClick.AddListener(() => Answer(onYes));
		noButton.onClick.AddListener(() => Answer(onNo));
	}

	public void OpenPage(Pages page)
	{
		if (currentPage)
		{
			currentPage.Close();
		}

		Fade();
		currentPage = pageMenu[page];
		currentPage.Open();
	}

	/// <summary>
	/// Shows the overlay at once and fades it out over a quarter of a second.
	/// </summary>
	public void Fade()
	{
		StopCoroutine("FadeOut");
		StartCoroutine("FadeOut");
	}

	IEnumerator FadeOut()
	{
		fadeGroup.alpha = 1f;
		while (fadeGroup.alpha > 0f)
		{
			yield return null;
			fadeGroup.alpha = Mathf.Max(0f, fadeGroup.alpha - Time.deltaTime * 4f);
		}
	}

	public void ShowPopUp(string text, bool show)
	{
		loadingText.text = text;
		loadingPopUp.SetActive(show);
	}

	public void OpenPopUp(string text)
	{
		messageText.text = text;
		messagePopUp.SetActive(true);
	}

	/// <summary>
	/// Yes or No closes the popup, then calls its callback if there is one.
	/// </summary>
	public void OpenPopUp(string text, voidEvent yes, voidEvent no)
	{
		onYes = yes;
		onNo = no;
		confirmText.text = text;
		confirmPopUp.SetActive(true);
	}

	void Answer(voidEvent answer)
	{
		confirmPopUp.SetActive(false);
		if (answer != null)
			answer();
	}
}
