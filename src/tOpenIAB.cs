/*
 * A singleton holder whose only member is the static Get accessor.
 */
using UnityEngine;

public class tOpenIAB : MonoBehaviour
{
	private string SKU = string.Empty;
	
	private static tOpenIAB s_instance = null;

	public static tOpenIAB Get()
	{
		return s_instance;
	}
}
