/*
 * Each frame, projects the enclosing UIPanel's clip region into the anchor camera's clip space. It
 * writes the result as _Clip on every shared material of the child renderers collected at Start,
 * inactive ones included.
 */
using UnityEngine;
using System.Collections.Generic;

public class GTUIEffectClip : MonoBehaviour {
	public UIPanel panel;
	Transform m_panel_transform;
	Camera m_cam;
	public List<Renderer> renderers;
	void Start () {
		if (panel == null)
			panel = NGUITools.FindInParents<UIPanel>(gameObject);
		if(panel == null)
		{
			// Without a panel there is no region to clip against, so the object deactivates
			// itself.
			gameObject.SetActive(false);
			return;
		}
		m_panel_transform = panel.transform;
		m_cam = panel.anchorCamera;
		renderers = new List<Renderer>();		
		renderers.AddRange(GetComponentsInChildren<Renderer>(true));		
	}
	
	void Update () {
		if(m_panel_transform && m_cam && renderers.Count > 0) {
			Vector4 crect = panel.finalClipRegion;
			// finalClipRegion is read as centre and size: a region of (0, 0, 200, 100) gives
			// corners (-100, -50) and (100, 50) in panel space.
			Vector3 bottomLeft = new Vector3(crect.x - crect.z * 0.5f, crect.y - crect.w * 0.5f, 0);
			Vector3 topRight = new Vector3(crect.x + crect.z * 0.5f, crect.y + crect.w * 0.5f, 0);
			Vector3 worldBottomLeft = m_panel_transform.TransformPoint(bottomLeft);
			Vector3 worldTopRight = m_panel_transform.TransformPoint(topRight);
			Matrix4x4 mat = m_cam.projectionMatrix * m_cam.worldToCameraMatrix;
			bottomLeft = mat.MultiplyPoint3x4(worldBottomLeft);
			topRight = mat.MultiplyPoint3x4(worldTopRight);
			Vector4 cv = new Vector4(bottomLeft.x, bottomLeft.y, topRight.x, topRight.y);
			for (int i = 0; i < renderers.Count; i++)
			{
				for(int j = 0;j < renderers[i].sharedMaterials.Length; j++) {
					renderers[i].sharedMaterials[j].SetVector("_Clip", cv);
				}
			}		
		}
	}
}
