using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The game's own leaderboard: a card for each entry of tLeaderboardManager, the player's own card
/// in the second font material. The cards are made again whenever the entries change.
/// </summary>
public class tLeaderboardDialog : MonoBehaviour
{
	public Material[]			m_fontMaterials;
	public tLeaderboardCard		m_cardPrefab;
	public GameObject			m_cardRoot;
	public float				m_cardSpacing = 1.4f;

	private List<tLeaderboardCard>	m_cards = new List<tLeaderboardCard>();

	private static tLeaderboardDialog s_instance = null;

	public static tLeaderboardDialog Get()
	{
		return s_instance;
	}

	void Awake()
	{
		s_instance = this;
		gameObject.SetActive(false);
	}

	public void Open()
	{
		gameObject.SetActive(true);
		tLeaderboardManager.Get().Open();
		tLeaderboardManager.Get().HasChanged(true);
	}

	public void Close()
	{
		tLeaderboardManager.Get().Close();
		gameObject.SetActive(false);
	}

	void Update()
	{
		if (tLeaderboardManager.Get().HasChanged())
		{
			tLeaderboardManager.Get().HasChanged(false);
			for (int i = 0; i < m_cards.Count; ++i)
			{
				Destroy(m_cards[i].gameObject);
			}
			m_cards.Clear();
			for (int i = 0; i < tLeaderboardManager.Get().GetNumEntries(); ++i)
			{
				tLeaderboardCard card = (tLeaderboardCard)Instantiate(m_cardPrefab);
				card.transform.parent = m_cardRoot.transform;
				card.transform.localPosition = new Vector3(0.0f, -i * m_cardSpacing, 0.0f);
				card.Populate(i);
				m_cards.Add(card);
			}
		}

		// The back press is taken here, so the screen behind does not act on it too.
		if (tStoreCommonScene.Get().BackButtonPressed())
		{
			tStoreCommonScene.Get().BackButtonPressed(false);
			Close();
		}
	}

	void OnButtonCloseClicked(tButton button)
	{
		tStoreSound.Get().PlaySFX(tStoreSound.eSfx.Select);
		Close();
	}
}
