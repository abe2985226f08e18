/*
 * Checks the multiplayer menu against the scripted server: login fields, the room, friend and
 * history lists, the connection error, entering a room and the coin animation into the pot, and
 * the buy prompt for a short balance. Every test except the server-down one begins with
 * Online.LogIn. That call answers the login with five rooms, one friend and one history entry, so
 * grid indexes refer to that room list. Room 0 costs 100 and room 1 costs 500.
 */
using System.Collections;
using UnityEngine;
using Xunit;

public class MultiPlayerTests : Online
{
	[Fact]
	public void LogInListsRoomsFriendsAndHistory()
	{
		// The returned table is the login message the client sent.
		Hashtable login = LogIn();
		Assert.Equal("p1", login["id"]);
		Assert.Equal("030c8dfb995aa6f488895f57a72f5ebb", login["hash"]);
		Assert.Equal("100", login["version"]);
		Assert.Equal("0", login["skin"]);
		// Grid row 4 is the fifth room in Online.Rooms, with a cost of 10000 and a prize of 18000.
		Assert.Equal("10000", Text("MultiMenu/RoomsMenu/RoomScroll/Grid/4/EntryFeeLabel/PriceLabel"));
		Assert.Equal("18000", Text("MultiMenu/RoomsMenu/RoomScroll/Grid/4/PrizeText/PrizeLabel"));
		// The online count shows that room's 'games' value, 1.
		Assert.Equal("1", Text("MultiMenu/RoomsMenu/RoomScroll/Grid/4/OnlinePlayerLabel"));
		// The room's time text '120 sec' is shown in upper case.
		Assert.Equal("120 SEC", Text("MultiMenu/RoomsMenu/RoomScroll/Grid/4/GameTypeLabel/BallCountLabel"));
		// roomCosts holds the rooms' costs in list order.
		Assert.Equal(new[] { 100, 500, 1000, 5000, 10000 }, Player.roomCosts);
		Assert.NotNull(GameObject.Find("MultiMenu").transform.Find("FriendsMenu/FriendsScroll/Grid/p2"));
		Assert.Equal("Lee", GameObject.Find("MultiMenu").transform.Find("HistoryMenu/FriendsScroll/Grid/p5/name").GetComponent<UILabel>().text);
		// The active footer tab is tinted yellow.
		Assert.Equal(Color.yellow, Get<UISprite>("Footer/MultiFooter/buttons/rooms").color);
		Assert.False(Shown("MessageBox/window"));
	}

	[Fact]
	public void ServerDownShowsTheConnectionError()
	{
		// With the server gone, the tap must fail to connect.
		server.Dispose();
		Tap("MenuScript", "BtnMultiPlayer");
		Frames(0.7f);
		Assert.Equal("Could not connect. Please check your connection and try again.", Text("MessageBox/window/label"));
		// A failed connection leaves no MultiPlayer object.
		Assert.Null(GameObject.Find("MultiPlayer"));
	}

	[Fact]
	public void RoomListRefreshes()
	{
		LogIn();
		Player.GetRoomList();
		server.Read("rooms");
		server.Send("{'t':'rooms','list':[{'coins':'50','prize':['90'],'games':2,'time':'30 sec'}]}");
		Until(() => Text("MultiMenu/RoomsMenu/RoomScroll/Grid/0/EntryFeeLabel/PriceLabel") == "50");
		Assert.Equal("90", Text("MultiMenu/RoomsMenu/RoomScroll/Grid/0/PrizeText/PrizeLabel"));
		// A one-room list still fills five cost slots, and the unused ones are 0.
		Assert.Equal(new[] { 50, 0, 0, 0, 0 }, Player.roomCosts);
	}

	[Fact]
	public void FriendListAddsNewRowsAndUpdatesKnownOnes()
	{
		LogIn();
		Tap("MultiMenu", "SwitchToFriends");
		Assert.Equal(Color.yellow, Get<UISprite>("Footer/MultiFooter/buttons/friends").color);
		Player.GetFriendList();
		// The loading text is shown from the request until the reply arrives.
		Assert.Equal("Loading...", Text("MultiMenu/FriendsMenu/LoadingLabel"));
		server.Read("friends");
		server.Send("{'t':'friends','list':[{'id':'p2','name':'Alex','rank':4,'skin':2,'avatar_url':'','status':'2'},{'id':'p3','name':'Sam','rank':7,'skin':5,'avatar_url':'','status':'0'}]}");
		Until(() => Shown("MultiMenu/FriendsMenu/FriendsScroll/Grid/p3"));
		Assert.Equal(2, GameObject.Find("MultiMenu/FriendsMenu/FriendsScroll/Grid").transform.childCount);
		// Status '2' reads BUSY and turns off the play button's collider.
		Assert.Equal("BUSY", Text("MultiMenu/FriendsMenu/FriendsScroll/Grid/p2/status"));
		Assert.False(Get<Collider>("MultiMenu/FriendsMenu/FriendsScroll/Grid/p2/play-button").enabled);
		Assert.Equal("OFFLINE", Text("MultiMenu/FriendsMenu/FriendsScroll/Grid/p3/status"));
		UITexture photo = Get<UITexture>("MultiMenu/FriendsMenu/FriendsScroll/Grid/p3/border/photo");
		Until(() => photo.mainTexture != null);
		// Friend p3 has skin 5 and expects texture 6s, just as skin 2 expects 3s in the room test.
		Assert.Equal("Texture/siyah/6s", photo.mainTexture.name);

		// A second list that names only p3 updates that row in place, and status '1' reads ONLINE.
		server.Send("{'t':'friends','list':[{'id':'p3','name':'Sam','rank':7,'skin':5,'avatar_url':'','status':'1'}]}");
		Until(() => Text("MultiMenu/FriendsMenu/FriendsScroll/Grid/p3/status") == "ONLINE");
		Assert.True(Get<Collider>("MultiMenu/FriendsMenu/FriendsScroll/Grid/p3/play-button").enabled);
		Tap("MultiMenu", "SwitchToHistory");
		Assert.Equal(Color.yellow, Get<UISprite>("Footer/MultiFooter/buttons/history").color);
		Assert.True(Shown("MultiMenu/HistoryMenu/FriendsScroll/Grid/p5"));
		Tap("MultiMenu", "OpenRooms");
		Assert.Equal(Color.yellow, Get<UISprite>("Footer/MultiFooter/buttons/rooms").color);
	}

