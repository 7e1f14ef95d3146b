using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A floating text over a unit whose buff stack changed: "+Name total" when it gained stacks and
/// "-Name total" when it lost some, green for a buff and red for a debuff. It rises and fades,
/// then hides itself so the page can use it again.
/// </summary>
public class BuffText : MonoBehaviour
{
    public Text txtText;
    public float fShowTime = 1f;
    public float fMoveY = 40f;

    public void SetBuffText(CC.BuffKey eKey, bool bGain, int nTotal, Vector3 vPos)
    {
        CC.BuffData data = BData.GetBuff(eKey);
        gameObject.SetActive(true);
        txtText.text = (bGain ? "+" : "-") + data.strName + " " + nTotal;
        txtText.color = data.bDebuff ? Color.red : Color.green;
        StopAllCoroutines();
        StartCoroutine(ShowText(vPos));
    }

    IEnumerator ShowText(Vector3 vPos)
    {
        float fTime = 0;
        Color color = txtText.color;
        while (fTime < 1f)
        {
            fTime = Mathf.Clamp01(fTime + Time.deltaTime / fShowTime);
            transform.position = vPos + new Vector3(0f, fMoveY * Easing.Cubic.Out(fTime));
            color.a = 1f - fTime * fTime;
            txtText.color = color;
            yield return null;
        }
        gameObject.SetActive(false);
    }
}
