/*
 * Holds the rank, name and distance labels of one leaderboard row.
 */
using UnityEngine;

public class MenuLeaderboardsScore : MonoBehaviour {

	public UILabel rank;
	public UILabel userName;
	public UILabel distance;
}
