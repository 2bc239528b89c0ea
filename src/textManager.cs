/*
 * Reads single lines of English menu and credits text from files under StreamingAssets/text,
 * turning each literal backslash-n into a line break.
 */
using System.IO;
using UnityEngine;

public static class textManager
{
    private static readonly string lang = "eng";
    private static readonly string menuText = Application.dataPath + "/StreamingAssets/text/menu_" + lang;
    private static readonly string creditsText = Application.dataPath + "/StreamingAssets/text/credits_" + lang;
    private static readonly string DLCcreditsText = Application.dataPath + "/StreamingAssets/text/DLC_credits_" + lang;

    public static string getMenuLine(int line)
    {
        using (var reader = new StreamReader(menuText))
        {
            for (var i = 1; i < line; i++) reader.ReadLine();
            // Past the end of the file ReadLine gives null and Replace throws.
            return reader.ReadLine().Replace("\\n", "\n");
        }
    }

    public static string getCreditsLine(int line)
    {
        using (var reader = new StreamReader(creditsText))
        {
            for (var i = 1; i < line; i++) reader.ReadLine();
            return reader.ReadLine().Replace("\\n", "\n");
        }
    }

    public static string getDLCCreditsLine(int line)
    {
        using (var reader = new StreamReader(DLCcreditsText))
        {
            for (var i = 1; i < line; i++) reader.ReadLine();
            return reader.ReadLine().Replace("\\n", "\n");
        }
    }
}
