using UnityEngine;
using UnityEngine.UI;
using CC;

/// <summary>
/// One choice of an event or of the start options. Picking it runs its commands on the page,
/// which then goes on to the event the outcome leads to.
/// </summary>
public class ScrollItemActionEvent : MonoBehaviour
{
    public Text textDist;

    string[] arrCmd;
    EventKey[] arrSubDist;
    bool bStartOption;

    /// <summary>
    /// arrCmd holds the choice's commands ("EventCmd,arg"); arrSubDist the events that follow when
    /// they succeed and when they fail. A start option has no text of its own and shows what its
    /// commands give.
    /// </summary>
    public void InitDist(string strDist, string[] arrCmd, EventKey[] arrSubDist, bool bStartOption)
    {
        this.arrCmd = arrCmd;
        this.arrSubDist = arrSubDist;
        this.bStartOption = bStartOption;

        if (strDist.Length == 0)
        {
            // Each command's text is keyed by its name, its argument in place of [V1]; e.g.
            // "eGainGold,100" with "Gain [V1] gold." shows "Gain 100 gold.".
            for (int i = 0; i < arrCmd.Length; i++)
            {
                string[] arrCmdSet = arrCmd[i].Split(',');
                string strCmd = BData.GetStrings(arrCmdSet[0]);
                if (arrCmdSet.Length > 1)
                    strCmd = strCmd.Replace("[V1]", arrCmdSet[1]);
                strDist += (i > 0 ? "\n" : string.Empty) + strCmd;
            }
        }
        textDist.text = strDist;
        gameObject.SetActive(true);
    }

    public void OnClick()
    {
        UIMgr.PlaySoundOneShot("Sword confirm");
        pageDefence.obj.OnSelectEventDist(arrSubDist, arrCmd, bStartOption);
    }
}
