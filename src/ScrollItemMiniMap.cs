/*
 * Minimap slot for one task. Init picks the thumbnail, highlight and fade for the slot, and
 * OnClick shows a simple tooltip with the task's name and description, or "???" for blind slots.
 */
using UnityEngine;
using UnityEngine.UI;
using CC;

public class ScrollItemMiniMap : MonoBehaviour
{
    public Image imgThumb;
    public Image imgSelectFrame;
    public Button btn;
    public RectTransform rt;

    private TaskKey eKey;
    private bool bBlind;

    public void Init(TaskKey _eKey, bool bBlind, bool bNow, bool bPass)
    {
        // Without GC.bHaveAlter, a dark dealer slot is shown and handled as a general battle.
        if (_eKey == TaskKey.eDarkDealer && !GC.bHaveAlter)
            _eKey = TaskKey.eGeneralBattle;

        eKey = _eKey;
        this.bBlind = bBlind;
        

        // Empty slots get a fully transparent thumbnail and a disabled button.
        if (eKey == TaskKey.eNone || eKey == 0)
        {
            imgThumb.color = new Color(1f, 1f, 1f, 0f);
            btn.interactable = false;
        }
        else
        {
            if (bBlind)
            {
                imgThumb.sprite = ResourceMgr.GetEtcSprite("Mini_eUnknown");
            }
            else
            {
                imgThumb.sprite = BData.GetAction(eKey).spriteMini;
            }
            imgSelectFrame.gameObject.SetActive(bNow);

            // Passed slots that are not current fade to alpha 0.3 and others are fully opaque; the
            // existing RGB is kept in both cases.
            if(bPass && !bNow)
                imgThumb.color = new Color(imgThumb.color.r, imgThumb.color.g, imgThumb.color.b, 0.3f);
            else
                imgThumb.color = new Color(imgThumb.color.r, imgThumb.color.g, imgThumb.color.b, 1f);

            btn.interactable = true;
        }

        gameObject.SetActive(true);
    }

    public void OnClick()
    {
        string strName = string.Empty;
        string strDesc = string.Empty;

        if (!BData.dictAction.ContainsKey(eKey))
            return;

        if(bBlind == false)
        {
            strName = BData.GetAction(eKey).strName;
            strDesc = BData.GetAction(eKey).strDesc;
        }
        else
        {
            strName = "???";
        }
        
        // The scroll tooltip is hidden first so the two tooltips do not show together.
        if(GC.tooltipScroll != null)
            GC.tooltipScroll.gameObject.SetActive(false);

        GC.SetSimpleTooltip(strName, strDesc, rt, pageDefence.obj.rtTopBoard);
    }
}
