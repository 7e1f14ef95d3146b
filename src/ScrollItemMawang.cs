/*
 * List entry for one MawangKey: stores the key, shows the thumbnail of the given skin rather than
 * one looked up from the key, and toggles the lock overlay.
 */
using UnityEngine;
using UnityEngine.UI;
using CC;

public class ScrollItemMawang : MonoBehaviour
{
    public Image imgThumb;
    [HideInInspector]
    public MawangKey eKey;

    public Image imgBG;
    public Image imgLock;

    public void InitItem(MawangKey _eKey, bool bLock, CC.UnitSkinKey eSkinKey)
    {
        eKey = _eKey;

        imgThumb.sprite = BData.GetUnitSkinData(eSkinKey).imgIcon;

        imgLock.gameObject.SetActive(bLock);

        gameObject.SetActive(true);
    }
}
