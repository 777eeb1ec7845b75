using UnityEngine;

public static class UniversalFunc {

	// Degrees from +x, anticlockwise.
	public static float vector2ToAngle(Vector2 v) {
		return Mathf.Atan2 (v.y, v.x) * Mathf.Rad2Deg;
	}

	public static Quaternion vector2toQuaternion(Vector2 v, float offset) {
		return Quaternion.Euler (0, 0, vector2ToAngle (v) + offset);
	}

	// angle - center, wrapped into [-180, 180).
	public static float offsetOfAngle(float angle, float center) {
		float d = (angle - center + 180) % 360;
		if (d < 0)
			d += 360;
		return d - 180;
	}

	public static bool isExist(string s, string[] list) {
		return list != null && System.Array.IndexOf (list, s) >= 0;
	}
}
