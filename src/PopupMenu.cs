using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using CC;

/// <summary>
/// The menu (page "PopupMenu"): each setting of GC.option with its value. A click on one turns a
/// toggle over or takes a volume down a step; the change is applied to the defence page at once
/// and saved with the player's data.
/// </summary>
public class PopupMenu : UIMgr
{
    // The settings shown, by their field in OptionData. The language stays out: there is one
    // string table.
    static readonly string[] arrOption = { "bMute", "fBgmVolume", "fEffectVolume", "bShowEffect", "bShowDmageText", "bShowBuffText", "bShowPowerDesc", "bGentleman" };

    public Text textTitle;
    public List<ScrollItemMenu> listItem;

    protected override void Start()
    {
        base.Start();
        textTitle.text = BData.GetStrings(gameObject.name);
        RefreshList();
    }

    void RefreshList()
    {
        HideItems(listItem);

        for (int i = 0; i < arrOption.Length; i++)
        {
            object value = typeof(OptionData).GetField(arrOption[i]).GetValue(GC.option);
            string strValue = value is bool ? BData.GetStrings((bool)value ? "option_on" : "option_off") : ((float)value).ToString("P0");
            ScrollItemMenu item = UIMgr.NextItem(listItem);
            item.Init(BData.GetStrings("option_" + arrOption[i]) + " : " + strValue);
            item.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The click on the setting strKey (its field in OptionData). A volume goes down a quarter a
    /// click, and from 0 back to full.
    /// </summary>
    public void OnClickOption(string strKey)
    {
        FieldInfo field = typeof(OptionData).GetField(strKey);
        object value = field.GetValue(GC.option);
        if (value is bool)
            field.SetValue(GC.option, !(bool)value);
        else
            field.SetValue(GC.option, (float)value > 0f ? Mathf.Max(0f, (float)value - 0.25f) : 1f);

        pageDefence.obj.SetOptionValue();
        SaveManager.OptionSave();
        RefreshList();
    }
}
