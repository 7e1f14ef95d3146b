using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A floating text over a unit (damage, heal, state): it drifts from the unit by the given offset
/// while it fades, then hides itself so the page can use it again.
/// </summary>
public class BattleText : MonoBehaviour
{
    public Text txtText;
    public float fShowTime = 1f;

    public void SetUnitText(string strText, Vector3 vPos, Color color, float fMoveX, float fMoveY)
    {
        gameObject.SetActive(true);
        txtText.text = strText;
        txtText.color = color;
        StopAllCoroutines();
        StartCoroutine(ShowText(vPos, new Vector3(fMoveX, fMoveY)));
    }

    IEnumerator ShowText(Vector3 vPos, Vector3 vMove)
    {
        float fTime = 0;
        Color color = txtText.color;
        while (fTime < 1f)
        {
            fTime = Mathf.Clamp01(fTime + Time.deltaTime / fShowTime);
            transform.position = vPos + vMove * Easing.Exponential.Out(fTime);
            // Fully visible at first; the fade speeds up towards the end.
            color.a = 1f - fTime * fTime;
            txtText.color = color;
            yield return null;
        }
        gameObject.SetActive(false);
    }
}
