/*
 * A pool of copies of one prefab. The constructor creates the given number of inactive copies and
 * hands each new copy to the creation callback (callers parent them there). Get returns an active
 * copy, creating another when none is free; Unspawn and Destroy take a copy back inactive, and
 * DestroyAll takes every copy in use back. Copies destroyed by their scene are dropped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameObjectPool
{
	private GameObject myPrefab;
	private Action<GameObject> myOnCreate;
	private Transform myParent;
	private bool myPersistent;
	private List<GameObject> myFree = new List<GameObject>();
	private List<GameObject> myInUse = new List<GameObject>();

	/// <param name="aPrefab">The object copied.</param>
	/// <param name="aCount">How many copies are created at once.</param>
	/// <param name="anOnCreate">Called with each new copy (may be null).</param>
	/// <param name="aParent">When set, new copies are placed under it.</param>
	/// <param name="aPersistent">When true, new copies outlive scene loads.</param>
	public GameObjectPool(GameObject aPrefab, uint aCount, Action<GameObject> anOnCreate, Transform aParent = null, bool aPersistent = false)
	{
		myPrefab = aPrefab;
		myOnCreate = anOnCreate;
		myParent = aParent;
		myPersistent = aPersistent;
		for (uint i = 0; i < aCount; i++)
		{
			myFree.Add(Create());
		}
	}

	private GameObject Create()
	{
		GameObject copy = UnityEngine.Object.Instantiate(myPrefab);
		copy.SetActive(false);
		if (myParent != null)
		{
			copy.transform.parent = myParent;
		}
		if (myPersistent)
		{
			UnityEngine.Object.DontDestroyOnLoad(copy);
		}
		if (myOnCreate != null)
		{
			myOnCreate(copy);
		}
		return copy;
	}

	/// <summary>
	/// A copy taken out of the pool, active.
	/// </summary>
	public GameObject Get()
	{
		GameObject copy = null;
		while (copy == null && myFree.Count > 0)
		{
			copy = myFree[myFree.Count - 1];
			myFree.RemoveAt(myFree.Count - 1);
		}
		if (copy == null)
		{
			copy = Create();
		}
		myInUse.Add(copy);
		copy.SetActive(true);
		return copy;
	}

	/// <summary>
	/// Puts a copy back into the pool, inactive.
	/// </summary>
	public void Unspawn(GameObject aCopy)
	{
		if (aCopy == null)
		{
			return;
		}
		myInUse.Remove(aCopy);
		aCopy.SetActive(false);
		if (!myFree.Contains(aCopy))
		{
			myFree.Add(aCopy);
		}
	}

	/// <summary>
	/// Takes a copy out of use; it goes back into the pool, inactive.
	/// </summary>
	public void Destroy(GameObject aCopy)
	{
		Unspawn(aCopy);
	}

	/// <summary>
	/// Takes every copy in use back into the pool.
	/// </summary>
	public void DestroyAll()
	{
		List<GameObject> inUse = new List<GameObject>(myInUse);
		for (int i = 0; i < inUse.Count; i++)
		{
			Unspawn(inUse[i]);
		}
		myInUse.Clear();
	}
}

// Pool code is grouped under this namespace name; files import it without using anything from
// it (the pool itself stays global for the files that do not), so it is declared here.
namespace PG
{
}
