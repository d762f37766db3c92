/*
 * Holds an editable curve from (0,0) to (1,1), with no runtime behaviour.
 */
using UnityEngine;

public class CurveHolder : MonoBehaviour {

	public AnimationCurve curve = new AnimationCurve (new Keyframe (0, 0, 0, 1), new Keyframe (1f, 1f, 1f, 0));

	void Start () {
	
	}

	void Update () {
	
	}
}
