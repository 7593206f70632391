/*
 * On click, runs Manager.SaveReport as a coroutine on this object.
 */
using System;
using UnityEngine;


[Serializable]
public partial class SendReport : MonoBehaviour {
	
	public Manager Manager;
	
	public virtual void OnClick() {
		StartCoroutine(Manager.SaveReport());
	}
	
}
