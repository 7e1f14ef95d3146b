/*
 * Darkens a full-screen black image and then clears it again for screen changes, and runs a named
 * command while the screen is fully black. The image blocks raycasts only while a fade is running.
 * Fade restarts the sequence if one is already running. NextShowCard hands out pooled card items,
 * reusing inactive ones and growing the pool.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using CC;

/// <summary>
/// 모든 화면 전환시 사용되는 컴포넌트
/// </summary>
public class Shutter : MonoBehaviour {

	Coroutine cr;
	public static Shutter single;

	public Image imgBlack;
	string strCmd;

	bool bFadeOut;

	public List<ScrollItemCard> listCard;

	public ScrollItemCard NextShowCard
	{
		get
		{
			// An inactive card is reused and switched on. Only when every card is active is a new
			// one made from the CardItem prefab, centred under the first card's parent, so
			// listCard must hold at least one card.
			for (int i = 0; i < listCard.Count; i++)
			{
				if (listCard[i].gameObject.activeInHierarchy)
					continue;

				listCard[i].gameObject.SetActive(true);
				return listCard[i];
			}

			// 추가된 카드 생성.
			GameObject go = GameObject.Instantiate(ResourceMgr.GetEtcPrefab("CardItem"));
			RectTransform rt = go.transform as RectTransform;
			rt.SetParent(listCard[0].rtTransform.parent, false);
			rt.anchorMax = Vector2.one * 0.5f;
			rt.anchorMin = Vector2.one * 0.5f;

			// 예외처리
			ScrollItemCard card = go.GetComponent<ScrollItemCard>();
			card.btnCard.enabled = false;
			listCard.Add(card);

			return card;
		}
	}

	public void Awake()
	{
		single = this;
		imgBlack.raycastTarget = false;
	}

	public void Fade(string _strCmd, float fDelay = 0, float fFadeIn = 1, float fFadeOut = 1)
	{
		if (cr != null)
			StopCoroutine(cr);

		strCmd = _strCmd;
		// fFadeOut is the time to darken and fFadeIn the time to clear, both in unscaled seconds.
		cr = StartCoroutine(FadeInOut(fDelay, fFadeOut, fFadeIn));
	}

	IEnumerator FadeInOut(float fDelay, float fFadeOut, float fFadeIn)
	{
		if (fDelay > 0)
			yield return new WaitForSeconds(fDelay);

		Color co = imgBlack.color;
		float fTime = 0;
		imgBlack.raycastTarget = true;
		while(true)
		{
			fTime = Mathf.Min(fTime + Time.unscaledDeltaTime, fFadeOut);
			co.a = fTime / fFadeOut;
			imgBlack.color = co;
			yield return null;
			if (fTime.Equals(fFadeOut))
				break;
		}

		// The command runs only after the alpha has reached 1, so the page rebuild is hidden
		// behind full black.
		if (strCmd.Equals("InitActionTree"))
		{ 
			pageDefence.obj.actionTreeCanvas.InitActionTree(true);
			pageDefence.obj.SettingUI(UIActionType.eActionCardTree, true, string.Empty);

			if (!GC.GetBool(ValueKey.eReview) && GC.current.nDay>20)
			{
				GC.SetBool(ValueKey.eReview, true);
				UIMgr.GetMsg().SetYesNo("Review", BData.GetStrings("UI0163"), false);
			}
		}

		fTime = 0;
		while (true)
		{
			fTime = Mathf.Min(fTime + Time.unscaledDeltaTime, fFadeIn);
			co.a = 1-fTime / fFadeIn;
			imgBlack.color = co;
			yield return null;
			if (fTime.Equals(fFadeIn))
				break;
		}
		imgBlack.raycastTarget = false;
	}

}
