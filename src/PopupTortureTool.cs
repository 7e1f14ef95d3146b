using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CC;

/// <summary>
/// The torture tools the player has, each with the torture it is used for, if any; clicking a
/// slot shows what is in it.
/// </summary>
public class PopupTortureTool : UIMgr
{
    public static PopupTortureTool single;

    public Text textTitle;
    public List<ScrollItemTortureTool> listItem;

    protected override void Awake()
    {
        base.Awake();
        single = this;
    }

    protected override void Start()
    {
        base.Start();
        textTitle.text = BData.GetStrings(gameObject.name);

        HideItems(listItem);

        List<TortureToolKey> listTool = new List<TortureToolKey>();
        listTool.AddRange(BData.listBasicTortureTool);
        listTool.AddRange(GC.current.listUnlockTortureTool);
        for (int i = 0; i < listTool.Count; i++)
        {
            // A tool not in use shows empty.
            NextItem.Init(listTool[i], GC.current.listUseTortureTool.Contains(listTool[i]) ? GC.GetPlayerTorture(listTool[i]) : null);
        }
    }

    ScrollItemTortureTool NextItem => UIMgr.NextItem(listItem);

    public void ShowTooltip(string strTitle, string strDesc, RectTransform rtTarget)
    {
        GC.SetSimpleTooltip(strTitle, strDesc, rtTarget, (RectTransform)transform, false, (RectTransform)transform);
    }
}
