/*
 * Fills one torture-tool slot. It always shows the tool icon, and when a player torture record is
 * given it also shows the prisoner and monster icons and a countdown of the days left. The three
 * Show methods open the shared PopupTortureTool tooltip anchored to the matching image, and the
 * prisoner and monster ones do nothing for an empty slot.
 */
using UnityEngine;
using UnityEngine.UI;
using CC;

public class ScrollItemTortureTool : MonoBehaviour
{
	public Image imgTorture;

	public Image imgPrisoner;
	public Image imgMonster;
	public Text textDDay;

	public GameObject goChain;
	public GameObject goChain2;

	public GameObject goPrisonerSlot;
	public GameObject goMosnterSlot;
	public GameObject goCalenderSlot;

	TortureToolKey eKey;
	PlayerTortureData dataPlayer = null;
	public void Init(TortureToolKey _eKey, PlayerTortureData _dataPlayer = null)
	{
		eKey = _eKey;
		dataPlayer = _dataPlayer;

		// With no record, the prisoner and monster slots are hidden and the day text stays empty.
		goPrisonerSlot.SetActive(!(_dataPlayer == null));
		goMosnterSlot.SetActive(!(_dataPlayer == null));
		textDDay.text = string.Empty;

		imgTorture.sprite = BData.GetTortureToolData(eKey).icon;
		if (dataPlayer != null)
		{
			imgPrisoner.sprite = BData.GetUnit(GC.GetPlayerPrisoner(dataPlayer.uPrisonerID).sID).imgIcon;
			imgMonster.sprite = BData.GetUnit(GC.GetPlayerMonster(dataPlayer.uTortureMonsterID).sID).imgIcon;
			// The days left are nEndDay minus GC.nRefDay, so 12 - 9 gives "D-\n3"; the N0 format
			// adds group separators to large values.
			textDDay.text = "D-\n" + (dataPlayer.nEndDay - GC.nRefDay).ToString("N0");
		}

		gameObject.SetActive(true);
	}

	public void ShowTortureToolTooltip()
	{
		PopupTortureTool.single.ShowTooltip(BData.GetStrings("ui_torturetool") + " : " + BData.GetTortureToolData(eKey).strName,
											BData.GetTortureToolData(eKey).strDesc, imgTorture.rectTransform);
	}

	public void ShowPrisonerTooltip()
	{
		if (dataPlayer == null)
			return;

		PopupTortureTool.single.ShowTooltip(BData.GetStrings("ui_prisoner") + " : " + BData.GetUnit(GC.GetPlayerPrisoner(dataPlayer.uPrisonerID).sID).strName,
											string.Empty, imgPrisoner.rectTransform);
	}

	public void ShowTortureMosnterTooltip()
	{
		if (dataPlayer == null)
			return;

		PopupTortureTool.single.ShowTooltip(BData.GetStrings("UI0012") + " : " + BData.GetUnit(GC.GetPlayerMonster(dataPlayer.uTortureMonsterID).sID).strName,
											string.Empty, imgMonster.rectTransform);
	}
}
