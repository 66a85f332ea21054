/*
 * One leaderboard entry, with an ordering that puts higher scores first.
 */
using UnityEngine;

public class tLeaderboardEntry : System.IComparable< tLeaderboardEntry > 
{
	public string m_id = null;
	public string m_name = null;
	public int m_score = 0;
	public Texture2D m_profilePic = null;
	public string m_pictureURL = null;
	
	public int CompareTo( tLeaderboardEntry other ) 
	{ 
		// Positive when other scores higher: 50 against 80 gives 30, so this entry sorts after it.
		return other.m_score - m_score; 
	}
}
