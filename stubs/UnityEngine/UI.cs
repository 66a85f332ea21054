// Stand-in for the UnityEngine.UI namespace: the game imports it and uses nothing from it.
namespace UnityEngine.UI
{
	internal static class Unused
	{
	}
}
