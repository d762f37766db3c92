using UnityEngine;
using System.Collections.Generic;

public class GTUIEffectClip : MonoBehaviour {
	public UIPanel panel;
	Transform m_panel_transform;
	Camera m_cam;
	public List<Renderer> renderers;
	void Start () {
		GameObject go_this = gameObject;
		if (panel == null)
			panel = NGUITools.FindInParents<UIPanel>(go_this);
		if(panel == null)
		{
			go_this.SetActive(false);
			return;
		}
		m_panel_transform = panel.transform;
		m_cam = panel.anchorCamera;
		renderers = new List<Renderer>();		
		Renderer[] tmp = GetComponentsInChildren<Renderer>(true);
		renderers.AddRange(tmp);		
	}
	
	void Update () {
		if(m_panel_transform && m_cam && renderers.Count > 0) {
			Vector4 crect = panel.finalClipRegion;
			Vector3 tmp1 = new Vector3(crect.x - crect.z * 0.5f, crect.y - crect.w * 0.5f, 0);
			Vector3 tmp2 = new Vector3(crect.x + crect.z * 0.5f, crect.y + crect.w * 0.5f, 0);
			Vector3 worldtmp1 = m_panel_transform.TransformPoint(tmp1);
			Vector3 worldtmp2 = m_panel_transform.TransformPoint(tmp2);
			Matrix4x4 mat = m_cam.projectionMatrix * m_cam.worldToCameraMatrix;
			tmp1 = mat.MultiplyPoint3x4(worldtmp1);
			tmp2 = mat.MultiplyPoint3x4(worldtmp2);
			Vector4 cv = new Vector4(tmp1.x, tmp1.y, tmp2.x, tmp2.y);
			for (int i = 0; i < renderers.Count; i++)
			{
				for(int j = 0;j < renderers[i].sharedMaterials.Length; j++) {
					renderers[i].sharedMaterials[j].SetVector("_Clip", cv);
				}
			}		
		}
	}
}
