using System;
using UnityEngine;


[Serializable]
public partial class RadarLabel : MonoBehaviour {
	
	public Manager Manager;
	
	public Transform Blip;
	public float Offset;
	public UILabel Lejbl;
	
	public virtual void Update() {
		// Blips at scale 30 or less get no label, so only the two larger recency sizes (40 and 35)
		// show a distance.
		if(!(Blip.localScale.x <= 30)) {
			var newpos = transform.position;
			newpos.x = Blip.position.x + Offset;
			transform.position = newpos;
			
			var newpos2 = transform.position;
			newpos2.y = Blip.position.y;
			transform.position = newpos2;
			
			if (this.Manager.ImperialUnits){
				// Undoes the radar mapping of 1000 units per km plus 1200 offset: localPosition.y
				// 3200 gives 2.00km or 1.24mi.
				Lejbl.text = ((Blip.localPosition.y - 1200) / 1000 / 1.60934f).ToString("F2") + "mi";
				return;
			}
				Lejbl.text = ((Blip.localPosition.y - 1200) / 1000).ToString("F2") + "km";
			
		}
		else
			Lejbl.text = string.Empty;
	}
	
}
