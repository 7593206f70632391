/*
 * On click, runs Manager's EndTrip routine as a coroutine owned by this component.
 */
using System;
using UnityEngine;

[Serializable]
public class EndTrip : MonoBehaviour
{
	public Manager Manager;

	public virtual void OnClick()
	{
		base.StartCoroutine_Auto(this.Manager.EndTrip());
	}

	public virtual void Main()
	{
	}
}
