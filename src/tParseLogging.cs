/*
 * Appends each message as a line to one growing report, kept on a single lazily created Parse
 * object that is re-saved on every call.
 */
using UnityEngine;
using Parse;

// Add reports to a parse database.
public class tParseLogging
{
	private static ParseObject	s_parseObject;
	private static string		s_report = "";

	public static void 	Log(string message) 
	{
		if (s_parseObject == null)
		{
			s_parseObject = new ParseObject("Error");
			s_report = "";
		}
		string		nl = "\n";
		s_report			+= message + nl;
		s_parseObject["report"]	= s_report;
 		s_parseObject.SaveAsync();
	}
}
