/*
 * Closes the sale window by playing its popup_close animation.
 */
using UnityEngine;

public class SalesWindow : MonoBehaviour
{
	public void BtnCloseTicket()
	{
		animation.Play("popup_close");
	}
}
