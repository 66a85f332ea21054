using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The coin dialog: a panel for each SKU the server config shows on the menu; buying one goes through
/// tIAPManager. Opening and closing are told to tGlobals (closing is an ad trigger). Back closes it.
/// </summary>
public class tIAPDialog : MonoBehaviour
{
	public tIAPPanel	m_panelPrefab;
	public GameObject	m_panelRoot;
	public float		m_panelSpacing = 2.4f;
	public GameObject	m_restoreButton;
	public GameObject	m_noSkusText;

	private List<tIAPPanel>	m_panels = new List<tIAPPanel>();

	private static tIAPDialog s_instance = null;

	public static tIAPDialog Get()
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
		ClearPanels();

		int num = tIAPManager.Get().GetNumDisplaySkus();
		for (int i = 0; i < num; ++i)
		{
			tIAPPanel panel = (tIAPPanel)Instantiate(m_panelPrefab);
			panel.transform.parent = m_panelRoot.transform;
			panel.transform.localPosition = new Vector3(0.0f, -i * m_panelSpacing, 0.0f);
			panel.Setup(tIAPManager.Get().GetDisplaySkuIndex(i));
			m_panels.Add(panel);
		}
		m_noSkusText.SetActive(num == 0);
		m_restoreButton.SetActive(tIAPManager.s_bEnableRestoreButton);

		tGlobals.Get().IAPOpened();
	}

	public void Close()
	{
		ClearPanels();
		gameObject.SetActive(false);
		tGlobals.Get().IAPClosed();
	}

	void ClearPanels()
	{
		for (int i = 0; i < m_panels.Count; ++i)
		{
			Destroy(m_panels[i].gameObject);
		}
		m_panels.Clear();
	}

	void Update()
	{
		// The back press is taken here, so the screen behind does not act on it too.
		if (tStoreCommonScene.Get().BackButtonPressed())
		{
			tStoreCommonScene.Get().BackButtonPressed(false);
			Close();
		}
	}

	void OnBuyButtonClicked(tButton button)
	{
		tStoreSound.Get().PlaySFX(tStoreSound.eSfx.Select);
		tIAPManager.Get().PurchaseItem(tIAPManager.Get().GetSku(button.m_ID).m_skuID);
		Close();
	}

	void OnButtonRestoreClicked(tButton button)
	{
		tStoreSound.Get().PlaySFX(tStoreSound.eSfx.Select);
		tIAPManager.Get().RestorePurchases();
		Close();
	}

	void OnButtonCloseClicked(tButton button)
	{
		tStoreSound.Get().PlaySFX(tStoreSound.eSfx.Select);
		Close();
	}
}
