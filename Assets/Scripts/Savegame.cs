/*
 * Keeps save data as an in-memory list of ID/value items and stores it as one encrypted JSON
 * string in PlayerPrefs under "save". A separate cloud list is filled only by reading "c.save".
 * The wrapper in save offers typed setters that always write into the local list. Its getters read
 * the local list and, when asked, merge with the cloud list. Save has options, the board group
 * list, the board and the goal manager push their values through those setters before writing.
 * Load reads the items first, then lets the same objects pull their values, and finally
 * OnlineOptions.
 */
using System.Collections.Generic;
using Prime31;
using Norvitia;

public class Savegame
{
    public const char ENCRYPT_KEY = '!';
    /// <summary>
    /// PlayerPrefs key for the local items. LoadItems reads the cloud copy from "c." plus this key.
    /// </summary>
    public const string SAVE_KEY = "save";

    /// <summary>
    /// Its methods act on Globals.savegame rather than on this instance, so they only reach these
    /// lists when this object is the one stored there.
    /// </summary>
    public NorvitiaSave save;
    /// <summary>
    /// Local items. AddSavegameItem keeps their IDs unique.
    /// </summary>
    public List<SavegameItem> ListSaveItems = new List<SavegameItem>();
    /// <summary>
    /// Cloud items. They are filled only by LoadItems(true) and never written back by this class.
    /// </summary>
    public List<SavegameItem> ListCloudSaveItems = new List<SavegameItem>();

    public Savegame()
    {
        save = new NorvitiaSave();
    }

    /// <summary>
    /// The objects push their values into ListSaveItems first; SaveItems then stores the whole
    /// list. With saveBoard false, the current board's values are not refreshed and its previously
    /// stored items are written unchanged.
    /// </summary>
    public void Save(bool saveCloud = true, bool saveBoard = true)
    {
        Globals.options.Save();
        SceneMain.Instance.TheBoardGroupList.Save();
        if (saveBoard)
        {
            SceneMain.Instance.TheBoard.Save();
        }
        Globals.goalManager.Save();
        SaveItems(saveCloud);
    }

    /// <summary>
    /// Items must be loaded before the other Load calls, because those read from the item lists
    /// that LoadItems fills.
    /// </summary>
    public void Load(bool checkIcloud, bool loadBoard = true)
    {
        LoadItems(checkIcloud);
        Globals.options.Load(checkIcloud);
        SceneMain.Instance.TheBoardGroupList.Load(checkIcloud);
	    Globals.goalManager.Load(checkIcloud);
		OnlineOptions.Load();
    }

    public void LoadItems(bool checkCloud)
    {
        // Items are merged into the existing list: a repeated ID overwrites its value and all
        // other items stay. With checkCloud true, everything goes to the cloud list.
        string theString = kEncryption.Decrypt(UnityEngine.PlayerPrefs.GetString(checkCloud ? ("c." + SAVE_KEY) : SAVE_KEY), ENCRYPT_KEY);
        ParseJson(theString, checkCloud);
    }

    public string GetSaveAsString()
    {
		// Produces the same encrypted string that SaveItems stores, without touching PlayerPrefs.
		return kEncryption.Encrypt(Json.encode(ListSaveItems), ENCRYPT_KEY);
    }

    public void SaveItems(bool saveCloud)
    {
        // Only the local list is written. Unity's PlayerPrefs.SetString keeps the value in memory
        // until PlayerPrefs.Save runs or the application quits.
        UnityEngine.PlayerPrefs.SetString(SAVE_KEY, kEncryption.Encrypt(Json.encode(ListSaveItems), ENCRYPT_KEY));
    }

    /// <summary>
    /// Expects a JSON array of objects with "ID" and "Value" fields. A root that is not an array is
    /// ignored, an entry without "ID" gets an empty ID, and an entry without "Value" gets null.
    /// </summary>
    public void ParseJson(string theString, bool checkCloud)
    {
        if (string.IsNullOrEmpty(theString))
        {
            return;
        }
        List<object> listObjects = Json.decode(theString) as List<object>;
        if (listObjects != null)
        {
            foreach (object entry in listObjects)
            {
                Dictionary<string, object> dictSaveItem = entry as Dictionary<string, object>;
                string theID = string.Empty;
                object newValue = null;
                foreach (KeyValuePair<string, object> kvp in dictSaveItem)
                {
                    if (kvp.Key == "ID")
                    {
                        theID = kvp.Value as string;
                    }
                    if (kvp.Key == "Value")
                    {
                        newValue = kvp.Value;
                    }
                }
                // Adding through AddSavegameItem means a repeated ID in the text updates the
                // earlier item. The last occurrence wins, so
                // [{"ID":"a","Value":1},{"ID":"a","Value":2}] leaves a single "a" holding 2.
                SavegameItem newItem = new SavegameItem(theID, newValue);
                AddSavegameItem(newItem, checkCloud);
            }
        }
    }

