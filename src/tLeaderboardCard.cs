/*
 * Fills a leaderboard row from the manager's entry at an index. It shows rank, picture, name and
 * score, and highlights the row and switches its fonts when the entry is the local player.
 */
using UnityEngine;

public class tLeaderboardCard : MonoBehaviour
{
	public GameObject m_background = null;
	public tWideText m_positionText = null;
	public GameObject m_profilePic = null;
	public tWideText m_nameText = null;
	public tWideText m_scoreText = null;

	public void Populate( int index )
	{
		tLeaderboardEntry entry = tLeaderboardManager.Get().GetEntry( index );

		bool bIsPlayer = ( entry.m_id == tPlayer.Get().GetSocialID() );

		m_background.SetActive( bIsPlayer );
		// Ranks are one-based: index 0 shows "1.".
		m_positionText.SetString( ( index + 1 ).ToString() + "." );
		m_profilePic.renderer.material.mainTexture = entry.m_profilePic;
		m_nameText.SetString( entry.m_name );
		m_scoreText.SetString( entry.m_score.ToString() );

		// Picks font material 1 for the player's row and 0 for others, so tLeaderboardDialog must
		// provide at least two.
		int type = ( bIsPlayer == true ) ? 1 : 0;
		m_positionText.renderer.material = tLeaderboardDialog.Get().m_fontMaterials[ type ];
		m_nameText.renderer.material = tLeaderboardDialog.Get().m_fontMaterials[ type ];
		m_scoreText.renderer.material = tLeaderboardDialog.Get().m_fontMaterials[ type ];
	}
}
