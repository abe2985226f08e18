/// <summary>
/// A player's profile for matches and brackets. Copy makes a field-by-field copy, and since every
/// field is a string, an int or a bool, the copy shares no mutable state.
/// </summary>
public class PlayerInfo
{
	public string id;
	public string playerName;
	public string country;
	public string avatar_url;
	public int skin;
	public int jersey;
	public int crampon;
	public int ball;
	public int rank;
	public int score;
	public bool isWinner;

	public PlayerInfo()
	{
	}

	public PlayerInfo(string id, string playerName, string facebookId, string country, int version, int skin, int jersey, int crampon, int ball, float level, float energy, int score, int state, int position, string avatarUrl)
	{
		this.id = id;
		this.playerName = playerName;
		this.country = country;
		this.skin = skin;
		this.jersey = jersey;
		this.crampon = crampon;
		this.ball = ball;
		// The float level is truncated into rank, so 4.9 gives 4.
		this.rank = (int)level;
		this.score = score;
		this.avatar_url = avatarUrl;
	}

	public PlayerInfo Copy()
	{
		return (PlayerInfo)MemberwiseClone();
	}
}
