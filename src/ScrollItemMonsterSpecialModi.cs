/*
 * Row for one special monster and its recipe. Each InitItem overload resets the material items,
 * then fills the main item and one material item per recipe entry, deciding for each entry whether
 * it is owned and whether it is locked. OnClick highlights only this row and reports the monster
 * to the defence page as researchable or not. It enables the page's select button only if research
 * is possible and gold covers the store price.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using CC;

public class ScrollItemMonsterSpecialModi : MonoBehaviour
{
    private short sModiUnitID;

    public Button btn;
    public Image imgSelect;
    public RectTransform rt;

    public ScrollItemMonsterSpecialModiItem itemMain;

    public List<ScrollItemMonsterSpecialModiItem> listMaterialItem;

    /// <summary>
    /// Returns the first inactive material item; if there is none, it clones the first item under
    /// the same parent with a reset transform and adds the clone to the list. The list needs at
    /// least one item.
    /// </summary>
    public ScrollItemMonsterSpecialModiItem NextItem
    {
        get
        {
            for (int i = 0; i < listMaterialItem.Count; i++)
            {
                if (!listMaterialItem[i].gameObject.activeSelf)
                    return listMaterialItem[i];
            }

            GameObject gObj = GameObject.Instantiate(listMaterialItem[0].gameObject);
            gObj.transform.SetParent(listMaterialItem[0].transform.parent);
            gObj.transform.localScale = new Vector2(1f, 1f);
            gObj.transform.localPosition = new Vector2(0f, 0f);
            gObj.transform.localRotation = Quaternion.Euler(Vector2.zero);

            ScrollItemMonsterSpecialModiItem monItem = gObj.GetComponent<ScrollItemMonsterSpecialModiItem>();
            listMaterialItem.Add(monItem);

            return monItem;
        }
    }

    public void InitItem(UnitData data, Dictionary<short, int> dictHaveUnit, RectTransform rtToolTip, RectTransform rtPopup = null, bool bSetting = false)
    {
        // Every material item except the first is destroyed and removed; the first is kept,
        // hidden, as the template NextItem clones from.
        for(int i = listMaterialItem.Count-1; i >= 0; i--)
        {
            if(i > 0)
            {
                Destroy(listMaterialItem[i].gameObject);
                listMaterialItem.RemoveAt(i);
            }
            else
            {
                listMaterialItem[i].gameObject.SetActive(false);
            }
        }

        sModiUnitID = data.sID;

        itemMain.InitItem(this, data.sID, rtToolTip, true, !BData.listUnlockModiMonster.Contains(data), bSetting, rtPopup);

        // Owned counts are copied per distinct recipe ID and used up per entry, so duplicates need
        // enough copies. For example, recipe A, A, B with one A owned marks the first A as owned
        // and the second A and B as not.
        Dictionary<short, int> dictHaveCnt = new Dictionary<short, int>();
        for (int i = 0; i < data.listRecipe.Count; i++)
        {
            if (!dictHaveCnt.ContainsKey(data.listRecipe[i]))
            {
                if(dictHaveUnit.ContainsKey(data.listRecipe[i]))
                {
                    dictHaveCnt.Add(data.listRecipe[i], dictHaveUnit[data.listRecipe[i]]);
                }
                else
                {
                    dictHaveCnt.Add(data.listRecipe[i], 0);
                }
            }

            UnitData recipeData = BData.GetUnit(data.listRecipe[i]);
            // Recipe units that have their own recipe are checked against
            // BData.listUnlockModiMonster, and plain ones against BData.listUnlockMonster.
            bool bLock = recipeData.listRecipe.Count > 0 ? !BData.listUnlockModiMonster.Contains(recipeData) : !BData.listUnlockMonster.Contains(recipeData);

            NextItem.InitItem(this, recipeData.sID, rtToolTip, dictHaveCnt[data.listRecipe[i]] > 0, bLock, bSetting, rtPopup);

            dictHaveCnt[data.listRecipe[i]]--;
        }

        imgSelect.enabled = false;
    }


    public void InitItem(UnitData data, Dictionary<short, bool> dictRecipeAble, RectTransform rtToolTip, RectTransform rtPopup = null, bool bSetting = false)
    {
        for (int i = listMaterialItem.Count - 1; i >= 0; i--)
        {
            if (i > 0)
            {
                Destroy(listMaterialItem[i].gameObject);
                listMaterialItem.RemoveAt(i);
            }
            else
            {
                listMaterialItem[i].gameObject.SetActive(false);
            }
        }

        sModiUnitID = data.sID;

        itemMain.InitItem(this, data.sID, rtToolTip, true, !BData.listUnlockModiMonster.Contains(data), bSetting, rtPopup);
        
        for (int i = 0; i < data.listRecipe.Count; i++)
        {
            UnitData recipeData = BData.GetUnit(data.listRecipe[i]);
            bool bLock = recipeData.listRecipe.Count > 0 ? !BData.listUnlockModiMonster.Contains(recipeData) : !BData.listUnlockMonster.Contains(recipeData);

            // dictRecipeAble must hold every recipe unit's ID, or the lookup throws
            // KeyNotFoundException.
            NextItem.InitItem(this, recipeData.sID, rtToolTip, dictRecipeAble[recipeData.sID], bLock, bSetting, rtPopup);
        }

        imgSelect.enabled = false;
    }

    public void OnClick()
    {
        for(int i = 0; i < pageDefence.obj.listSpecialMonsterModiList.Count; i++)
        {
            pageDefence.obj.listSpecialMonsterModiList[i].imgSelect.enabled = false;
        }

        imgSelect.enabled = true;

        // Research needs every material item owned and the main item unlocked.
        bool bResearch = true;
        for (int i = 0; i < listMaterialItem.Count; i++)
        {
            if (!listMaterialItem[i].bHave)
            {
                bResearch = false;
                break;            
            }
        }

        if (itemMain.bLock)
            bResearch = false;

        if (bResearch)
        {
            pageDefence.obj.SetSelectItem(ItemType.eUnit, GC.GetNewPlayerMonsterData(sModiUnitID));
        }
        else
        {
            pageDefence.obj.SetSelectItem(ItemType.eUnit, GC.GetNewPlayerMonsterData(sModiUnitID), true);
        }


        // The gold check runs after SetSelectItem, so it only affects the select button, not what
        // the page was told.
        if (GC.nRefGold < GC.GetStorePrice(ActionStoreKey.eMonModi))
        {
            bResearch = false;
        }

        pageDefence.obj.btnSpecialMonsterModiSelect.interactable = bResearch;
    }
}
