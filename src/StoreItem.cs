/// <summary>
/// One store entry's unlock state; opened is 1 once the item is bought.
/// </summary>
public class StoreItem
{
	public int opened = 0;
}