    /// <summary>
    /// Works as an upsert. A null item is ignored, and an existing item keeps its object while only
    /// its Value is replaced.
    /// </summary>
    public void AddSavegameItem(SavegameItem newItem, bool checkCloud)
    {
        if (newItem == null)
        {
            return;
        }
        SavegameItem item = GetSavegameItem(newItem.ID, checkCloud);
        if (item != null)
        {
            item.Value = newItem.Value;
        }
        else if (checkCloud)
        {
            ListCloudSaveItems.Add(newItem);
        }
        else
        {
            ListSaveItems.Add(newItem);
        }
    }

    /// <summary>
    /// Linear search that returns the first item with an equal ID, or null when none matches.
    /// </summary>
    public SavegameItem GetSavegameItem(string key, bool checkCloud)
    {
        List<SavegameItem> list = (checkCloud) ? ListCloudSaveItems : ListSaveItems;
        for (int i = 0; i < list.Count; i++)
        {
            SavegameItem item = list[i];
            if (item.ID == key)
            {
                return item;
            }
        }
        return null;
    }

    public void DeleteSavegameItem(string key, bool checkCloud)
    {
        List<SavegameItem> list = (checkCloud) ? ListCloudSaveItems : ListSaveItems;
        for (int i = 0; i < list.Count; i++)
        {
            SavegameItem item = list[i];
            if (item.ID == key)
            {
                // The break is needed because the list has just been modified. Since
                // AddSavegameItem keeps IDs unique, one removal is enough.
                list.Remove(item);
                break;
            }
        }
    }

    /// <summary>
    /// Only the memory lists are emptied. The stored string in PlayerPrefs stays until SaveItems
    /// writes the now-empty list.
    /// </summary>
    public void ClearSavegameItems()
    {
        ListCloudSaveItems.Clear();
        ListSaveItems.Clear();
    }
}

public class SavegameItem
{
    public string ID;
    /// <summary>
    /// Held as object so that JSON encoding keeps the value's own type.
    /// </summary>
    public object Value;

    public SavegameItem(string theID, object theValue)
    {
        ID = theID;
        Value = theValue;
    }
}

/// <summary>
/// Typed wrapper over Globals.savegame's item lists. Composite values are stored as several entries
/// whose keys add suffixes to the given key.
/// </summary>
public class NorvitiaSave
{
    public const string CLOUD_PREFIX = "c.";
    public const int GAMESERVICES_CLOUD_KEY = 0;

    /// <summary>
    /// Always writes an int into the local list; nothing is written to the cloud list.
    /// </summary>
    public void SetInt(string key, int value, bool saveToiCloud = true)
    {
        Globals.savegame.AddSavegameItem(new SavegameItem(key, value), false);
    }

    public void SetFloat(string key, float value, bool saveToiCloud = true)
    {
        // Floats are stored as their ToString text, which GetFloat parses back through
        // Globals.TryParseFloat.
        Globals.savegame.AddSavegameItem(new SavegameItem(key, value.ToString()), false);
    }

    public void SetString(string key, string value, bool saveToiCloud = true)
    {
        Globals.savegame.AddSavegameItem(new SavegameItem(key, value), false);
    }

    /// <summary>
    /// For example, key "cam" produces the entries "cam_x", "cam_y" and "cam_z", which GetVector3
    /// reads back.
    /// </summary>
    public void SetVector3(string key, UnityEngine.Vector3 value)
    {
        SetFloat(key + "_x", value.x);
        SetFloat(key + "_y", value.y);
        SetFloat(key + "_z", value.z);
    }

    public void SetBool(string key, bool value, bool saveToiCloud = true)
    {
        Globals.savegame.AddSavegameItem(new SavegameItem(key, value), false);
    }

    public void SetQuaternion(string key, UnityEngine.Quaternion value)
    {
        SetFloat(key + "_x", value.x);
        SetFloat(key + "_y", value.y);
        SetFloat(key + "_z", value.z);
        SetFloat(key + "_w", value.w);
    }

    public void SetTransform(string key, UnityEngine.Transform trans)
    {
        // Nine float entries in total, such as "key_pos_x" or "key_ls_z".
        SetVector3(key + "_pos", trans.position);
        SetVector3(key + "_lp", trans.localPosition);
        SetVector3(key + "_ls", trans.localScale);
    }

