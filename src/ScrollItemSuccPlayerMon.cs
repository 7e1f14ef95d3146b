/*
 * Shows an owned monster as a display-only card in a succession list, with a badge for its state.
 */
using UnityEngine;
using UnityEngine.UI;
using CC;

/// <summary>
/// 용사 관리 스크롤 아이템 컨트롤.
/// UI 관련 (로컬데이터)
/// </summary>
public class ScrollItemSuccPlayerMon : MonoBehaviour
{
	public ScrollItemCard itemCard;
	public Image imgState;
	public PlayerMonsterData data;

	public void InitItem(PlayerMonsterData _data, int nState = 0)
	{
		data = _data;
		SetState(nState);

		// 정보 갱신
		itemCard.InitUnitCard(CardCmd.eMonSucc, data);

		itemCard.btnCard.enabled = false;
		gameObject.SetActive(true);
	}

	public void SetState(int nState)
	{
		if (imgState != null)
		{
			// 0 hides the badge, 1 shows the succession sprite and 2 the keep sprite; any other
			// value shows whatever sprite the badge already held.
			imgState.gameObject.SetActive(nState != 0);
			if (nState == 1)
				imgState.sprite = ResourceMgr.GetEtcSprite("succession");
			else if (nState == 2)
				imgState.sprite = ResourceMgr.GetEtcSprite("keep");
		}
	}
}
