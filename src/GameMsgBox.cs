using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A short game message in battle: shown for a while, then faded out and hidden so the page can
/// use the box again.
/// </summary>
public class GameMsgBox : MonoBehaviour
{
    public Text txtMsg;
    public CanvasGroup cgMsg;
    public float fShowTime = 2f;
    public float fFadeTime = 0.5f;

    public void InitMsg(string strMsg)
    {
        gameObject.SetActive(true);
        txtMsg.text = strMsg;
        cgMsg.alpha = 1f;
        StopAllCoroutines();
        StartCoroutine(ShowMsg());
    }

    IEnumerator ShowMsg()
    {
        yield return new WaitForSecondsRealtime(fShowTime);
        for (float fTime = 0; fTime < fFadeTime; fTime += Time.unscaledDeltaTime)
        {
            cgMsg.alpha = 1f - fTime / fFadeTime;
            yield return null;
        }
        gameObject.SetActive(false);
    }
}
