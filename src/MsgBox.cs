using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The message box (UIMgr.GetMsg): a yes/no question whose yes goes back to the page that asked
/// it under its key, or a plain message with an OK button.
/// </summary>
public class MsgBox : UIMgr
{
    public Text textMsg;
    public GameObject goYesNo;
    public GameObject goOk;
    public GameObject goDim;

    [HideInInspector]
    public UIMgr pageAsk;

    string strKey = string.Empty;

    public void SetYesNo(string strKey, string strMsg, bool bDim = true)
    {
        this.strKey = strKey;
        textMsg.text = strMsg;
        goYesNo.SetActive(true);
        goOk.SetActive(false);
        goDim.SetActive(bDim);
    }

    public void SetMsg(string strMsg, bool bAutoClose, bool bSound)
    {
        strKey = string.Empty;
        textMsg.text = strMsg;
        goYesNo.SetActive(false);
        goOk.SetActive(true);
        goDim.SetActive(true);

        if (bSound)
            PlaySoundOneShot("Pickup&Clicks114_btClick");

        if (bAutoClose)
            StartCoroutine(WaitAndClose(2f));
    }

    /// <summary>The box closes first, so the page is on top again when it handles the answer.</summary>
    public void OnYes()
    {
        Close();
        pageAsk.YesOrNo(strKey);
    }

    public void OnNo()
    {
        Close();
    }

    public void OnOk()
    {
        Close();
    }

    // Real time, so a message shown while the game is paused still goes away.
    IEnumerator WaitAndClose(float fWait)
    {
        yield return new WaitForSecondsRealtime(fWait);
        Close();
    }
}
