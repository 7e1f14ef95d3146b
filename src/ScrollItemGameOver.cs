/*
 * Fills one game-over score row with a description and its points, then shows the row.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollItemGameOver : MonoBehaviour
{
    public Text txtDesc;
    public Text txtPt;

    public void InitItem(string strDesc, long nPt)
    {
        txtDesc.text = strDesc;
        txtPt.text = nPt.ToString();

        gameObject.SetActive(true);
    }
}
