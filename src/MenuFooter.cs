/*
 * Shows MainFooter on the Main page and MultiFooter on the MultiPlayer page, and neither on any
 * other page.
 */
using UnityEngine;

public class MenuFooter : MonoBehaviour
{
	public GameObject mainFooter;
	public GameObject multiFooter;
	public GameObject rateGift;

	public void Show(MenuPages page)
	{
		mainFooter.SetActive(page == MenuPages.Main);
		multiFooter.SetActive(page == MenuPages.MultiPlayer);
	}

	public void HideRateGift()
	{
		rateGift.SetActive(false);
	}
}
