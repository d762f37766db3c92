/*
 * At Start, scales the transform uniformly by GTUIManagerBase.GetBGScale, which is 1 outside VR.
 */
using UnityEngine;

public class GTVRBGScaler : MonoBehaviour {
    
    void Start() {
        transform.localScale = Vector3.one * GTUIManagerBase.GetBGScale();
    }
}
