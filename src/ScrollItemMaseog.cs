/*
 * Shows a maseog count with its sprite and can play a pickup animation. Get spins the image once
 * around the Y axis with quartic easing, switching to the maseog_b sprite and playing a sound
 * once, halfway through.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScrollItemMaseog : MonoBehaviour
{
    public Image imgMaseog;
    public Text textMaseog;
    public RectTransform rt;

    private int nMaseogCnt;

    public void Init(int nMCnt, bool bOpen = true)
    {
        nMaseogCnt = nMCnt;

        imgMaseog.sprite = ResourceMgr.GetEtcSprite("maseog");

        textMaseog.text = nMCnt.ToString("N0");

        gameObject.SetActive(bOpen);
    }

    public void GetAnimation(int nSpd)
    {
        StartCoroutine(Get(nSpd));
    }

    private IEnumerator Get(int nSpd)
    {
        float fTime = 0f;
        float fRate = 0f;
        bool bImgChange = false;

        imgMaseog.sprite = ResourceMgr.GetEtcSprite("maseog");
        rt.localRotation = Quaternion.Euler(0f, 0f, 0f);

        while (true)
        {
            // Progress gains 1.5 × nSpd per unscaled second, so nSpd 1 takes about 0.67 s and nSpd
            // 2 about 0.33 s. Mathf.Min clamps progress at exactly 1.0, which the exit test below
            // relies on, and nSpd must be positive for progress to advance.
            fTime = Mathf.Min(fTime + Time.unscaledDeltaTime * 1.5f * nSpd, 1.0f);

            fRate = Easing.Quartic.InOut(fTime);

            rt.localRotation = Quaternion.Euler(0f, 360f * fRate, 0f);

            if(bImgChange == false && fTime > 0.5f)
            {
                bImgChange = true;
                imgMaseog.sprite = ResourceMgr.GetEtcSprite("maseog_b");

                UIMgr.PlaySoundOneShot("DropGems08_getMs");
            }

            if (fTime == 1.0f)
                yield break;

            yield return null;
        }
    }
}
