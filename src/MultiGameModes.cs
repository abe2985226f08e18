/// <summary>
/// Multiplayer match modes. Skill is Setting's default.
/// </summary>
public enum MultiGameModes
{
	Skill, Target, Dribbling
}
