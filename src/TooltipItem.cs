using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A title and description panel, as the description of a buff picked in battle.
/// </summary>
public class TooltipItem : MonoBehaviour
{
    public Text txtName;
    public Text txtDesc;

    public void InitTooltipItem(string strName, string strDesc)
    {
        txtName.text = strName;
        txtDesc.text = strDesc;
        gameObject.SetActive(true);
    }
}
