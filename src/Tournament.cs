/*
 * An eight-player bracket with four quarter-finals, two semi-finals and a final, plus the players
 * by key and the tournament's state.
 */
using System.Collections.Generic;

public class Tournament
{
	public Dictionary<string, PlayerInfo> players;
	public int state;
	public int tournamentId;
	public int userCount;
	public TournamentMatch qua1, qua2, qua3, qua4;
	public TournamentMatch sem1, sem2;
	public TournamentMatch fin;
	public bool isFinished = false;
}
