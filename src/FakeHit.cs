/*
 * On click, sends a level hit through Anals, tagged with Manager's unique ID.
 */
using System;
using UnityEngine;

[Serializable]
public class FakeHit : MonoBehaviour
{
	public Analytics Anals;

	public Manager Manager;

	public virtual void OnClick()
	{
		this.Anals.SendLevelHit(this.Manager.GetUniqueID());
	}

	public virtual void Main()
	{
	}
}
