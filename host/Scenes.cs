// The game's scenes, built as code: the objects, their components and the inspector values the scripts
// read. NOT DONE YET: the start issue (#3) adds them.
namespace Host
{
	public static class Scenes
	{
		public static void Register()
		{
		}
	}
}
