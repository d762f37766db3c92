/*
 * A base window whose defaults report busy and unloaded, which blocks GTUIEventDispatcher until a
 * subclass overrides both.
 */
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class GTWindowBase : MonoBehaviour {
    
    public virtual bool IsAnimating() {
        return true;
    }

    public virtual bool IsLoadComplete() {
        return false;
    }
}
