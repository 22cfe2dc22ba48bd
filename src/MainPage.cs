/*
 * Fills the main menu with the user's name, level, coins and gems. Between Open and Close,
 * UserManager.onUpdateCurrency keeps the currency labels current; only the "GM" and "CO" codes
 * change a label.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainPage : Page {

	public Text coinText;
	public Text gemText;
	
	public Text userNameText;
	public Text userLevel;

	public override void Open (int index = 0)
	{
		QuickCurrencyUpdate();
		UpdateUser();


		UserManager.onUpdateCurrency += UpdateCurrency;
		gameObject.SetActive(true);
	}
	
	public override void Close ()
	{
		UserManager.onUpdateCurrency -= UpdateCurrency;
		gameObject.SetActive(false);
	}
	
	void QuickCurrencyUpdate()
	{
		UpdateCurrency("GM", false);
		UpdateCurrency("CO", false);
	}

	public void OpenPanel(int pages)
	{
		// The int must match a MainMenu.Pages value, which lets a UI control pick the page.
		MainMenu.Pages _pages = (MainMenu.Pages) pages;
		MainMenu.GetInstance().OpenPage(_pages);

	}

	void UpdateUser()
	{
		userNameText.text = UserManager.GetInstance().UserName;
		userLevel.text = UserManager.GetInstance().Level.ToString();
	}

	//currency update callback
	void UpdateCurrency(string currency, bool increase)
	{
		//if gem
		if(currency == "GM")
		{
			gemText.text = UserManager.GetInstance().Gem.ToString();
		}
		else if(currency == "CO")
		{
			
			coinText.text = UserManager.GetInstance().Coin.ToString();
		}
	}
}
