using System;
using UnityEngine;


[Serializable]
public partial class RadarManager : MonoBehaviour {
	
	public Manager Manager;

	public Transform[] Blips;
	
	public UISprite[] Sprites;
	
	public Transform[] Radars;
	public GameObject[] Labels;

	
	public virtual void Update() {
		UpdateRotations();
	}
	
	public virtual void UpdateRotations() {
		
		Vector2 newPos = default(Vector2);
		newPos = this.Manager.NewPos;
		
		Vector3 BlipOne = default(Vector3);
		for( int i = 0; (i < 10); ++i) {
			BlipOne = this.Manager.Reports[i];
			// A zero first component marks an empty report slot; its label and radar arm are
			// hidden. Assumes ten entries in every array.
			if (BlipOne.x == 0){
				Labels[i].SetActive(false);
				Radars[i].gameObject.SetActive(false);
			} else {
				Labels[i].SetActive(true);
				Radars[i].gameObject.SetActive(true);
				float y = ((BlipOne.y - newPos.y) * (Mathf.PI / 180));
				float x = (newPos.x * 0.01745f);
				float x2 = (BlipOne.x * 0.01745f);
				float y2 = (Mathf.Sin(y) * Mathf.Cos(x2));
				// Initial great-circle bearing from current position to the report, in degrees via
				// Atan2, used as the arm's z rotation.
				float x3 = ((Mathf.Cos(x) * Mathf.Sin(x2)) - ((Mathf.Sin(x) * Mathf.Cos(x2)) * Mathf.Cos(y)));
				float z = ((Mathf.Atan2(y2, x3) * Mathf.Rad2Deg));
				float z2 = z;
				var newRotation = Radars[i].localRotation;
				var newEulerAngles = newRotation.eulerAngles;
				newEulerAngles.z = z2;
				newRotation.eulerAngles = newEulerAngles;
				Radars[i].localRotation = newRotation;
				
				// One kilometre maps to 1000 local units, pushed out by 1200 so near reports clear
				// the centre.
				float y3 = ((GetDistance(newPos, BlipOne) * 1000) + 1200);
				var newLocalPosition = Blips[i].localPosition;
				newLocalPosition.y = y3;
				Blips[i].localPosition = newLocalPosition;
				
				Vector3 Right = new Vector3(0, 0, 0);
				var newRotation2 = Blips[i].rotation;
				var newEulerAngles2 = newRotation2.eulerAngles;
				// Resets world rotation so the blip stays upright whatever the arm angle.
				newEulerAngles2 = Right;
				newRotation2.eulerAngles = newEulerAngles2;
				Blips[i].rotation = newRotation2;
				// The z component divided by 60 is compared in tiers: over 120 gives small white,
				// over 60 medium yellow, else large red.
				if(!(BlipOne.z / 60 <= 120)) {
					Blips[i].localScale = new Vector3(30, 30, 30);
					Sprites[i].color = Color.white;
				} else if(!(BlipOne.z / 60 <= 60)) {
					Blips[i].localScale = new Vector3(35, 35, 35);
					Sprites[i].color = Color.yellow;
				} else {
					Blips[i].localScale = new Vector3(40, 40, 40);
					Sprites[i].color = Color.red;
				}
				
			}
		}
	}
	
	public virtual float GetDistance(Vector2 Pos1, Vector2 Pos2) {
		float EarthRadiusKm = 6371;
		float Lat1Radians = ((Pos2.x - Pos1.x) * Mathf.Deg2Rad);
		float Lon1Radians = ((Pos2.y - Pos1.y) * Mathf.Deg2Rad);
		// Haversine formula with x as latitude and y as longitude, both in degrees.
		float a = (( Mathf.Sin( Lat1Radians/2 ) * Mathf.Sin( Lat1Radians/2 ) ) + ( Mathf.Sin( Lon1Radians/2 ) * Mathf.Sin( Lon1Radians/2 ) ) * Mathf.Cos( Pos1.x * Mathf.Deg2Rad) * Mathf.Cos( Pos2.x * Mathf.Deg2Rad));
		float c = (2 * Mathf.Atan2( Mathf.Sqrt( a ), Mathf.Sqrt( (1 - a) ) ));
		return (EarthRadiusKm * c);
	}
	
}
