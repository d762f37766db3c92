// Stand-in for NGUI: the widgets, panel, tools and localization that the launcher's scripts use.
// Nothing is drawn; the fields hold what NGUI would show.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class UILabel : MonoBehaviour
{
    public string text;
    public Font trueTypeFont;
}

public class UITexture : MonoBehaviour
{
    public Texture mainTexture;
    public float alpha = 1f;
    public int width;
    public Rect uvRect;
}

public class UIPanel : MonoBehaviour
{
    public Camera anchorCamera;
    /// <summary>
    /// The clip region's centre (x, y) and size (z, w) in the panel's space.
    /// </summary>
    public Vector4 finalClipRegion;
}

public static class NGUITools
{
    public static T FindInParents<T>(GameObject go) where T : Component
    {
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            T found = t.GetComponent<T>();
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }
}

/// <summary>
/// Texts from a CSV whose first row is KEY and then one column a language.
/// </summary>
public static class Localization
{
    private static List<string> s_Languages = new List<string>();
    private static Dictionary<string, List<string>> s_Texts = new Dictionary<string, List<string>>();
    public static string language;

    public static bool LoadCSV(TextAsset asset)
    {
        string[] lines = asset.text.Replace("\r", "").Split('\n');
        s_Languages = ReadCSVLine(lines[0]);
        s_Languages.RemoveAt(0);
        s_Texts.Clear();
        for (int i = 1; i < lines.Length; i++)
        {
            List<string> fields = ReadCSVLine(lines[i]);
            if (fields.Count > 1)
            {
                s_Texts[fields[0]] = fields.GetRange(1, fields.Count - 1);
            }
        }
        return s_Languages.Count > 0;
    }

    /// <summary>
    /// The text in the current language, else the key itself.
    /// </summary>
    public static string Get(string key)
    {
        List<string> texts;
        int index = s_Languages.IndexOf(language);
        if (index >= 0 && s_Texts.TryGetValue(key, out texts) && index < texts.Count)
        {
            return texts[index];
        }
        return key;
    }

    private static List<string> ReadCSVLine(string line)
    {
        List<string> fields = new List<string>();
        StringBuilder field = new StringBuilder();
        bool quoted = false;
        for (int i = 0; i < line.Length; i++)
        {
            char c = line[i];
            if (c == '"' && quoted && i + 1 < line.Length && line[i + 1] == '"')
            {
                field.Append('"');
                i++;
            }
            else if (c == '"')
            {
                quoted = !quoted;
            }
            else if (c == ',' && !quoted)
            {
                fields.Add(field.ToString());
                field.Length = 0;
            }
            else
            {
                field.Append(c);
            }
        }
        fields.Add(field.ToString());
        return fields;
    }
}
