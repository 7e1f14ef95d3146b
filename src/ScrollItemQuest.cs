using UnityEngine;
using UnityEngine.UI;
using CC;

/// <summary>
/// A quest row (PopupQuest; the defence page's listQuestItem is never filled): the quest with the
/// goal of its step, the steps done out of its steps, and the progress of the step.
/// </summary>
public class ScrollItemQuest : MonoBehaviour
{
    public Text textName;
    public Text textStep;
    public Text textProgress;

    public void Init(QuestData quest)
    {
        int nStep = GC.GetPlayerQuestCompleteStep(quest.eType);
        // A quest with every step done names its last goal.
        textName.text = quest.strDesc.Replace("[V1]", quest.listMax[Mathf.Min(nStep, quest.listMax.Count - 1)].ToString("N0"));
        textStep.text = nStep + "/" + quest.listMax.Count;
        textProgress.text = GC.CheckQuest(quest).ToString("P0");
        gameObject.SetActive(true);
    }
}
