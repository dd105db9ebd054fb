// Stand-in for 2D Toolkit's tk2dUIToggleControl, tk2dUIMask and tk2dUIAudioManager.
using UnityEngine;

public class tk2dUIToggleControl : MonoBehaviour
{
    public bool IsOn { get; set; }

    // A click on the checkbox's tk2dUIItem (on the same object) turns it over.
    void OnEnable()
    {
        tk2dUIItem item = GetComponent<tk2dUIItem>();
        if (item != null)
        {
            item.OnClickUIItem += Toggle;
        }
    }

    void OnDisable()
    {
        tk2dUIItem item = GetComponent<tk2dUIItem>();
        if (item != null)
        {
            item.OnClickUIItem -= Toggle;
        }
    }

    void Toggle(tk2dUIItem item)
    {
        // No toggle event is raised here, unlike 2D Toolkit's OnToggle.
        IsOn = !IsOn;
    }
}

public class tk2dUIMask : MonoBehaviour
{
    public Vector2 size;

    /// <summary>
    /// Empty in this stub, so no mask is built from size, unlike 2D Toolkit.
    /// </summary>
    public void Build()
    {
    }
}

public class tk2dUIAudioManager : MonoBehaviour
{
    static tk2dUIAudioManager instance;
    AudioSource source;

    public static tk2dUIAudioManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = (tk2dUIAudioManager)FindObjectOfType(typeof(tk2dUIAudioManager));
            }
            if (instance == null)
            {
                instance = new GameObject("tk2dUIAudioManager").AddComponent<tk2dUIAudioManager>();
            }
            return instance;
        }
    }

    public AudioSource audioSrc
    {
        get
        {
            if (source == null)
            {
                source = GetComponent<AudioSource>();
            }
            if (source == null)
            {
                source = gameObject.AddComponent<AudioSource>();
            }
            return source;
        }
    }
}
