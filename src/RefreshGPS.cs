using System;
using UnityEngine;


[Serializable]
public partial class RefreshGPS : MonoBehaviour {
	
	// Required variables
	public Manager Manager;
	
	/// <summary>
	/// Does nothing on click; the button has no effect.
	/// </summary>
	public virtual void OnClick() {
	}
	
}
