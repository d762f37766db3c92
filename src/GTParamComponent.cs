/*
 * At Start, adds a component of the type that GTLauncher.GetType resolves from m_ComponentName and
 * sends it one typed message per non-empty inspector array. If any array has elements,
 * m_SystemObjParams included, a final getParams message passes this component itself, so the
 * receiver can read every field in one place. Each message uses DontRequireReceiver, so the added
 * component may handle as few of these methods as it likes. Afterwards the GameObject is
 * deactivated when m_AutoDisabele is set, whether or not a component was added.
 */
using UnityEngine;

public class GTParamComponent : MonoBehaviour {
	public string m_ComponentName;
	public GameObject[] m_ObjParams;
	public int[] m_IntParams;
	public float[]	m_FloatParams;
	public MonoBehaviour[]	m_MonoParams;
    public bool[] m_BoolParams;
    public string[] m_StrParams;
    public Animation[] m_AnimParams;
    /// <summary>
    /// Has no typed message of its own: a non-empty array only triggers getParams, through which
    /// the receiver reaches it.
    /// </summary>
    public Object[] m_SystemObjParams;
    public bool m_AutoDisabele = false;
    public double[] m_DoubleParams;
    void Start() {
		if(!string.IsNullOrEmpty(m_ComponentName)) {
			Component c = gameObject.AddComponent(GTLauncher.GetType(m_ComponentName));
			if(c != null) {
				bool hasParams = false;
				if(m_ObjParams != null && m_ObjParams.Length > 0) {
					c.SendMessage("getObjParam",m_ObjParams,SendMessageOptions.DontRequireReceiver);
					hasParams = true;
				}
				if(m_IntParams != null && m_IntParams.Length > 0) {
					c.SendMessage("getIntParam",m_IntParams,SendMessageOptions.DontRequireReceiver);
					hasParams = true;
				}
				if(m_FloatParams != null && m_FloatParams.Length > 0) {
					c.SendMessage("getFloatParam",m_FloatParams,SendMessageOptions.DontRequireReceiver);
					hasParams = true;
				}
                if (m_DoubleParams != null && m_DoubleParams.Length > 0) {
                    c.SendMessage("getDoubleParam", m_DoubleParams, SendMessageOptions.DontRequireReceiver);
                    hasParams = true;
                }
                if (m_MonoParams != null && m_MonoParams.Length > 0) {
					c.SendMessage("getMonoParam",m_MonoParams,SendMessageOptions.DontRequireReceiver);
					hasParams = true;
				}
				if(m_BoolParams != null && m_BoolParams.Length > 0) {
					c.SendMessage("getBoolParam",m_BoolParams,SendMessageOptions.DontRequireReceiver);
					hasParams = true;
				}			
				if(m_StrParams != null && m_StrParams.Length > 0) {
					c.SendMessage("getStrParam",m_StrParams,SendMessageOptions.DontRequireReceiver);
					hasParams = true;
				}	
				if(m_AnimParams != null && m_AnimParams.Length > 0) {
					c.SendMessage("getAnimParam",m_AnimParams,SendMessageOptions.DontRequireReceiver);
					hasParams = true;
				}
                if (m_SystemObjParams != null && m_SystemObjParams.Length > 0)
                {
                    hasParams = true;
                }
                if (hasParams) {
					c.SendMessage("getParams",this,SendMessageOptions.DontRequireReceiver);
				}
			}
		} 
        
        // Runs even when m_ComponentName is empty, so the object can serve only to switch itself
        // off.
        if(m_AutoDisabele)
        {
            gameObject.SetActive(false);
        }
    }
}
