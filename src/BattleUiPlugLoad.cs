using UnityEngine;

/// <summary>
/// BattleUiPlug's prefab load: puts the prefab under the anchor and tells the plug it is done.
/// </summary>
public class BattleUiPlugLoad : MonoBehaviour
{
    private GameObject m_Anchor;
    private string m_PrefabName;

    void getObjParam(GameObject[] objs)
    {
        m_Anchor = objs[0];
    }

    void getStrParam(string[] strs)
    {
        m_PrefabName = strs[0];
    }

    void Start()
    {
        string path = m_PrefabName.Substring(0, m_PrefabName.Length - ".prefab".Length);
        GameObject prefab = Resources.Load<GameObject>(path);
        if (prefab == null)
        {
            GTDebug.LogError("BattleUiPlugLoad prefab not found:" + path);
            return;
        }
        GameObject obj = Object.Instantiate(prefab) as GameObject;
        obj.transform.parent = m_Anchor.transform;
        GetComponent<BattleUiPlug>().finish = true;
    }
}
