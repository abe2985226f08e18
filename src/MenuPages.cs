/// <summary>
/// Menu page names. MenuScript shows the page object whose name equals the value's name.
/// </summary>
public enum MenuPages
{
	Main, MultiPlayer, Loading, Searching, GameModes
}
