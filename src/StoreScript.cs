/*
 * Unlocks a ball, jersey or crampon: it saves a per-item flag in UserPrefs, marks the entry in
 * Setting's table and, unless fromStart is set, selects the item.
 */
using UnityEngine;

public class StoreScript : MonoBehaviour
{
	public void BallBuy(int no, bool fromStart)
	{
		UserPrefs.SetInt("Ball" + no + "_Open", 1);
		Setting.storeBall[no].opened = 1;
		// fromStart restores an earlier purchase without changing the current selection.
		if(!fromStart)
			Setting.currentBall = no;
	}

	public void JerseyBuy(int no, bool fromStart)
	{
		UserPrefs.SetInt("Jersey" + no + "_Open", 1);
		Setting.storeJersey[no].opened = 1;
		if(!fromStart)
			Setting.currentJersey = no;
	}

	public void CramponBuy(int no, bool fromStart)
	{
		UserPrefs.SetInt("Crampon" + no + "_Open", 1);
		Setting.storeCrampon[no].opened = 1;
		if(!fromStart)
			Setting.currentCrampon = no;
	}
}
