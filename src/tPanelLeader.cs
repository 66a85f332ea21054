/*
 * Settings panel holding a provider icon object and an array of provider materials.
 */
using UnityEngine;
using UnityEngine.UI;

public class tPanelLeader : tSettingsPanel
{
	public GameObject m_providerIcon;
	public Material[] m_providerMaterials;
	
	public void Populate()
	{
	}
}
