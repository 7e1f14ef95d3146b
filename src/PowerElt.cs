using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A button of the demon lord's power bar: the power's name and mana cost (red while the mana
/// does not cover it), the auto-attack mark and a short highlight when the power is used.
/// </summary>
public class PowerElt : MonoBehaviour
{
    public CC.PowerKey eID;
    public Button btnPower;
    public Text txtName;
    public Text txtCost;
    public GameObject goAuto;
    public GameObject goHighlight;
    public float fHighlightTime = 0.5f;

    /// <summary> Binds the power to the button; bFlag says whether the button can be pressed. </summary>
    public void SetPower(CC.PowerKey eKey, bool bFlag)
    {
        eID = eKey;
        txtName.text = BData.GetPower(eKey).strName;
        btnPower.interactable = bFlag;
        goHighlight.SetActive(false);
        RefreshManaCost();
    }

    /// <summary> A tap on the button readies the power. </summary>
    public void OnClick()
    {
        pageDefence.obj.OnReadyPower(eID);
    }

    public void RefreshManaCost()
    {
        // A hidden slot has no power bound, and no cost to show.
        if (eID == CC.PowerKey.eNone) return;
        int nCost = GC.GetPowerCost(eID);
        txtCost.text = nCost.ToString();
        txtCost.color = GC.fMana >= nCost ? Color.white : Color.red;
    }

    public void SetAuto(bool bAuto)
    {
        goAuto.SetActive(bAuto);
    }

    public void SetHighlight(bool bOn)
    {
        StopAllCoroutines();
        goHighlight.SetActive(bOn);
        if (bOn)
            StartCoroutine(WaitAndHideHighlight());
    }

    IEnumerator WaitAndHideHighlight()
    {
        yield return new WaitForSecondsRealtime(fHighlightTime);
        goHighlight.SetActive(false);
    }
}
