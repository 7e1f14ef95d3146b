/*
 * Shows an owned area as a display-only room card in a succession list, with an optional
 * succession or keep badge.
 */
using UnityEngine;
using UnityEngine.UI;
using CC;

public class ScrollItemSuccPlayerRoom : MonoBehaviour
{
	public ScrollItemCard itemCard;
	public Image imgState;
	public PlayerAreaData data;

	public void InitItem(PlayerAreaData _data, int nState = 0)
	{
		data = _data;
		SetState(nState);

		itemCard.InitRoomCard(CardCmd.eRoomSucc, data);

		// The button is disabled after InitRoomCard, so the card cannot be clicked in this list.
		itemCard.btnCard.enabled = false;
		gameObject.SetActive(true);
	}

	public void SetState(int nState)
	{
		if (imgState != null)
		{
			imgState.gameObject.SetActive(nState != 0);
			if (nState == 1)
				imgState.sprite = ResourceMgr.GetEtcSprite("succession");
			else if (nState == 2)
				imgState.sprite = ResourceMgr.GetEtcSprite("keep");
		}
	}
}
