/*
 * Drives the Game level's match UI. On Start in multiplayer mode, it finds an object named
 * MultiPlayer, links itself to it and reports ready, choosing the tournament or the normal call.
 * Each goal adds to the score kept in Security and is forwarded with the player's energy. The
 * opponent's goals, the lead, pausing and the cup result switch the board objects.
 */
using UnityEngine;
using L77Unity;

public class GameScript : MonoBehaviour
{
	public GameObject multiBoard;
	public GameObject introMessage;
	public GameObject leadLine;
	public GameObject pausePanel;
	public GameObject cupWin;
	public GameObject cupLose;
	public MultiPlayerMenu multiMenu;
	public GoogleAnalyticsV3 googleAnalytics;
	// The player's energy, sent with each goal.
	public int energy = 0;
	public float energyCounter = 0;

	/// <summary>
	/// Null outside multiplayer mode or when no MultiPlayer object exists; Goal then only updates
	/// the score.
	/// </summary>
	private MultiPlayer multiPlayer;

	void Start()
	{
		if(Setting.multiMode)
		{
			GameObject survivor = GameObject.Find("MultiPlayer");
			if(survivor != null)
			{
				multiPlayer = survivor.GetComponent<MultiPlayer>();
				multiPlayer.gameScript = this;
				if(multiPlayer.tournament != null)
					multiPlayer.TournamentReady();
				else
					multiPlayer.Ready();
			}
		}
	}

	public void StartMultiGame()
	{
		introMessage.SetActive(false);
		multiBoard.SetActive(true);
		multiBoard.transform.Find("score").GetComponent<UILabel>().text = "000000";
		// Resets the score kept in Security, which is static and outlives the level.
		Security.setScore(0);
	}

	// The player scored.
	public void Goal(string bonus, int point)
	{
		// The score is updated before forwarding, so the total sent includes this goal: a score of
		// 100 plus a point of 50 sends 150.
		Security.setScore(Security.getScore() + point);
		if(multiPlayer == null)
			return;
		if(multiPlayer.tournament != null)
			multiPlayer.TournamentGoal(bonus, point, Security.getScore(), energy, energyCounter);
		else
			multiPlayer.Goal(bonus, point, Security.getScore(), energy, energyCounter);
	}

	// The opponent scored.
	public void multiGoal(int point, int opponentEnergy, float opponentEnergyCounter, string bonus)
	{
		// With point 50 and bonus "x", the label reads "+50 x".
		multiBoard.transform.Find("goal").GetComponent<UILabel>().text = "+" + point + " " + bonus;
	}

	public void ShowTheLead(bool lead)
	{
		leadLine.SetActive(lead);
	}

	public void ServerMessage(string text, bool fromServer)
	{
		MessageBox.Show(text, MessageBoxType.OnlyOk, AlertType.Warning);
	}

	public void Pause(bool paused)
	{
		pausePanel.SetActive(paused);
	}

	public void GameOver()
	{
		Setting.gameEnded = true;
	}

	public void CupControl()
	{
		// Exactly one cup object is shown, chosen by the menu's isWinnerMe.
		cupWin.SetActive(multiMenu.isWinnerMe);
		cupLose.SetActive(!multiMenu.isWinnerMe);
	}
}
