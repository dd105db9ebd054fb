/*
 * Keeps a static table of asset bundle names with their version numbers and looks entries up by
 * name. A lookup with no matching entry returns a new item with an empty name and version 1
 * instead of null.
 */
using UnityEngine;

public class AssetBundleVersions
{
    public const int VERSION = 1;

    public static AssetBundleVersionsItem[] ListItems = new AssetBundleVersionsItem[] { };

    /* API to retrieve version number for a given assetbundle name */
    public static AssetBundleVersionsItem GetItem(string theName)
    {
        // Entries are checked in array order, so if a name appears twice the earlier entry wins.
        for (int i = 0; i < ListItems.Length; i++)
        {
            if (ListItems[i] != null && ListItems[i].Name.CompareTo(theName) == 0)
                return ListItems[i];
        }
        return new AssetBundleVersionsItem(string.Empty, 1);
    }
}

public class AssetBundleVersionsItem
{
    public string Name = string.Empty;
    public int Version = 1;

    public AssetBundleVersionsItem(string theName, int theVersion)
    {
        this.Name = theName;
        this.Version = theVersion;
    }
}
