/*
 * Static helpers shared across the game: a flat XML record reader, Unity random wrappers, lookups
 * by name or tag over a whole hierarchy including inactive objects, string checks and bracket
 * parsing, time and number formatting, color conversion, list shuffling, and platform handling for
 * the quit dialog, the store page and a writable base folder. The helpers are independent of each
 * other except that HEX2COLOR builds on INT2COLOR and show_quitdialog calls quit when the player
 * confirms. The only state kept between calls is android_dialog and the cached data_path.
 */
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;
using WPG;

public static class CGameUtility
{
    public delegate void Func();
    /// <summary>
    /// Callback type for read_from_xml; it receives one record's child element names mapped to
    /// their text.
    /// </summary>
    public delegate void FuncReadData(Dictionary<string, string> dic);
    /// <summary>
    /// The quit dialog while it is open on Android; show_quitdialog sets it and the dialog's
    /// completion handler resets it to null.
    /// </summary>
    public static AndroidDialog android_dialog = null;

    public static string ZERO_STR = "0";
    public static readonly Color activate_color = Color.white;
    /// <summary>
    /// Gray at 140 of 255 per channel, paired with the white activate_color.
    /// </summary>
    public static readonly Color deactivate_color = new Color(140f / 255f, 140f / 255f, 140f / 255f);

            
    /// <summary>
    /// Walks the XML once. The root element and each Data element are stepped over, every other
    /// element is read whole into dic under its name, and the end tag of a Data element hands dic
    /// to fn. For a root R holding a Data element with children a=1 and b=2, fn gets {a: 1, b: 2}.
    /// The same dictionary is cleared after fn returns, so a callback that keeps the data must copy
    /// it. A repeated child name inside one record makes Add throw.
    /// </summary>
    public static void read_from_xml(string text, string root_node, FuncReadData fn)
    {
        XmlReader reader = XmlReader.Create(new StringReader(text));

        Dictionary<string, string> dic = new Dictionary<string, string>();
        while (!reader.EOF)
        {
            // Only end tags of Data or the root reach here, because ReadElementContentAsString
            // consumes a child's own end tag.
            if (reader.NodeType == XmlNodeType.EndElement)
            {
                if (reader.Name == "Data")
                { 
                    fn(dic);
                    dic.Clear();
                }
                reader.Read();
            }
            else if (reader.Name == "Data" || reader.Name == root_node)
            {
                reader.Read();
            }
            else
            {
                // Text, whitespace, declarations and the reader's initial None state are skipped
                // one node at a time.
                if(reader.NodeType != XmlNodeType.Element)
                {
                    reader.Read();
                }
                else
                {
                    // ReadElementContentAsString moves the reader past the element, so no extra
                    // Read is needed; an element with child elements makes it throw.
                    dic.Add(reader.Name, reader.ReadElementContentAsString());
                }
            }
        }
    }

    /// <summary>
    /// Unity's float Range includes both ends, so this yields a value from 1 up to 101.
    /// </summary>
    public static float get_random()
    {
        return Random.Range(1f, 101f);
    }

    /// <summary>
    /// Unity's int Range excludes max, so the result runs from min to max - 1; for example (0, 3)
    /// gives 0, 1 or 2, and equal bounds return min.
    /// </summary>
    public static byte get_random(byte min, byte max)
    {
        return (byte)Random.Range((int)min, (int)max);
    }

    public static float get_random(float min, float max)
    {
        return Random.Range(min, max);
    }

    /// <summary>
    /// Excludes max, like the byte overload.
    /// </summary>
    public static int get_random(int min, int max)
    {
        return Random.Range(min, max);
    }

    /// <summary>
    /// Searches the parent itself and all its descendants, inactive ones included, and returns the
    /// first name match in depth-first order, or null.
    /// </summary>
    public static GameObject find_about_all_children(GameObject parent, string obj_name)
    {
        Transform[] transfroms = parent.GetComponentsInChildren<Transform>(true);
        foreach(Transform transfrom in transfroms)
        {
            if (transfrom.name == obj_name)
            {
                return transfrom.gameObject;
            }
        }
        return null;
    }

    /// <summary>
    /// Same search as find_about_all_children, but it collects every match and returns an empty
    /// list when there are none.
    /// </summary>
    public static List<GameObject> find_objects_about_all_children(GameObject parent, string obj_name)
    {
        List <GameObject> list = new List<GameObject>();
        Transform[] transfroms = parent.GetComponentsInChildren<Transform>(true);
        foreach (Transform transfrom in transfroms)
        {
            if (transfrom.name == obj_name)
            {
                list.Add(transfrom.gameObject);
            }
        }
        return list;
    }

