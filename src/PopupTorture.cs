using UnityEngine;
using UnityEngine.UI;
using CC;

/// <summary>
/// A torture: the prisoner, the tool and the monster that tortures. Opened to start one (its start
/// button begins it, and the day goes on), or when one is done (its OK button takes the result).
/// </summary>
public class PopupTorture : UIMgr
{
    public Text textTitle;
    public Text textDay;
    public Image imgPrisoner;
    public Image imgTool;
    public Image imgMonster;
    public GameObject goStart;
    public GameObject goEnd;

    PlayerTortureData data;

    public void InitStart(PlayerTortureData data)
    {
        Show(data);
        textDay.text = "D-" + BData.GetTortureToolData(data.eTortureKey).nDay.ToString("N0");
        goStart.SetActive(true);
        goEnd.SetActive(false);
    }

    public void InitEnd(PlayerTortureData data)
    {
        Show(data);
        textDay.text = "D-0";
        goStart.SetActive(false);
        goEnd.SetActive(true);
    }

    void Show(PlayerTortureData data)
    {
        this.data = data;
        textTitle.text = BData.GetStrings(gameObject.name);
        imgPrisoner.sprite = BData.GetUnit(GC.GetPlayerPrisoner(data.uPrisonerID).sID).imgIcon;
        imgTool.sprite = BData.GetTortureToolData(data.eTortureKey).icon;
        imgMonster.sprite = BData.GetUnit(GC.GetPlayerMonster(data.uTortureMonsterID).sID).imgIcon;
    }

    public void OnClickStart()
    {
        GC.StartTorture(data);
        PlaySoundOneShot("Sword confirm");
        Close();
        pageDefence.obj.NextScene();
    }

    public void OnClickEnd()
    {
        GC.EndTorture(data);
        Close();
        pageDefence.obj.RefreshTopBar();
    }
}
