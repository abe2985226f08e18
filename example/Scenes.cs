// The host's part of the "Menu" and "Game" scenes: the objects the scripts look up by name or path,
// with their components and inspector fields wired as the scenes would. Registered as the
// engine's scene builder.
using UnityEngine;

/// <summary>
/// Builds a level's objects by name and path. Build picks Menu or Game, and each builder makes the
/// hierarchy through At and Label, then fills the scripts' public fields with the objects and
/// components it made. At walks a slash-separated path from a parent, reusing existing children and
/// making missing ones, so paths with a common prefix share objects; only the last part takes the
/// requested active state. Shared adds the objects both levels hold, and it runs before the lines
/// that look those objects up with GameObject.Find.
/// </summary>
public static class Scenes
{
	public static void Build(string level)
	{
		// Any other level name builds nothing.
		if (level == "Menu")
			BuildMenu();
		else if (level == "Game")
			BuildGame();
	}

	static void BuildMenu()
	{
		GameObject header = At(null, "Header");
		Label(header, "CoinLabel");
		Label(header, "TicketLabel");
		GameObject main = At(null, "Main");
		GameObject gameModes = At(null, "GameModes", false);

		// The footer starts on MainFooter with MultiFooter inactive, as MenuFooter.Show does for
		// the Main page.
		MenuFooter footer = At(null, "Footer").AddComponent<MenuFooter>();
		footer.mainFooter = At(footer.gameObject, "MainFooter");
		footer.rateGift = At(footer.mainFooter, "rate-gift");
		footer.multiFooter = At(footer.gameObject, "MultiFooter", false);
		// Each multiplayer tab under buttons gets a sprite.
		foreach (string tab in new[] { "rooms", "friends", "history" })
			At(footer.multiFooter, "buttons/" + tab).AddComponent<UISprite>();

		MultiPlayerMenu multi = At(null, "MultiMenu").AddComponent<MultiPlayerMenu>();
		// Must run before friendListLabel is set below, because that label is the LoadingLabel
		// that BuildMultiMenu makes under FriendsMenu.
		BuildMultiMenu(multi);

		MenuScript menu = At(null, "MenuScript").AddComponent<MenuScript>();
		menu.header = header;
		// Transform.Find also sees inactive children, so the label is found even though
		// FriendsMenu was made inactive.
		menu.friendListLabel = multi.friendsMenu.transform.Find("LoadingLabel").GetComponent<UILabel>();
		menu.menuFooter = footer;
		menu.multiMenu = multi;
		// ChangePage compares each page's name with the MenuPages value, so these objects must
		// stay named "Main" and "GameModes". GameModes starts hidden.
		menu.pages = new[] { main, gameModes };
		// The link is two-way: MultiPlayerMenu reaches the menu through this field.
		multi.menuScript = menu;

		// Shared makes the SoundManager object, so the Find on the next line works only after this
		// call. It also passes this menu on to PurchaseScript.
		Shared(menu);
		menu.soundManager = GameObject.Find("SoundManager").GetComponent<SoundManager>();

		QuitScreen quit = At(null, "QuitScreen").AddComponent<QuitScreen>();
		quit.gameObject.AddComponent<Animation>();

		RankUp rank = At(null, "RankUp").AddComponent<RankUp>();
		// The rank-up parts start inactive. The rank_up clip and the tada sound are identified
		// only by name.
		rank.nlFlare = At(rank.gameObject, "flare", false);
		rank.nlTitle = At(rank.gameObject, "title", false);
		rank.nlBg = At(rank.gameObject, "bg", false);
		rank.nlLabel = At(rank.gameObject, "label", false);
		rank.nlRank = At(rank.gameObject, "rank", false);
		rank.rankLabel = rank.nlLabel.AddComponent<UILabel>();
		rank.rankRank = rank.nlRank.AddComponent<UISprite>();
		rank.rankAnim = rank.gameObject.AddComponent<Animation>();
		rank.rankAnim.clip = "rank_up";
		rank.tadaSound = new AudioClip { name = "tada" };

		ReplaysScript replays = At(null, "Replays").AddComponent<ReplaysScript>();
		replays.menuScript = menu;
		replays.arenaObj = At(replays.gameObject, "arena", false);
		replays.listObj = At(replays.gameObject, "list", false);
		replays.listCam = At(replays.gameObject, "camera", false);
		replays.listOffset = At(replays.listObj, "offset");
		// The list item starts inactive under the offset, and its Text label is made here once.
		replays.listItem = At(replays.listOffset, "item", false);
		Label(replays.listItem, "Text");
		replays.deleteButton = At(replays.listObj, "delete");
		replays.emptyLabel = At(replays.listObj, "empty");
		// Puts the text "No replays" on a child named Label under the empty object.
		Label(replays.emptyLabel, "Label", "No replays");

		GameObject scroll = At(null, "ScrollView");
		scroll.AddComponent<ScrollViewScale>();
		// Makes four drag items spaced 570 apart: i = 0..3 gives x = -570, 0, 570 and 1140.
		for (int i = 0; i < 4; i++)
			At(scroll, "item" + i).AddComponent<UIDragDropItem>().transform.localPosition = new Vector3(i * 570 - 570, 0, 0);
	}

