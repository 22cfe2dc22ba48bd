/*
 * One of the slide selector's two widgets: it remembers its starting anchored position, and when
 * it is the active one it moves horizontally with drags and reports positions to SlideSelector,
 * which scales and fades both widgets and resets them on release.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SlideSelectorWidget : MonoBehaviour, IBeginDragHandler,IDragHandler, IEndDragHandler {

	public GameObject[] icon;

	private Vector2 anchoredPosition;
	private RectTransform rTransform;
	private CanvasGroup canGroup;
	private SlideSelector selector;

	private bool isActive = true;
	private int lastI = -1;

	void Awake(){
		rTransform = GetComponent<RectTransform> ();		
		canGroup = GetComponent<CanvasGroup> ();
	}

	// Use this for initialization
	public void Initialize (SlideSelector _selector, bool _active) {
		selector = _selector;

		// Initialize can run from SlideSelector's awake step before this component's Awake, so the
		// components are fetched here if missing.
		if(!canGroup){
			rTransform = GetComponent<RectTransform> ();		
			canGroup = GetComponent<CanvasGroup> ();
		}

		// The position at initialization becomes the home that reset returns to.
		anchoredPosition = rTransform.anchoredPosition;
		isActive = _active;
		if (isActive) {
			canGroup.interactable = true;
			canGroup.blocksRaycasts = true;
			canGroup.alpha = 1;
			rTransform.localScale = Vector2.one * 1;
		} else {
			canGroup.alpha = 0;
			canGroup.interactable = false;
			canGroup.blocksRaycasts = false;
			rTransform.localScale = Vector2.one * 0;
		}
		rTransform.anchoredPosition = anchoredPosition;
	}

	public void SetIcon(int i){
		// lastI starts at -1, so the first call has nothing to hide; later calls hide the previous
		// icon.
		if (lastI > -1) {
			icon [lastI].SetActive (false);	
		}
		icon [i].SetActive (true);
		lastI = i;
	}

	public void setDockPercentage(float percent){
		// Clamping allows up to 1.2, slightly over full size.
		percent = Mathf.Clamp (percent, 0f, 1.2f);
		canGroup.alpha = percent;
		rTransform.localScale = Vector2.one * percent;
	}

	public void setUndockPercentage(float percent){
		percent = Mathf.Clamp (percent, 0f, 1.2f);
		canGroup.alpha = percent;
		rTransform.localScale = Vector2.one * percent;
	}

	public void reset(){
		if (isActive) {
			canGroup.alpha = 1;
			rTransform.anchoredPosition = anchoredPosition;
			rTransform.localScale = Vector2.one * 1;
		} else {
			canGroup.alpha = 0;
			rTransform.anchoredPosition = anchoredPosition;
			rTransform.localScale = Vector2.one * 0;
		}
	}

	#region DragHandler
	public void OnBeginDrag(PointerEventData eventData){
		if (isActive) {
			
		}
	}
	
	public void OnDrag(PointerEventData eventData){
		if (isActive) {
			Vector2 position = rTransform.anchoredPosition;
			// Only the horizontal part of the pointer delta moves the widget.
			position.x += eventData.delta.x;
			
			rTransform.anchoredPosition = position;
			selector.CurrentWidgetDrag (position.x);
		}
	}
	
	public void OnEndDrag(PointerEventData eventData){
		if (isActive) {
			selector.DragDone (rTransform.anchoredPosition.x);
		}
	}
	#endregion
}
