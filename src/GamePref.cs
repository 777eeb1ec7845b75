using UnityEngine;

public static class GamePref {

	public static int getCoin() { return get ("coin"); }
	public static void addCoin(int n) { add ("coin", n); }

	public static int getScore() { return get ("score"); }
	public static void updateScore(int score) {
		if (score > getScore ())
			set ("score", score);
	}

	public static int getShield() { return get ("shield"); }
	public static void addShield(int n) { add ("shield", n); }

	public static int getHealth() { return get ("health"); }
	public static void addHealth(int n) { add ("health", n); }

	public static int getFreeze() { return get ("freeze"); }
	public static void addFreeze(int n) { add ("freeze", n); }

	public static int getSA() { return get ("sa"); }
	public static void addSA(int n) { add ("sa", n); }

	static int get(string key) {
		return PlayerPrefs.GetInt (key, 0);
	}

	static void add(string key, int n) {
		set (key, get (key) + n);
	}

	static void set(string key, int value) {
		PlayerPrefs.SetInt (key, value);
		PlayerPrefs.Save ();
	}
}
