using UnityEngine;
using UnityEngine.UI;
using CC;

/// <summary>
/// The challenge battle being played, and the step it is played at.
/// </summary>
public class PopupChallengeBattle : UIMgr
{
    public Text textTitle;
    public Text textName;
    public Text textLevel;

    public void InitViewChallenge(ChallengeBattleKey eKey, int nDiff)
    {
        textTitle.text = BData.GetStrings(gameObject.name);
        textName.text = BData.GetStrings(eKey.ToString());
        textLevel.text = "Lv." + nDiff;
    }
}
