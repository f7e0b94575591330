using UnityEngine;

/// <summary>
/// Scene-side helper, not part of the game: keeps a button made from a prefab (gem items, gem packs,
/// rescue board entries) under a unique name the host can tap: prefix + the sibling index of the
/// entry (the button itself, or its parent when the button is a child of the entry).
/// </summary>
public class ButtonNamer : MonoBehaviour
{
    [SerializeField] private string prefix;
    [SerializeField] private bool useParent;

    public void Setup(string prefix, bool useParent)
    {
        this.prefix = prefix;
        this.useParent = useParent;
    }

    void LateUpdate()
    {
        Transform entry = useParent ? transform.parent : transform;
        string wanted = prefix + entry.GetSiblingIndex();
        if (name != wanted)
        {
            name = wanted;
        }
    }
}
