/*
 * Pairs a UI prefab's name with a callback that receives the created GameObject, and both are
 * fixed at construction.
 */
using UnityEngine;

// ui info
internal class CUIInfo
{
    // delegate
    public delegate void FuncGuiCreation(GameObject obj);

    // constructor
    public CUIInfo(string prefab_name, FuncGuiCreation creation_fn)
    {
        this.prefab_name = prefab_name;
        this.creation_fn = creation_fn;
    }

    // property
    public string prefab_name { get; private set; }
    public FuncGuiCreation creation_fn { get; private set; }
}
