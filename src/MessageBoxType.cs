/// <summary>
/// Button sets for MessageBox.Show. YesNo relabels the two buttons Yes and No.
/// </summary>
public enum MessageBoxType
{
	OnlyOk, YesNo, OkCancel, Wait
}
