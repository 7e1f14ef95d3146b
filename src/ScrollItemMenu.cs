/*
 * Menu entry whose interactable property enables the button and tints the frame, icon and name
 * white when enabled or gray when disabled; Init only sets the name and leaves that state alone.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollItemMenu : MonoBehaviour
{
    public Text textName;
    public Image imgFrame;
    public Image imgIcon;
    public Button btn;
    private bool bInteractable;

    public bool interactable
    {
        get
        {
            return bInteractable;
        }
        set
        {
            bInteractable = value;
            btn.interactable = interactable;

            if (interactable)
            {
                imgFrame.color = Color.white;
                imgIcon.color = Color.white;
                textName.color = Color.white;
            }
            else
            {
                imgFrame.color = Color.gray;
                imgIcon.color = Color.gray;
                textName.color = Color.gray;
            }
        }
    }

    public void Init(string strName)
    {
        textName.text = strName;
    }
}
