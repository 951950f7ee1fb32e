// Stand-in for the localization plug-in: Language.Get returns the string loaded for a key from Resources/Localization (key=value lines), and the key itself when no entry is loaded (the tree ships no language file).
using System.Collections.Generic;
using UnityEngine;

public enum LanguageCode { EN }

public static class Language
{
    static Dictionary<string, string> table;

    public static string Get(string key)
    {
        if (table == null) table = Load();
        return key != null && table.TryGetValue(key, out string value) ? value : key;
    }

    static Dictionary<string, string> Load()
    {
        var entries = new Dictionary<string, string>();
        TextAsset file = Resources.Load<TextAsset>("Localization");
        foreach (string line in (file == null ? "" : file.text).Split('\n'))
        {
            int eq = line.IndexOf('=');
            if (eq > 0 && !line.StartsWith("#")) entries[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).TrimEnd('\r');
        }
        return entries;
    }
}