	/// <summary>
	/// Fills MultiPlayerMenu's fields with the rooms, searching, friends and history panels, each
	/// made inactive, and with the friend row prefab.
	/// </summary>
	static void BuildMultiMenu(MultiPlayerMenu multi)
	{
		GameObject root = multi.gameObject;
		multi.roomsMenu = At(root, "RoomsMenu", false);
		// Makes five room entries, named 0 to 4. At reuses the common RoomScroll/Grid path, so all
		// the entries sit under one Grid, each with four labels and a button.
		for (int i = 0; i < 5; i++)
		{
			GameObject room = At(multi.roomsMenu, "RoomScroll/Grid/" + i);
			foreach (string path in new[] { "EntryFeeLabel/PriceLabel", "PrizeText/PrizeLabel", "OnlinePlayerLabel", "GameTypeLabel/BallCountLabel" })
				Label(room, path);
			At(room, "button");
		}

		multi.searchingMenu = At(root, "SearchingMenu", false);
		// This CoinLabel is looked up under searchingMenu, so it is a different object from the
		// menu's root Header/CoinLabel.
		Label(multi.searchingMenu, "Header/CoinLabel");
		multi.headerSprite = At(multi.searchingMenu, "Header/Sprite").AddComponent<UISprite>();
		multi.headerLabel = Label(multi.searchingMenu, "Header/Label");
		multi.playerProfile = At(multi.searchingMenu, "PlayerProfile");
		multi.playerRoomCostLabel = Label(multi.playerProfile, "RoomCostLabel", "0");
		multi.opponentProfile = At(multi.searchingMenu, "OpponentProfile", false);
		multi.opponentRoomCostLabel = Label(multi.opponentProfile, "RoomCostLabel", "0");
		Label(multi.opponentProfile, "PlayerName");
		Label(multi.opponentProfile, "LevelStar/LevelNo");
		At(multi.opponentProfile, "Flag").AddComponent<UITexture>();
		At(multi.opponentProfile, "ProfilePhoto").AddComponent<UITexture>();
		multi.searchAnimProfile = At(multi.searchingMenu, "SearchAnim");
		At(multi.searchAnimProfile, "Texture").AddComponent<UITexture>();
		multi.vsLabel = At(multi.searchingMenu, "VS");
		multi.worldMap = At(multi.searchingMenu, "WorldMap");
		multi.totalCoin = At(multi.searchingMenu, "TotalCoin", false);
		multi.totalCoinLabel = Label(multi.totalCoin, "Label", "0");
		multi.totalCoinIcon = At(multi.totalCoin, "Icon");
		multi.totalCoinBGNormal = At(multi.totalCoin, "BGNormal");
		multi.totalCoinBGNormal.AddComponent<UISprite>();
		multi.totalCoinBGYellow = At(multi.totalCoin, "BGYellow");
		// The yellow background starts fully transparent, with alpha 0.
		multi.totalCoinBGYellow.AddComponent<UISprite>().color = new Color(1, 1, 1, 0);
		// Adds five coin slots per side, made inactive and added in order, so each list index
		// equals the slot's name.
		for (int i = 0; i < 5; i++)
		{
			multi.playerCoinSprites.Add(At(multi.searchingMenu, "PlayerCoins/" + i, false));
			multi.opponentCoinSprites.Add(At(multi.searchingMenu, "OpponentCoins/" + i, false));
		}

		multi.friendsMenu = At(root, "FriendsMenu", false);
		// History uses the same FriendsScroll/Grid path name, but under its own panel.
		At(multi.friendsMenu, "FriendsScroll/Grid");
		Label(multi.friendsMenu, "LoadingLabel");
		multi.historyMenu = At(root, "HistoryMenu", false);
		At(multi.historyMenu, "FriendsScroll/Grid");

		// The friend row prefab: an asset, kept under an inactive holder so that it is not shown.
		GameObject row = At(At(null, "Prefabs", false), "FriendItem");
		Label(row, "name");
		Label(row, "border/level-icon/level");
		At(row, "border/photo").AddComponent<UITexture>();
		Label(row, "status");
		GameObject play = At(row, "play-button");
		play.AddComponent<UISprite>();
		play.AddComponent<BoxCollider>();
		multi.friendPrefab = row;
	}

	/// <summary>
	/// The Game level gets its own MultiMenu holding a fresh MultiPlayerMenu with none of the Menu
	/// level's panels. Shared runs with no menu here, so PurchaseScript.menuScript is null.
	/// </summary>
	static void BuildGame()
	{
		GameScript game = At(null, "GameScript").AddComponent<GameScript>();
		game.multiBoard = At(game.gameObject, "MultiBoard", false);
		Label(game.multiBoard, "score", "000000");
		Label(game.multiBoard, "goal");
		game.introMessage = At(game.gameObject, "IntroMessage");
		game.leadLine = At(game.gameObject, "LeadLine", false);
		game.pausePanel = At(game.gameObject, "PausePanel", false);
		game.cupWin = At(game.gameObject, "CupWin", false);
		game.cupLose = At(game.gameObject, "CupLose", false);
		game.multiMenu = At(null, "MultiMenu").AddComponent<MultiPlayerMenu>();
		At(null, "ButtonScript").AddComponent<GameButton>();
		Shared(null);
		// Looked up after Shared, which makes the GoogleAnalytics object.
		game.googleAnalytics = GameObject.Find("GoogleAnalytics").GetComponent<GoogleAnalyticsV3>();
	}

