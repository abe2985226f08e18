/*
 * Shared base for tests that talk to the game server. The test plays the server through `server`,
 * sending lines and reading the client's messages in order. LogIn and StartMatch bring the client
 * to known points that later steps build on. Dispose disconnects any client before closing the
 * server.
 */
using System.Collections;
using UnityEngine;

/// <summary>The Menu scene with a game server played by the test.</summary>
public abstract class Online : Scene
{
	protected readonly Server server = new Server();

	/// <summary>
	/// Five rooms costing 100 to 10000; tests that index the room grid rely on this order.
	/// </summary>
	protected const string Rooms = "[{'coins':100,'prize':[180],'games':12,'time':'60 sec'},{'coins':500,'prize':[900],'games':8,'time':'60 sec'},"
		+ "{'coins':1000,'prize':[1800],'games':5,'time':'90 sec'},{'coins':5000,'prize':[9000],'games':3,'time':'90 sec'},{'coins':10000,'prize':[18000],'games':1,'time':'120 sec'}]";
	/// <summary>
	/// p1 is the local player; levels and scores mix numbers and strings on purpose.
	/// </summary>
	protected const string Players = "[{'id':'p1','name':'Ann','skin':0,'level':3,'score':'250'},{'id':'p2','name':'Alex','country':'de','skin':2,'level':'4.5','score':300,'avatar_url':''}]";

	protected static string GameInfo(string type, string players)
	{
		// Builds a game message whose room 0 has a stake of 100 and a prize of 180, the figures
		// the coin checks are based on.
		return "{'t':'" + type + "','info':{'id':'g1','players':" + players + ",'room':0,'mode':'Skill','time':60,'coins':100,'prize':[180],'xp':[10],'stadium':2,'goalkeeper':1,'opponent':2,'roomName':'amateur'}}";
	}

	/// <summary>
	/// Looked up afresh on each use, because the object lives on across scene loads.
	/// </summary>
	protected static MultiPlayer Player { get { return GameObject.Find("MultiPlayer").GetComponent<MultiPlayer>(); } }

	protected Hashtable LogIn(string friends = "[{'id':'p2','name':'Alex','rank':4,'skin':2,'avatar_url':'','status':'1'}]")
	{
		Tap("MenuScript", "BtnMultiPlayer");
		// Gives the client time to connect before the login message is read.
		Frames(0.6f);
		Hashtable login = server.Read("login");
		server.Send("{'t':'logged','rooms':" + Rooms + ",'friends':" + friends + ",'history':[{'id':'p5','name':'Lee','rank':3,'skin':9,'avatar_url':'','status':'0'}]}");
		Until(() => Shown("MultiMenu/RoomsMenu"));
		return login;
	}

	/// <summary>Logs in, enters room 0 and meets Alex; the Game scene is loaded and ready sent.</summary>
	protected void StartMatch()
	{
		LogIn();
		// Room 0 costs 100, so this balance leaves 900 once the stake is taken.
		Setting.lastCoins = 1000;
		Tap("MultiMenu", "EnterRoom", "@MultiMenu/RoomsMenu/RoomScroll/Grid/0/button");
		server.Read("enter_room");
		server.Send(GameInfo("game_info", Players));
		Until(() => Player.CurrentGame != null);
		// 7 s covers the search animation and the Game scene load, after which the client sends
		// ready.
		Frames(7);
		server.Read("ready");
	}

	public override void Dispose()
	{
		GameObject player = GameObject.Find("MultiPlayer");
		// Only a connected client has the object, and the server-down test never makes one.
		if (player != null)
			player.GetComponent<MultiPlayer>().Disconnect();
		server.Dispose();
		base.Dispose();
	}
}
