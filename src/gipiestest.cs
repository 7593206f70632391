/*
 * Polls the device's location service and, for each new fix, works out the distance from the
 * previous fix and the speed between the two. It shows the latest longitude on screen.
 */
using System;
using UnityEngine;


[Serializable]
public partial class gipiestest : MonoBehaviour {
	public Vector2 LastPos;
		public float LastTime;
		public float Speed;
		public float Distance;
		public float TimeDifference;
		public string GPSDatas;
		
		
		public virtual void Start() {
			if (!Input.location.isEnabledByUser)
			return;
			// Asks for 5 m accuracy and updates after every 1 m of movement; if the user has
			// disabled location, the service is never started.
			Input.location.Start(5f, 1f);
		}
		
		public virtual void Update() {
			LocationInfo fix = Input.location.lastData;
			// An unchanged timestamp means no new fix, so the stored values stay as they are.
			if (fix.timestamp == LastTime)
				return;
			Distance = GetDistance(LastPos.x, LastPos.y, fix.latitude, fix.longitude);
			// For example, 0.05 km over 10 s gives 0.005 * 3600 = 18 km/h.
			TimeDifference = (float)fix.timestamp - LastTime;
			// Kilometres over seconds, in km/h.
			Speed = Distance / TimeDifference * 3600;
			LastPos = new Vector2(fix.latitude, fix.longitude);
			LastTime = (float)fix.timestamp;
			GPSDatas = fix.longitude.ToString();
		}
		
		public virtual void OnGUI() {
			// Shows GPSDatas, the last fix's longitude.
			GUI.Label(new Rect((Screen.width / 4), 20, 200, 30), ("Longitude " + GPSDatas));
		}
		
		/// <summary>
		/// Same haversine as RadarManager.GetDistance, but with latitude and longitude passed
		/// separately in degrees; the result is in kilometres.
		/// </summary>
		public virtual float GetDistance(float lat1, float lon1, float lat2, float lon2) {
			float EarthRadiusKm = 6371;
			float dLat = ((lat2 - lat1) * Mathf.Deg2Rad);
			float dLon = ((lon2 - lon1) * Mathf.Deg2Rad);
			float a = (( Mathf.Sin( dLat/2 ) * Mathf.Sin( dLat/2 ) ) + ( Mathf.Sin( dLon/2 ) * Mathf.Sin( dLon/2 ) ) * Mathf.Cos( lat1 * Mathf.Deg2Rad) * Mathf.Cos( lat2 * Mathf.Deg2Rad));
			float c = (2 * Mathf.Atan2( Mathf.Sqrt( a ), Mathf.Sqrt( (1 - a) ) ));
			return (EarthRadiusKm * c);
		}
		
		
	
}
