using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Log in, register or play as guest. The main page opens once the user's data has loaded, and a
/// login or register from the fields is saved for the quick login of the next run.
/// </summary>
public class HomePage : Page
{
	public InputField userNameField;
	public InputField passwordField;
	public InputField emailField;

	// The user typed into the fields, saved once loaded. Null for a guest or a quick login.
	private AuthManager.LocalUser user = null;

	public override void Open (int index = 0)
	{
		AuthManager.GetInstance().onLoaded += OnLoaded;
		AuthManager.GetInstance().onLoginFail += OnFail;
		AuthManager.GetInstance().onRegisterFail += OnFail;
		gameObject.SetActive(true);

		// UserName is null until a user has loaded in this run, so after a log out the page waits
		// for the next user instead of logging the saved one back in.
		if(UserManager.GetInstance().UserName == null)
		{
			AuthManager.GetInstance().QuickLogin();
		}
	}

	public override void Close ()
	{
		Unsubscribe();
		gameObject.SetActive(false);
	}

	//unsub
	void OnDestroy()
	{
		// AuthManager outlives the menu scene, so it would otherwise keep calling this page.
		Unsubscribe();
	}

	void Unsubscribe()
	{
		AuthManager.GetInstance().onLoaded -= OnLoaded;
		AuthManager.GetInstance().onLoginFail -= OnFail;
		AuthManager.GetInstance().onRegisterFail -= OnFail;
	}

	public void Login()
	{
		SetUser();
		AuthManager.GetInstance().Login(user.userName, user.password);
	}

	public void Register()
	{
		SetUser();
		AuthManager.GetInstance().Register(user.userName, user.password, emailField.text);
	}

	public void Guest()
	{
		user = null;
		AuthManager.GetInstance().PlayAsGuest();
	}

	void SetUser()
	{
		// A guest who logged out and now logs in is no longer a guest.
		AuthManager.isGuest = false;
		user = new AuthManager.LocalUser { userName = userNameField.text, password = passwordField.text };
	}

	void OnLoaded()
	{
		if(user != null)
		{
			AuthManager.GetInstance().SaveLocalUser(user);
		}
		MainMenu.GetInstance().OpenPage(MainMenu.Pages.MainPage);
	}

	void OnFail(string message)
	{
		MainMenu.GetInstance().OpenPopUp(message);
	}
}
