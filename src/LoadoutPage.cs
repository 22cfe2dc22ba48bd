/*
 * Drives the loadout screen, where the player browses primary weapons, secondary weapons and
 * characters, buys them and selects one. Open starts on the primary tab at the selected weapon.
 * Next and OpenTab change the index or tab and call LoadNext or LoadNextCharacter, which wrap the
 * index, show the item and set the buy, select or selected state. Buying and selecting reuse that
 * wrapped index. Between Open and Close the page listens to UserManager.onUpdateCurrency for its
 * coin and gem labels.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadoutPage : Page {

	/// <summary>
	/// Tab checks use currTab &lt;= SecondaryWeapon to mean a weapon tab, which relies on the two
	/// weapon values being the lowest non-negative ones; NULL is -1 and also passes that check.
	/// </summary>
	public enum TabType { PrimaryWeapon = 0, SecondaryWeapon = 1, Character = 2, NULL = -1}
	
	public TabType currTab;
	
	[Space(5)]
	[Header("Weapon Section")]
	public GameObject weaponPanel;
	public Text weaponName;
	public GameObject currLoaded;
	public Transform holder;

	//slider
	[Header("Sliders")]
	public Slider damageSlider;
	public Slider rangeSlider;
	public Slider fireRateSlider;
	public Slider accuracySlider;
	public Text weaponCostText;
	public GameObject buyBtn;
	public GameObject selectBtn;
	public GameObject selectedGO;
	//char weapons
	[Space(5)]
	[Header("Character Section")]
	public GameObject characterPanel;
	
	/// <summary>
	/// Indexed by a character entry's modelIndex, not by charIndex, and only one model is enabled
	/// at a time.
	/// </summary>
	public CharacterInfo[] allCharacters;
	
	[Space(3)]
	[Header("Texts")]
	
	public Text coinText;
	public Text gemText;
	
	
	/// <summary>
	/// Positions in CharacterManager.allCharacters and in the current weapon list;
	/// LoadNextCharacter and LoadNext wrap them into range.
	/// </summary>
	int charIndex = 0;
	int objIndex = 0;

	public override void Open (int index = 0)
	{
		currTab = TabType.NULL;
		
		gameObject.SetActive(true);
		// currTab must be set before LoadNext, which picks the weapon list from it.
		currTab = TabType.PrimaryWeapon;
		objIndex = WeaponManager.GetInstance().selectedIndex.primarySelection;
		LoadNext();
		
		characterPanel.SetActive(false);
		weaponPanel.SetActive(true);

		QuickCurrencyUpdate();
		// Paired with the unsubscribe in Close; each Open needs a matching Close or the handler is
		// added twice.
		UserManager.onUpdateCurrency += UpdateCurrency;

	}
	
	public override void Close ()
	{
		if(currLoaded != null)
		{
			Destroy(currLoaded);
		}
		UserManager.onUpdateCurrency -= UpdateCurrency;
		
		gameObject.SetActive(false);
	}


	public void Next(int dir)
	{
		if(currTab <= TabType.SecondaryWeapon)
		{
			if(currLoaded != null)
			{
				Destroy(currLoaded);
			}
			// Positive dir steps forward and zero or negative steps back, one item at a time;
			// LoadNext then wraps, so stepping back from 0 gives the last index.
			objIndex += dir > 0 ? 1 : -1;
			LoadNext();
		}
		else
		{
			charIndex += dir > 0 ? 1 : -1;
			LoadNextCharacter();
		}
			
	}

	public void OpenTab(int tab)
	{
		// Picking the active tab again is ignored, so no fade or reload runs.
		if(tab == (int) currTab)
			return;
		MainMenu.GetInstance().Fade();
		//setting tab
		currTab = (TabType) tab;

		//if the current tab is weapon
		if(currTab <= TabType.SecondaryWeapon)
		{
			// Each weapon tab starts at the weapon already selected for that slot.
			objIndex = currTab == TabType.PrimaryWeapon ? WeaponManager.GetInstance().selectedIndex.primarySelection:  WeaponManager.GetInstance().selectedIndex.secondarySelection;
			LoadNext();
		}
		else
		{
			charIndex = CharacterManager.GetInstance().getSelectedIndex();
			LoadNextCharacter();
		}

		characterPanel.SetActive(currTab == TabType.Character);
		weaponPanel.SetActive(currTab <= TabType.SecondaryWeapon);
	}

	void LoadNextCharacter()
	{
		// Wraps charIndex: past the end goes to 0 and below 0 goes to the last entry, so with 5
		// characters 5 becomes 0 and -1 becomes 4.
		if(charIndex >= CharacterManager.GetInstance().allCharacters.Count)
		{
			charIndex = 0;
		}
		if(charIndex < 0)
		{
			charIndex = CharacterManager.GetInstance().allCharacters.Count - 1;
		}
		
		int modelIndex = CharacterManager.GetInstance().allCharacters[charIndex].modelIndex;
		int matIndex = CharacterManager.GetInstance().allCharacters[charIndex].matIndex;
		string _id = CharacterManager.GetInstance().allCharacters[charIndex].data.characterID;
		// Only the model at modelIndex gets the skin, and the loop then enables it and disables
		// every other model.
		allCharacters[modelIndex].SetSkin(modelIndex, matIndex, -1);
		for(int i = 0; i < allCharacters.Length; i++)
		{
			allCharacters[i].Enable(i == modelIndex);
		}

		//set buy
		bool unlocked = CharacterManager.GetInstance().isUnlocked(_id);
		bool selected = CharacterManager.GetInstance().isSelected(_id);
		// Exactly one state is shown: locked shows buy, unlocked but not chosen shows select, and
		// unlocked and chosen shows selected.
		buyBtn.SetActive(!unlocked);
		selectBtn.SetActive(unlocked && !selected);
		selectedGO.SetActive(unlocked && selected);

	}
	
	void LoadNext()
	{
		if(currLoaded != null)
		{
			Destroy(currLoaded);
		}

		Vector3 scl = Vector3.one;

		switch(currTab)
		{
			case TabType.PrimaryWeapon:
				if(objIndex >= WeaponManager.GetInstance().primaryWeapons.Count)
				{
					objIndex = 0;
				}
				if(objIndex < 0)
				{
					objIndex = WeaponManager.GetInstance().primaryWeapons.Count - 1;
				}

				GameObject loaded = WeaponManager.GetInstance().primaryWeapons[objIndex].weaponGO;
				weaponName.text = WeaponManager.GetInstance().primaryWeapons[objIndex].WeaponName;
				string _id = WeaponManager.GetInstance().primaryWeapons[objIndex].wepData.weaponID;
				WeaponInfo winf = WeaponManager.GetInstance().primaryWeapons[objIndex];

				currLoaded = Instantiate(loaded);
				scl = Vector3.one * 25000f;
				currLoaded.transform.localEulerAngles = new Vector3(0f,90f,0f);
				LoadWeaponInfo(_id, winf, true);
				break;
			case TabType.SecondaryWeapon:
				
				if(objIndex >= WeaponManager.GetInstance().secondaryWeapons.Count)
				{
					objIndex = 0;
				}
				if(objIndex < 0)
				{
					objIndex = WeaponManager.GetInstance().secondaryWeapons.Count - 1;
				}
				
				GameObject loaded1 = WeaponManager.GetInstance().secondaryWeapons[objIndex].weaponGO;
				weaponName.text = WeaponManager.GetInstance().secondaryWeapons[objIndex].WeaponName;
				string _id1 = WeaponManager.GetInstance().secondaryWeapons[objIndex].wepData.weaponID;
				WeaponInfo winf1 = WeaponManager.GetInstance().secondaryWeapons[objIndex];
				currLoaded = Instantiate(loaded1);
				scl = Vector3.one * 25000f;
			
				currLoaded.transform.localEulerAngles = new Vector3(0f,90f,0f);
				LoadWeaponInfo(_id1, winf1, false);
				break;
			case TabType.Character:
				break;
			default:
				break;
		}
		// Parenting comes before the scale and position, so the 25000 scale and zero position
		// apply in holder's local space.
		currLoaded.transform.parent = holder;
		currLoaded.transform.localScale = scl;
		
		currLoaded.transform.localPosition = Vector3.zero;
	}

	void LoadSliderValue(gunData _data)
	{
		// Multi-pellet weapons show damage times half the pellet count, truncated, so damage 10
		// with 8 pellets gives 40. Accuracy subtracts kick and adds 0.1, so 0.8 - 0.2 + 0.1 = 0.7.
		// Fire rate is inverted, so 0.1 shows as 0.9.
		damageSlider.value = _data.pelletCount > 1 ? (int) (_data.weaponDamage * (_data.pelletCount/2f)) : _data.weaponDamage;
		rangeSlider.value = _data.range;
		accuracySlider.value = (_data.accuracy - _data.kickAmount) + 0.1f;
		fireRateSlider.value =  1 - _data.fireRate;

	}

	void LoadWeaponInfo(string _id, WeaponInfo wepInfo,bool primary)
	{
		buyBtn.SetActive(!wepInfo.wepData.unlocked);
		selectBtn.SetActive(wepInfo.wepData.unlocked && !WeaponManager.GetInstance().isSelected(_id, primary));
		LoadSliderValue(wepInfo.GunData);

		selectedGO.SetActive(wepInfo.wepData.unlocked && WeaponManager.GetInstance().isSelected(_id, primary));
	}

	/// <summary>
	/// Unlocks the item at the current index through the matching manager. On success the select
	/// button replaces buy; otherwise an error popup opens.
	/// </summary>
	void InternalBuy()
	{
		if(currTab == TabType.Character)
		{
			if(CharacterManager.GetInstance().Beta_Unlock(charIndex))
			{
				buyBtn.SetActive(false);
				selectBtn.SetActive(true);
				selectedGO.SetActive(false);
				
			}
			else
			{
				//mesage
				MainMenu.GetInstance().OpenPopUp("Error!");
			}
		}
		else
		{
			if(WeaponManager.GetInstance().Beta_Unlock(objIndex, currTab == TabType.PrimaryWeapon))
			{
				buyBtn.SetActive(false);
				selectBtn.SetActive(true);
				selectedGO.SetActive(false);
			
			}
			else
			{
				//mesage
				MainMenu.GetInstance().OpenPopUp("Error!");
			}
		}
	}

	/// <summary>
	/// Guests buy at once, while logged-in users first get a confirmation popup whose confirm
	/// action runs InternalBuy.
	/// </summary>
	public void BuyCurrent()
	{
		//if he is a guest
		if(AuthManager.isGuest)
		{
			InternalBuy();
		}
		else
		{
			if(currTab == TabType.Character)
			{
				MainMenu.GetInstance().OpenPopUp("Buy Character", InternalBuy, null);
			}
			else
			{
				MainMenu.GetInstance().OpenPopUp("Buy Weapon", InternalBuy, null);
			}
		}
	}

	public void SelectCurrent()
	{
		if(currTab == TabType.Character)
		{
			if(CharacterManager.GetInstance().SelectCharacter(charIndex))
			{
				buyBtn.SetActive(false);
				selectBtn.SetActive(false);
				selectedGO.SetActive(true);
			}
		}
		else
		{
			if(WeaponManager.GetInstance().SelectWeapon(objIndex, currTab == TabType.PrimaryWeapon))
			{
				buyBtn.SetActive(false);
				selectBtn.SetActive(false);
				selectedGO.SetActive(true);
			}

		}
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
	/// <summary>
	/// Fills both labels when the page opens, before any currency event arrives.
	/// </summary>
	void QuickCurrencyUpdate()
	{
		UpdateCurrency("GM", false);
		UpdateCurrency("CO", false);
	}
}
