/*
 * Shows edge indicator images on a ScrollRect only where more content lies past the viewport.
 * Start takes the axis from the ScrollRect, with vertical winning if both are on. It then sizes
 * the indicators and sets bLoading, so the first LateUpdate runs OnChangeScroll once; after that,
 * OnChangeScroll runs only when it is called from outside. MoveMax and MoveMin animate the same
 * axis to one end through the MoveScroll coroutine, stopping any move still running.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;


/// <summary>
/// 세로/가로 스크롤 뷰에 붙이면 스크롤 상태를 체크해주는 스크립트
/// </summary>
public class ScrollPickMgr : MonoBehaviour
{

	public RectTransform rt;
	public Image img;				// 배경 이미지.
	public RectTransform rtTopPick;				// 윗부분 뿌직뿌직 이미지
	public RectTransform rtBottomPick;			// 아랫부분 뿌직뿌직 이미지
	public RectTransform rtLeftPick;			// 왼쪽부분 뿌직뿌직 이미지
	public RectTransform rtRightPick;			// 오른쪽부분 뿌직뿌직 이미지
	/// <summary>
	/// Zero means unset, and Start replaces it with 25 by 25.
	/// </summary>
	public Vector2 vPickScale = Vector2.zero;	// Pick크기

	public ScrollRect sr;						// 스크롤 뷰 연결.
	bool bLoading = false;			// 한부임 대기
	bool bVertical = false;			// 세로 스크롤인지
	bool bHorizontal = false;           // 가로 스크롤인지

	/// <summary>
	/// Holds the running MoveScroll coroutine, so a new move can stop it before starting.
	/// </summary>
	Coroutine crMove;

	private void Awake()
	{
		// The background ignores raycasts, so it does not take clicks meant for the scroll view.
		img.raycastTarget = false;
		rtTopPick.gameObject.SetActive(false);
		rtBottomPick.gameObject.SetActive(false);
		rtLeftPick.gameObject.SetActive(false);
		rtRightPick.gameObject.SetActive(false);
	}

	void Start()
	{
		bVertical = sr != null && sr.vertical;
		bHorizontal = sr != null && sr.horizontal;

		if (sr == null)
		{
			Debug.Log("[Error]참조할 ScrollRect를 지정해주세요.");
		}

		if (vPickScale == Vector2.zero)
			vPickScale = new Vector2(25, 25);

		if(bVertical)
		{
			if (!sr.vertical)
			{
				this.gameObject.SetActive(false);
				return;
			}

			this.gameObject.SetActive(true);
		}
		else if (bHorizontal)
		{
			if (!sr.horizontal)
			{
				this.gameObject.SetActive(false);
				return;
			}

			this.gameObject.SetActive(true);
		}	

		rtTopPick.sizeDelta = vPickScale;
		rtBottomPick.sizeDelta = vPickScale;
		rtLeftPick.sizeDelta = vPickScale;
		rtRightPick.sizeDelta = vPickScale;

		// With neither axis enabled, no indicator is turned on, and the deferred OnChangeScroll
		// then does nothing.
		if(bVertical)
		{
			rtTopPick.gameObject.SetActive(true);
			rtBottomPick.gameObject.SetActive(true);
		}
		else if(bHorizontal)
		{
			rtLeftPick.gameObject.SetActive(true);
			rtRightPick.gameObject.SetActive(true);
		}
		
		// The first check waits for LateUpdate, so it reads the viewport and content sizes after
		// this frame's updates rather than during Start.
		bLoading = true;
	}

	public void LateUpdate()
	{
		if (bLoading)
		{
            OnChangeScroll();
			bLoading = false;
		}

	}

    public void OnChangeScroll()
    {
        if (sr == null)
            return;
        if (bVertical)
        {
            OnChangeScrollVertical(sr);
        }
        else if(bHorizontal)
        {
            OnChangeScrollHorizontal(sr);
        }
    }

	/// <summary>
	/// 스크롤 값이 변경될때마다 그때마다 호출하여 상태갱신
	/// </summary>
	private void OnChangeScrollVertical(ScrollRect rect)
	{
		if (rect == null)
			return;

		// 스크롤공간이 뷰포트보다 작으면 rt를 숨겨줍니다.
		if (rect.viewport.rect.height >= rect.content.rect.height)
		{
			rtTopPick.gameObject.SetActive(false);
			rtBottomPick.gameObject.SetActive(false);
			return;
		}

		// 1 is the top and 0 the bottom; at 0.5 both indicators show, and at 1 only the top one
		// hides.
		var v = rect.verticalNormalizedPosition;

		// Top에 도달하면 Top 이미지를 숨겨줍니다.
		if (v >= 1f)
		{
			rtTopPick.gameObject.SetActive(false);
		}
		else
		{
			if (!rtTopPick.gameObject.activeSelf)
				rtTopPick.gameObject.SetActive(true);
		}


		// Bot에 도달하면 Bot 이미지를 숨겨줍니다.
		if (v <= 0f)
		{
			rtBottomPick.gameObject.SetActive(false);
		}
		else
		{
			if (!rtBottomPick.gameObject.activeSelf)
				rtBottomPick.gameObject.SetActive(true);
		}

	}

	private void OnChangeScrollHorizontal(ScrollRect rect)
	{
		if (rect == null)
			return;

		// 스크롤공간이 뷰포트보다 작으면 rt를 숨겨줍니다.
		if (rect.viewport.rect.width >= rect.content.rect.width)
		{
			rtLeftPick.gameObject.SetActive(false);
			rtRightPick.gameObject.SetActive(false);
			return;
		}

		// Here 0 is the left end and 1 the right end.
		var h = rect.horizontalNormalizedPosition;

		// 왼쪽 끝에 도달하면 Left 이미지를 숨겨줍니다.
		if (h <= 0f)
		{
			rtLeftPick.gameObject.SetActive(false);
		}
		else
		{
			if (!rtLeftPick.gameObject.activeSelf)
				rtLeftPick.gameObject.SetActive(true);
		}


		// 오른쪽 끝에 도달하면 Right 이미지를 숨겨줍니다.
		if (h >= 1f)
		{
			rtRightPick.gameObject.SetActive(false);
		}
		else
		{
			if (!rtRightPick.gameObject.activeSelf)
				rtRightPick.gameObject.SetActive(true);
		}

	}

	/// <summary>
	/// Moves from fDef by fDiff over about 0.2 unscaled seconds, because fTime grows by 5 per
	/// second up to 1, and then it snaps to fFinish. With fDef 0.7 and fDiff -0.7, it passes 0.35
	/// at half time and ends at 0. A zero fDiff ends at once without moving.
	/// </summary>
	IEnumerator MoveScroll(float fDiff, float fDef, float fFinish)
	{
		float fTime = 0;

		if (fDiff == 0)
			yield break;

		while (true)
		{
			fTime = Mathf.Min(fTime+ Time.unscaledDeltaTime*5, 1);

			if (bVertical)
			{
				sr.verticalNormalizedPosition = fDef + fDiff * fTime;
			}
			else if(bHorizontal)
			{
				sr.horizontalNormalizedPosition = fDef + fDiff * fTime;
			}
			// Mathf.Min caps fTime at exactly 1, so this equality test ends the loop.
			if (fTime == 1)
				break;
			yield return null;
		}
		if (bVertical)
		{
			sr.verticalNormalizedPosition = fFinish;
		}
		else if (bHorizontal)
		{
			sr.horizontalNormalizedPosition = fFinish;
		}
	}

	/// <summary>
	/// Vertical goes to 0 (the bottom) and horizontal to 1 (the right). A position already within
	/// 0.01 of the target counts as there, and nothing moves.
	/// </summary>
	public void MoveMax()
	{
		if (sr == null)
			return;

		if (crMove != null)
			StopCoroutine(crMove);

		float v = 0;

		if (bVertical)
		{
			v = sr.verticalNormalizedPosition;
			if (0f <= v && v <= 0.01f)
				return;
			crMove = StartCoroutine(MoveScroll(-v, v, 0));
		}
		else if (bHorizontal)
		{
			v = sr.horizontalNormalizedPosition;
			if (0.99f <= v && v <= 1)
				return;
			crMove = StartCoroutine(MoveScroll(1 - v, v, 1));
		}
			
	}

	/// <summary>
	/// The mirror of MoveMax: vertical goes to 1 (the top) and horizontal to 0 (the left).
	/// </summary>
	public void MoveMin()
	{
		if (sr == null)
			return;

		if (crMove != null)
			StopCoroutine(crMove);

		float v = 0;

		if (bVertical)
		{
			v = sr.verticalNormalizedPosition;
			if (0.99f <= v && v <= 1)
				return;
			crMove = StartCoroutine(MoveScroll(1 - v, v, 1));
		}
		else if (bHorizontal)
		{
			v = sr.horizontalNormalizedPosition;
			if (0f <= v && v <= 0.01f)
				return;
			crMove = StartCoroutine(MoveScroll(-v, v, 0));
		}

	}

}
