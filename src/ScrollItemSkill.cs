using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using CC;

/// <summary>
/// A skill of the monster at the astrologer. Clicking marks it for the reroll, or takes the mark
/// back.
/// </summary>
public class ScrollItemSkill : MonoBehaviour
{
    public Text textName;
    public Text textGrade;
    public Text textDesc;
    public GameObject goFirst;
    public Image imgSelect;

    /// <summary>The skill's slot in the monster's listSkill.</summary>
    [HideInInspector]
    public int nIdx;

    SkillKey eKey;
    bool bSelect;

    /// <summary>bFirst marks a skill the monster had from the start.</summary>
    public void InitItem(SkillKey eKey, int nIdx, bool bFirst)
    {
        this.nIdx = nIdx;
        goFirst.SetActive(bFirst);
        bSelect = false;
        imgSelect.gameObject.SetActive(false);
        transform.localScale = Vector3.one;
        SetChange(eKey);
        gameObject.SetActive(true);
    }

    /// <summary>Shows the skill the slot now holds.</summary>
    public void SetChange(SkillKey eKey)
    {
        this.eKey = eKey;
        SkillData data = BData.GetSkill(eKey);
        textName.text = data.strName;
        textGrade.text = GC.GetSkillGrade(data.nGrade);
        textDesc.text = GC.GetSkillDesc(eKey);
    }

    /// <summary>The rerolled slot turns over once.</summary>
    public void Changing()
    {
        StartCoroutine(ChangeAni());
    }

    IEnumerator ChangeAni()
    {
        UIMgr.PlaySoundOneShot("DropScroll02");
        float fTime = 0f;
        while (fTime < 1f)
        {
            fTime = Mathf.Min(1f, fTime + Time.unscaledDeltaTime * 5f);
            transform.localRotation = Quaternion.Euler(0f, 360f * Easing.Cubic.Out(fTime), 0f);
            yield return null;
        }
        transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
    }

    public void OnClick()
    {
        bSelect = !bSelect;
        imgSelect.gameObject.SetActive(bSelect);
        pageDefence.obj.SelectChnageSkill(this, !bSelect);
    }
}
