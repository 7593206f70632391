/*
 * On click, starts a trip through Manager.StartTrip.
 */
using System;
using UnityEngine;


[Serializable]
public partial class StartTrip : MonoBehaviour {
	
	public Manager Manager;
	
	public virtual void OnClick() {
		Manager.StartTrip();
	}
}
