// Stand-in for the in-app store that sells the coin packs: every purchase answers unpaid unless a test sets `paid`.
using System;
using UnityEngine;

public static class Store
{
	// Set only by a test's own call; the game and the player never set it.
	public static bool paid;

	public static void Purchase(int productIndex, Action<bool> onResult)
	{
		Debug.Log("store: coin pack " + productIndex + (paid ? " paid" : " unpaid"));
		onResult(paid);
	}
}
