using UnityEngine;
using UnityEngine.UI;
using CC;

/// <summary>
/// The challenge battle being played, and the step it is played at. The page holds the battle
/// mode's tutorial.
/// </summary>
public class PopupChallengeBattle : UIMgr
{
    public Text textTitle;
    public Text textName;
    public Text textLevel;
    public TutorialControl tutorial;

    public void InitViewChallenge(ChallengeBattleKey eKey, int nDiff)
    {
        textTitle.text = BData.GetStrings(gameObject.name);
        textName.text = BData.GetStrings(eKey.ToString());
        textLevel.text = "Lv." + nDiff;

        // The tutorial opens by itself the first time only; later its button opens it.
        if (PlayerPrefs.GetInt("TutorialBattleMode", 0) == 0)
        {
            tutorial.ShowTutorial(TutorialKinds.eBattleMode);
            PlayerPrefs.SetInt("TutorialBattleMode", 1);
        }
        else
        {
            tutorial.CloseTutorial();
        }
    }
}