    /// <summary>
    /// Only direct children count; the parent-check lines below skip the parent itself and any
    /// deeper descendants.
    /// </summary>
    public static GameObject find_in(GameObject parent, string obj_name)
    {
        Transform[] transfroms = parent.GetComponentsInChildren<Transform>(true);
        foreach (Transform transfrom in transfroms)
        {
            if (transfrom.parent == null) continue;
            if (transfrom.parent != parent.transform) continue;
            if (transfrom.name == obj_name)
            {
                return transfrom.gameObject;
            }
        }
        return null;
    }

    /// <summary>
    /// Like find_about_all_children, but it matches the tag, and the parent itself is tested first.
    /// </summary>
    public static GameObject find_in_by_tag(GameObject parent, string tag_name)
    {
        Transform[] transfroms = parent.GetComponentsInChildren<Transform>(true);
        foreach (Transform transfrom in transfroms)
        {
            if (transfrom.tag  == tag_name)
            {
                return transfrom.gameObject;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns false for an empty or whitespace-only id, or for one containing any character from
    /// check_special_string's set. A null id throws.
    /// </summary>
    public static bool validate_id(string id)
    {
        if (0 >= id.Trim().Length) return false;
        if (check_special_string(id)) return false;
        
        return true;
    }

    public static bool check_special_string(string txt)
    {
        // A single character class: one occurrence of any listed punctuation character anywhere in
        // txt counts as a match.
        string pattern = @"[~!@\#$%^&*\()\=+|\\/:;?""<>']";

        System.Text.RegularExpressions.Regex rex = new System.Text.RegularExpressions.Regex(pattern);
        return rex.IsMatch(txt);
    }

    /// <summary>
    /// Drops the first and last characters and splits on ':', so "[a:b]" gives {"a", "b"}. Input
    /// shorter than two characters throws.
    /// </summary>
    public static string[] parse_colon(string data)
    {
        return data.Substring(1, data.Length - 2).Split(':');
    }

    public static string[] parse_brackets(string data)
    {
        string path = data + " => ";

        // Strips the outer brackets and turns each "][" into a comma, so "[1][2,3]" becomes
        // "1,2,3" and splits into {"1", "2", "3"}.
        data = data.Substring(1, data.Length - 2);
        data = System.Text.RegularExpressions.Regex.Replace(data, "\\]\\[", ",");
        string[] result = data.Split(',');
        for(int n = 0; n < result.Length; ++n)
        {
            path += result[n] + ",";
        }
        return result;
    }

    public static string convert_to_comma(long source)
    {
        // The n0 format groups digits with the current culture's separator and shows no decimals;
        // for example 1234567 gives 1,234,567 under an English culture.
        return string.Format("{0:n0}", source);
    }

    /// <summary>
    /// Truncates to whole seconds and formats h:m:s with two-digit fields, so 3725.9 gives
    /// 01:02:05. Hours above 99 take more digits.
    /// </summary>
    public static string convert_to_time(double total_sec)
    {
        total_sec = (long)total_sec;
        double r = total_sec % 3600;

        string h = ((int)(total_sec / 3600)).ToString("00");
        string m = ((int)(r / 60)).ToString("00");
        string s = (r % 60).ToString("00");
        return string.Format("{0}:{1}:{2}", h, m, s);
    }

    /// <summary>
    /// Same as convert_to_time but without hours, so 3725 gives 02:05; the two-digit padding comes
    /// from ToString("00").
    /// </summary>
    public static string convert_to_min_time(double total_sec)
    {
        total_sec = (long)total_sec;
        double r = total_sec % 3600;

        string m = ((int)(r / 60)).ToString("00");
        string s = (r % 60).ToString("00");
        return string.Format("{0}:{1:D2}", m, s);
    }

    /// <summary>
    /// Minutes are neither wrapped nor padded: 125.7 gives 2:05, and 3725 gives 62:05.
    /// </summary>
    public static string seconds_to_min_sec_time(float total_sec)
    {
        string m = ((int)(total_sec / 60.0f)).ToString();
        string s = ((int)(total_sec % 60.0f)).ToString("00");
        return string.Format("{0}:{1:D2}", m, s);
    }

    /// <summary>
    /// Reads the low three bytes as 0xRRGGBB with full alpha and ignores the top byte; for example
    /// 0xFF8000 gives (1, 0.502, 0).
    /// </summary>
    public static Color INT2COLOR(uint value)
    {
        byte r = ((byte)((value >> 0x10) & 0xff));
        byte g = ((byte)((value >> 0x08) & 0xff));
        byte b = ((byte)((value >> 0x00) & 0xff));
        return new Color(r / 255.0f, g / 255.0f, b / 255.0f);
    }

    /// <summary>
    /// Parses bare hex digits such as FF8000; a # or 0x prefix makes uint.Parse throw.
    /// </summary>
    public static Color HEX2COLOR(string hexcolor)
    {
        return INT2COLOR(uint.Parse(hexcolor, System.Globalization.NumberStyles.AllowHexSpecifier));
    }

    public static Color BYTE2COLOR(byte r, byte g, byte b)
    {
        return new Color(r / 255.0f, g / 255.0f, b / 255.0f);
    }

    /// <summary>
    /// Whole weeks by integer division: days 0 to 6 give 0, and 13 gives 1.
    /// </summary>
    public static short day_to_week(short day)
    {
        return (short)(day / 7);
    }

    /// <summary>
    /// Opens the app's store page in the external handler through Application.OpenURL.
    /// </summary>
    public static void goto_market()
    {
        string url = "http://market.android.com/details?id=" + "com.example.hoppinggoat";
        Application.OpenURL(url);
    }

    /// <summary>
    /// On Android, freezes game time by setting timeScale to 0 and opens a localized yes/no exit
    /// dialog. In the Windows editor it only logs, and on other platforms it does nothing.
    /// </summary>
    public static void show_quitdialog()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            Time.timeScale = 0;
            android_dialog = AndroidDialog.Create(Localization.Get("exit_popup_title"), Localization.Get("exit_popup_message"), Localization.Get("exit_popup_yes"), Localization.Get("exit_popup_no"));
            // YES quits, NO restores timeScale and calls SoundCheck, and any other result only
            // restores timeScale. In every case android_dialog is cleared afterwards.
            android_dialog.ActionComplete += (result) => 
            {
            switch (result)
            {
                case AndroidDialogResult.YES:
                    quit();
                    break;
                case AndroidDialogResult.NO:
                    Time.timeScale = 1;
                    CSingletonMonobehaviour<CGameManager>.Instance.SoundCheck();
                    break;
                default:
                    Time.timeScale = 1;
                    break;
            }
            android_dialog = null;
            Debug.Log("android_dialog is null");
            };
        }//if (Application.platform == RuntimePlatform.Android)
        else if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            Debug.Log("Quit application.");
        }
    }

