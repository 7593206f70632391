using System;
using UnityEngine;


[Serializable]
public partial class RefreshGPS : MonoBehaviour {
	
	// Required variables
	public Manager Manager;
	
	/// <summary>
	/// Fetches the GPS fix at once, without waiting for the next second.
	/// </summary>
	public virtual void OnClick() {
		Manager.RetrieveGPS();
	}
	
}
