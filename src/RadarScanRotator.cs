/*
 * Spins this object's z rotation down by 30 degrees per second, one full turn every 12 seconds.
 */
using System;
using UnityEngine;


[Serializable]
public partial class RadarScanRotator : MonoBehaviour {
	public virtual void Update() {
		float z = transform.rotation.eulerAngles.z - (Time.deltaTime * 30);
		var newRotation = transform.rotation;
		var newEulerAngles = newRotation.eulerAngles;
		newEulerAngles.z = z;
		newRotation.eulerAngles = newEulerAngles;
		transform.rotation = newRotation;
	}
	
}
