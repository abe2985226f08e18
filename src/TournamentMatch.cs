/// <summary>
/// One bracket match between player A and player B.
/// </summary>
public class TournamentMatch
{
	public PlayerInfo playerA;
	public PlayerInfo playerB;
}