	[Fact]
	public void EnteringARoomMeetsTheOpponentAndLoadsTheGame()
	{
		LogIn();
		Setting.lastCoins = 1000;
		Tap("MultiMenu", "EnterRoom", "@MultiMenu/RoomsMenu/RoomScroll/Grid/1/button");
		// Row 1 is sent as room_id "1".
		Assert.Equal("1", server.Read("enter_room")["room_id"]);
		Assert.Equal("SEMI PRO", Text("MultiMenu/SearchingMenu/Header/Label"));
		// The player's stake starts at room 1's cost of 500.
		Assert.Equal("500", Text("MultiMenu/SearchingMenu/PlayerProfile/RoomCostLabel"));
		Frames(0.1f);
		Assert.NotNull(Get<UITexture>("MultiMenu/SearchingMenu/SearchAnim/Texture").mainTexture);
		server.Send(GameInfo("game_info", Players));
		Until(() => Player.CurrentGame != null);
		Assert.Equal("Alex", GameObject.Find("MultiMenu/SearchingMenu").transform.Find("OpponentProfile/PlayerName").GetComponent<UILabel>().text);
		Frames(2.1f);
		// Level '4.5' is shown as 4.
		Assert.Equal("4", Text("MultiMenu/SearchingMenu/OpponentProfile/LevelStar/LevelNo"));
		Assert.Equal("Texture/siyah/3s", Get<UITexture>("MultiMenu/SearchingMenu/OpponentProfile/ProfilePhoto").mainTexture.name);
		// The header shows the room's stake of 500.
		Assert.Equal("500", Text("MultiMenu/SearchingMenu/Header/CoinLabel"));
		Frames(2);
		// After the animation the pot holds both stakes, 2 × 500 = 1000, and the player's stake
		// label has run down to 0.
		Assert.Equal("1000", Text("MultiMenu/SearchingMenu/TotalCoin/Label"));
		Assert.Equal("0", Text("MultiMenu/SearchingMenu/PlayerProfile/RoomCostLabel"));
		// At about 4.2 s the Menu scene is still loaded; the Game scene follows about 2 s later.
		Assert.Equal("Menu", Engine.loadedLevel);
		Frames(2);
		Assert.Equal("Game", Engine.loadedLevel);
		Assert.True(Setting.multiMode);
	}

	[Fact]
	public void ASmallStakeStillFillsThePot()
	{
		LogIn();
		Setting.lastCoins = 1000;
		Tap("MultiMenu", "EnterRoom", "@MultiMenu/RoomsMenu/RoomScroll/Grid/0/button");
		server.Send(GameInfo("game_info", Players));
		Until(() => Player.CurrentGame != null);
		// 0.6 s of 1 ms frames is 600 frames, more than the pot of 200: the step is below 1.
		for (int i = 0; i < 4000; i++)
			Engine.Frame(0.001f);
		// Room 0's two stakes of 100 make the pot of 200.
		Assert.Equal("200", Text("MultiMenu/SearchingMenu/TotalCoin/Label"));
		Assert.Equal("0", Text("MultiMenu/SearchingMenu/OpponentProfile/RoomCostLabel"));
	}

	[Fact]
	public void TooFewCoinsForARoomAsksToBuy()
	{
		LogIn();
		// One coin short of room 0's cost of 100.
		Setting.lastCoins = 99;
		Tap("MultiMenu", "EnterRoom", "@MultiMenu/RoomsMenu/RoomScroll/Grid/0/button");
		Assert.Equal("You do not have enough coins. Do you want to buy more?", Text("MessageBox/window/label"));
		Tap("MessageBox", "BtnCancel");
		Assert.Null(Get<Animation>("Purchase").lastPlayed);
		// The No tap cleared the Yes handler: OK on the next box does not open the shop.
		server.Send("{'t':'room_full'}");
		Until(() => Shown("MessageBox/window"));
		Tap("MessageBox", "BtnOk");
		Assert.Null(Get<Animation>("Purchase").lastPlayed);
		Tap("MultiMenu", "EnterRoom", "@MultiMenu/RoomsMenu/RoomScroll/Grid/0/button");
		// With no other box in between, OK on the buy prompt opens the shop.
		Tap("MessageBox", "BtnOk");
		Assert.Equal("popup_open", Get<Animation>("Purchase").lastPlayed);
		Assert.Equal("Menu", Engine.loadedLevel);
	}
}
