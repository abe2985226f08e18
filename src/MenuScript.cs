/*
 * Runs the Menu level's pages and its way into multiplayer. Start relinks a surviving MultiPlayer
 * object, subscribes to billing support and fills the coin and ticket labels. The multiplayer
 * button either opens the rooms over an existing link, or creates the MultiPlayer object, shows a
 * wait box and connects half a second later. The MultiPlayer then calls back Login, ConError and
 * the message methods. ChangePage keeps one step of history for BtnBack.
 */
using UnityEngine;

public class MenuScript : MonoBehaviour
{
	public GameObject header;
	public UILabel friendListLabel;
	public MenuFooter menuFooter;
	public SoundManager soundManager;
	public MultiPlayer multiPlayer;
	public MultiPlayerMenu multiMenu;
	// Each page is named after its MenuPages value.
	public GameObject[] pages;

	private MenuPages currentPage = MenuPages.Main;
	private MenuPages previousPage = MenuPages.Main;

	void Start()
	{
		// A MultiPlayer that came back from the Game scene.
		GameObject survivor = GameObject.Find("MultiPlayer");
		if(survivor != null)
			LinkMultiPlayer(survivor.GetComponent<MultiPlayer>());

		// The event is static, so removing before adding keeps a single subscription when the
		// level loads again.
		GoogleIABManager.billingSupportedEvent -= BillingSupported;
		GoogleIABManager.billingSupportedEvent += BillingSupported;
		GoogleIAB.init("GOOGLE_PLAY_PUBLIC_KEY_PLACEHOLDER");
		RefreshUserInfo(false);
	}

	private static void BillingSupported()
	{
		Setting.IAPReady = true;
	}

	/// <summary>
	/// Links both ways, so the MultiPlayer, the multiplayer menu and this script can reach one
	/// another.
	/// </summary>
	private void LinkMultiPlayer(MultiPlayer player)
	{
		multiPlayer = player;
		multiPlayer.menuScript = this;
		multiPlayer.multiMenu = multiMenu;
		multiMenu.multiPlayer = multiPlayer;
	}

	public void BtnMultiPlayer()
	{
		if(multiPlayer != null)
		{
			multiMenu.OpenRooms();
			multiPlayer.GetRoomList();
		}
		else
		{
			LinkMultiPlayer(new GameObject("MultiPlayer").AddComponent<MultiPlayer>());
			MessageBox.Show(Localization.Get("pleasewait"), MessageBoxType.Wait, AlertType.Warning);
			// Connect once the new object's Start has run.
			Invoke("ReConnect", 0.5f);
		}
	}

	public void ReConnect()
	{
		// When Connect returns false, ConError shows the error box, disconnects and hides all the
		// multiplayer panels.
		if(!multiPlayer.Connect())
			ConError();
	}

	public void ConError()
	{
		MessageBox.Show(Localization.Get("MPConnError"), MessageBoxType.OnlyOk, AlertType.Warning);
		multiPlayer.Disconnect();
		multiMenu.HideAll();
	}

	public void Login()
	{
		// Closes the wait box that BtnMultiPlayer opened.
		MessageBox.Dismiss();
		ChangePage(MenuPages.MultiPlayer);
		multiMenu.OpenRooms();
	}

	public void MPError(string text)
	{
		MessageBox.Show(text, MessageBoxType.OnlyOk, AlertType.Warning);
	}

	public void ServerMessage(string text)
	{
		MessageBox.Show(text, MessageBoxType.OnlyOk, AlertType.Question);
	}

	public void MPUpdate()
	{
		MessageBox.Show(Localization.Get("MPUpdate"), MessageBoxType.OnlyOk, AlertType.Warning);
	}

	public void BtnGetCoins()
	{
		GameObject.Find("Purchase").GetComponent<PurchaseScript>().DialogOpen();
	}

	public void LoadLevel(string levelName)
	{
		Application.LoadLevel(levelName);
	}

	public void ChangePage(MenuPages page)
	{
		// Only one previous page is kept, so BtnBack toggles between the last two pages. After
		// going from Main to MultiPlayer, Back shows Main, and Back again shows MultiPlayer.
		previousPage = currentPage;
		currentPage = page;
		// A value that has no page object, such as Loading, hides every page.
		foreach(GameObject pageObj in pages)
			pageObj.SetActive(pageObj.name == page.ToString());
		menuFooter.Show(page);
	}

	public void BtnBack()
	{
		ChangePage(previousPage);
	}

	public void RefreshUserInfo(bool animate)
	{
		// Finds the header labels by child name on every call.
		header.transform.Find("CoinLabel").GetComponent<UILabel>().text = Setting.lastCoins.ToString();
		header.transform.Find("TicketLabel").GetComponent<UILabel>().text = Setting.playerTicket.ToString();
	}

	public void BtnFBLogin()
	{
		// Only a successful login sets the bonus flag; a failure leaves it as it was.
		FB.Login((bool success) => {
			if(success)
				Setting.loginBonusFacebook = 1;
		});
	}

	public void btnGoogleLogin()
	{
		Social.localUser.Authenticate((bool success) => {
			if(success)
				Setting.loginBonusGoogle = 1;
		});
	}
}
