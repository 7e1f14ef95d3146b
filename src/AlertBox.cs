using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An alert over the battle with a title and a text (a power used, not enough mana, a boss, a
/// relic at work). It shows for a while, then fades out and hides; a new alert replaces the one
/// showing.
/// </summary>
public class AlertBox : MonoBehaviour
{
    public Text txtTitle;
    public Text txtDesc;
    public CanvasGroup cgAlert;
    // bFlag marks a power that went off: that alert goes sooner than a warning.
    public float fShowTime = 1.5f;
    public float fWarnTime = 3f;
    public float fFadeTime = 0.5f;

    public void InitAlert(string strTitle, string strDesc, bool bFlag)
    {
        gameObject.SetActive(true);
        txtTitle.text = strTitle;
        txtDesc.text = strDesc;
        cgAlert.alpha = 1f;
        StopAllCoroutines();
        StartCoroutine(ShowAlert(bFlag ? fShowTime : fWarnTime));
    }

    IEnumerator ShowAlert(float fWait)
    {
        yield return new WaitForSecondsRealtime(fWait);
        for (float fTime = 0; fTime < fFadeTime; fTime += Time.unscaledDeltaTime)
        {
            cgAlert.alpha = 1f - fTime / fFadeTime;
            yield return null;
        }
        gameObject.SetActive(false);
    }
}
