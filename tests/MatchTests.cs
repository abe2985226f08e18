/*
 * Drives whole multiplayer matches against the scripted server: each test starts a match, feeds
 * game messages and checks the board, the cup screens, the coin balance and the return to the Menu
 * scene. Kickoff brings every test to the same point, a running game with the stake already paid.
 * After that, the tests diverge into winning, losing, an opponent escaping, the server asking to
 * leave, a timeout and a dropped connection. Coin checks follow from StartMatch's balance of 1000
 * and room 0's stake of 100 and prize of 180.
 */
using UnityEngine;
using Xunit;

public class MatchTests : Online
{
	/// <summary>
	/// Game-over players list in which p1 trails with 100 against 300.
	/// </summary>
	const string Lost = "[{'id':'p1','name':'Ann','score':100},{'id':'p2','name':'Alex','score':300}]";

	/// <summary>
	/// StartMatch ends with the ready read; game_start then takes the stake, so the balance goes
	/// from 1000 to 900 for room 0's cost of 100.
	/// </summary>
	void Kickoff()
	{
		StartMatch();
		server.Send("{'t':'game_start'}");
		Until(() => Setting.lastCoins == 900);
		// Gives the game board time to appear before tests tap goals.
		Frames(0.6f);
	}

	[Fact]
	public void PlayAMatchAndWinTheCup()
	{
		Kickoff();
		// Before any goal the score label is six zeros, so scores are zero-padded to six digits.
		Assert.Equal("000000", Text("GameScript/MultiBoard/score"));
		Assert.True(Logged("Analytics screen Multiplayer Start Game 0"));
		// A goal of 400 is sent to the server as a score message carrying "400".
		Tap("GameScript", "Goal", "fire", "400");
		Assert.Equal("400", server.Read("score")["score"]);
		// Values come both quoted and unquoted here; the assertions show the client accepts both
		// forms.
		server.Send("{'t':'game_score','playerId':'p2','bonus':'x2','point':'300','energy':'1','energy_counter':'0.5','players':[{'id':'p1','score':400},{'id':'p2','score':'300'}]}");
		// The label follows the 300 in this message and is padded to 000300.
		Until(() => Text("GameScript/MultiBoard/score") == "000300");
		// p1 leads 400 to 300, and the lead line appears.
		Assert.True(Shown("GameScript/LeadLine"));
		// The goal label joins the message's point and bonus as "+300 x2".
		Assert.Equal("+300 x2", Text("GameScript/MultiBoard/goal"));
		server.Send("{'t':'game_pause','state':'true'}");
		Until(() => Shown("GameScript/PausePanel"));
		server.Send("{'t':'game_pause','state':false}");
		server.Send("{'t':'game_end'}");
		// Final scores of 400 against 300 make p1 the winner.
		server.Send(GameInfo("game_over", "[{'id':'p1','name':'Ann','score':400},{'id':'p2','name':'Alex','score':300}]"));
		Until(() => Shown("GameScript/CupWin"));
		// The earlier unpause leaves the pause panel hidden at the end.
		Assert.False(Shown("GameScript/PausePanel"));
		Assert.True(Setting.gameEnded);
		// 900 after the stake plus the prize of 180 gives 1080.
		Assert.Equal(1080, Setting.lastCoins);

		Player.ExitGame();
		// Leaving sends an exit message before the Menu scene loads.
		server.Read("exit");
		Frames(0.1f);
		Assert.Equal("Menu", Engine.loadedLevel);
	}

	[Fact]
	public void BehindAtTheEndLosesTheCup()
	{
		Kickoff();
		Tap("GameScript", "Goal", "none", "100");
		server.Send(GameInfo("game_over", Lost));
		Until(() => Shown("GameScript/CupLose"));
		Assert.False(Shown("GameScript/CupWin"));
		// A lost cup pays nothing, so the balance stays at 900 after the stake.
		Assert.Equal(900, Setting.lastCoins);
	}

	[Fact]
	public void OpponentWhoEscapedLosesTheCupToMe()
	{
		Kickoff();
		server.Send("{'t':'user_escaped'}");
		Until(() => Shown("MessageBox/window"));
		Assert.Equal("Your opponent left the game.", Text("MessageBox/window/label"));
		// The final list has p1 behind, 100 to 300, yet the cup is still won after the opponent
		// escaped.
		server.Send(GameInfo("game_over", Lost));
		Until(() => Shown("GameScript/CupWin"));
		// The full prize is paid: 900 + 180 = 1080.
		Assert.Equal(1080, Setting.lastCoins);
	}

	[Fact]
	public void LeavingOnTheServersQuestionGoesBackToTheMenu()
	{
		Kickoff();
		server.Send("{'t':'is_escape'}");
		Until(() => Shown("MessageBox/window"));
		Tap("MessageBox", "BtnOk");
		server.Read("escape");
		Frames(0.1f);
		Assert.Equal("Menu", Engine.loadedLevel);
		// The same MultiPlayer object survives the scene change and is handed back to the menu.
		Assert.Same(Player, GameObject.Find("MenuScript").GetComponent<MenuScript>().multiPlayer);
	}

	[Fact]
	public void TimeoutAndLostLinkInAGameGoBackToTheMenu()
	{
		Kickoff();
		server.Send("{'t':'game_timeout'}");
		Until(() => Shown("MessageBox/window"));
		Assert.Equal("The game timed out.", Text("MessageBox/window/label"));
		Tap("MessageBox", "BtnOk");
		Frames(0.1f);
		Assert.Equal("Menu", Engine.loadedLevel);

		// The timeout path is followed by a fresh match in the same test, and that needs coins for
		// the stake again.
		Setting.lastCoins = 1000;
		Tap("MenuScript", "BtnMultiPlayer");
		Tap("MultiMenu", "EnterRoom", "@MultiMenu/RoomsMenu/RoomScroll/Grid/0/button");
		server.Send(GameInfo("game_info", Players));
		Until(() => Player.CurrentGame != null);
		// Same wait as StartMatch, enough for the search screen to load the Game scene.
		Frames(7);
		server.Close();
		Until(() => Shown("MessageBox/window"));
		// A closed link during a game gives this text, not the connect error shown in the menu.
		Assert.Equal("The connection to the server was closed.", Text("MessageBox/window/label"));
		Tap("MessageBox", "BtnOk");
		Frames(0.1f);
		Assert.Equal("Menu", Engine.loadedLevel);
	}
}
