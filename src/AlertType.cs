/// <summary>
/// Alert kinds for MessageBox. Show uses the value's name as the icon's sprite name.
/// </summary>
public enum AlertType
{
	Question, Warning
}
