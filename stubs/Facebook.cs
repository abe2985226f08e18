// Stand-in for the Facebook sign-in service: the player is signed in.
using System;
using UnityEngine;

public static class FB
{
	public static void Login(Action<bool> callback)
	{
		Debug.Log("FB.Login");
		callback(true);
	}
}