    public static void quit()
    {
        // Disposes the ProcessThread objects of the current process before asking Unity to quit.
        System.Diagnostics.ProcessThreadCollection ptc = System.Diagnostics.Process.GetCurrentProcess().Threads;
        foreach (System.Diagnostics.ProcessThread pt in ptc) pt.Dispose();
        Application.Quit();
    }

    /// <summary>
    /// Silently ignores a null obj. Each call adds a new UIButtonMessage, so repeated calls on one
    /// object stack several of them.
    /// </summary>
    public static void add_button_event(GameObject obj, GameObject target, string function_name)
    {
        if (null == obj) return;

        var comp = obj.AddComponent<UIButtonMessage>();
        comp.target = target;
        comp.functionName =function_name;
    }

    /// <summary>
    /// Equal bounds give one number, so (3, 3) gives 3; otherwise the result is a tilde range such
    /// as 2~5.
    /// </summary>
    public static string make_min_max_string(short min, short max)
    {
        string result;
        if (min == max)
        {
            result = min.ToString();
        }
        else
        {
            result = string.Format("{0}~{1}", min, max);
        }
        return result;
    }


    /// <summary>
    /// Fisher–Yates shuffle in place: each pass swaps the last unshuffled slot with a random slot
    /// at or before it. Because Range excludes its max, count + 1 lets index equal count. Lists of
    /// zero or one item are left unchanged.
    /// </summary>
    public static void Shuffle<T>(IList<T> list)
    {
        var count = list.Count;
        while (count > 1)
        {
            --count;
            var index = Random.Range(0, count + 1);
            var value = list[index];
            list[index] = list[count];
            list[count] = value;
        }
    }

    public static string remove_unicode_prefix(string text)
    {
        // Drops the first character; an empty string throws.
        return text.Substring(1, text.Length - 1);
    }

    /// <summary>
    /// Local-clock ticks in 100-nanosecond units, so the value shifts with time-zone or clock
    /// changes.
    /// </summary>
    public static long get_current_ticks()
    {
        System.DateTime now = System.DateTime.Now;
        return now.Ticks;
    }

    static string data_path = string.Empty;
    /// <summary>
    /// Computed on the first call and cached in data_path. Android uses persistentDataPath, iPhone
    /// drops the last five characters of dataPath, and other platforms use the folder that contains
    /// dataPath.
    /// </summary>
    public static string GetDocumentsPath()
    {
        
        if(data_path.Length <= 0)
        {
            string path = Application.dataPath;
            if (Application.platform == RuntimePlatform.Android)
            {
                path = Application.persistentDataPath;
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                path = path.Substring(0, path.Length - 5);
            }
            else
            {
                path = path.Substring(0, path.LastIndexOf("/"));
            }
            data_path = path;
        }
        return data_path;
    }
    
}
