/*
 * Keeps one line-based JSON connection to the game server and turns its events into menu, match
 * and tournament actions across scene loads. Outgoing requests are built as Packet objects and
 * sent through SendData. Incoming text arrives through OnMessage, which splits it into complete
 * lines and queues them in lastMessage. Update drains that queue on Unity's main loop and
 * dispatches on each message's "t" field. Shared state such as CurrentGame, tournament, roomId,
 * roomCosts, inviteTo/inviteFrom and escaped is written by those handlers and read by later
 * requests, so events must arrive in order: game_info before game_start and game_over, and
 * tournament_info before tournament_start, tournament_semi or tournament_final.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using L77Unity;
using P31RestKit;

public class MultiPlayer : MonoBehaviour
{
	/// <summary>
	/// Created by Connect; every send goes through it, so calling SendData before Connect throws a
	/// NullReferenceException.
	/// </summary>
	public SharpConnect.Connector Connection = null;
	/// <summary>
	/// Holds the tail of received text that has no closing newline yet; OnMessage prepends it to
	/// the next chunk.
	/// </summary>
	private string connectionBuffer = string.Empty;
	/// <summary>
	/// Set to null while a room or tournament answer is pending, then rebuilt from game_info,
	/// game_over or the tournament_* events.
	/// </summary>
	public GameInfo CurrentGame = null;
	/// <summary>
	/// Set when the server reports that the opponent escaped; GameOver then awards the win and
	/// prize[0] without reading the final scores, and game_start or tournament_match_start clears
	/// it.
	/// </summary>
	public bool escaped = false;

	public MenuScript menuScript = null;
	public GameScript gameScript = null;

	/// <summary>
	/// Queue of complete server lines, filled by OnMessage and emptied front-first by Update; Start
	/// creates it, so messages must not arrive before Start has run.
	/// </summary>
	public ArrayList lastMessage = null;
	/// <summary>
	/// A one-shot flag: "Disconnected" is written by OnDisconnect or PingTimeout and is reset to
	/// empty by Update as soon as it is handled.
	/// </summary>
	public string lastEvent = null;

	public MultiPlayerMenu multiMenu;

	[HideInInspector()]
	public int playerId = 0;
	[HideInInspector()]
	public int roomId = 0;

	[HideInInspector()]
	public GameObject roomItem;
	[HideInInspector()]
	public GameObject roomPanel;
	
	[HideInInspector()]
	public GameObject friendItem;
	[HideInInspector()]
	public GameObject friendPanel;

	[HideInInspector()]
	public bool roomsListed = false;
	[HideInInspector()]
	public bool friendsListed = false;
	
	[HideInInspector()]
	public string inviteTo = string.Empty;
	[HideInInspector()]
	public string inviteFrom = string.Empty;

	/// <summary>
	/// Entry fees by room position, refilled by ListRooms and read with roomId before an invitation
	/// is accepted.
	/// </summary>
	public int[] roomCosts;
	
	// Tournament...
	public Tournament tournament;
	
	void Start()
	{
		// The object must survive the switches between the Menu and Game scenes because it holds
		// the connection; Disconnect is what destroys it.
		DontDestroyOnLoad(gameObject);
		lastMessage = new ArrayList();
	}

	/// <summary>
	/// Returns whether the socket connected; on success it sends the login packet straight away,
	/// and the server answers with "logged".
	/// </summary>
	public bool Connect()
	{
		Connection = new SharpConnect.Connector();
		// The handlers are attached to static events of the connector, so Disconnect must detach
		// them before this object is destroyed.
		SharpConnect.Connector.onMes += this.OnMessage;
		SharpConnect.Connector.onDis += this.OnDisconnect;

		bool result =  Connection.Connect(Setting.serverHost, Setting.serverPort);
		if(result)
		{
			Packet dataPacket = new Packet("login");
			dataPacket.Set("id", Setting.playerId);
			dataPacket.Set("player_id", Setting.playerId);
			// The login hash is an MD5 of the player id joined to a fixed string, so the server
			// can check it against the id sent with it.
			dataPacket.Set("hash", Security.Md5Sum(Setting.playerId + "HASH_SALT_PLACEHOLDER"));
			dataPacket.Set("version", "100");
			dataPacket.Set("skin", Setting.currentSkin.ToString());
			dataPacket.Set("jersey", Setting.currentJersey.ToString());
			dataPacket.Set("crampon", Setting.currentCrampon.ToString());
			dataPacket.Set("ball", Setting.currentBall.ToString());
			SendData(dataPacket.ToJson());
		}
		// Clears any earlier disconnect flag so that Update does not report a stale loss right
		// after a new connect.
		lastEvent = string.Empty;
		return result;
	}
	
	public void Disconnect()
	{
		// Closes the socket, detaches the static handlers, stops the menu's scheduled ReConnect
		// and destroys this persistent object; Connect has to run again before the next send.
		Connection.Disconnect();
		SharpConnect.Connector.onMes -= this.OnMessage;
		SharpConnect.Connector.onDis -= this.OnDisconnect;
		if(menuScript != null)
			menuScript.CancelInvoke("ReConnect");
		if(this != null)
			Destroy(gameObject);
	}
	
	public void Escape()
	{
		// Marks the match as ended locally before telling the server; CancelGame, called from the
		// is_escape confirmation, then returns to the menu.
		Setting.gameEnded = true;
		Packet dataPacket = new Packet("escape");
		SendData(dataPacket.ToJson());
	}
	
	public void GetRoomList()
	{
		Packet dataPacket = new Packet("rooms");
		SendData(dataPacket.ToJson());
	}

	public void GetFriendList()
	{
		Packet dataPacket = new Packet("friends");
		SendData(dataPacket.ToJson());
		
		// Shows a loading label until the "friends" reply arrives and ListFriends fills the list;
		// menuScript must be set here or this line throws.
		menuScript.friendListLabel.text = Localization.Get("Loading");
	}
	
	public void EnterRoom(int roomId)
	{
		Packet dataPacket = new Packet("enter_room");
		dataPacket.Set("room_id", roomId.ToString());
		// Player Info
		dataPacket.Set("jersey", Setting.currentJersey.ToString());
		dataPacket.Set("ball", Setting.currentBall.ToString());
		dataPacket.Set("crampon", Setting.currentCrampon.ToString());
		dataPacket.Set("skin", Setting.currentSkin.ToString());
		// A null CurrentGame marks the client as waiting; game_info fills it in from the server's
		// reply.
		CurrentGame = null; // Wait to read from server
		SendData(dataPacket.ToJson());
	}
	
	public void CreateInvitation(string deviceId)
	{
		Debug.Log("create invitation");
		// Remembered so that InviteTimeOut can tell an unanswered outgoing invitation from a
		// missed incoming one.
		inviteTo = deviceId;
		Packet dataPacket = new Packet("create_invitation");
		dataPacket.Set("invite_id", deviceId);
		dataPacket.Set("room_id", roomId.ToString());
		SendData(dataPacket.ToJson());
	}
	
	public void CancelInvitation()
	{
		Debug.Log("cancel invitation");
		Packet dataPacket = new Packet("cancel_invitation");
		SendData(dataPacket.ToJson());
	}
	
	public void AcceptInvitation(string deviceId)
	{
		Debug.Log ("pre accept invitation");
		// Compares the local coin count with the fee of the current room; with too few coins
		// nothing is sent and the player is offered the purchase dialog instead.
		if(Setting.lastCoins < roomCosts[roomId]){
			MessageBox.Show(Localization.Get("GCConfirm"), MessageBoxType.YesNo , AlertType.Question);
			MessageBox.messageOk += () => {
				GameObject.Find("Purchase").GetComponent<PurchaseScript>().DialogOpen();
			};
		}else{
			Debug.Log ("accept invitation");
			Packet dataPacket = new Packet("accept_invitation");
			SendData(dataPacket.ToJson());
		}
	}
	
	public void RejectInvitation(string deviceId)
	{
		Debug.Log ("reject invitation");
		Packet dataPacket = new Packet("reject_invitation");
		dataPacket.Set("owner_id", deviceId);
		SendData(dataPacket.ToJson());
	}
	
	// Method For Generic....
	public void SetName(string name)
	{
		Packet dataPacket = new Packet("info_changed");
		SendData(dataPacket.ToJson());
	}
	
	/// <summary>
	/// Sends "ready" after half a second; Invoke finds the method by its string name, so renaming
	/// InvokeReady silently stops the packet from being sent.
	/// </summary>
	public void Ready()
	{
		Invoke("InvokeReady", 0.5f);
	}
	
	private void InvokeReady()
	{
		Packet dataPacket = new Packet("ready");
		SendData(dataPacket.ToJson());
	}
	
	public void TournamentReady()
	{
		// Same half-second delay as Ready, with the same rule that the method name passed to
		// Invoke must stay in step with the method.
		Invoke("InvokeTournamentReady", 0.5f);
	}
	
	private void InvokeTournamentReady()
	{
		Packet dataPacket = new Packet("ready_tournament_match");
		SendData(dataPacket.ToJson());
	}
	
	/// <summary>
	/// Reports a local goal; the server echoes it to both players as game_score, which Score
	/// handles.
	/// </summary>
	public void Goal(string bonus, int point, int score, int energy, float energyCounter)
	{
		Packet dataPacket = new Packet("score");
		dataPacket.Set("bonus", bonus.ToString());
		dataPacket.Set("point", point.ToString());
		dataPacket.Set("score", score.ToString());
		dataPacket.Set("energy", energy.ToString());
		dataPacket.Set("energy_counter", energyCounter.ToString());
		SendData(dataPacket.ToJson());
	}
	
	public void TournamentGoal(string bonus, int point, int score, int energy, float energyCounter)
	{
		Packet dataPacket = new Packet("score_tournament_match");
		dataPacket.Set("bonus", bonus.ToString());
		dataPacket.Set("point", point.ToString());
		dataPacket.Set("score", score.ToString());
		dataPacket.Set("energy", energy.ToString());
		dataPacket.Set("energy_counter", energyCounter.ToString());
		SendData(dataPacket.ToJson());
	}
	
	public void ExitGame()
	{
		// The exit packet goes out first, then the match is marked ended and CancelGame loads the
		// Menu scene.
		Packet dataPacket = new Packet("exit");
		SendData(dataPacket.ToJson());
		Setting.gameEnded = true;
		CancelGame();
	}
	
	/// <summary>
	/// Answers a server ping; the ping handler in Update also restarts the 15-second PingTimeout
	/// timer.
	/// </summary>
	public void Pong()
	{
		Packet dataPacket = new Packet("pong");
		SendData(dataPacket.ToJson());
	}
	
	#region Tournament...
	// Tournament account properties: user_id, score, bonus, state(0: not ready, 1: ready)
	private Dictionary<string, PlayerInfo> SetTournamentUsers(Hashtable users)
	{
		// Builds a lookup from user id to player, which GetTournamentInfo uses to fill the bracket
		// slots. Dictionary.Add throws if two users share an id or if the server sends a user with
		// id "0".
		Dictionary<string, PlayerInfo> players = new Dictionary<string, PlayerInfo>();
		PlayerInfo none = new PlayerInfo();
		none.id = "0";
		none.playerName = String.Empty;
		none.avatar_url = string.Empty;
		none.skin = -1; // Skin: -1 is used to look NONE (to hide NONE)
		none.rank = 0;
		// Bracket slots that have no player yet carry id "0", and this entry lets them resolve
		// instead of throwing KeyNotFoundException.
		players.Add("0", none); // 0 is used for NONE....
		foreach (DictionaryEntry entry in users) 
		{
			Hashtable user = (Hashtable)entry.Value;
			// Each entry of users must be a Hashtable or the cast throws; the fields are read
			// through the Security getters in the order the PlayerInfo constructor expects.
			PlayerInfo newPlayer = new PlayerInfo(Security.getString(user["id"]), Security.getString(user["name"]), Security.getString(user["facebook_id"]), Security.getString(user["country"]), Security.getInt(user["version"]), Security.getInt(user["skin"]), Security.getInt(user["jersey"]), Security.getInt(user["crampon"]), Security.getInt(user["ball"]), Security.getFloat(user["level"]), Security.getFloat(user["energy"]), Security.getInt(user["score"]), Security.getInt(user["state"]), Security.getInt(user["position"]), Security.getString(user["avatar_url"]));
			players.Add(Security.getString(user["id"]), newPlayer);
		}
		return players;
	}

	/// <summary>
	/// The room id argument is not put in the packet; only the local outfit is sent, and the
	/// bracket comes back as tournament_info.
	/// </summary>
	public void EnterTournament(int tournamentRoomId)
	{
		Packet dataPacket = new Packet("enter_tournament");
		// Player Info
		dataPacket.Set("jersey", Setting.currentJersey.ToString());
		dataPacket.Set("ball", Setting.currentBall.ToString());
		dataPacket.Set("crampon", Setting.currentCrampon.ToString());
		dataPacket.Set("skin", Setting.currentSkin.ToString());
		// Cleared so that tournament_info builds a fresh Tournament for this entry.
		tournament = null; // Wait to read from server
		SendData(dataPacket.ToJson());
	}
	
	public void ExitTournament()
	{
		Packet dataPacket = new Packet("exit_tournament");
		tournament = null; // New Tournament will be created when join
		SendData(dataPacket.ToJson());
	}
	
	/// <summary>
	/// Runs ten seconds after tournament_semi or tournament_final and two seconds after
	/// tournament_start, so that the bracket stays visible first. It sets the global
	/// skill-tournament mode flags and then loads the Game scene from whichever script is present.
	/// </summary>
	private void StartTournament()
	{
		Setting.multiGameMode = MultiGameModes.Skill;
		// CurrentGame must already be built by the tournament event that scheduled this call.
		Setting.currentStadium = CurrentGame.stadium;
		Setting.currentMode = GameModes.None;
		Setting.replayMode = false;
		Setting.multiMode = true;
		Setting.directMission = false;
		Setting.directMissionID = -1;
		Setting.multiTournament = true;
		
		// If both scripts are set, both loads are requested.
		if(menuScript != null)
		{
			menuScript.LoadLevel("Game");
		}
		
		if(gameScript != null)
		{
			GameObject gameButton = GameObject.Find("ButtonScript");
			if(gameButton != null)
				gameButton.GetComponent<GameButton>().LoadLevel("Game");
		}
	}
	
	private void TournamentGameStart()
	{
		gameScript.StartMultiGame();
	}
	
	/// <summary>
	/// Updates the opponent's score from a tournament_match_score event and replays only the
	/// opponent's goals. If playerA's id is the local id, the opponent is playerB, otherwise
	/// playerA.
	/// </summary>
	private void TournamentScore(Hashtable data)
	{
		if(CurrentGame != null)
		{
			Hashtable playerA = (Hashtable)data["playerA"];
			if(Security.getString(playerA["id"]) == Setting.playerId)
				CurrentGame.opponentPlayer.score = Security.getInt(((Hashtable)data["playerB"])["score"]);
			else
				CurrentGame.opponentPlayer.score = Security.getInt(playerA["score"]);
			
			
			// The lead check uses a strict greater-than, so equal scores count as not leading.
			gameScript.ShowTheLead(Security.getScore() > CurrentGame.opponentPlayer.score); // Show orange line if first-play
			// Zero-pads the opponent's score to six digits, so 4250 shows as 004250.
			gameScript.multiBoard.transform.FindChild("score").GetComponent<UILabel>().text = String.Format("{0:000000}",(CurrentGame.opponentPlayer.score));
			
			// The server echoes every goal to both players; the local player's own goal has
			// already been shown, so only the opponent's goal goes on to multiGoal.
			if(data["playerId"].ToString() == Setting.playerId)
				return;
			
			string bonus = data["bonus"].ToString();
			int point = Security.getInt(data["point"]);
			int energy = Security.getInt(data["energy"]);
			float energyCounter = Security.getFloat(data["energy_counter"]);
			
			gameScript.multiGoal(point, energy, energyCounter, bonus);
		}
	}
	
	/// <summary>
	/// Reads this client's isWinner from whichever side of the match carries the local id, stores
	/// it on the multiplayer menu and lets CupControl show the result.
	/// </summary>
	private void TournamentMatchEnd(Hashtable data)
	{
		// gamescript upload coin and xp....
		bool win = false;
		Hashtable playerA = (Hashtable)data["playerA"];
		if(Security.getString(playerA["id"]) == Setting.playerId) // PlayerA , if that was not playerb
			win = Security.getBool(playerA["isWinner"]);
		else
			win = Security.getBool(((Hashtable)data["playerB"])["isWinner"]);
		if(win)
		{
			gameScript.multiMenu.isWinnerMe = win;
			gameScript.CupControl();
		}else{
			gameScript.multiMenu.isWinnerMe = win;
			gameScript.CupControl();
		}
	}
	
	/// <summary>
	/// Rebuilds the whole Tournament from a server snapshot on every tournament_* info event and
	/// pushes each of the fourteen bracket slots to TournamentUI. Every id in the matches table
	/// must be in users, or be "0", or the lookup throws.
	/// </summary>
	private void GetTournamentInfo(Hashtable tourInfo)
	{

		tournament = new Tournament();
		tournament.players = SetTournamentUsers((Hashtable)tourInfo["users"]);
		tournament.state = Security.getInt(tourInfo["state"]);
		tournament.tournamentId = Security.getInt(tourInfo["id"]);
		tournament.userCount = Security.getInt(tourInfo["userCount"]);
		
		// Quarter Finals...
		Hashtable hashQua1 = (Hashtable)((Hashtable)tourInfo["matches"])["qua1"];
		Hashtable playerA = (Hashtable)hashQua1["playerA"];
		Hashtable playerB = (Hashtable)hashQua1["playerB"];
		tournament.qua1 = new TournamentMatch();
		// Each slot holds its own copy of the player, so a later round's isWinner leaves this round's as it is.
		tournament.qua1.playerA = tournament.players[Security.getString(playerA["id"])].Copy();
		tournament.qua1.playerA.isWinner = Security.getBool(playerA["isWinner"]);
		tournament.qua1.playerB = tournament.players[Security.getString(playerB["id"])].Copy();
		tournament.qua1.playerB.isWinner = Security.getBool(playerB["isWinner"]);
		// Sending UI...
		TournamentUI.SetQua1A(tournament.qua1.playerA);
		TournamentUI.SetQua1B(tournament.qua1.playerB);
		
		Hashtable hashQua2 = (Hashtable)((Hashtable)tourInfo["matches"])["qua2"];
		playerA = (Hashtable)hashQua2["playerA"];
		playerB = (Hashtable)hashQua2["playerB"];
		tournament.qua2 = new TournamentMatch();
		tournament.qua2.playerA = tournament.players[Security.getString(playerA["id"])].Copy();
		tournament.qua2.playerA.isWinner = Security.getBool(playerA["isWinner"]);
		tournament.qua2.playerB = tournament.players[Security.getString(playerB["id"])].Copy();
		tournament.qua2.playerB.isWinner = Security.getBool(playerB["isWinner"]);
		// Sending UI...
		TournamentUI.SetQua2A(tournament.qua2.playerA);
		TournamentUI.SetQua2B(tournament.qua2.playerB);
		
		Hashtable hashQua3 = (Hashtable)((Hashtable)tourInfo["matches"])["qua3"];
		playerA = (Hashtable)hashQua3["playerA"];
		playerB = (Hashtable)hashQua3["playerB"];
		tournament.qua3 = new TournamentMatch();
		tournament.qua3.playerA = tournament.players[Security.getString(playerA["id"])].Copy();
		tournament.qua3.playerA.isWinner = Security.getBool(playerA["isWinner"]);
		tournament.qua3.playerB = tournament.players[Security.getString(playerB["id"])].Copy();
		tournament.qua3.playerB.isWinner = Security.getBool(playerB["isWinner"]);
		// Sending UI...
		TournamentUI.SetQua3A(tournament.qua3.playerA);
		TournamentUI.SetQua3B(tournament.qua3.playerB);
		
		Hashtable hashQua4 = (Hashtable)((Hashtable)tourInfo["matches"])["qua4"];
		playerA = (Hashtable)hashQua4["playerA"];
		playerB = (Hashtable)hashQua4["playerB"];
		tournament.qua4 = new TournamentMatch();
		tournament.qua4.playerA = tournament.players[Security.getString(playerA["id"])].Copy();
		tournament.qua4.playerA.isWinner = Security.getBool(playerA["isWinner"]);
		tournament.qua4.playerB = tournament.players[Security.getString(playerB["id"])].Copy();
		tournament.qua4.playerB.isWinner = Security.getBool(playerB["isWinner"]);
		// Sending UI...
		TournamentUI.SetQua4A(tournament.qua4.playerA);
		TournamentUI.SetQua4B(tournament.qua4.playerB);
		
		// Semi-Finals...
		Hashtable hashSemi1 = (Hashtable)((Hashtable)tourInfo["matches"])["sem1"];
		playerA = (Hashtable)hashSemi1["playerA"];
		playerB = (Hashtable)hashSemi1["playerB"];
		tournament.sem1 = new TournamentMatch();
		tournament.sem1.playerA = tournament.players[Security.getString(playerA["id"])].Copy();
		tournament.sem1.playerA.isWinner = Security.getBool(playerA["isWinner"]);
		tournament.sem1.playerB = tournament.players[Security.getString(playerB["id"])].Copy();
		tournament.sem1.playerB.isWinner = Security.getBool(playerB["isWinner"]);
		// Sending UI...
		TournamentUI.SetSemi1A(tournament.sem1.playerA);
		TournamentUI.SetSemi1B(tournament.sem1.playerB);
		
		Hashtable hashSemi2 = (Hashtable)((Hashtable)tourInfo["matches"])["sem2"];
		playerA = (Hashtable)hashSemi2["playerA"];
		playerB = (Hashtable)hashSemi2["playerB"];
		tournament.sem2 = new TournamentMatch();
		tournament.sem2.playerA = tournament.players[Security.getString(playerA["id"])].Copy();
		tournament.sem2.playerA.isWinner = Security.getBool(playerA["isWinner"]);
		tournament.sem2.playerB = tournament.players[Security.getString(playerB["id"])].Copy();
		tournament.sem2.playerB.isWinner = Security.getBool(playerB["isWinner"]);
		// Sending UI...
		TournamentUI.SetSemi2A(tournament.sem2.playerA);
		TournamentUI.SetSemi2B(tournament.sem2.playerB);
		
		// Final...
		Hashtable hashFin = (Hashtable)((Hashtable)tourInfo["matches"])["fin"];
		playerA = (Hashtable)hashFin["playerA"];
		playerB = (Hashtable)hashFin["playerB"];
		tournament.fin = new TournamentMatch();
		tournament.fin.playerA = tournament.players[Security.getString(playerA["id"])].Copy();
		tournament.fin.playerA.isWinner = Security.getBool(playerA["isWinner"]);
		tournament.fin.playerB = tournament.players[Security.getString(playerB["id"])].Copy();
		tournament.fin.playerB.isWinner = Security.getBool(playerB["isWinner"]);
		// Sending UI...
		TournamentUI.SetFinalA(tournament.fin.playerA);
		TournamentUI.SetFinalB(tournament.fin.playerB);
		
		
	}
	
	/// <summary>
	/// Sends the slots already held to the UI without reading new data; tournament must already
	/// have been built by GetTournamentInfo.
	/// </summary>
	private void RefreshTournamentUI()
	{
		// Sending UI...
		TournamentUI.SetQua1A(tournament.qua1.playerA);
		TournamentUI.SetQua1B(tournament.qua1.playerB);
		TournamentUI.SetQua2A(tournament.qua2.playerA);
		TournamentUI.SetQua2B(tournament.qua2.playerB);
		TournamentUI.SetQua3A(tournament.qua3.playerA);
		TournamentUI.SetQua3B(tournament.qua3.playerB);
		TournamentUI.SetQua4A(tournament.qua4.playerA);
		TournamentUI.SetQua4B(tournament.qua4.playerB);
		
		TournamentUI.SetSemi1A(tournament.sem1.playerA);
		TournamentUI.SetSemi1B(tournament.sem1.playerB);
		TournamentUI.SetSemi2A(tournament.sem2.playerA);
		TournamentUI.SetSemi2B(tournament.sem2.playerB);
		
		TournamentUI.SetFinalA(tournament.fin.playerA);
		TournamentUI.SetFinalB(tournament.fin.playerB);
	}
	#endregion
	
	public void SendData(string newData)
	{
		Connection.SendData(newData);
	}
	
	/// <summary>
	/// Splits the incoming stream on newlines. For example, receiving "a\nb" queues "a" and keeps
	/// "b"; receiving "c\n" next queues "bc" and leaves the buffer empty. The parsing itself is
	/// left to Update.
	/// </summary>
	private void OnMessage(string data)
	{
		connectionBuffer += data;
		while(connectionBuffer.IndexOf("\n") > -1)
		{
			string oneMessage = connectionBuffer.Substring(0,connectionBuffer.IndexOf("\n"));
			connectionBuffer = connectionBuffer.Substring(connectionBuffer.IndexOf("\n") + 1);
			lastMessage.Add(oneMessage);
		}
	}

	/// <summary>
	/// Only sets the flag; the user-facing handling happens later in Update.
	/// </summary>
	void OnDisconnect()
	{
		lastEvent = "Disconnected";
	}
	
	/// <summary>
	/// Runs every frame: first it handles a pending disconnect flag, then it decodes each queued
	/// line as JSON and dispatches on its "t" field. The queue is drained completely in one frame,
	/// in arrival order.
	/// </summary>
	private void Update()
	{
		// For Log Lost....
		if(lastEvent == "Disconnected")
		{
			lastEvent = string.Empty;
			if(menuScript != null)
			{
				// In the menu the menu script handles the error; in a game scene the player is
				// sent back to the Menu scene after confirming the dialog.
				menuScript.ConError();		
			}else if(gameScript != null){ // After New Game....
				GameObject gameButton = GameObject.Find("ButtonScript");
				if(gameButton != null)
				{
					MessageBox.DismissAll();
					MessageBox.Show(Localization.Get("MPConnClosed"), MessageBoxType.OnlyOk , AlertType.Warning);
					MessageBox.messageOk += ()=>{ gameButton.GetComponent<GameButton>().LoadLevel("Menu"); };
				}
			}
		}
		
		if(lastMessage.Count > 0)
		{
			while(lastMessage.Count > 0)
			{
				// Each queued entry has already had its newline removed by OnMessage, so the split
				// normally yields the entry itself as the only element.
				string[] subpackets = lastMessage[0].ToString().Split('\n');
				lastMessage.RemoveAt(0);
				foreach(string onemessage in subpackets)
				{
					// Start next Message from here....
					Hashtable data = (Hashtable)Json.jsonDecode(onemessage);
					string eventType = Security.getString(data["t"]);
					if(eventType == "server_closed")
					{
						MessageBox.DismissAll();
						MessageBox.Show(Localization.Get("MPServerClosed"), MessageBoxType.OnlyOk , AlertType.Question);
						// Disconnect destroys this object, but any messages left in the queue are
						// still processed during this frame.
						Disconnect();
					}
					else if(eventType == "logged")
					{
						if(menuScript != null)
						{
							// The login reply carries the room, friend and history lists; they are
							// drawn before menuScript.Login switches the menu view.
							ListRooms((ArrayList)data["rooms"]);
							ListFriends((ArrayList)data["friends"]);
							ListHistory((ArrayList)data["history"]);
							menuScript.Login();
						}
						
					}
					else if(eventType == "error")
					{
						string mes = string.Empty;
						// If Localization returns the key unchanged, there is no translation and
						// the server text is shown as it is; otherwise the translated text is
						// used.
						if(Localization.Get(Security.getString(data["message"])) == Security.getString(data["message"]))
							mes = Security.getString(data["message"]);
						else
							mes = Localization.Get(Security.getString(data["message"]));
						if(menuScript != null)
						{
							menuScript.MPError(mes);
						}
					}
					else if(eventType == "update")
					{
						if(menuScript != null)
						{
							menuScript.MPUpdate();
						}
					}
					else if(eventType == "message")
					{
						string mes = string.Empty;
						if(Localization.Get(Security.getString(data["message"])) == Security.getString(data["message"]))
							mes = Security.getString(data["message"]);
						else
							mes = Localization.Get(Security.getString(data["message"]));
						if(menuScript != null)
						{
							menuScript.ServerMessage(mes);
						}
						
						if(gameScript != null)
						{
							gameScript.ServerMessage(mes, true);
						}
					}
					else if(eventType == "wait_game")
					{
						Lobby();
					}
					else if(eventType == "rooms")
					{
						if(menuScript != null)
						{
							ListRooms((ArrayList)data["list"]);
						}
					}
					else if(eventType == "friends")
					{
						if(menuScript != null)
						{
							ListFriends((ArrayList)data["list"]);
						}
					}
					else if(eventType == "user_escaped")
					{
						// Flags the escape before any dialog, so that the later game_over gives
						// this client the win.
						escaped = true;
						if(menuScript != null)
						{
							MessageBox.Show(Localization.Get("MPEScapeUser"), MessageBoxType.OnlyOk , AlertType.Question);
							multiMenu.EscapeUser();
						}
						else if(gameScript != null)
						{
							MessageBox.Show(Localization.Get("MPEScapeUser"), MessageBoxType.OnlyOk , AlertType.Question);
							gameScript.multiMenu.EscapeUser();
						}
					}
					else if(eventType == "invite_user")
					{
						InviteUser(Security.getString(data["user_id"]),Security.getString(data["name"]));
					}
					else if(eventType == "invite_wait")
					{
						InviteWait(Security.getString(data["name"]));
					}
					else if(eventType == "invite_timeout")
					{
						InviteTimeOut(Security.getString(data["name"]));
					}
					else if(eventType == "invite_rejected")
					{
						InviteRejected();
					}
					else if(eventType == "invite_failed")
					{
						InviteFailed();
					}
					else if(eventType == "invite_busy")
					{
						InviteBusy();
					}
					else if(eventType == "invite_offline")
					{
						InviteOffline();
					}
					else if(eventType == "less_coin")
					{
						if(menuScript != null)
						{
							MessageBox.Show(Localization.Get("MPLessCoin"), MessageBoxType.YesNo , AlertType.Warning);
							// In the menu the Yes button opens the coin purchase; in a game scene
							// only an OK notice is shown.
							MessageBox.messageOk+=menuScript.BtnGetCoins;
						}else{
							MessageBox.Show(Localization.Get("MPLessCoin"), MessageBoxType.OnlyOk , AlertType.Warning);
						}
						
						// If an incoming invitation is still pending, declining the coin dialog
						// also rejects that invitation and clears inviteFrom.
						if(inviteFrom != string.Empty)
						{
							MessageBox.messageCancel += () => {
								RejectInvitation(inviteFrom);
								inviteFrom = string.Empty;
							};
						}
					}
					else if(eventType == "room_full")
					{
						MessageBox.Show(Localization.Get("MPRoomFull"), MessageBoxType.OnlyOk , AlertType.Warning);
					}
					else if(eventType == "game_info")
					{
						Hashtable info = (Hashtable)data["info"];
						CurrentGame = new GameInfo(
							Security.getString(info["id"]),
							ListPlayers((ArrayList)info["players"]),
							Security.getInt(info["room"]),
							Security.getString(info["mode"]),
							Security.getInt(info["time"]),
							Security.getInt(info["coins"]),
							Security.getArray(info["prize"]),
							Security.getArray(info["xp"]),
							Security.getInt(info["stadium"]),
							Security.getInt(info["goalkeeper"]),
							Security.getInt(info["opponent"]),
							Security.getString(info["roomName"])
						);

						roomId = CurrentGame.room;
						// Walks the first CurrentGame.opponent entries. For example, with players
						// [me, other] and opponent 2, playerId becomes 0 and opponentPlayer
						// becomes other.
						for(int i=0; i<CurrentGame.opponent; i++)
						{
							if(CurrentGame.players[i].id == Setting.playerId)
								playerId = i;
							else
								CurrentGame.opponentPlayer = CurrentGame.players[i];
						}
						if(menuScript != null)
						{
							multiMenu.MultiPlay();
						}
						if(gameScript != null)
						{
							gameScript.multiMenu.MultiPlay();
						}
					}
					else if(eventType == "game_start")
					{
						if(gameScript != null)
						{
							// The entry fee is taken from the local coin count when the match
							// starts; GameOver adds prize[0] back for a win.
							Setting.lastCoins -= CurrentGame.coins; // Reduce Coins
							gameScript.googleAnalytics.LogScreen("Multiplayer Start Game "+CurrentGame.room);
							escaped = false;
							
							// GameStart is reached by name through Invoke after half a second.
							Invoke("GameStart",0.5f);
						}
						
					}
					else if(eventType == "game_score")
					{
						Score(data);
					}
					else if(eventType == "game_pause")
					{
						// The state arrives as the string "true" or something else, not as a
						// boolean; gameScript must be set when this event arrives.
						if(Security.getString(data["state"]) == "true")
							gameScript.Pause(true);
						else
							gameScript.Pause(false);
					}
					else if(eventType == "is_escape")
					{
						MessageBox.Show(Localization.Get("MPEscapeConfirm"), MessageBoxType.OkCancel , AlertType.Question);
						// On confirmation the escape packet is sent and the client leaves for the
						// menu right away.
						MessageBox.messageOk += () => {
							Escape();
							CancelGame();
						};
					}
					else if(eventType == "game_end")
					{
						GameEnd();
					}
					else if(eventType == "game_over")
					{
						GameOver((Hashtable)data["info"]);
					}
					else if(eventType == "game_timeout")
					{
						if(gameScript != null)
						{
							MessageBox.Show(Localization.Get("MPTimeout"), MessageBoxType.OnlyOk , AlertType.Warning);
							// The same handler runs in both cases and only the text differs: a
							// timeout inside a game, a slow connection elsewhere.
							MessageBox.messageOk += CancelGame;
						}else{
							MessageBox.Show(Localization.Get("MPConnSlow"), MessageBoxType.OnlyOk , AlertType.Warning);
							MessageBox.messageOk += CancelGame;
						}
					}
					else if(eventType == "ping")
					{
						// Each ping restarts a 15-second timer; if no ping arrives in that time,
						// PingTimeout marks the connection as lost.
						if(IsInvoking("PingTimeout"))
							CancelInvoke("PingTimeout");
						Invoke("PingTimeout", 15.0f);
						Pong();
					}
					
					
					// Tournament Events...
					else if(eventType == "tournament_info" || eventType == "tournament_end") // This is used to update tournament state
					{
						Hashtable tourInfo = (Hashtable)data["info"];
						GetTournamentInfo(tourInfo);
						
						// tournament_end reuses the info rebuild, then reveals the button, marks
						// the tournament finished and hides the match intro.
						if(eventType == "tournament_end")
						{
							TournamentUI.ShowButton();
							tournament.isFinished = true;
							if(gameScript != null)
								gameScript.introMessage.SetActive(false);
						}
					}
					else if(eventType == "tournament_final")
					{
						Hashtable tourInfo = (Hashtable)data["info"];
						GetTournamentInfo(tourInfo);
						// Tournament matches have no game_info, so the client builds a fixed
						// GameInfo itself: goalkeeper 3, 60 seconds, skill mode, current stadium,
						// with the local player in slot 0.
						CurrentGame = new GameInfo();
						CurrentGame.goalkeeper = 3;
						CurrentGame.time = 60;
						CurrentGame.mode = "skill";
						CurrentGame.stadium = Setting.currentStadium;
						CurrentGame.name = "Final";
						CurrentGame.players = new PlayerInfo[2];
						PlayerInfo me = new PlayerInfo();
						me.id = Setting.playerId;
						me.ball = Setting.currentBall;
						me.jersey = Setting.currentJersey;
						me.crampon = Setting.currentCrampon;
						me.playerName = Setting.playerName;
						me.skin = Setting.currentSkin;
						CurrentGame.players[0] = me;
						
						// The opponent is the other side of the final. If the local id is on
						// neither side, slot 1 and opponentPlayer stay unset.
						if(tournament.fin.playerA.id == me.id)
						{
							CurrentGame.players[1] = tournament.fin.playerB;
							CurrentGame.opponentPlayer = tournament.fin.playerB;
						}
						else if(tournament.fin.playerB.id == me.id)
						{
							CurrentGame.players[1] = tournament.fin.playerA;
							CurrentGame.opponentPlayer = tournament.fin.playerA;
						}
						
						// Invoke Start...
						Invoke("StartTournament", 10.0f);
					}
					else if(eventType == "tournament_semi")
					{
						Hashtable tourInfo = (Hashtable)data["info"];
						GetTournamentInfo(tourInfo);
						CurrentGame = new GameInfo();
						CurrentGame.goalkeeper = 3;
						CurrentGame.time = 60;
						CurrentGame.mode = "skill";
						CurrentGame.stadium = Setting.currentStadium;
						CurrentGame.name = "Semi Finals";
						CurrentGame.players = new PlayerInfo[2];
						PlayerInfo me = new PlayerInfo();
						me.id = Setting.playerId;
						me.ball = Setting.currentBall;
						me.jersey = Setting.currentJersey;
						me.crampon = Setting.currentCrampon;
						me.playerName = Setting.playerName;
						me.skin = Setting.currentSkin;
						CurrentGame.players[0] = me;
						
						// Scans both semi-finals for the local id and takes the other side of the
						// matching match as the opponent.
						if(tournament.sem1.playerA.id == me.id)
						{
							CurrentGame.players[1] = tournament.sem1.playerB;
							CurrentGame.opponentPlayer = tournament.sem1.playerB;
						}
						else if(tournament.sem1.playerB.id == me.id)
						{
							CurrentGame.players[1] = tournament.sem1.playerA;
							CurrentGame.opponentPlayer = tournament.sem1.playerA;
						}
						else if(tournament.sem2.playerA.id == me.id)
						{
							CurrentGame.players[1] = tournament.sem2.playerB;
							CurrentGame.opponentPlayer = tournament.sem2.playerB;
						}
						else if(tournament.sem2.playerB.id == me.id)
						{
							CurrentGame.players[1] = tournament.sem2.playerA;
							CurrentGame.opponentPlayer = tournament.sem2.playerA;
						}
						
						// Invoke Start...
						Invoke("StartTournament", 10.0f);
					}
					else if(eventType == "tournament_start")
					{
						// This event carries no info, so the quarter-final pairings must come from
						// an earlier tournament_info; if tournament is null the lookups below
						// throw.
						if(menuScript != null)
						{
							menuScript.menuFooter.Show(MenuPages.Loading);
							TournamentUI.HideWaiting();
						}
						
						CurrentGame = new GameInfo();
						CurrentGame.goalkeeper = 3;
						CurrentGame.time = 60;
						CurrentGame.mode = "skill";
						CurrentGame.stadium = Setting.currentStadium;
						CurrentGame.name = "Quarter Finals";
						CurrentGame.players = new PlayerInfo[2];
						PlayerInfo me = new PlayerInfo();
						me.id = Setting.playerId;
						me.ball = Setting.currentBall;
						me.jersey = Setting.currentJersey;
						me.crampon = Setting.currentCrampon;
						me.playerName = Setting.playerName;
						me.skin = Setting.currentSkin;
						CurrentGame.players[0] = me;
						
						// Scans the four quarter-final slots in order, and the first slot holding
						// the local id decides the opponent.
						if(tournament.qua1.playerA.id == me.id)
						{
							CurrentGame.players[1] = tournament.qua1.playerB;
							CurrentGame.opponentPlayer = tournament.qua1.playerB;
						}
						else if(tournament.qua1.playerB.id == me.id)
						{
							CurrentGame.players[1] = tournament.qua1.playerA;
							CurrentGame.opponentPlayer = tournament.qua1.playerA;
						}
						else if(tournament.qua2.playerA.id == me.id)
						{
							CurrentGame.players[1] = tournament.qua2.playerB;
							CurrentGame.opponentPlayer = tournament.qua2.playerB;
						}
						else if(tournament.qua2.playerB.id == me.id)
						{
							CurrentGame.players[1] = tournament.qua2.playerA;
							CurrentGame.opponentPlayer = tournament.qua2.playerA;
						}
						else if(tournament.qua3.playerA.id == me.id)
						{
							CurrentGame.players[1] = tournament.qua3.playerB;
							CurrentGame.opponentPlayer = tournament.qua3.playerB;
						}
						else if(tournament.qua3.playerB.id == me.id)
						{
							CurrentGame.players[1] = tournament.qua3.playerA;
							CurrentGame.opponentPlayer = tournament.qua3.playerA;
						}
						else if(tournament.qua4.playerA.id == me.id)
						{
							CurrentGame.players[1] = tournament.qua4.playerB;
							CurrentGame.opponentPlayer = tournament.qua4.playerB;
						}
						else if(tournament.qua4.playerB.id == me.id)
						{
							CurrentGame.players[1] = tournament.qua4.playerA;
							CurrentGame.opponentPlayer = tournament.qua4.playerA;
						}

						// Invoke Start...
						Invoke("StartTournament", 2.0f);
					}
					else if(eventType == "tournament_match_start")
					{
						if(gameScript != null)
						{
							escaped = false;
							Invoke("TournamentGameStart",0.5f);
						}
					}
					else if(eventType == "tournament_match_score")
					{
						TournamentScore(data);
					}
					else if(eventType == "tournament_match_end")
					{
						// Redraws the bracket from the slots already stored before the match
						// result is shown.
						RefreshTournamentUI();
						TournamentMatchEnd((Hashtable)data["info"]);
					}
					
				}
			}
			
		}
		
	}
	private void ConnSlow()
	{
		// Shows the slow-connection notice only while a game scene is active and the match has not
		// ended.
		if(!Setting.gameEnded && gameScript != null)
			gameScript.ServerMessage(Localization.Get("MPConnSlow"), false);
	}
	
	private void PingTimeout()
	{
		lastEvent = "Disconnected";
	}
	
	/// <summary>
	/// Converts the server's player list into an array of the same length and order; every element
	/// must be a Hashtable or the cast throws.
	/// </summary>
	private PlayerInfo[] ListPlayers(ArrayList list)
	{
		PlayerInfo[] players = new PlayerInfo[list.Count];
		int i = 0;
		foreach (Hashtable entry in list) 
		{
			players[i] = new PlayerInfo(Security.getString(entry["id"]), Security.getString(entry["name"]), Security.getString(entry["facebook_id"]), Security.getString(entry["country"]), Security.getInt(entry["version"]), Security.getInt(entry["skin"]), Security.getInt(entry["jersey"]), Security.getInt(entry["crampon"]), Security.getInt(entry["ball"]), Security.getFloat(entry["level"]), Security.getFloat(entry["energy"]), Security.getInt(entry["score"]), Security.getInt(entry["state"]), Security.getInt(entry["position"]), Security.getString(entry["avatar_url"]));
			i ++;
		}
		return players;
	}

	/// <summary>
	/// Fills the room cards in the menu's RoomScroll/Grid, matching list position i to the child
	/// named i. roomCosts has five slots, so a list longer than five throws
	/// IndexOutOfRangeException.
	/// </summary>
	public void ListRooms(ArrayList list)
	{
		roomCosts = new int[5]; // Clear roomCost array...
		for(int i=0; i<list.Count; i++)
		{
			Hashtable room = (Hashtable)list[i];
			Transform roomParent = multiMenu.roomsMenu.transform.Find("RoomScroll/Grid/"+i);
			roomParent.Find("EntryFeeLabel/PriceLabel").GetComponent<UILabel>().text = room["coins"].ToString();
			// Only the first prize value is shown on the card.
			roomParent.Find("PrizeText/PrizeLabel").GetComponent<UILabel>().text = Security.getArray(room["prize"])[0].ToString();
			roomParent.Find("OnlinePlayerLabel").GetComponent<UILabel>().text = room["games"].ToString();
			roomParent.Find("GameTypeLabel/BallCountLabel").GetComponent<UILabel>().text = room["time"].ToString().ToUpper();
			// The fee is parsed as an int, so a value that is not a whole number throws
			// FormatException.
			roomCosts[i] = int.Parse(room["coins"].ToString());
		}

	}
	public void ListHistory(ArrayList list)
	{
		// A null list is skipped, because the login reply may not include a history.
		if(list != null)
		{
			for(int i=0; i<list.Count; i++)
			{
				Hashtable entry = (Hashtable)list[i];
				multiMenu.AddHistory(entry);
				
			}
		}
		
	}
	
	public void ListFriends(ArrayList list)
	{
		if(list != null)
		{
			for(int i=0; i<list.Count; i++)
			{
				Hashtable friend = (Hashtable)list[i];
				multiMenu.AddFriend(friend);
				
			}
		}
		
	}
	
	/// <summary>
	/// Keeps the template child named "RoomItem" and destroys the others. Unity delays Destroy
	/// until the end of the frame, so childCount and the indices stay stable during the loop.
	/// </summary>
	private void ClearRooms()
	{
		if(roomPanel != null)
		{
			for(int i=0; i<roomPanel.transform.childCount; i++)
			{
				if(roomPanel.transform.GetChild(i).gameObject.name != "RoomItem")
					GameObject.Destroy(roomPanel.transform.GetChild(i).gameObject);
			}
		}
	}

	/// <summary>
	/// Same pattern as ClearRooms, with "FriendItem" as the template that is kept.
	/// </summary>
	private void ClearFriends()
	{
		if(friendPanel != null)
		{
			for(int i=0; i<friendPanel.transform.childCount; i++)
			{
				if(friendPanel.transform.GetChild(i).gameObject.name != "FriendItem")
					GameObject.Destroy(friendPanel.transform.GetChild(i).gameObject);
			}
		}
		
	}
	
	/// <summary>
	/// Shows an incoming invitation. Both buttons first check that inviteFrom is still set, so a
	/// timeout or failure that clears it in the meantime turns them into no-ops.
	/// </summary>
	private void InviteUser(string deviceId, string userName)
	{
		Debug.Log("invite user");
		MessageBox.DismissAll();
		inviteTo = string.Empty;
		inviteFrom = deviceId;
		MessageBox.Show(Localization.Get("MPInviteQuest").Replace("[X]",userName), MessageBoxType.YesNo , AlertType.Question);
		MessageBox.messageOk += () => {
			if(inviteFrom != string.Empty)
			{
				// Rechecks the fee at answer time: with too few coins the player is offered the
				// purchase and the invitation is rejected; otherwise it is accepted and a waiting
				// box replaces the question.
				if(Setting.lastCoins < roomCosts[roomId]){
					MessageBox.Show(Localization.Get("GCConfirm"), MessageBoxType.YesNo , AlertType.Question);
					MessageBox.messageOk += () => {
						GameObject.Find("Purchase").GetComponent<PurchaseScript>().DialogOpen();
					};
					RejectInvitation(inviteFrom);
					inviteFrom = string.Empty;
				}else{
					AcceptInvitation(inviteFrom);
					MessageBox.Show(Localization.Get("WaitForOtherPlayers"), MessageBoxType.Wait , AlertType.Question);
					inviteFrom = string.Empty;
				}
			}
		};
		MessageBox.messageCancel += () => {
			if(inviteFrom != string.Empty)
			{
				RejectInvitation(inviteFrom);
				inviteFrom = string.Empty;
			}
		};
	}
	
	/// <summary>
	/// Shown to the inviter while the other player decides; cancelling withdraws the invitation on
	/// the server.
	/// </summary>
	private void InviteWait(string userName)
	{
		Debug.Log("invite wait");
		MessageBox.DismissAll();
		MessageBox.Show (Localization.Get("WaitForOtherPlayers"), MessageBoxType.Wait, AlertType.Warning);
		MessageBox.messageCancel += () => {
			CancelInvitation();
		};
	}
	
	private void InviteOffline()
	{
		Debug.Log("invite offline");
		MessageBox.DismissAll();
		inviteTo = string.Empty;
		MessageBox.Show(Localization.Get("MPInviteOffline"), MessageBoxType.OnlyOk , AlertType.Warning);		
	}
	
	private void InviteBusy()
	{
		MessageBox.DismissAll();
		inviteTo = string.Empty;
		MessageBox.Show(Localization.Get("MPInviteBusy"), MessageBoxType.OnlyOk , AlertType.Warning);		
	}
	
	/// <summary>
	/// inviteTo set means this client's own invitation went unanswered: Yes enters the current room
	/// and No leaves for the menu. inviteFrom set means an invitation to this client expired
	/// unanswered. Both fields are cleared once they are handled.
	/// </summary>
	private void InviteTimeOut(string userName)
	{
		MessageBox.DismissAll();
		Debug.Log("invite timeout");
		if(inviteTo != string.Empty)
		{
			MessageBox.Show(Localization.Get("MPInviteUnreturned").Replace("[X]",userName), MessageBoxType.YesNo , AlertType.Warning);
			MessageBox.messageCancel += CancelGame;
			MessageBox.messageOk += ()=>{ EnterRoom(roomId); };
			inviteTo = string.Empty;
		}
		if(inviteFrom != string.Empty)
		{
			MessageBox.Show(Localization.Get("MPInviteMiss").Replace("[X]",userName), MessageBoxType.OnlyOk , AlertType.Warning);
			inviteFrom = string.Empty;
		}
	}
	
	private void InviteRejected()
	{
		Debug.Log ("invite rejected");
		MessageBox.DismissAll();
		inviteTo = string.Empty;
		MessageBox.Show(Localization.Get("MPInviteReject"), MessageBoxType.OnlyOk , AlertType.Warning);
	}
	
	private void InviteFailed()
	{
		Debug.Log("invite failed");
		inviteFrom = string.Empty;
		MessageBox.DismissAll();
		MessageBox.Show(Localization.Get("MPInviteFailed"), MessageBoxType.OnlyOk , AlertType.Warning);
	}
	
	private void Lobby()
	{
		
	}
	
	// ------------------- GAME -----------------//
	private IEnumerator DownloadProfilePicture(WWW www, GameObject photoObj)
	{
		// Waits for the download; on error or a destroyed target the material is left unchanged.
		yield return www;
		if(www.error == null)
		{
			Texture playerPhoto = www.texture;
			if(photoObj != null)
			{			
				photoObj.renderer.material.mainTexture = playerPhoto;
				// Crops the picture to a square. For a 200×100 image the ratio is 0.5, so the
				// scale is (0.5, 1) and the offset (0.25, 0), which keeps the centred middle half
				// of the width. For a taller image the height is scaled and the offset stays at
				// zero. A square image is left unscaled.
				if(playerPhoto.width > playerPhoto.height)
				{
					float oran = (float)playerPhoto.height/(float)playerPhoto.width;
					photoObj.renderer.material.SetTextureScale("_MainTex", new Vector2(oran,1));
					photoObj.renderer.material.SetTextureOffset("_MainTex", new Vector2((1-oran)*0.5f,0));
				}else if(playerPhoto.width < playerPhoto.height){
					float oran = (float)playerPhoto.width/(float)playerPhoto.height;
					photoObj.renderer.material.SetTextureScale("_MainTex", new Vector2(1,oran));
					photoObj.renderer.material.SetTextureOffset("_MainTex", new Vector2(0,0));
				}
			}
		}
	}
	
	private void GameStart()
	{
		// Room 4 also unlocks achievement 4 before the match starts.
		if(CurrentGame.room == 4) // Register room is selected...
			Setting.UnlockAchievement(4);
		gameScript.StartMultiGame();
		
	}
	
	/// <summary>
	/// Handles game_score: it replaces the player list with the server's, takes as opponent the
	/// last entry whose id is not the local one, updates the lead line and the score board, and
	/// replays only the opponent's goals.
	/// </summary>
	private void Score(Hashtable data)
	{
		if(CurrentGame != null)
		{
			CurrentGame.players = ListPlayers((ArrayList)data["players"]);
			foreach(PlayerInfo entry in CurrentGame.players)
			{
				if(entry.id != Setting.playerId)
					CurrentGame.opponentPlayer = entry;
			}
				
			gameScript.ShowTheLead(Security.getScore() > CurrentGame.opponentPlayer.score); // Show orange line if first-play
			gameScript.multiBoard.transform.FindChild("score").GetComponent<UILabel>().text = String.Format("{0:000000}",(CurrentGame.opponentPlayer.score));
			
			if(data["playerId"].ToString() == Setting.playerId)
				return;
			
			string bonus = data["bonus"].ToString();
			int point = Security.getInt(data["point"]);
			int energy = Security.getInt(data["energy"]);
			float energyCounter = Security.getFloat(data["energy_counter"]);

			gameScript.multiGoal(point, energy, energyCounter, bonus);
		}
	}
	
	private void GameEnd()
	{
		if(gameScript != null)
			gameScript.GameOver();
	}
	
	/// <summary>
	/// Decides the result once the server sends the final info. After an opponent escape the local
	/// player wins and gains prize[0] from the earlier CurrentGame. Otherwise the scores decide,
	/// and a tie counts as a loss because the comparison is strict; for example 1200 against 1200
	/// gives no prize.
	/// </summary>
	private void GameOver(Hashtable gameInfo)
	{
		
		if(gameScript == null)
			return;
		
		// Fix winnerr...
		if(escaped)
		{
			gameScript.multiMenu.isWinnerMe = true;

			Setting.lastCoins += int.Parse(CurrentGame.prize[0].ToString());
			
		}else{
			// CurrentGame is rebuilt from the final info so that the scores and prize come from
			// the server's result rather than from live updates.
			CurrentGame = new GameInfo(
			Security.getString(gameInfo["id"]),
			ListPlayers((ArrayList)gameInfo["players"]),
			Security.getInt(gameInfo["room"]),
			Security.getString(gameInfo["mode"]),
			Security.getInt(gameInfo["time"]),
			Security.getInt(gameInfo["coins"]),
			Security.getArray(gameInfo["prize"]),
			Security.getArray(gameInfo["xp"]),
			Security.getInt(gameInfo["stadium"]),
			Security.getInt(gameInfo["goalkeeper"]),
			Security.getInt(gameInfo["opponent"]),
			Security.getString(gameInfo["roomName"])
			);
			
			roomId = CurrentGame.room;
			
			for(int i=0; i<CurrentGame.opponent; i++)
			{
				if(CurrentGame.players[i].id != Setting.playerId)
					CurrentGame.opponentPlayer = CurrentGame.players[i];
			}
			
			gameScript.multiMenu.isWinnerMe = escaped || Security.getScore() > CurrentGame.opponentPlayer.score;
			if(gameScript.multiMenu.isWinnerMe){
				Setting.lastCoins += int.Parse(CurrentGame.prize[0].ToString());
			}
		}
		
		gameScript.CupControl();
		
	}
	
	/// <summary>
	/// Acts only while a game scene is active. Clearing gameScript before the Menu scene loads
	/// makes any further call, such as an extra dialog callback, do nothing.
	/// </summary>
	private void CancelGame()
	{
		if(gameScript != null)
		{
			Setting.gameEnded = true;
			gameScript.introMessage.SetActive(false);
			GameObject gameButton = GameObject.Find("ButtonScript");
			gameScript = null;
			if(gameButton != null)
				gameButton.GetComponent<GameButton>().LoadLevel("Menu");
		}
	}
}
