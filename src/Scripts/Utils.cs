/*
 * Quits the application, and picks an array element uniformly at random; an empty array throws.
 */
using UnityEngine;

public static class Utils {

	public static void ExitApplication() {
		Application.Quit();
	}

	public static T Random<T>(this T[] array) {
		return array[UnityEngine.Random.Range(0, array.Length)];
	}
}