	// What both scenes hold: the shop, sound, analytics, the sale window, the popup and the bracket.
	static void Shared(MenuScript menu)
	{
		// SoundManager gets the AudioSource that its PlayOneShot reads, and two coin clips for
		// PlayCoinSound indexes 0 and 1.
		SoundManager sound = At(null, "SoundManager").AddComponent<SoundManager>();
		sound.gameObject.AddComponent<AudioSource>();
		sound.coinSounds = new[] { new AudioClip { name = "coin0" }, new AudioClip { name = "coin1" } };
		GoogleAnalyticsV3 analytics = At(null, "GoogleAnalytics").AddComponent<GoogleAnalyticsV3>();
		At(null, "SalesWindow").AddComponent<SalesWindow>().gameObject.AddComponent<Animation>();
		Sales sales = At(null, "ButtonSale").AddComponent<Sales>();
		sales.button = At(sales.gameObject, "button");

		PurchaseScript purchase = At(null, "Purchase").AddComponent<PurchaseScript>();
		purchase.gameObject.AddComponent<Animation>();
		// Null when called from BuildGame.
		purchase.menuScript = menu;
		purchase.googleAnalytics = analytics;
		purchase.storeScript = At(null, "Store").AddComponent<StoreScript>();
		purchase.beepSound = new AudioClip { name = "beep" };
		purchase.title = Label(purchase.gameObject, "Title");
		purchase.buyList = At(purchase.gameObject, "BuyList");
		At(purchase.buyList, "free-coin");
		purchase.freeList = At(purchase.gameObject, "FreeList", false);
		// Each free offer gets a button at free + "/button" with a collider, a sprite and a FREE
		// label.
		foreach (string free in new[] { "watch", "watch2", "rate-us", "like-us", "login-facebook", "login-google" })
		{
			GameObject button = At(purchase.freeList, free + "/button");
			button.AddComponent<BoxCollider>();
			button.AddComponent<UISprite>();
			Label(button, "Label", "FREE");
		}

		// The window starts hidden. MessageBox.Show activates it and fills the label, the icon and
		// both button labels.
		MessageBox box = At(null, "MessageBox").AddComponent<MessageBox>();
		box.window = At(box.gameObject, "window", false);
		box.label = Label(box.window, "label");
		box.icon = At(box.window, "icon").AddComponent<UISprite>();
		box.okButton = At(box.window, "ok");
		box.okLabel = Label(box.okButton, "Label");
		box.cancelButton = At(box.window, "cancel");
		box.cancelLabel = Label(box.cancelButton, "Label");

		TournamentUI bracket = At(null, "TournamentUI").AddComponent<TournamentUI>();
		// Makes fourteen slots: four quarter-finals, two semi-finals and a final, each with an A
		// and a B side. TournamentUI.SetSlot finds these slots by name and needs their name, photo
		// and winner children.
		foreach (string slot in new[] { "qua1A", "qua1B", "qua2A", "qua2B", "qua3A", "qua3B", "qua4A", "qua4B", "sem1A", "sem1B", "sem2A", "sem2B", "finA", "finB" })
		{
			Label(bracket.gameObject, slot + "/name");
			At(bracket.gameObject, slot + "/photo");
			At(bracket.gameObject, slot + "/winner", false);
		}
		bracket.closeButton = At(bracket.gameObject, "close", false);
		// Label returns the UILabel, so .gameObject stores the waiting object itself.
		bracket.waitingLabel = Label(bracket.gameObject, "waiting", "Waiting for players...").gameObject;
	}

	/// <summary>The object at the path under parent (a root when null), made where missing.</summary>
	static GameObject At(GameObject parent, string path, bool active = true)
	{
		// Each part is looked up under the current object. When the current object is null, the
		// first part always makes a new root, so "Footer/MainFooter" from null makes Footer and
		// then MainFooter under it.
		GameObject go = parent;
		foreach (string part in path.Split('/'))
		{
			Transform found = go == null ? null : go.transform.Find(part);
			if (found == null)
			{
				GameObject child = new GameObject(part);
				if (go != null)
					child.transform.parent = go.transform;
				go = child;
			}
			else
				go = found.gameObject;
		}
		// Only the last part takes the active flag. Parts made along the way stay active, so At(x,
		// "a/b", false) hides b but leaves a shown.
		go.SetActive(active);
		return go;
	}

	static UILabel Label(GameObject parent, string path, string text = "")
	{
		// Returns the label so that callers can keep it in a field. The text defaults to the empty
		// string.
		UILabel label = At(parent, path).AddComponent<UILabel>();
		label.text = text;
		return label;
	}
}
