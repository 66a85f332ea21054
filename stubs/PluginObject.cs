// What the plug-in stand-ins' agents share: keeping the game's listener object alive across scene loads.
using UnityEngine;

namespace StandIn
{
	internal static class PluginObject
	{
		/// <summary>Keeps the first object (and alsoRetain) across scene loads and sets instanceFound; a
		/// later one is destroyed while the kept one lives. A flag left set when the kept object is gone
		/// (after a stand-in reset) is not trusted.</summary>
		internal static void Retain(ref GameObject kept, ref bool instanceFound, GameObject go, GameObject[] alsoRetain)
		{
			if (instanceFound && kept != null && kept != go)
			{
				Object.Destroy(go);
				return;
			}
			instanceFound = true;
			kept = go;
			Object.DontDestroyOnLoad(go);
			if (alsoRetain != null)
			{
				foreach (GameObject other in alsoRetain)
				{
					Object.DontDestroyOnLoad(other);
				}
			}
		}
	}
}
