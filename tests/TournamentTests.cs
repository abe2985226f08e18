/*
 * Plays tournaments against the scripted server: the bracket shown in the UI, match starts and
 * scores, the winner marks and the pairing for each round. Tour builds each tournament message
 * from seven slot pairs, so a test gives the whole bracket as short strings. Opponent reads who
 * the client picked to play against.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TournamentTests : Online
{
	/// <summary>
	/// Bracket order: four quarter-finals, two semi-finals, the final; each Tour pair goes with the
	/// slot at the same index.
	/// </summary>
	static readonly string[] Slots = { "qua1", "qua2", "qua3", "qua4", "sem1", "sem2", "fin" };
	/// <summary>
	/// Entries are "id:name"; each user's skin is their index in this array.
	/// </summary>
	static readonly string[] Users = { "p1:Ann", "p2:Alex", "x3:Bo", "x4:Cy", "x5:Di", "x6:Ed", "x7:Fa" };

	/// <summary>A tournament line; pairs are "A,B" for qua1 .. fin, a winner marked with *.</summary>
	static string Tour(string type, params string[] pairs)
	{
		// Users are keyed by id, so a seat's id leads to the player's name and skin.
		string users = string.Join(",", Users.Select((u, i) => "'" + u.Split(':')[0] + "':{'id':'" + u.Split(':')[0] + "','name':'" + u.Split(':')[1] + "','skin':" + i + ",'level':2}"));
		string matches = string.Join(",", Slots.Select((slot, i) => "'" + slot + "':{'playerA':" + Seat(pairs[i].Split(',')[0]) + ",'playerB':" + Seat(pairs[i].Split(',')[1]) + "}"));
		return "{'t':'" + type + "','info':{'id':7,'state':1,'userCount':7,'users':{" + users + "},'matches':{" + matches + "}}}";
	}

	/// <summary>
	/// Id "0" makes an empty seat; a trailing * is removed and sets isWinner.
	/// </summary>
	static string Seat(string id) { return "{'id':'" + id.TrimEnd('*') + "','isWinner':" + (id.EndsWith("*") ? "true" : "false") + "}"; }

	static string Opponent { get { return Player.CurrentGame.opponentPlayer.playerName; } }

	[Fact]
	public void PlayATournament()
	{
		LogIn();
		Player.EnterTournament(0);
		server.Read("enter_tournament");
		server.Send(Tour("tournament_info", "p1,p2", "x3,x4", "x5,x6", "x7,0", "0,0", "0,0", "0,0"));
		Until(() => Text("TournamentUI/qua1B/name") == "Alex");
		Assert.Equal("Fa", Text("TournamentUI/qua4A/name"));
		// The empty B seat of qua4 shows no photo.
		Assert.False(Shown("TournamentUI/qua4B/photo"));
		Assert.True(Shown("TournamentUI/qua4A/photo"));
		server.Send("{'t':'tournament_start'}");
		Until(() => Player.CurrentGame != null);
		Assert.False(Shown("TournamentUI/waiting"));
		Frames(2.7f);
		Assert.Equal("Game", Engine.loadedLevel);
		Assert.Equal("Alex", Opponent);
		server.Read("ready_tournament_match");

		server.Send("{'t':'tournament_match_start'}");
		Until(() => Shown("GameScript/MultiBoard"));
		Tap("GameScript", "Goal", "none", "200");
		// In tournaments the goal is sent as score_tournament_match.
		Assert.Equal("200", server.Read("score_tournament_match")["score"]);
		server.Send("{'t':'tournament_match_score','playerId':'p2','bonus':'','point':'120','energy':'1','energy_counter':'0','playerA':{'id':'p1','score':'200'},'playerB':{'id':'p2','score':'120'}}");
		Until(() => Text("GameScript/MultiBoard/score") == "000120");
		Assert.True(Shown("GameScript/LeadLine"));
		server.Send("{'t':'tournament_match_end','info':{'playerA':{'id':'p1','isWinner':'1'},'playerB':{'id':'p2','isWinner':'0'}}}");
		Until(() => Shown("GameScript/CupWin"));

		// After the quarters, sem1 pairs p1 with x4, so the next opponent is Cy.
		server.Send(Tour("tournament_semi", "p1*,p2", "x3,x4*", "x5*,x6", "x7*,0", "p1,x4", "x5,x7", "0,0"));
		Until(() => Player.CurrentGame.name == "Semi Finals");
		Assert.True(Shown("TournamentUI/qua1A/winner"));
		Assert.Equal("Cy", Opponent);
		// At 9.5 s the win screen is still up; by 10.7 s it is gone and ready is sent for the
		// semi.
		Frames(9.5f);
		Assert.True(Shown("GameScript/CupWin"));
		Frames(1.2f);
		Assert.False(Shown("GameScript/CupWin"));
		server.Read("ready_tournament_match");
		server.Send("{'t':'tournament_match_end','info':{'playerA':{'id':'p1','isWinner':'1'},'playerB':{'id':'x4','isWinner':'0'}}}");
		Until(() => Shown("GameScript/CupWin"));
		Assert.True(Shown("TournamentUI/qua1A/winner"));

		// p1 wins the final, and the tournament is marked finished.
		server.Send(Tour("tournament_end", "p1*,p2", "x3,x4*", "x5*,x6", "x7*,0", "p1*,x4", "x5,x7*", "p1*,x7"));
		Until(() => Shown("TournamentUI/close"));
		Assert.True(Player.tournament.isFinished);
		Player.ExitTournament();
		server.Read("exit_tournament");
	}

	[Fact]
	public void EachRoundPicksTheOtherPlayerOfMySlot()
	{
		LogIn();
		// p1 sits as seat B of qua3, facing x7.
		server.Send(Tour("tournament_info", "x3,x4", "x5,x6", "x7,p1", "p2,0", "0,0", "0,0", "0,0"));
		server.Send("{'t':'tournament_start'}");
		Until(() => Player.CurrentGame != null);
		Assert.Equal("Fa", Opponent);
		// In the semis p1 is seat A of sem2, facing p2.
		server.Send(Tour("tournament_semi", "x3*,x4", "x5*,x6", "x7,p1*", "p2*,0", "x3,x5", "p1,p2", "0,0"));
		Until(() => Player.CurrentGame.name == "Semi Finals");
		Assert.Equal("Alex", Opponent);
		// In the final p1 is seat B, facing x3.
		server.Send(Tour("tournament_final", "x3*,x4", "x5*,x6", "x7,p1*", "p2*,0", "x3*,x5", "p1*,p2", "x3,p1"));
		Until(() => Player.CurrentGame.name == "Final");
		Assert.Equal("Bo", Opponent);
	}
}
