/*
 * At Start, sets the camera's orthographic size to the result of GTUIManagerBase.GetScreenScale.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class GTUICameraResizer : MonoBehaviour {	
	void Start () {		
		GetComponent<Camera>().orthographicSize = GTUIManagerBase.GetScreenScale();		
	}
}
