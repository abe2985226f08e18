/// <summary>
/// Sale offers. None hides the sale button and is the default.
/// </summary>
public enum SalePackage
{
	None
}
