/*
 * Row for one level pick: shows the level, title and description, drawing the image white when the
 * level is at most one above the current rebirth level and black otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollItemLvPick : MonoBehaviour
{
    public int nLv = -1;

    public RectTransform rt;

    public Text txtLv;
    public Image img;
    public Text txtTitle;
    public Text txtDesc;

    public void InitPick(int _nLv, string strTitle, string strDesc)
    {
        nLv = _nLv;

        txtLv.text = string.Format("Lv.{0}", nLv);

        if (nLv <= GC.GetMWRebirthData(GC.current.eMawang).nRebirthLv + 1)
        {
            img.color = Color.white;
        }
        else
        {
            img.color = Color.black;
        }

        txtTitle.text = strTitle;
        txtDesc.text = strDesc;

        gameObject.SetActive(true);
    }
}
