/*
 * Fills the bracket panel. Awake records the level's instance. Each static setter writes one
 * player into a named slot: it sets the name label, shows the photo unless the player is the empty
 * one, and sets the winner mark from isWinner. ShowButton and HideWaiting show the close button
 * and hide the waiting label.
 */
using UnityEngine;

public class TournamentUI : MonoBehaviour
{
	// Each slot is a child named qua1A .. finB, with a "name" label, a "photo" and a "winner" mark.
	public GameObject closeButton;
	public GameObject waitingLabel;

	// The panel of the loaded scene.
	private static TournamentUI current;

	void Awake()
	{
		current = this;
	}

	public static void SetQua1A(PlayerInfo player) { SetSlot("qua1A", player); }
	public static void SetQua1B(PlayerInfo player) { SetSlot("qua1B", player); }
	public static void SetQua2A(PlayerInfo player) { SetSlot("qua2A", player); }
	public static void SetQua2B(PlayerInfo player) { SetSlot("qua2B", player); }
	public static void SetQua3A(PlayerInfo player) { SetSlot("qua3A", player); }
	public static void SetQua3B(PlayerInfo player) { SetSlot("qua3B", player); }
	public static void SetQua4A(PlayerInfo player) { SetSlot("qua4A", player); }
	public static void SetQua4B(PlayerInfo player) { SetSlot("qua4B", player); }
	public static void SetSemi1A(PlayerInfo player) { SetSlot("sem1A", player); }
	public static void SetSemi1B(PlayerInfo player) { SetSlot("sem1B", player); }
	public static void SetSemi2A(PlayerInfo player) { SetSlot("sem2A", player); }
	public static void SetSemi2B(PlayerInfo player) { SetSlot("sem2B", player); }
	public static void SetFinalA(PlayerInfo player) { SetSlot("finA", player); }
	public static void SetFinalB(PlayerInfo player) { SetSlot("finB", player); }

	public static void ShowButton()
	{
		current.closeButton.SetActive(true);
	}

	public static void HideWaiting()
	{
		current.waitingLabel.SetActive(false);
	}

	/// <summary>
	/// The slot and its name, photo and winner children must exist, as Scenes makes them.
	/// Transform.Find finds them even while they are inactive.
	/// </summary>
	private static void SetSlot(string slotName, PlayerInfo player)
	{
		Transform slot = current.transform.Find(slotName);
		slot.Find("name").GetComponent<UILabel>().text = player.playerName;
		// Skin -1 is the NONE player of an empty slot.
		slot.Find("photo").gameObject.SetActive(player.skin != -1);
		// The mark follows isWinner on every call, so setting a player again can also clear it.
		slot.Find("winner").gameObject.SetActive(player.isWinner);
	}
}
