// Stands in for the Parse SDK's ParseFile; the Parse stand-in keeps its data in a local folder
// (StandIn.Settings.ParseDataPath). A row names a file stored beside the class files,
// {"__type":"File","name":"x.zip"}, and Url points at it there.
using System;
using System.IO;

namespace Parse
{
	public class ParseFile
	{
		internal ParseFile(string name)
		{
			Name = name ?? string.Empty;
		}

		/// <summary>The file's name inside the data folder.</summary>
		internal string Name { get; }

		/// <summary>A file:// address of the file in the data folder as it is set now.</summary>
		public Uri Url
		{
			get { return new Uri(Path.GetFullPath(Path.Combine(ParseStore.Folder, Name))); }
		}
	}
}
