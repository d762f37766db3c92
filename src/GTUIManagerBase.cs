/*
 * Computes a UI scale that brings the screen into a reference range of 960–1136 wide by 640–768
 * high, doubled in VR mode. It also computes a matching background scale.
 */
using UnityEngine;

public class GTUIManagerBase {

    private static readonly float m_win_w_min = 960;
    private static readonly float m_win_w_max = 1136;

    private static readonly float m_win_h_min = 640;
    private static readonly float m_win_h_max = 768;


    public static float GetScreenScale()
    {
        float ret = 1;        
        float cur_w = Screen.width;
        float cur_h = Screen.height;
        // A screen too small on either axis scales up by the larger ratio: 800x600 gives max(1.2,
        // 1.067) = 1.2. This branch wins even when the other axis is above its maximum.
        if (cur_w < m_win_w_min || cur_h < m_win_h_min)
        {
            float scale_w = m_win_w_min / cur_w;
            float scale_h = m_win_h_min / cur_h;
            ret = Mathf.Max(scale_w, scale_h);            
        }
        else if (cur_w > m_win_w_max || cur_h > m_win_h_max)
        {
            // A screen too large scales down by the smaller ratio: 1920x1080 gives min(0.592,
            // 0.711) = 0.592.
            float scale_w = m_win_w_max / cur_w;
            float scale_h = m_win_h_max / cur_h;
            ret = Mathf.Min(scale_w, scale_h);            
        }
        if (GTLauncher.IsVRMode())
            return ret * 2;
        return ret;
    }

    public static float GetBGScale() {
        if (GTLauncher.IsVRMode())
        {	
            // In VR at 1920x1080 this gives 1080 × 1.183 / 768 ≈ 1.66.
            return Screen.height * GetScreenScale() / m_win_h_max;
        }
        return 1;
    }
}
