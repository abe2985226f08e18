/*
 * Drives the multiplayer menu screens: it switches between the rooms, friends, history and
 * searching panels, builds friend and history rows from hashtables, and plays the matchmaking
 * sequence. EnterRoom checks the player's coins against the room's stake, stores the stake in
 * roomCost and opens the searching panel, which runs SearchingAnimation every 0.25 s. MultiPlay
 * fills the opponent profile and the global Setting values, then schedules FoundOpponent after 2 s
 * and LoadLevel after 6 s; EscapeUser cancels both of these. FoundOpponent computes fpc, starts
 * the coin flight and sets the two animation flags that Update reads each frame to run the pot and
 * stake counters.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MultiPlayerMenu : MonoBehaviour
{
	/// <summary>
	/// Records which panel is open. OpenRooms, SwitchToFriends, SwitchToHistory and
	/// OpenSearchingMenu set it, and nothing in this class reads it back.
	/// </summary>
	public enum CurrentMenu{
		room,friends,history,search
	}
	
	public GameObject roomsMenu;
	public GameObject searchingMenu;
	public GameObject friendsMenu;
	public GameObject historyMenu;
	public GameObject friendPrefab;
	public GameObject playerProfile;
	public GameObject opponentProfile;
	public GameObject searchAnimProfile;
	public GameObject vsLabel;
	public GameObject worldMap;
	public GameObject totalCoin;
	public GameObject totalCoinIcon;
	public GameObject totalCoinBGNormal;
	public GameObject totalCoinBGYellow;

	public UISprite headerSprite;
	public UILabel headerLabel;
	public UILabel totalCoinLabel;
	public UILabel playerRoomCostLabel;
	public UILabel opponentRoomCostLabel;
	
	public CurrentMenu currentMenu;
	
	/// <summary>
	/// Index of the map spot used on the previous SearchingAnimation tick, so two ticks in a row
	/// never land on the same spot; it starts at 0.
	/// </summary>
	private int previousCoordinat;
	/// <summary>
	/// CoinIncrease sets this flag and coinAnimDecrease together; each flag clears itself when its
	/// counter reaches its bound, and Update runs the counters while either flag is true.
	/// </summary>
	private bool coinAnimIncrease;
	private bool coinAnimDecrease;
	/// <summary>
	/// Step divisor for the counters. FoundOpponent sets it before it schedules CoinIncrease, so
	/// the counters never divide by its initial zero.
	/// </summary>
	private int fpc;
	/// <summary>
	/// Stake of the chosen room, stored by EnterRoom; the pot label counts up to twice this value
	/// and each stake label counts down from it.
	/// </summary>
	private int roomCost;
	
	public MenuScript menuScript;
	
	/// <summary>
	/// Ids of the rows already built, so a repeated AddFriend call for the same id updates the
	/// existing row instead of creating a second one.
	/// </summary>
	private List<string> friendsList;
	private List<string> historyList;
	
	public MultiPlayer multiPlayer;
	
	/// <summary>
	/// CoinAnimation takes one entry from the front of each list per tick and destroys it; only the
	/// player count is checked, so the opponent list needs at least as many entries as the player
	/// list.
	/// </summary>
	public List<GameObject> playerCoinSprites = new List<GameObject>();	
	public List<GameObject> opponentCoinSprites = new List<GameObject>();	
	/// <summary>
	/// Local positions on the world map where the searching portrait is placed; Awake fills it
	/// once.
	/// </summary>
	private List<Vector3> mapCoordinats = new List<Vector3>();
	public bool isWinnerMe=true;
	
	// Use this for initialization
	void Awake ()
	{
		// Awake runs before any other method here, so the coordinates and the id lists exist
		// before the search animation or any row is added.
		AddMapCoordinats();
		friendsList = new List<string>();
		historyList = new List<string>();
	}
	
	// Update is called once per frame
	void Update ()
	{
		// After CoinIncrease, all three counters move once per frame: the pot rises to roomCost*2
		// and then calls CaseAlphaReverse, while both stake labels fall to zero.
		if(coinAnimIncrease || coinAnimDecrease)
		{
			IncreaseText(totalCoinLabel, roomCost*2,"CaseAlphaReverse");
			DecreaseText(playerRoomCostLabel, roomCost,string.Empty);
			DecreaseText(opponentRoomCostLabel, roomCost,string.Empty);
		}
	}
	
	/// <summary>
	/// CancelInvoke with no arguments cancels every pending Invoke on this behaviour, including
	/// LoadLevel, FoundOpponent and the repeating animations.
	/// </summary>
	public void HideAll()
	{
		menuScript.header.SetActive(true);
		CloseAllMulti();
		CancelInvoke();
	}
	
	public void OpenRooms()
	{
		menuScript.header.SetActive(true);
		friendsMenu.SetActive(false);
		roomsMenu.SetActive(true);
		searchingMenu.SetActive(false);
		historyMenu.SetActive(false);
		menuScript.menuFooter.Show (MenuPages.MultiPlayer);

		currentMenu = CurrentMenu.room;
		SwitchFooterButton(0);
	}
	
	public void CloseRooms()
	{
		roomsMenu.SetActive(false);
	}
	
	/// <summary>
	/// OpenRooms hides the friends, searching and history panels, shows the multiplayer footer and
	/// highlights the rooms button; CloseRooms then hides rooms, so all four panels end up off.
	/// </summary>
	public void CloseAllMulti()
	{
		OpenRooms();
		CloseRooms();
	}
	
	public void SwitchToFriends()
	{
		currentMenu = CurrentMenu.friends;
		
		roomsMenu.SetActive(false);
		friendsMenu.SetActive(true);
		historyMenu.SetActive(false);
		
		SwitchFooterButton(1);
	}
	
	public void SwitchToHistory()
	{
		currentMenu = CurrentMenu.history;
		
		roomsMenu.SetActive(false);
		friendsMenu.SetActive(false);
		historyMenu.SetActive(true);
		
		SwitchFooterButton(2);
	}
	
	/// <summary>
	/// Resets the three footer sprites to white and tints one yellow: 0 for rooms, 1 for friends,
	/// and any other index for history.
	/// </summary>
	private void SwitchFooterButton(int index)
	{
		Transform t = menuScript.menuFooter.multiFooter.transform.Find("buttons");
		t.Find("friends").GetComponent<UISprite>().color = Color.white;
		t.Find("rooms").GetComponent<UISprite>().color = Color.white;
		t.Find("history").GetComponent<UISprite>().color = Color.white;
		if(index == 0)
			t.Find("rooms").GetComponent<UISprite>().color = Color.yellow;
		else if(index == 1)
			t.Find("friends").GetComponent<UISprite>().color = Color.yellow;
		else 
			t.Find("history").GetComponent<UISprite>().color = Color.yellow;
	}
	
	#region Friends & History
	
	/// <summary>
	/// Invites the friend.
	/// </summary>
	/// <param name='go'>
	/// Button
	/// </param>
	public void InviteFriend(GameObject go)
	{
		// The button is a child of a row, and AddFriend and AddHistory name each row after the
		// friend id, so the parent's name is the id sent with the invitation.
		Debug.Log(go.transform.parent.name);
		multiPlayer.CreateInvitation(go.transform.parent.name);
	}
	
	/// <summary>
	/// Adds the friend.
	/// </summary>
	public void AddFriend(Hashtable info)
	{
		// Expects the keys id, name, rank, avatar_url, skin (an integer string) and status. Status
		// "0" means offline, "1" online, and any other value busy; only the online case enables
		// the play button's collider and click handler.
		Transform grid = friendsMenu.transform.Find("FriendsScroll/Grid");
		if(!friendsList.Contains(info["id"].ToString()))
		{
			friendsList.Add(info["id"].ToString());
			GameObject go = Instantiate(friendPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			go.name = info["id"].ToString();
			go.layer = 11;//UI GUI Layer
			go.transform.parent = grid;
			go.transform.localScale = Vector3.one;
			go.transform.Find("name").GetComponent<UILabel>().text = info["name"].ToString();
			go.transform.Find("border/level-icon/level").GetComponent<UILabel>().text = info["rank"].ToString();
			WWW www = new WWW(info["avatar_url"].ToString());
			StartCoroutine(DownloadFriendPhoto(www, go.transform.Find("border/photo").GetComponent<UITexture>(),int.Parse(info["skin"].ToString())));
			if(info["status"].ToString() == "0")
			{
				go.transform.Find("status").GetComponent<UILabel>().text = Localization.Get("OFFLINE");
				go.transform.Find("status").GetComponent<UILabel>().color = new Color(0.5f,0.5f,0.5f,1);
				go.transform.Find("play-button").GetComponent<UISprite>().color = new Color(0.5f,0.5f,0.5f,0.5f);
				go.transform.Find("play-button").collider.enabled = false;
			}
			else if(info["status"].ToString() == "1")
			{
				go.transform.Find("status").GetComponent<UILabel>().text = Localization.Get("ONLINE");
				go.transform.Find("status").GetComponent<UILabel>().color = new Color(0,1,0,1);
				go.transform.Find("play-button").GetComponent<UISprite>().color = new Color(0,1,0,1);
				go.transform.Find("play-button").collider.enabled = true;
				
				UIEventListener.Get(go.transform.Find("play-button").gameObject).onClick += InviteFriend;
			}
			else
			{
				go.transform.Find("status").GetComponent<UILabel>().text = Localization.Get("BUSY");
				go.transform.Find("status").GetComponent<UILabel>().color = new Color(1,1,0,1);
				go.transform.Find("play-button").GetComponent<UISprite>().color = new Color(0.5f,0.5f,0.5f,0.5f);
				go.transform.Find("play-button").collider.enabled = false;
			}
		}
		else
		{
			// An existing row is found by its name, which is the id, under the same grid.
			GameObject go =  grid.Find(info["id"].ToString()).gameObject;
			if(info["status"].ToString() == "0")
			{
				go.transform.Find("status").GetComponent<UILabel>().text = Localization.Get("OFFLINE");
				go.transform.Find("status").GetComponent<UILabel>().color = new Color(0.5f,0.5f,0.5f,1);
				go.transform.Find("play-button").GetComponent<UISprite>().color = new Color(0.5f,0.5f,0.5f,0.5f);
				go.transform.Find("play-button").collider.enabled = false;
			}
			else if(info["status"].ToString() == "1")
			{
				go.transform.Find("status").GetComponent<UILabel>().text = Localization.Get("ONLINE");
				go.transform.Find("status").GetComponent<UILabel>().color = new Color(0,1,0,1);
				go.transform.Find("play-button").GetComponent<UISprite>().color = new Color(0,1,0,1);
				go.transform.Find("play-button").collider.enabled = true;
				// Removing the handler before adding it keeps a single InviteFriend subscription
				// when a row turns online several times, because removing a handler that is not
				// attached does nothing. A row that later goes offline keeps its handler, but its
				// disabled collider stops the clicks from reaching it.
				UIEventListener.Get(go.transform.Find("play-button").gameObject).onClick -= InviteFriend;
				UIEventListener.Get(go.transform.Find("play-button").gameObject).onClick += InviteFriend;
			}
			else
			{
				go.transform.Find("status").GetComponent<UILabel>().text = Localization.Get("BUSY");
				go.transform.Find("status").GetComponent<UILabel>().color = new Color(1,1,0,1);
				go.transform.Find("play-button").GetComponent<UISprite>().color = new Color(0.5f,0.5f,0.5f,0.5f);
				go.transform.Find("play-button").collider.enabled = false;
			}
		}
	}
	
	/// <summary>
	/// Adds the history entry.
	/// </summary>
	public void AddHistory(Hashtable info)
	{
		// Works like AddFriend but fills the history panel's grid and keeps its own id list; the
		// rows use the same prefab and the same InviteFriend handler.
		Transform grid = historyMenu.transform.Find("FriendsScroll/Grid");
		if(!historyList.Contains(info["id"].ToString()))
		{
			historyList.Add(info["id"].ToString());
			GameObject go = Instantiate(friendPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			go.name = info["id"].ToString();
			go.layer = 11;//UI GUI Layer
			go.transform.parent = grid;
			go.transform.localScale = Vector3.one;
			go.transform.Find("name").GetComponent<UILabel>().text = info["name"].ToString();
			go.transform.Find("border/level-icon/level").GetComponent<UILabel>().text = info["rank"].ToString();
			WWW www = new WWW(info["avatar_url"].ToString());
			StartCoroutine(DownloadFriendPhoto(www, go.transform.Find("border/photo").GetComponent<UITexture>(),int.Parse(info["skin"].ToString())));
			if(info["status"].ToString() == "0")
			{
				go.transform.Find("status").GetComponent<UILabel>().text = Localization.Get("OFFLINE");
				go.transform.Find("status").GetComponent<UILabel>().color = new Color(0.5f,0.5f,0.5f,1);
				go.transform.Find("play-button").GetComponent<UISprite>().color = new Color(0.5f,0.5f,0.5f,0.5f);
				go.transform.Find("play-button").collider.enabled = false;
			}
			else if(info["status"].ToString() == "1")
			{
				go.transform.Find("status").GetComponent<UILabel>().text = Localization.Get("ONLINE");
				go.transform.Find("status").GetComponent<UILabel>().color = new Color(0,1,0,1);
				go.transform.Find("play-button").GetComponent<UISprite>().color = new Color(0,1,0,1);
				go.transform.Find("play-button").collider.enabled = true;
				UIEventListener.Get(go.transform.Find("play-button").gameObject).onClick += InviteFriend;
			}
			else
			{
				go.transform.Find("status").GetComponent<UILabel>().text = Localization.Get("BUSY");
				go.transform.Find("status").GetComponent<UILabel>().color = new Color(1,1,0,1);
				go.transform.Find("play-button").GetComponent<UISprite>().color = new Color(0.5f,0.5f,0.5f,0.5f);
				go.transform.Find("play-button").collider.enabled = false;
			}
		}
		else
		{
			GameObject go =  grid.Find(info["id"].ToString()).gameObject;
			if(info["status"].ToString() == "0")
			{
				go.transform.Find("status").GetComponent<UILabel>().text = Localization.Get("OFFLINE");
				go.transform.Find("status").GetComponent<UILabel>().color = new Color(0.5f,0.5f,0.5f,1);
				go.transform.Find("play-button").GetComponent<UISprite>().color = new Color(0.5f,0.5f,0.5f,0.5f);
				go.transform.Find("play-button").collider.enabled = false;
			}
			else if(info["status"].ToString() == "1")
			{
				go.transform.Find("status").GetComponent<UILabel>().text = Localization.Get("ONLINE");
				go.transform.Find("status").GetComponent<UILabel>().color = new Color(0,1,0,1);
				go.transform.Find("play-button").GetComponent<UISprite>().color = new Color(0,1,0,1);
				go.transform.Find("play-button").collider.enabled = true;
				UIEventListener.Get(go.transform.Find("play-button").gameObject).onClick -= InviteFriend;
				UIEventListener.Get(go.transform.Find("play-button").gameObject).onClick += InviteFriend;
			}
			else
			{
				go.transform.Find("status").GetComponent<UILabel>().text = Localization.Get("BUSY");
				go.transform.Find("status").GetComponent<UILabel>().color = new Color(1,1,0,1);
				go.transform.Find("play-button").GetComponent<UISprite>().color = new Color(0.5f,0.5f,0.5f,0.5f);
				go.transform.Find("play-button").collider.enabled = false;
			}
		}
	}
	
	/// <summary>
	/// Downloads the photo.
	/// </summary>
	/// <returns>
	/// The photo.
	/// </returns>
	/// <param name='www'>
	/// Www.
	/// </param>
	private IEnumerator DownloadFriendPhoto(WWW www, UITexture holder, int skin)
	{
		// Suspends the coroutine until the request finishes, whether it succeeds or fails.
		yield return www;
		
		if (www.error == null)
		{
			holder.mainTexture = www.texture;
		}
		else
		{
			// The fallback portrait is chosen by skin: skin 4 loads "Texture/siyah/5s".
			Texture photo = Resources.Load("Texture/siyah/"+(skin+1)+"s") as Texture;
			holder.mainTexture = photo;
		}
	}
	#endregion
	
	public void EnterRoom(GameObject GO)
	{
		// The button's parent is named with the room index, for example "2"; that index selects
		// the stake in roomCosts and, in the switch below, the header. A name that is not a number
		// throws a FormatException.
		int i = Int32.Parse(GO.transform.parent.name);
		// When the player has too few coins, a yes/no box appears, and answering yes opens the
		// dialog of the object named Purchase.
		if(Setting.lastCoins < multiPlayer.roomCosts[i])
		{
			MessageBox.Show(Localization.Get("GCConfirm"), MessageBoxType.YesNo, AlertType.Question);//Purchase ?
			MessageBox.messageOk += () => GameObject.Find("Purchase").GetComponent<PurchaseScript>().DialogOpen();
		}
		else
		{
			// The stake is stored before the room is entered so that the later pot and stake
			// counters use this room's value.
			roomCost = multiPlayer.roomCosts[i];
			menuScript.multiPlayer.roomId = i;
			menuScript.multiPlayer.EnterRoom(menuScript.multiPlayer.roomId);
			
			opponentProfile.transform.Find("RoomCostLabel").GetComponent<UILabel>().text = multiPlayer.roomCosts[i].ToString();
			playerProfile.transform.Find("RoomCostLabel").GetComponent<UILabel>().text = multiPlayer.roomCosts[i].ToString();
			
			menuScript.header.SetActive(false);
			// A parent name outside "0" to "4" still enters the room but opens no searching panel.
			switch (GO.transform.parent.name)
			{
				case "0":
					OpenSearchingMenu("Amateur","amateur");
					break;
				case "1":
					OpenSearchingMenu("SemiPro","semipro");
					break;
				case "2":
					OpenSearchingMenu("Professional","professional");
					break;
				case "3":
					OpenSearchingMenu("Champions","champions");
					break;
				case "4":
					OpenSearchingMenu("SuperStars","superstars");
					break;
			}
	
		}
	}
	#region Searching
	
	/// <summary>
	/// Sets the header sprite and the localized, upper-cased title, then shows the searching panel.
	/// Cancelling before InvokeRepeating keeps a single repeating animation if this method is
	/// called twice.
	/// </summary>
	public void OpenSearchingMenu(string spriteName, string header)
	{
		menuScript.menuFooter.Show (MenuPages.Searching);
		
		roomsMenu.SetActive(false);
		headerSprite.spriteName = spriteName;
		headerLabel.text = Localization.Get(header).ToUpper();
		currentMenu = CurrentMenu.search;
		roomsMenu.SetActive(false);
		searchingMenu.SetActive(true);
	
		CancelInvoke("SearchingAnimation");
		InvokeRepeating("SearchingAnimation",0,0.25f);
	}
	
	private void SearchingAnimation()
	{
		// Each tick resets the scale to 0.25 and tweens it to 0.4 over 0.1 s, which makes a pulse.
		// The integer Random.Range excludes its upper bound, so the portrait index runs from 1 to
		// 20.
		searchAnimProfile.transform.localScale = new Vector3(0.25f,0.25f,1);
		int random = UnityEngine.Random.Range(1,21); 
		searchAnimProfile.transform.Find("Texture").GetComponent<UITexture>().mainTexture = Resources.Load("Texture/siyah/"+random.ToString()+"s") as Texture;
		int randomCoordinat = UnityEngine.Random.Range(0, mapCoordinats.Count);
		// A repeated roll moves to the next index, or to the previous one when the roll is the
		// last index: with 22 spots, a previous value of 21 and a roll of 21 give 20. This step
		// needs at least two coordinates.
		if(previousCoordinat == randomCoordinat && randomCoordinat<mapCoordinats.Count-1)
			randomCoordinat++;
		else if(previousCoordinat == randomCoordinat && randomCoordinat==mapCoordinats.Count-1)
			randomCoordinat--;
		previousCoordinat = randomCoordinat;
		searchAnimProfile.transform.localPosition = mapCoordinats[randomCoordinat];
		TweenScale.Begin(searchAnimProfile, 0.1f, new Vector3(0.4f,0.4f,1));
	}
	
	/// <summary>
	/// Scheduled 2 s after MultiPlay. The header shows the coins left after the stake, and the pot
	/// label is reset to "0" because IncreaseText parses it. The tweens move the profiles 200 units
	/// apart and the map 500 units down. CaseAlpha runs at 0.7 s, and the coin flight, counters and
	/// sound start at 0.5 s.
	/// </summary>
	private void FoundOpponent()
	{
		menuScript.menuFooter.Show (MenuPages.Loading);
		
		searchingMenu.transform.Find("Header/CoinLabel").GetComponent<UILabel>().text = (Setting.lastCoins - roomCost).ToString();
		totalCoinLabel.text = "0";
		totalCoin.SetActive(true);
		opponentProfile.SetActive(true);
		searchAnimProfile.SetActive(false);
		TweenPosition.Begin(playerProfile, 0.2f, playerProfile.transform.localPosition - new Vector3(200,0,0));
		TweenPosition.Begin(opponentProfile, 0.2f, opponentProfile.transform.localPosition + new Vector3(200,0,0));
		TweenPosition.Begin(worldMap, 0.5f, worldMap.transform.localPosition - new Vector3(0,500,0));
		TweenPosition.Begin(totalCoin, 0.5f, new Vector3(0,-435,0));
		TweenPosition.Begin(vsLabel, 0.2f, new Vector3(0,200,0));
		Invoke("CaseAlpha",0.7f);
		
		// fpc is the number of frames expected in about 0.6 s at the current frame time, e.g. 0.6
		// / 0.016 gives 37 frames, and at least 1 after a frame longer than 0.6 s; each counter then
		// moves by its target divided by fpc per frame.
		fpc = Mathf.Max(1, (int)(0.6f/Time.deltaTime));
		CancelInvoke("SearchingAnimation");
		InvokeRepeating("CoinAnimation",0.5f, 0.05f);
		Invoke("CoinIncrease",0.5f);
		Invoke("CoinSound",0.5f);
		
	}
	
	private void CoinSound()
	{
		menuScript.soundManager.PlayCoinSound(1);
	}
	
	private void CaseAlpha()
	{
		TweenAlpha.Begin(totalCoinBGNormal, 0.2f, 0);
		TweenAlpha.Begin(totalCoinBGYellow, 0.2f, 1);
	}
	
	/// <summary>
	/// IncreaseText calls this by name once the pot is full, which restores the normal background.
	/// </summary>
	private void CaseAlphaReverse()
	{
		TweenAlpha.Begin(totalCoinBGNormal, 0.2f, 1);
		TweenAlpha.Begin(totalCoinBGYellow, 0.2f, 0);
	}
	
	/// <summary>
	/// Every 0.05 s, sends the front pair of coins toward the pot. Each coin is destroyed after
	/// 0.28 s, just before its 0.3 s tween ends. When the player list is empty, the method cancels
	/// its own repeat.
	/// </summary>
	private void CoinAnimation()
	{
		if(playerCoinSprites.Count>0)
		{
			playerCoinSprites[0].SetActive(true);
			opponentCoinSprites[0].SetActive(true);
			
			TweenPosition.Begin(playerCoinSprites[0], 0.3f, new Vector3(250,-435,0));
			TweenPosition.Begin(opponentCoinSprites[0], 0.3f, new Vector3(-150,-435,0));
			
			Destroy(playerCoinSprites[0], 0.28f);
			Destroy(opponentCoinSprites[0], 0.28f);
			playerCoinSprites.Remove(playerCoinSprites[0]);
			opponentCoinSprites.Remove(opponentCoinSprites[0]);
		}
		else
		{
			CancelInvoke("CoinAnimation");
		}
	}
	
	private void CoinIncrease()
	{
		coinAnimIncrease = true;
		coinAnimDecrease = true;
	}
	
	/// <summary>
	/// Parses the label on every call, so the label must hold an integer. Example: roomCost 100
	/// gives a maxValue of 200, and with an fpc of 37 the step is 200/37 = 5, so the label reaches
	/// 200 after 40 frames.
	/// </summary>
	private void IncreaseText(UILabel textLabel, int maxValue,string functionName)
	{
		if(coinAnimIncrease)
		{
			int number = Int32.Parse(textLabel.text);
			if(number<maxValue)
			{
				// The step is at least 1, so a stake smaller than fpc still fills the pot.
				number+=Mathf.Max(1, maxValue/fpc);
				if(number>maxValue)
				{
					number = maxValue;
				}
			}
			else
			{
				// The stop happens on the first frame the label is already at maxValue: the flag
				// clears and the named method is invoked with zero delay.
				coinAnimIncrease = false;
				if(functionName != string.Empty)
					Invoke(functionName, 0);
			}
			textLabel.text = number.ToString();
		}
	}
	
	/// <summary>
	/// Both stake labels share coinAnimDecrease. They start from the same stake and use the same
	/// step, so they reach zero together; if they started at different values, the first to reach
	/// zero would stop the other. Example: a stake of 100 with an fpc of 37 gives a step of 2,
	/// which takes 50 frames.
	/// </summary>
	private void DecreaseText(UILabel textLabel, int currentValue, string functionName)
	{
		if(coinAnimDecrease)
		{
			int number = Int32.Parse(textLabel.text);
			if(number>0)
			{
				// Same step as the increase, clamped at 0 below.
				number-=Mathf.Max(1, currentValue/fpc);
				if(number<0)
				{
					number = 0;
				}
			}
			else
			{
				coinAnimDecrease = false;
				if(functionName != string.Empty)
					Invoke(functionName, 0);
			}
			textLabel.text = number.ToString();
		}
	}
	
	/// <summary>
	/// SearchingAnimation indexes by Count, so entries can be added or removed here without other
	/// changes, as long as at least two remain.
	/// </summary>
	private void AddMapCoordinats()
	{
		mapCoordinats.Add(new Vector3(53f, 440f, 0f));
		mapCoordinats.Add(new Vector3(120f, 440f, 0f));
		mapCoordinats.Add(new Vector3(250f, 440f, 0f));
		mapCoordinats.Add(new Vector3(200f, 400f, 0f));
		mapCoordinats.Add(new Vector3(145f, 400f, 0f));
		mapCoordinats.Add(new Vector3(30f, 400f, 0f));
		mapCoordinats.Add(new Vector3(120f, 370f, 0f));
		mapCoordinats.Add(new Vector3(200f, 370f, 0f));
		mapCoordinats.Add(new Vector3(-60f, 370f, 0f));
		mapCoordinats.Add(new Vector3(-10f, 345f, 0f));
		mapCoordinats.Add(new Vector3(20f, 290f, 0f));
		mapCoordinats.Add(new Vector3(300f, 245f, 0f));
		mapCoordinats.Add(new Vector3(-220f, 245f, 0f));
		mapCoordinats.Add(new Vector3(-200f, 280f, 0f));
		mapCoordinats.Add(new Vector3(-245f, 280f, 0f));
		mapCoordinats.Add(new Vector3(-310f, 335f, 0f));
		mapCoordinats.Add(new Vector3(-340f, 380f, 0f));
		mapCoordinats.Add(new Vector3(-280f, 380f, 0f));
		mapCoordinats.Add(new Vector3(-250f, 400f, 0f));
		mapCoordinats.Add(new Vector3(-325f, 400f, 0f));
		mapCoordinats.Add(new Vector3(-300f, 440f, 0f));
		mapCoordinats.Add(new Vector3(-220f, 440f, 0f));
	}
	
	/// <summary>
	/// Copies the opponent from multiPlayer.CurrentGame into the profile, sets the global Setting
	/// values that the game scene reads, and schedules FoundOpponent at 2 s and LoadLevel at 6 s.
	/// </summary>
	public void MultiPlay()
	{
		Invoke("FoundOpponent",2);
		menuScript.menuFooter.Show (MenuPages.Loading);
		
		opponentProfile.transform.Find("PlayerName").GetComponent<UILabel>().text = multiPlayer.CurrentGame.opponentPlayer.playerName;
		opponentProfile.transform.Find("LevelStar/LevelNo").GetComponent<UILabel>().text = multiPlayer.CurrentGame.opponentPlayer.rank.ToString();
		Texture flag = Resources.Load("flags/"+multiPlayer.CurrentGame.opponentPlayer.country) as Texture;
		opponentProfile.transform.Find("Flag").GetComponent<UITexture>().mainTexture = flag;
		Setting.opponentFlag = flag;
		
		// An empty avatar URL uses a bundled portrait with no request. Otherwise the download
		// coroutine sets the photo later, possibly after FoundOpponent has already shown the
		// profile.
		if(multiPlayer.CurrentGame.opponentPlayer.avatar_url == string.Empty)
		{
			Texture photo = Resources.Load("Texture/siyah/"+(multiPlayer.CurrentGame.opponentPlayer.skin+1)+"s") as Texture;
			Setting.opponentPhoto = photo;
			opponentProfile.transform.Find("ProfilePhoto").GetComponent<UITexture>().mainTexture = photo;
		}
		else
		{
			WWW www = new WWW (multiPlayer.CurrentGame.opponentPlayer.avatar_url);
			StartCoroutine(DownloadProfilePicture(www));
		}
		
		// A mode other than these three strings leaves Setting.multiGameMode at its previous
		// value.
		if(multiPlayer.CurrentGame.mode == "Skill")
		    Setting.multiGameMode = MultiGameModes.Skill;
		else if(multiPlayer.CurrentGame.mode == "Target")
		    Setting.multiGameMode = MultiGameModes.Target;
		else if(multiPlayer.CurrentGame.mode == "Dribbling")
		    Setting.multiGameMode = MultiGameModes.Dribbling;
		
		Setting.currentStadium = multiPlayer.CurrentGame.stadium;
		Setting.currentMode = GameModes.None;
		Setting.replayMode = false;
		Setting.multiMode = true;
		Setting.directMission = false;
		Setting.directMissionID = -1;
		
		Invoke("LoadLevel",6);
	}
	
	/// <summary>
	/// Cancels the two steps that MultiPlay scheduled and returns to the rooms panel.
	/// </summary>
	public void EscapeUser ()
	{
		CancelInvoke("LoadLevel");
		CancelInvoke("FoundOpponent");
		OpenRooms();
	}
	
	/// <summary>
	/// Downloads the profile picture.
	/// </summary>
	/// <returns>
	/// The profile picture.
	/// </returns>
	/// <param name='www'>
	/// Www.
	/// </param>
	private IEnumerator DownloadProfilePicture(WWW www)
	{
		// On success, the downloaded texture goes to both the profile and Setting.opponentPhoto;
		// on an error, it falls back to the skin portrait, as MultiPlay does.
		yield return www;
        
		// calling www.texture will automatically create
		// a texture readable as an image.
		if (www.error == null)
		{
		    opponentProfile.transform.Find("ProfilePhoto").GetComponent<UITexture>().mainTexture = www.texture;
			Setting.opponentPhoto = www.texture;
		}
		else
		{
			Texture photo = Resources.Load("Texture/siyah/"+(multiPlayer.CurrentGame.opponentPlayer.skin+1)+"s") as Texture;
			Setting.opponentPhoto = photo;
			opponentProfile.transform.Find("ProfilePhoto").GetComponent<UITexture>().mainTexture = photo;
		}
			
	}
	
	#endregion
	
	#region Play
	
	/// <summary>
	/// Invoked by name 6 s after MultiPlay; it passes the "Game" level to menuScript.
	/// </summary>
	private void LoadLevel()
	{
		menuScript.LoadLevel("Game");
	}
	#endregion
}
