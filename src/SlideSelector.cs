/*
 * Coordinates two drag widgets for weapon switching: drag distance fades the selector out and the
 * background in, and a long enough release raises onSelectorChange with the direction. It also
 * writes ammo counts to text fields and sets the selector icons.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SlideSelector:Manager<SlideSelector> {

	public delegate void voidEvent(bool next);
	public delegate void tapEvent();

	public SlideSelectorWidget selector;
	public SlideSelectorWidget background;

	public GameObject ammoGO;
	public Text currAmmo;
	public Text maxAmmo;

	public Sprite[] selectorGO;

	public event voidEvent onSelectorChange;
	public event tapEvent onTap;

	private float endDragPos = 180f;

	protected override void ManagerAwake ()
	{
		selector.Initialize (this, true);
		background.Initialize (this, false);
	}

	public void CurrentWidgetDrag(float position){
		// endDragPos is 180, so a drag to x = 90 gives 0.5: the selector is scaled to 0.5 and the
		// background to 0.5.
		float percent = Mathf.Abs (position) / endDragPos;
		selector.setUndockPercentage (1 - percent);
		background.setDockPercentage (percent);
	}
	
	public void DragDone(float position){
		float percent = Mathf.Abs (position) / endDragPos;
		// Only drags past half of 180 units count; positive x sends true. Both widgets are reset
		// either way.
		if (percent > 0.5f) {
			if (onSelectorChange != null) {
				onSelectorChange(position > 0 ? true : false);
			}
		}
		selector.reset ();
		background.reset ();
	}

	public void Tap(){
		if (onTap != null) {
			onTap();	
		}
	}

	public void SetWidget(){

	}

	public void ShowAmmoCount(bool show){
		ammoGO.SetActive (show);
	}

	public void UpdateCurrAmmo(int _currAmmo){
		currAmmo.text = _currAmmo.ToString ();
	}

	public void UpdateAmmo(int _currAmmo, int _maxAmmo){
		currAmmo.text = _currAmmo.ToString ();
		maxAmmo.text = _maxAmmo.ToString ();
	}

	public void SetSelectorIndex(int index){
		selector.SetIcon (index);
	}

	public void InitializeSelectorImage(int pIndex, int sIndex){
		// Icons 1 and 2 take the primary and secondary weapon images; icon 0 is left as it was.
		selector.icon [1].gameObject.GetComponent<Image>().sprite = WeaponManager.GetInstance ().primaryWeapons [pIndex].WeaponImage;
		selector.icon [2].gameObject.GetComponent<Image>().sprite = WeaponManager.GetInstance ().secondaryWeapons [sIndex].WeaponImage;
	}
}
