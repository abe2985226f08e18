/*
 * Holds one match's room data: the players, room number, mode, time, coins and prize list, plus
 * the stadium, goalkeeper and opponent indexes.
 */
using System.Collections;

public class GameInfo
{
	public string name;
	public PlayerInfo[] players;
	public PlayerInfo opponentPlayer;
	public int room;
	public string mode;
	public int time;
	public int coins;
	public ArrayList prize;
	public int stadium;
	public int goalkeeper;
	public int opponent;

	public GameInfo()
	{
	}

	/// <summary>
	/// Copies the arguments into the fields. roomName is stored in name, and the players array is
	/// kept by reference.
	/// </summary>
	public GameInfo(string id, PlayerInfo[] players, int room, string mode, int time, int coins, ArrayList prize, ArrayList xp, int stadium, int goalkeeper, int opponent, string roomName)
	{
		this.players = players;
		this.room = room;
		this.mode = mode;
		this.time = time;
		this.coins = coins;
		this.prize = prize;
		this.stadium = stadium;
		this.goalkeeper = goalkeeper;
		this.opponent = opponent;
		this.name = roomName;
	}
}
