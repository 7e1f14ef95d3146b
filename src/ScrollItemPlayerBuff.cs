using UnityEngine;
using UnityEngine.UI;
using CC;

/// <summary>
/// A buff on the demon lord during battle, with its stack. A click shows its description.
/// </summary>
public class ScrollItemPlayerBuff : MonoBehaviour
{
    public Image imgBuff;
    public Image imgPick;
    public Text textStack;

    [HideInInspector]
    public BuffKey eKey;

    public void InitItem(BuffKey eKey, long nStack)
    {
        Refresh(eKey, nStack, false);
    }

    /// <summary>bPicked marks the buff whose description is open.</summary>
    public void Refresh(BuffKey eKey, long nStack, bool bPicked)
    {
        this.eKey = eKey;
        // The icon is named after the buff's tag without its brackets, e.g. "[Poison]" gives Poison.
        imgBuff.sprite = ResourceMgr.GetBuffIcon(BData.GetBuff(eKey).strReplace.Replace("[", string.Empty).Replace("]", string.Empty));
        textStack.text = nStack.ToString("N0");
        imgPick.gameObject.SetActive(bPicked);
        gameObject.SetActive(true);
    }

    public void OnClick()
    {
        // Only the buff clicked last stays marked.
        for (int i = 0; i < pageDefence.obj.listMWBuff.Count; i++)
            pageDefence.obj.listMWBuff[i].imgPick.gameObject.SetActive(false);
        pageDefence.obj.SelectMWBuff(this);
    }
}