    public void SetDateTime(string key, System.DateTime value)
    {
        // Seven int entries. GetDateTime checks only "_y" to decide whether a stored date exists.
        SetInt(key + "_d", value.Day);
        SetInt(key + "_mo", value.Month);
        SetInt(key + "_y", value.Year);
        SetInt(key + "_mil", value.Millisecond);
        SetInt(key + "_s", value.Second);
        SetInt(key + "_min", value.Minute);
        SetInt(key + "_h", value.Hour);
    }

    /// <summary>
    /// The getters accept several numeric types so that a value works whether it came from a setter
    /// or from decoded JSON. Casts truncate, so a stored 2.9 reads as 2. A value of any other type
    /// falls through to defaultValue.
    /// </summary>
    public int GetInt(string key, int defaultValue = 0, bool checkIcloud = false, bool onCheckUseHighest = true, bool alwaysReturniCloud = false)
    {
        if (checkIcloud)
        {
            // Reads the local value through the non-cloud path with the same default, so a missing
            // local entry competes as defaultValue.
            int localValue = GetInt(key, defaultValue);
            SavegameItem cloudItem = Globals.savegame.GetSavegameItem(key, true);
            if (cloudItem != null)
            {
                // A null or non-numeric cloud value becomes defaultValue and still takes part in
                // the comparison below.
                int cloudValue = defaultValue;
                if (cloudItem.Value != null)
                {
                    if (cloudItem.Value is System.Int64)
                    {
                        cloudValue = (int)(long)cloudItem.Value;
                    }
                    if (cloudItem.Value is System.Int32)
                    {
                        cloudValue = (int)cloudItem.Value;
                    }
                    if (cloudItem.Value is System.Double)
                    {
                        cloudValue = (int)(double)cloudItem.Value;
                    }
                    if (cloudItem.Value is System.Single)
                    {
                        cloudValue = (int)(float)cloudItem.Value;
                    }
                }
                // Otherwise, with local 3 and cloud 5, the result is 5 when the higher value wins
                // and 3 when the lower one wins. Without a cloud item, the local value is
                // returned.
                if (alwaysReturniCloud)
                {
                    return cloudValue;
                }
                if (onCheckUseHighest)
                {
                    return ((cloudValue > localValue) ? cloudValue : localValue);
                }
                return ((cloudValue < localValue) ? cloudValue : localValue);
            }
            return localValue;
        }
        SavegameItem item = Globals.savegame.GetSavegameItem(key, false);
        if (item != null && item.Value != null)
        {
            if (item.Value is System.Int64)
            {
                return (int)(long)item.Value;
            }
            if (item.Value is System.Int32)
            {
                return (int)item.Value;
            }
            if (item.Value is System.Double)
            {
                return (int)(double)item.Value;
            }
            if (item.Value is System.Single)
            {
                return (int)(float)item.Value;
            }
        }
        return defaultValue;
    }

    /// <summary>
    /// Works like GetInt, but also parses stored strings, which is how SetFloat stores values.
    /// </summary>
    public float GetFloat(string key, float defaultValue = 0f, bool checkIcloud = false, bool onCheckUseHighest = true)
    {
        if (checkIcloud)
        {
            float localValue = GetFloat(key, defaultValue);
            SavegameItem cloudItem = Globals.savegame.GetSavegameItem(key, true);
            if (cloudItem != null)
            {
                float cloudValue = defaultValue;
                if (cloudItem.Value != null)
                {
                    if (cloudItem.Value is string)
                    {
                        cloudValue = Globals.TryParseFloat((string)cloudItem.Value, cloudValue);
                    }
                    if (cloudItem.Value is System.Int64)
                    {
                        cloudValue = (long)cloudItem.Value;
                    }
                    if (cloudItem.Value is System.Int32)
                    {
                        cloudValue = (int)cloudItem.Value;
                    }
                    if (cloudItem.Value is System.Double)
                    {
                        cloudValue = (float)(double)cloudItem.Value;
                    }
                    if (cloudItem.Value is System.Single)
                    {
                        cloudValue = (float)cloudItem.Value;
                    }
                }
                if (onCheckUseHighest)
                {
                    return ((cloudValue > localValue) ? cloudValue : localValue);
                }
                return ((cloudValue < localValue) ? cloudValue : localValue);
            }
            return localValue;
        }
        SavegameItem item = Globals.savegame.GetSavegameItem(key, false);
        if (item != null && item.Value != null)
        {
            if (item.Value is string)
            {
                return Globals.TryParseFloat((string)item.Value, defaultValue);
            }
            if (item.Value is System.Int64)
            {
                return (long)item.Value;
            }
            if (item.Value is System.Int32)
            {
                return (int)item.Value;
            }
            if (item.Value is System.Double)
            {
                return (float)(double)item.Value;
            }
            if (item.Value is System.Single)
            {
                return (float)item.Value;
            }
        }
        return defaultValue;
    }

