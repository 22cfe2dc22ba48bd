/*
 * Keeps a lookup from page enum to Page that is built once on first use, opens one page at a time
 * by closing the previous one, and forwards integer page events to subscribers. The crosshair part
 * toggles crosshair and hitmarker objects, plays its animator states, and stores itself in a
 * static instance when ManagerAwake calls Init.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class PageMenu{
	public Page page;
	public GameMenuSpace.Pages pageType;

	public override string ToString ()
	{
		return pageType.ToString ();
	}
}

[System.Serializable]
public class CrosshairController{
	public GameObject crosshairGO;
	public GameObject HitmarkerGO;
	public MotionAnimator animator;
	public static CrosshairController instance;

	public void Init(){
		instance = this;

		ShowCrosshair (false);
		HitmarkerGO.SetActive (false);
	}

	public void ShowCrosshair(bool show){
		crosshairGO.SetActive (show);
		if (show) {
			animator.CrossFade ("Start",0.1f);
		} else {
			HitmarkerGO.SetActive(false);
		}
	}

	public void ShowHitmarker(){
		// Turning it off first means a hit while the marker is already showing still goes through
		// an inactive-to-active change.
		HitmarkerGO.SetActive (false);
		HitmarkerGO.SetActive (true);
	}

	public void Shoot(){
		animator.CrossFade ("Fire", 0.1f);
	}
}

public class GameMenu : Manager<GameMenu> {
	public delegate void voidEvent(int index);

	public List<PageMenu> allPageMenu;
	public CrosshairController crossHair;

	private Dictionary<GameMenuSpace.Pages, Page> pageMenu;
	private Page currentPage = null;
	private bool hasInit = false;

	public event voidEvent pageEvent;

	protected override void ManagerAwake ()
	{
		crossHair.Init ();
	}

	/// <summary>
	/// The list is cleared and nulled at the end, so this can only run once; hasInit guards both
	/// callers. A repeated pageType makes Dictionary.Add throw.
	/// </summary>
	private void Init(){
		pageMenu = new Dictionary<GameMenuSpace.Pages, Page> ();
		
		for (int i = 0; i < allPageMenu.Count; i++) {
			allPageMenu [i].page.HardClose();
			
			allPageMenu [i].page.Initialize ();
			
			pageMenu.Add (allPageMenu [i].pageType, allPageMenu [i].page);	
		}
		
		allPageMenu.Clear ();
		allPageMenu = null;
		
			
		hasInit = true;
	}
	
	void Start () {
		if (!hasInit) {
			Init();
		}


		MatchNetworkManager.GetInstance ().UpdateRoomScore += UpdateRoomScore;
	}

	private void UpdateRoomScore(){
	}
	
	public void OpenPage(GameMenuSpace.Pages page, int index = 0){
		if (!hasInit) {
			Init();
		}

		if (currentPage) {
			currentPage.Close();	
		}

		// The current page is closed before the lookup, and an unmapped key leaves currentPage
		// unchanged.
		if (pageMenu.ContainsKey (page)) {
			currentPage = pageMenu [page];
			currentPage.Open (index);
		}
	}

	public void SetPageEvent(int eventType){
		if (pageEvent != null) {
			pageEvent (eventType);
		}
	}
}
