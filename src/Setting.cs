/*
 * Static settings shared by every script and kept across level loads. They cover the server
 * address, the player's identity from the device, coins, tickets and login bonuses, the current
 * cosmetics and stadium, mode and replay flags, sale state, and the unlock tables for each store.
 */
using UnityEngine;

public static class Setting
{
	// Game server, set by the host's command line.
	public static string serverHost = "fs2.gameserver.example";
	public static int serverPort = 54321;

	/// <summary>
	/// Read live from SystemInfo, so the host's --id and --name options change them.
	/// </summary>
	public static string playerId { get { return SystemInfo.deviceUniqueIdentifier; } }
	public static string playerName { get { return SystemInfo.deviceName; } }

	public static int lastCoins = 0;
	public static int playerTicket = 0;
	public static int loginBonusFacebook = 0;
	public static int loginBonusGoogle = 0;
	public static bool IAPReady = false;

	public static int currentBall = 0;
	public static int currentJersey = 0;
	public static int currentCrampon = 0;
	public static int currentSkin = 0;
	public static int currentStadium = 0;
	public static GameModes currentMode = GameModes.None;
	public static MultiGameModes multiGameMode = MultiGameModes.Skill;

	public static bool multiMode = false;
	public static bool multiTournament = false;
	public static bool gameEnded = false;
	public static bool replayMode = false;
	public static int replayNo = 0;
	public static bool directMission = false;
	public static int directMissionID = -1;

	public static Texture opponentFlag;
	public static Texture opponentPhoto;

	public static SalePackage currentSalePackage = SalePackage.None;
	public static int salePackageEndTime = 0;

	/// <summary>
	/// The store tables hold 27, 20 and 7 entries. StoreScript indexes them by item number, so the
	/// numbers run from 0 to the size minus one.
	/// </summary>
	public static StoreItem[] storeBall = NewStore(27);
	public static StoreItem[] storeJersey = NewStore(20);
	public static StoreItem[] storeCrampon = NewStore(7);

	public static string quitGameUrl = "market://details?id=net.solnozo.flickshootusa";

	public static void UnlockAchievement(int no)
	{
		// Reports full progress (100) for the achievement whose id is the number as text, and
		// ignores the result.
		Social.ReportProgress(no.ToString(), 100, (bool success) => {});
	}

	/// <summary>
	/// Each slot gets its own StoreItem, so unlocking one entry never touches another.
	/// </summary>
	private static StoreItem[] NewStore(int count)
	{
		StoreItem[] items = new StoreItem[count];
		for(int i=0; i<count; i++)
			items[i] = new StoreItem();
		return items;
	}
}