    public string GetString(string key, string defaultValue = "", bool checkIcloud = false, bool onCheckUseHighest = true)
    {
        if (checkIcloud)
        {
            string localValue = GetString(key, defaultValue);
            SavegameItem cloudItem = Globals.savegame.GetSavegameItem(key, true);
            if (cloudItem != null)
            {
                // The local value wins unless it is the empty string; for example, local "" and
                // cloud "de" give "de". Because a missing local entry yields defaultValue, a
                // non-empty default also hides the cloud value.
                string cloudValue = (string)((cloudItem.Value != null) ? cloudItem.Value : defaultValue);
                if (localValue == string.Empty)
                {
                    return cloudValue;
                }
                return localValue;
            }
            return localValue;
        }
        else
        {
            SavegameItem item = Globals.savegame.GetSavegameItem(key, false);
            if (item != null)
            {
                // A stored null is returned as null rather than as the default, and a non-null
                // value must be a string for the cast.
                return (string)item.Value;
            }
            else
            {
                return defaultValue;
            }
        }
    }

    public UnityEngine.Vector3 GetVector3(string key)
    {
        return new UnityEngine.Vector3(GetFloat(key + "_x"), GetFloat(key + "_y"), GetFloat(key + "_z"));
    }

    public bool GetBool(string key, bool defaultValue = false, bool checkIcloud = false, bool onCheckUseHighest = true)
    {
        if (checkIcloud)
        {
            bool localValue = GetBool(key, defaultValue);
            SavegameItem cloudItem = Globals.savegame.GetSavegameItem(key, true);
            if (cloudItem != null)
            {
                // When the higher value wins, the result is local OR cloud; otherwise it is local
                // AND cloud. A stored value must be a bool for the cast.
                bool cloudValue = (bool)((cloudItem.Value != null) ? cloudItem.Value : defaultValue);
                if (onCheckUseHighest)
                {
                    return ((cloudValue || localValue) ? true : false);
                }
                return ((!cloudValue || !localValue) ? false : true);
            }
            return localValue;
        }
        SavegameItem item = Globals.savegame.GetSavegameItem(key, false);
        if (item != null)
        {
            return (bool)item.Value;
        }
        return defaultValue;
    }

    public UnityEngine.Quaternion GetQuaternion(string key)
    {
        return new UnityEngine.Quaternion(GetFloat(key + "_x"), GetFloat(key + "_y"), GetFloat(key + "_z"), GetFloat(key + "_w"));
    }

    public UnityEngine.Transform GetTransform(string key, UnityEngine.Transform trans)
    {
        // localPosition is applied after position, so the restored placement follows the saved
        // localPosition relative to the current parent. The same transform is returned.
        trans.position = GetVector3(key + "_pos");
        trans.localPosition = GetVector3(key + "_lp");
        trans.localScale = GetVector3(key + "_ls");
        return trans;
    }

    public System.DateTime GetDateTime(string key)
    {
        if (!HasKey(key + "_y"))
        {
            // With no "_y" entry, the result is DateTime(0), the minimum DateTime value.
            return new System.DateTime(0);
        }
        return new System.DateTime(GetInt(key + "_y"), GetInt(key + "_mo"), GetInt(key + "_d"), GetInt(key + "_h"), GetInt(key + "_min"), GetInt(key + "_s"), GetInt(key + "_mil"));
    }

    public System.DateTime GetDateTime(string key, System.DateTime emptyValue)
    {
        if (!HasKey(key + "_y"))
        {
            return emptyValue;
        }
        return new System.DateTime(GetInt(key + "_y"), GetInt(key + "_mo"), GetInt(key + "_d"), GetInt(key + "_h"), GetInt(key + "_min"), GetInt(key + "_s"), GetInt(key + "_mil"));
    }

    /// <summary>
    /// The entry is removed from PlayerPrefs under the same name and from both lists. The "save"
    /// string only changes at the next SaveItems.
    /// </summary>
    public void DeleteKey(string key)
    {
        if (UnityEngine.PlayerPrefs.HasKey(key))
        {
            UnityEngine.PlayerPrefs.DeleteKey(key);
        }
        Globals.savegame.DeleteSavegameItem(key, true);
        Globals.savegame.DeleteSavegameItem(key, false);
    }

    private bool HasKey(string key)
    {
        // Looks only in the local list.
        return Globals.savegame.GetSavegameItem(key, false) != null;
    }

    private bool HasKeyiCloud(string key)
    {
        // Checks PlayerPrefs directly, not either item list.
        return UnityEngine.PlayerPrefs.HasKey(key);
    }
}
