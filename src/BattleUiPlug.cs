/*
 * On start, either activates a preset list of linked objects and reports completion at once, or,
 * when that list is empty and RunLoad is set, attaches a GTParamComponent named "BattleUiPlugLoad"
 * that carries the anchor object and a prefab file name. Completion is signalled through the
 * write-only finish property, which fires finishCallback.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleUiPlug : MonoBehaviour
{
    public delegate void FinishCallback();

    private bool loadFinish = false;

    public FinishCallback finishCallback;

    public List<GameObject> m_LinkObjs;

    [HideInInspector]
    public int Int_types;

	public bool RunLoad = false;
    public GameObject BelongAnChor;
    public string    PrefabName;
	// Use this for initialization
	void Start () 
    {
        if (m_LinkObjs != null || RunLoad)
        {
            // A non-empty list wins over RunLoad; an empty or null list with RunLoad false does
            // nothing.
            if (m_LinkObjs != null && 0 < m_LinkObjs.Count)
            {
                for (int i = 0; i != m_LinkObjs.Count; i++)
                {
                    m_LinkObjs [i].SetActive (true);
                }
                finish = true;
            }
            else if (RunLoad)
            {
                string prefabName = PrefabName;
                // Appends the extension only when it is missing, so "Panel" and "Panel.prefab"
                // both become "Panel.prefab".
                if (!prefabName.EndsWith (".prefab"))
                {
                    prefabName += ".prefab";
                }
                GTParamComponent paramComponent = gameObject.AddComponent<GTParamComponent> ();
                paramComponent.m_ComponentName = "BattleUiPlugLoad";
                GameObject[] objParams = new GameObject[]{ BelongAnChor };
                string[] strParams = new string[]{ prefabName };
                paramComponent.m_ObjParams = objParams;
                paramComponent.m_StrParams = strParams;
            }
        }
	}

    /// <summary>
    /// Setting true marks loading done and invokes finishCallback if one is assigned; setting false
    /// has no effect.
    /// </summary>
    public bool finish
    {
        set
        {
            if (value)
            {
                loadFinish = true;
                if (finishCallback != null)
                {
                    finishCallback ();
                }
            }
        }
    }
}
