/*
 * Runs the multiplayer screen as sub pages shown one at a time: region choice, multiplayer menu,
 * create match and match list. Photon connection events move it from region to menu on success and
 * back to region on failure. Opening the match list pulls the current room list into
 * MatchRoomInfo.
 */
using UnityEngine;

public class MultiplayerPage : Page 
{
	/// <summary>
	/// These values index allSubPages, so the array must be in this order.
	/// </summary>
	public enum subPages {Region, Menu, CreateMatch, MatchList}

	public GameObject[] allSubPages;

	public CreateMatchSubPage matchSubpage;
	public MatchRoomInfo matchRoomInfo;

	private int currentSubPage = -1;

	public override void Open (int index = 0)
	{
		// Reset so SetSubPage has no earlier sub page to hide when the page opens.
		currentSubPage = -1;
		SetSubPage(subPages.Region);
		PhotonNetworkManager.messageEvent += OnPageEvent;

		//random name
		matchSubpage.RandomizeRoomName();

		gameObject.SetActive(true);
	}
	
	public override void Close ()
	{
		PhotonNetworkManager.messageEvent -= OnPageEvent;
		allSubPages[currentSubPage].SetActive(false);
		currentSubPage = -1;
		gameObject.SetActive(false);
	}

	public override void OnPageEvent (int eventType)
	{
		switch((PhotonNetworkManager.MessageEvent) eventType)
		{
			case PhotonNetworkManager.MessageEvent.ConnectionFail:
				SetSubPage(subPages.Region);
				break;
			case PhotonNetworkManager.MessageEvent.ConnectSucess:
				SetSubPage(subPages.Menu);
				break;
			default: break;
		}
		base.OnPageEvent (eventType);
	}

	//unsub
	void OnDestroy()
	{
		PhotonNetworkManager.messageEvent -= OnPageEvent;
	}

	//set the active sub page
	void SetSubPage(subPages sub)
	{
		//disable current gameobject
		if(currentSubPage > -1)
		{
			allSubPages[currentSubPage].SetActive(false);
		}

		// Fades on every change, including those driven by connection events.
		MainMenu.GetInstance().Fade();
		currentSubPage = (int) sub;
		allSubPages[currentSubPage].SetActive(true);

		//if match list
		if(sub == subPages.MatchList)
		{
			Refresh();
		}
	}

	// Region Sub Page-------------------------
	public void SelectRegion(int region)
	{
		// PhotonNetworkManager turns the region int into a cloud code before connecting.
		CloudRegionCode _cloud = PhotonNetworkManager.GetInstance().getRegionCode(region);
		PhotonNetworkManager.GetInstance().Connect(_cloud);
	}

	//Multiplayer Menu sub page-------------------
	public void ClosePage()
	{
		PhotonNetworkManager.GetInstance().Disconnect();
		MainMenu.GetInstance().OpenPage(MainMenu.Pages.MainPage);
	}

	public void OpenSubpage(int sub)
	{
		SetSubPage((subPages) sub);
	}

	//create match sub page-----------------
	public void JoinRandomMatch(int mode)
	{
		PhotonNetworkManager.GetInstance().JoinMatch(mode);
	}

	//Match list sub page--------------------
	public void Refresh()
	{
		RoomInfo[] _room = PhotonNetwork.GetRoomList();
		matchRoomInfo.UpdateRoom(_room);
	}
}
