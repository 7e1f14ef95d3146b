/*
 * A single tooltip entry: a title and a description text that take the global font and font scale,
 * with a height that fits the text.
 */
using UnityEngine;
using UnityEngine.UI;
using CC;

public class TooltipScrollItem : MonoBehaviour
{
    public Text txtName;
    public Text txtDesc;
    int nNameFontSize, nDescFontSize;
    /// <summary>
    /// Font sizes are scaled from the sizes set in the inspector and rounded, so 20 × 1.2 becomes
    /// 24.
    /// </summary>
    public void Awake()
    {
        nNameFontSize = txtName.fontSize;
        nDescFontSize = txtDesc.fontSize;

        txtName.font = GC.fontText;
        txtName.fontSize = Mathf.RoundToInt(nNameFontSize * GC.fFontSize);

        txtDesc.font = GC.fontText;
        txtDesc.fontSize = Mathf.RoundToInt(nDescFontSize *  GC.fFontSize);
    }
    public void InitTooltipItem(string strName, string strDesc, Color titleColor)
    {
        txtName.text = strName;
        txtName.color = titleColor;
        txtDesc.text = strDesc;

        // The height is the two preferred text heights plus 10. TooltipScroll reads this rect
        // height when it sizes the panel.
        float height = txtName.preferredHeight + txtDesc.preferredHeight + 10;

        RectTransform rt = transform as RectTransform;
        rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
        gameObject.SetActive(true);
    }
    public void InitTooltipItem(string strName, string strDesc)
    {
        // Title colour when none is given: orange, with RGB values 1, 160/255 and 0.
        Color color = new Color(1, 160 / (float)255, 0);
        InitTooltipItem(strName, strDesc, color);

    }
}
