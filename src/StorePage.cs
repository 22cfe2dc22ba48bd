/*
 * Runs the store, where logged-in users trade gems for coins at fixed bundle rates. BuyCoin(int)
 * stores the bundle index and opens a confirmation popup. Confirming runs BuyCoin(), which checks
 * the gem balance, shows a "Getting Coins..." popup, removes gems and adds coins through
 * UserManager. The currency callbacks then call ShowPopUp with false: UpdateCurrency on any update
 * except a gem decrease, and FailUpdateCurrency on failure, which also opens an error popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class StorePage : Page
{

	public Text coinText;
	public Text gemText;

	public override void Open (int index = 0)
	{
		QuickCurrencyUpdate();
		UserManager.onUpdateCurrency += UpdateCurrency;
		UserManager.onUpdateCurrencyFail += FailUpdateCurrency;
		
		gameObject.SetActive(true);
	}
	
	public override void Close ()
	{
		UserManager.onUpdateCurrency -= UpdateCurrency;
		UserManager.onUpdateCurrencyFail -= FailUpdateCurrency;
		gameObject.SetActive(false);
	}
	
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

		// A gem decrease is the first half of a coin purchase, so the progress popup is left up,
		// while a coin change or a gem increase clears it. QuickCurrencyUpdate's "CO" call also
		// reaches the ShowPopUp line when the page opens.
		if(currency == "GM" && !increase)
		{
			return;
		}

		MainMenu.GetInstance().ShowPopUp("", false);
	}

	void FailUpdateCurrency()
	{
		MainMenu.GetInstance().ShowPopUp("", false);
		MainMenu.GetInstance().OpenPopUp("An Error Occurred");
	}
	
	void QuickCurrencyUpdate()
	{
		UpdateCurrency("GM", false);
		UpdateCurrency("CO", false);
	}

	/// <summary>
	/// One bundle: gems spent and coins received.
	/// </summary>
	public class CoinEntity
	{
		public int gemCost = 65;
		public int coinAmount = 65;

		public CoinEntity(int cost, int amount){
			gemCost = cost;
			coinAmount = amount;
		}
	}

	//get the amount of coin available in the index
	public class CoinBuyType 
	{
		/// <summary>
		/// Returns the coin amount for bundles 0 to 5, or -1 for any other index.
		/// </summary>
		public static int getCoinAmount(int index)
		{
			int _coinAmount;
			switch(index)
			{
				case 0:
					_coinAmount = coin0.coinAmount;
					break;
				case 1:
					_coinAmount = coin1.coinAmount;
					break;
				case 2:
					_coinAmount = coin2.coinAmount;
					break;
				case 3:
					_coinAmount = coin3.coinAmount;
					break;
				case 4:
					_coinAmount = coin4.coinAmount;
					break;
				case 5: 
					_coinAmount = coin5.coinAmount;
					break;
				default:
					_coinAmount = -1;
					break;
			}
			
			return _coinAmount;
		}

		/// <summary>
		/// Bundles as gem cost to coins: 60→1200, 125→2500, 250→6000, 500→13500, 1000→28500,
		/// 2000→60000. Larger bundles give more per gem, from 20 coins per gem in the first to 30
		/// in the last.
		/// </summary>
		public static CoinEntity coin0 = new CoinEntity(60, 1200);
		public static CoinEntity coin1 = new CoinEntity(125,2500);
		public static CoinEntity coin2 = new CoinEntity(250, 6000);
		public static CoinEntity coin3 = new CoinEntity(500, 13500);
		public static CoinEntity coin4 = new CoinEntity(1000, 28500);
		public static CoinEntity coin5 = new CoinEntity(2000, 60000);
	}

	/// <summary>
	/// Set by BuyCoin(int) before the confirmation popup and read by BuyCoin() once it is
	/// confirmed; -1 until a bundle is chosen.
	/// </summary>
	int coinIndex = -1;

	void BuyCoin()
	{
		bool bought = false;
		// An index outside 0 to 5 leaves bought false, so it gets the same "Not enough gem"
		// message as a low balance.
		switch(coinIndex)
		{
			case 0:
				// canBuyWithGem gates each bundle; when it fails, no currency is removed or added.
				if(UserManager.GetInstance().canBuyWithGem(CoinBuyType.coin0.gemCost))
				{
					MainMenu.GetInstance().ShowPopUp("Getting Coins...", true);
					UserManager.GetInstance().removeVirtualCurrency("GM", CoinBuyType.coin0.gemCost);
					UserManager.GetInstance().addVirtualCurrency("CO", CoinBuyType.coin0.coinAmount);
					bought = true;
				}
				break;
			case 1:
				if(UserManager.GetInstance().canBuyWithGem(CoinBuyType.coin1.gemCost))
				{
					MainMenu.GetInstance().ShowPopUp("Getting Coins...", true);
					UserManager.GetInstance().removeVirtualCurrency("GM", CoinBuyType.coin1.gemCost);
					UserManager.GetInstance().addVirtualCurrency("CO", CoinBuyType.coin1.coinAmount);
					bought = true;
				}
				break;
			case 2:
				if(UserManager.GetInstance().canBuyWithGem(CoinBuyType.coin2.gemCost))
				{
					MainMenu.GetInstance().ShowPopUp("Getting Coins...", true);
					UserManager.GetInstance().removeVirtualCurrency("GM", CoinBuyType.coin2.gemCost);
					UserManager.GetInstance().addVirtualCurrency("CO", CoinBuyType.coin2.coinAmount);
					bought = true;
				}
				break;
			case 3:
				if(UserManager.GetInstance().canBuyWithGem(CoinBuyType.coin3.gemCost))
				{
					MainMenu.GetInstance().ShowPopUp("Getting Coins...", true);
					UserManager.GetInstance().removeVirtualCurrency("GM", CoinBuyType.coin3.gemCost);
					UserManager.GetInstance().addVirtualCurrency("CO", CoinBuyType.coin3.coinAmount);
					bought = true;
				}
				break;
			case 4:
				if(UserManager.GetInstance().canBuyWithGem(CoinBuyType.coin4.gemCost))
				{
					MainMenu.GetInstance().ShowPopUp("Getting Coins...", true);
					UserManager.GetInstance().removeVirtualCurrency("GM", CoinBuyType.coin4.gemCost);
					UserManager.GetInstance().addVirtualCurrency("CO", CoinBuyType.coin4.coinAmount);
					bought = true;
				}
				break;
			case 5:
				if(UserManager.GetInstance().canBuyWithGem(CoinBuyType.coin5.gemCost))
				{
					MainMenu.GetInstance().ShowPopUp("Getting Coins...", true);
					UserManager.GetInstance().removeVirtualCurrency("GM", CoinBuyType.coin5.gemCost);
					UserManager.GetInstance().addVirtualCurrency("CO", CoinBuyType.coin5.coinAmount);
					bought = true;
				}
				break;
		}
		
		//not enough gem
		if(!bought)
		{
			MainMenu.GetInstance().OpenPopUp("Not enough gem");		
		}
	}

	//pressed buy coin
	public void BuyCoin(int buyType)
	{
		//for now, buying with gems only
		if(AuthManager.isGuest)
		{
			//error
			MainMenu.GetInstance().OpenPopUp("Must be logged in to buy Coins");
		}
		else
		{
			// The index is kept so the no-argument BuyCoin can use it after confirmation.
			coinIndex = buyType;
			int _coinAmount = CoinBuyType.getCoinAmount(buyType);
			//show buy
			MainMenu.GetInstance().OpenPopUp("Buy " + _coinAmount + " coin?", BuyCoin, null);
		}
	}

	//pressed buy gem
	public void BuyGem(int buyType)
	{
		if(AuthManager.isGuest)
		{
			//error
			MainMenu.GetInstance().OpenPopUp("Must be logged in to buy Gems");
		}
		else
		{
			
		}
	}
	
	void UpdateCurrency()
	{}
}
