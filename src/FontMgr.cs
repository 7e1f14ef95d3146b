using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of the list items whose texts take the game's font in the chosen language, scaled by
/// its size factor.
/// </summary>
public class FontMgr : MonoBehaviour
{
    protected virtual void Awake()
    {
        Text[] arrText = GetComponentsInChildren<Text>(true);
        for (int i = 0; i < arrText.Length; i++)
        {
            arrText[i].font = GC.fontText;
            arrText[i].fontSize = Mathf.RoundToInt(arrText[i].fontSize * GC.fFontSize);
        }
    }
}
