// Stand-in for the AdColony plug-in's video zone type: the game only names the type (ADCVideoZone
// keeps one), so it holds just the default value.
public enum ADCVideoZoneType
{
	None
}
