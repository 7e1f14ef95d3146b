/*
 * Keeps the current sort key for a list screen, cycles it with Next, shows its label, and sorts
 * monster or prisoner lists by it. Init must run first with a non-empty list of allowed keys, and
 * Next wraps back to the first key after the last. Each Sort orders the list ascending by the key
 * and then reverses it, so the largest values come first.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

using CC;

public class SortMgr : MonoBehaviour
{
	public enum SortType
	{
		eNone = -1,
		eHP,
		eAtk,
		eDef,
		eLv,
		eGet,
		eGrade,
		eMental,
		eNonTraining,
		eNonBatch
	}

	public Text textSort;
	public bool isInit;
	SortType eNowSort;

	List<SortType> list;
	int nIdx;
	public void Init(List<SortType> _list, SortType eStart = SortType.eNone)
	{
		if (_list == null)
			return;

		list = _list;

		// A start key that is not in the list falls back to the list's first entry.
		if (eStart != SortType.eNone && list.Contains(eStart))
		{
			eNowSort = eStart;
		}
		else
		{ 
			eNowSort = list[0];
		}

		nIdx = list.IndexOf(eNowSort);

		isInit = true;

		SetText();
	}

	public void Next()
	{
		if (!isInit)
			return;

		nIdx++;
		if (nIdx < 0 || nIdx >= list.Count)
			nIdx = 0;

		eNowSort = list[nIdx];

		SetText();
	}

	public void Sort(List<PlayerMonsterData> listData)
	{
		listData.Sort(delegate (PlayerMonsterData x, PlayerMonsterData y)
		{
			// The stats are worked out for both sides on every comparison, from the monster and
			// its upgrade flag.
			var statX = GC.GetBaseStat(x, x.bUpgrade, false);
			var statY = GC.GetBaseStat(y, y.bUpgrade, false);

			switch(eNowSort)
			{
				case SortType.eHP:					return statX.fCalcHP.CompareTo(statY.fCalcHP);
				case SortType.eAtk:					return statX.fCalcAtk.CompareTo(statY.fCalcAtk);
				case SortType.eDef:					return statX.fCalcDef.CompareTo(statY.fCalcDef);
				case SortType.eLv:					return x.nLevel.CompareTo(y.nLevel);
				case SortType.eGet:					return x.uID.CompareTo(y.uID);
				case SortType.eGrade:				return x.byGrade.CompareTo(y.byGrade);
				case SortType.eNonTraining:			return x.bUpgrade.CompareTo(y.bUpgrade);
				// The comparison is negated, so after the reverse the smaller uBattleArea comes
				// first: 0 and 5 sort as 5, 0 and reverse to 0, 5.
				case SortType.eNonBatch:			return x.uBattleArea.CompareTo(y.uBattleArea) * -1;
			}
			return 1;
		});

		listData.Reverse();
	}

	public void Sort(List<PlayerPrisonerData> listData)
	{
		listData.Sort(delegate (PlayerPrisonerData x, PlayerPrisonerData y)
		{
			var unitX = BData.GetUnit(x.sID);
			var unitY = BData.GetUnit(y.sID);

			switch (eNowSort)
			{
				case SortType.eGet:			return x.uID.CompareTo(y.uID);
				case SortType.eGrade:		return unitX.byGrade.CompareTo(unitY.byGrade);
				case SortType.eMental:
					// A prisoner under torture counts as mental 0, so after the reverse it ranks
					// with the lowest.
					int nMentalX = x.isTorture? 0 : x.nMental;
					int nMentalY = y.isTorture? 0 : y.nMental;
					return nMentalX.CompareTo(nMentalY);
			}
			return 1;
		});

		listData.Reverse();
	}

	void SetText()
	{
		switch (eNowSort)
		{
			case SortType.eAtk:					textSort.text = BData.GetStrings("UI0150"); break;
			case SortType.eDef:					textSort.text = BData.GetStrings("UI0151"); break;
			case SortType.eGet:					textSort.text = BData.GetStrings("UI0174"); break;
			case SortType.eGrade:				textSort.text = BData.GetStrings("UI0175"); break;
			case SortType.eHP:					textSort.text = BData.GetStrings("UI0149"); break;
			case SortType.eLv:					textSort.text = BData.GetStrings("UI0173"); break;
			case SortType.eMental:				textSort.text = BData.GetStrings("ui_sort_mental"); break;
			case SortType.eNonTraining:			textSort.text = BData.GetStrings("ui_sort_nontraining"); break;
			case SortType.eNonBatch:			textSort.text = BData.GetStrings("ui_sort_nonbatch"); break;
		}
	}
}
