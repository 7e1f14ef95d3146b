using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's static data: tables read once from Resources/Data (tab-separated, a header row of field
/// names) and the string table (key, text).
/// </summary>
public static class BData
{
    static Dictionary<string, string> dictStrings;

    public static string GetStrings(string key)
    {
        if (dictStrings == null)
        {
            dictStrings = new Dictionary<string, string>();
            string[] lines = Resources.Load<TextAsset>("Data/Strings").text.Replace("\r", "").Split('\n');
            for (int i = 1; i < lines.Length; i++)
            {
                int nTab = lines[i].IndexOf('\t');
                if (nTab > 0)
                    dictStrings[lines[i].Substring(0, nTab)] = lines[i].Substring(nTab + 1).Replace("\\n", "\n");
            }
        }
        return dictStrings[key];
    }
}
