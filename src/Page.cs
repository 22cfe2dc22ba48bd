using UnityEngine;

/// <summary>
/// Base of the menu pages. A menu hard-closes and initializes each page once, then opens and closes
/// them. HardClose only hides the object, without the page's own Close. A plain Page just shows and
/// hides its object.
/// </summary>
public class Page : MonoBehaviour
{
	public void HardClose()
	{
		gameObject.SetActive(false);
	}

	public virtual void Initialize()
	{
	}

	public virtual void Open (int index = 0)
	{
		gameObject.SetActive(true);
	}

	public virtual void Close ()
	{
		gameObject.SetActive(false);
	}

	public virtual void OnPageEvent (int eventType)
	{
	}
}
