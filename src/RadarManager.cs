/*
 * Places up to ten report blips around the device's position (Manager.NewPos) on every frame,
 * using Manager.Reports as the source. For each filled slot, it turns the matching Radars arm to
 * the great-circle bearing. It moves the Blips child out along that arm according to distance,
 * then sizes and colours it from report.z. A blip's local y holds the distance as km*1000+1200,
 * and RadarLabel reads that value back to show its distance text.
 */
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
		
		Vector2 newPos = this.Manager.NewPos;
		
		Vector3 report;
		// Index i links Reports, Labels, Radars, Blips and Sprites, so each array needs at least
		// ten entries. A report whose x (latitude) is 0 counts as an empty slot, and its arm and
		// label are hidden.
		for( int i = 0; (i < 10); ++i) {
			report = this.Manager.Reports[i];
			if (report.x == 0){
				Labels[i].SetActive(false);
				Radars[i].gameObject.SetActive(false);
			} else {
				Labels[i].SetActive(true);
				Radars[i].gameObject.SetActive(true);
				float dLon = ((report.y - newPos.y) * (Mathf.PI / 180));
				float lat1 = (newPos.x * 0.01745f);
				float lat2 = (report.x * 0.01745f);
				float bearingY = (Mathf.Sin(dLon) * Mathf.Cos(lat2));
				float bearingX = ((Mathf.Cos(lat1) * Mathf.Sin(lat2)) - ((Mathf.Sin(lat1) * Mathf.Cos(lat2)) * Mathf.Cos(dLon)));
				// This is the initial bearing from the device to the report, in degrees from -180
				// to 180, and it becomes the arm's z angle.
				float bearing = ((Mathf.Atan2(bearingY, bearingX) * Mathf.Rad2Deg));
				var newRotation = Radars[i].localRotation;
				var newEulerAngles = newRotation.eulerAngles;
				newEulerAngles.z = bearing;
				newRotation.eulerAngles = newEulerAngles;
				Radars[i].localRotation = newRotation;
				
				// For example, 2.5 km gives y = 3700, and a report at the device's own spot still
				// sits 1200 units out.
				float blipY = ((GetDistance(newPos, report) * 1000) + 1200);
				var newLocalPosition = Blips[i].localPosition;
				newLocalPosition.y = blipY;
				Blips[i].localPosition = newLocalPosition;
				
				// Resets the world rotation inherited from the arm so the blip sprite stays
				// upright.
				var newRotation2 = Blips[i].rotation;
				newRotation2.eulerAngles = new Vector3(0, 0, 0);
				Blips[i].rotation = newRotation2;
				// If z/60 is above 120 the blip is small and white, above 60 it is medium and
				// yellow, otherwise it is large and red. For example, z = 5000 gives 83.3, which
				// is yellow.
				if(!(report.z / 60 <= 120)) {
					Blips[i].localScale = new Vector3(30, 30, 30);
					Sprites[i].color = Color.white;
				} else if(!(report.z / 60 <= 60)) {
					Blips[i].localScale = new Vector3(35, 35, 35);
					Sprites[i].color = Color.yellow;
				} else {
					Blips[i].localScale = new Vector3(40, 40, 40);
					Sprites[i].color = Color.red;
				}
				
			}
		}
	}
	
	/// <summary>
	/// Haversine distance in kilometres on a sphere of radius 6371 km, with x as latitude and y as
	/// longitude in degrees; passing a Vector3 report drops its z.
	/// </summary>
	public virtual float GetDistance(Vector2 Pos1, Vector2 Pos2) {
		float EarthRadiusKm = 6371;
		float dLat = ((Pos2.x - Pos1.x) * Mathf.Deg2Rad);
		float dLon = ((Pos2.y - Pos1.y) * Mathf.Deg2Rad);
		float a = (( Mathf.Sin( dLat/2 ) * Mathf.Sin( dLat/2 ) ) + ( Mathf.Sin( dLon/2 ) * Mathf.Sin( dLon/2 ) ) * Mathf.Cos( Pos1.x * Mathf.Deg2Rad) * Mathf.Cos( Pos2.x * Mathf.Deg2Rad));
		float c = (2 * Mathf.Atan2( Mathf.Sqrt( a ), Mathf.Sqrt( (1 - a) ) ));
		return (EarthRadiusKm * c);
	}
	
}
