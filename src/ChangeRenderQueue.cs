/*
 * At wake-up, raises the render queue of every material on this object's own Renderer so that all
 * of them draw after every material of the separately assigned _render, and leaves them untouched
 * when they already do.
 */
using UnityEngine;

[RequireComponent (typeof(Renderer))]
public class ChangeRenderQueue : MonoBehaviour
{
    public Renderer _render;

	// Use this for initialization
	void Awake () 
    {
        if (_render == null)
        {
            return;
        }

        Material[] children = _render.materials;
        if (children == null || children.Length <= 0)
        {
            return;
        }

        Renderer parentRender = GetComponent<Renderer> ();
        if (parentRender == null)
        {
            return;
        }
        
        Material[] parents = parentRender.materials;
        if (parents == null || parents.Length <= 0)
        {
            return;
        }

        int i = 0;

        int childMaxRQ = children[0].renderQueue;
        for (i = 1; i < children.Length; ++i)
        {
            if (childMaxRQ < children[i].renderQueue)
            {
                childMaxRQ = children[i].renderQueue;
            }
        }

        int parentMinRQ = parents[0].renderQueue;
        for (i = 1; i < parents.Length; ++i)
        {
            if (parentMinRQ > parents[i].renderQueue)
            {
                parentMinRQ = parents[i].renderQueue;
            }
        }

        // Already ordered when the lowest own queue is above the highest _render queue; equal
        // values still need the shift.
        if(parentMinRQ > childMaxRQ)
        {
            return;
        }

        // Shifts by the amount that puts the lowest own queue one above the highest _render queue.
        // For example, a _render maximum of 3000 and an own minimum of 2990 give 11, moving 2990
        // to 3001, and the gaps between own materials are kept.
        int addqueue = childMaxRQ - parentMinRQ + 1;
        for(i = 0; i < parents.Length; ++i)
        {
            parents[i].renderQueue += addqueue;
        }
	}
}
