/// <summary>
/// Game mode values. Only None is defined, and it is Setting.currentMode's default.
/// </summary>
public enum GameModes
{
	None
}
