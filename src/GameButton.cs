/*
 * Lets a tapped button load a level by its name.
 */
using UnityEngine;

public class GameButton : MonoBehaviour
{
	public void LoadLevel(string levelName)
	{
		Application.LoadLevel(levelName);
	}
}
