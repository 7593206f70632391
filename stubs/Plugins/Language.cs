// Stand-in for the localisation plug-in: a small real replacement that reads the app's strings,
// one plain file per language (KEY=text lines) in Languages/ beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

public static class Language
{
	static Dictionary<string, string> strings;

	public static void SwitchLanguage(string abbrev) =>
		strings = File.ReadLines(Path.Combine(AppContext.BaseDirectory, "Languages", abbrev + ".txt"))
			.Select(line => line.Split('=', 2)).Where(pair => pair.Length == 2)
			.ToDictionary(pair => pair[0].Trim(), pair => pair[1].Trim());

	/// <summary>The current language's string for the key; EN until a language is chosen.</summary>
	public static string Get(string key)
	{
		if (strings == null)
			SwitchLanguage("EN");
		return strings.TryGetValue(key, out var text) ? text : key;
	}
}
