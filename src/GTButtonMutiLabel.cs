/*
 * Swaps between two labels on a button: the press label shows while the pointer is held down or
 * dragged over the button, and the normal label shows otherwise.
 */
using UnityEngine;

class GTButtonMutiLabel : MonoBehaviour
{
    public UILabel NormalLabel;
    public UILabel PressLabel;
 

	void Start()
	{	
	 	if (PressLabel != null)
		{
			PressLabel.gameObject.SetActive(false);
		}
	
		if (NormalLabel != null)
		{
			NormalLabel.gameObject.SetActive(true);
		}
	}
    
    void OnDragOver()
    {
        showPress();
    }
    
    void OnDragOut()
    {
        showNormal();
    }
    
    void OnPress(bool isDown)
    {
        if (isDown)
        {
            showPress();
        }
        else
        {
            showNormal();
        }
    }
    
    void showNormal()
    {
        if (PressLabel != null)
        {
            PressLabel.gameObject.SetActive(false);
        }
        
        if (NormalLabel != null)
        {
            NormalLabel.gameObject.SetActive(true);
        }
    }

    void showPress()
    {
        // Without a press label nothing changes, so the normal label stays visible rather than
        // leaving the button blank.
        if (PressLabel == null)
        {
            return;
        }
        PressLabel.gameObject.SetActive(true);
        
        if (NormalLabel != null)
        {
            NormalLabel.gameObject.SetActive(false);
        }
    }
}
