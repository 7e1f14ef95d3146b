/*
 * Keeps an ordered list of states with a cursor for stepping forward and back. The nPoint setter
 * clamps the cursor into the list. nBackupPoint remembers where backState or SetState left from,
 * so the next nextState returns there instead of stepping ahead. Init must run before the other
 * members use the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class StateManager : MonoBehaviour {

	public bool isInit;

	List<object> listStates;
	int nPoint
	{
		get
		{
			return nIdx;
		}
		set
		{
			if (value >= listStates.Count)
			{
				// A value past the end clamps to the last index; for an empty list that is -1,
				// which the getters treat as no state.
				nIdx = listStates.Count - 1;
			}
			else if (value < 0)
			{
				nIdx = 0;
			}
			else
			{
				nIdx = value;
			}
		}
	}

	int nIdx = -1;
	int nBackupPoint = -1;

	// 다음것 반환
	public object nextState
	{
		get
		{
			if (nPoint == -1)
				return null;

			// At index 2, backState saves 2 and moves to 1, and nextState then jumps back to 2
			// instead of stepping to 2 from 1.
			if (nBackupPoint == -1)
				nPoint++;
			else
				nPoint = nBackupPoint;

			nBackupPoint = -1;

			return listStates[nPoint];
		}
	}

	// 이전것 반환
	public object backState
	{
		get
		{
			if (nPoint == -1)
				return null;

			nBackupPoint = nPoint;
			nPoint--;
			return listStates[nPoint];
		}
	}

	// 현재것 반환
	public object nowState
	{
		get
		{
			if (nPoint == -1)
				return null;

			return listStates[nPoint];
		}
	}

	public void Init<T>(List<T> list)
	{
		listStates = new List<object>();
		for (int i = 0; i < list.Count; i++)
			listStates.Add(list[i]);
		nPoint = 0;
		nBackupPoint = -1;
		isInit = true;
	}

	public bool IsLast(object obj)
	{
		if (nowState == null)
			return false;
		
		if (listStates.Count == 0)
			return false;

		if (Equals(listStates[listStates.Count - 1], obj))
			return true;

		return false;
	}

	public void SetState(object obj)
	{
		if(listStates != null && listStates.Count > 0)
		{
			nBackupPoint = nPoint;
			nPoint = listStates.IndexOf(obj);
		}
	}

	public void RemoveState(object obj)
	{
		if (listStates.Contains(obj))
			listStates.Remove(obj);
		// The setter clamps the point back into the shorter list.
		nPoint = nPoint;
	}

	public void AddState(object obj)
	{
		if (!listStates.Contains(obj))
			listStates.Add(obj);
	}

    public void AddState(object obj, object objStan)
    {
        int nIndexStan = listStates.IndexOf(objStan);
        listStates.Insert(nIndexStan + 1, obj);
    }
}
