// Stand-in for 2D Toolkit's tk2dUIItem.
using System;
using UnityEngine;

/// <summary>
/// SimulateClick raises the down, click and release events in that order.
/// </summary>
public class tk2dUIItem : MonoBehaviour
{
    public Transform[] editorExtraBounds = new Transform[0];
    public Transform[] editorIgnoreBounds = new Transform[0];

    public event Action<tk2dUIItem> OnDownUIItem;
    public event Action<tk2dUIItem> OnClickUIItem;
    public event Action<tk2dUIItem> OnReleaseUIItem;

    public void SimulateClick()
    {
        OnDownUIItem?.Invoke(this);
        OnClickUIItem?.Invoke(this);
        OnReleaseUIItem?.Invoke(this);
    }
}
