/*
 * On click, stores the current gravity y as Manager.NudgeOffset.
 */
using System;
using UnityEngine;


[Serializable]
public partial class ResetNudge : MonoBehaviour {
	
	public Manager Manager;
	
	public virtual void OnClick() {
		Manager.NudgeOffset = Input.gyro.gravity.y;
	}
	
}
