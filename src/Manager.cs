/*
 * Runs a driving dashboard that reads position and speed from an Android Java class and shows
 * speed, distance, trip cost and the nearest reported point. It also exchanges reports, trips and
 * user status with a web server. Start sets up units, language and the Java class, then launches
 * the status, connectivity and report coroutines. Update recomputes button and warning visibility
 * every frame; only while EngineRunning is set does it poll GPS once a second, refresh the
 * readouts and schedule server calls from elapsed-time counters. State is shared through fields
 * such as NewPos, NewSpeed, Reports, LastPos and LastTime, and through PlayerPrefs keys such as
 * Status, InternetAvailable, ImperialUnits and FuelPer100KM.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

[System.Serializable]
public class Manager: MonoBehaviour {

	/// <summary>
	/// Distances and speeds are always held in km and km/h; when this is true they are only divided
	/// by 1.60934 for display.
	/// </summary>
	public bool ImperialUnits;
	public UIButton ImperialFuelButton;
	public UIButton MetricFuelButton;
	public GameObject FuelLiterLabel;
	public GameObject FuelGallonLabel;

	public AudioSource AudioUp;
	public AudioSource AudioDown;

	/// <summary>
	/// Set in Update with hysteresis: it becomes true within 0.05 km of Reports[0] and clears only
	/// beyond 0.1 km, so the remove and confirm buttons do not flicker at a single boundary.
	/// </summary>
	public bool ReportZone;

	public GameObject CydazaAd;
	public GameObject CydazaAdSmall;
	
	/// <summary>
	/// Gates the GPS, timer and readout work in Update. Start clears it, StartRunning sets it, and
	/// opening the web view or a composer clears it again.
	/// </summary>
	public bool EngineRunning = true;
	public bool BannerShow;
	public bool BannerInit;

	public GameObject EULA;

	public GameObject MainMenu;

	public AdMobGUIManager AdMobiOS;

	public GameObject AdMobAndroid;
	public GameObject ReportButton;
	public GameObject RemoveButton;
	public GameObject ConfirmButton;

	public GameObject GONoInternet;
	public GameObject GONoGPS;
	public GameObject GONoInternetGPS;

	public GameObject BannedButton;

	/// <summary>
	/// Seconds left before a queued report is sent. CancelReport sets it to -56, which StartReport
	/// reads as the cancel marker.
	/// </summary>
	public float ReportCancelCounter;
	public GameObject ReportCancelButton;
	public UILabel ReportCancelLabel;
	public UILabel ReportCancelCountLabel;
	
	public bool Reporting;
	public Vector2 ReportLocation;
	public Analytics Anals;
	/// <summary>
	/// Each entry holds latitude in x, longitude in y and an age in z that UpdateReportTimes
	/// advances on every running frame. Entry 0 drives the distance readout, the report zone and
	/// the address. UpdateReportTimes and GetReports both need at least ten entries.
	/// </summary>
	public Vector3[] Reports;

	public Transform Radar;
	public RadarManager RadarManager;
	
	
	public float NewAltitude;
	public float NewAccuracy;

	public UILabel CompassLabel;
	public UILabel Altitude;

	public UISprite[] AccuracySprite;
	public UILabel IDLabel;
	public UIButton StartButton;
	public UILabel StartMessage;
	public UILabel SpeedLabel;
	public UILabel Status;
	public Transform SpeedDial;
	public UILabel NudgeLabel;
	public Transform NudgeGraphic;
	public float NudgeOffset;
	public float NudgeCounter;

	public bool SendingReport;

	public GameObject TripStartButton;
	public GameObject TripEndButton;

	public float RadarRotation;

	/// <summary>
	/// AverageSpeed is AverageSpeedSum / AverageSpeedNumber, a per-frame mean of smoothed speeds
	/// above 1.
	/// </summary>
	public float AverageSpeed;
	public float AverageSpeedSum;
	public float AverageSpeedNumber;
	public float TopSpeed;
	public UILabel AverageSpeedLabel;
	public UILabel TopSpeedLabel;

	public UILabel ClosestPoliceDistanceHeading;
	public Transform ClosestPoliceBlip;
	public UISprite PoliceBackground;

	public GameObject SpeedoMetric;
	public GameObject SpeedoImperial;

	public UILabel PoliceAddress;
	public UILabel DistanceLabel;
	public UILabel DistanceUnit;
	public UILabel PoliceDistanceUnit;
	public UILabel SpeedUnit;

	public UILabel DistanceHeader;
	public UILabel CostHeader;
	public UILabel CostLabel;
	public UILabel CostCurrency;
	public UILabel CurTimeLabel;
	public UILabel StartTimeLabel;
	public UILabel DurationTimeLabel;
	/// <summary>
	/// Lifetime distance in km, accumulated by UpdateGPS. TripDistance is the same measure for the
	/// active trip only.
	/// </summary>
	public float Distance;
	public float TripDistance;
	public float TripTime;
	public bool TripActive;
	/// <summary>
	/// Trip upload buffer. StartTrip appends "****" and the start time, and UpdateGPS appends
	/// "*seconds,lon,lat,alt,speed" for each accepted step. EndTrip clears it only after a
	/// successful upload, so data from a failed upload is sent again with the next trip.
	/// </summary>
	public string TripString;
	public DateTime TripStartTime;
	public float TripStart;
	
	public Vector2 TestPos;
	public float TestRot;
	public float CompassHeading;
	/// <summary>
	/// LastPos and LastTime record the position and real time of the last accepted step. A LastTime
	/// of 0 means nothing has been accepted yet; Update then hides the report button, and UpdateGPS
	/// accepts the next step unconditionally.
	/// </summary>
	public Vector2 LastPos;
	public float LastTime;
	public float LastSpeed;
	/// <summary>
	/// x is latitude and y is longitude in degrees, as filled by RetrieveGPS. An x of 0 is treated
	/// throughout as no position yet.
	/// </summary>
	public Vector2 NewPos;
	public float Speed;
	public float SpeedTest;
	public float OldSpeed;
	/// <summary>
	/// Raw speed in km/h from the Java class or GPSData. Speed is a smoothed copy that drives the
	/// dial and the average.
	/// </summary>
	public float NewSpeed;
	public AndroidJavaClass gpsActivityJavaClass;
	public string GPSStatusMessage;
	
	/// <summary>
	/// Seconds since each periodic task last ran. Update advances these only while EngineRunning is
	/// set.
	/// </summary>
	public float TestInternetCounter;
	public float GetReportsCounter;
	public float GetCompassCounter;
	public float SendAnalyticsCounter;
	
	public float GetGPSCounter;

	public LanguageSelector LanguageSelector;

	// The address that TestInternetAvailability pings.
	public string PingAddress = "74.125.224.72";

	

	public virtual void Start() {
		
		EngineRunning = false;
		
		StartCoroutine(GetUserStatus());
		StartCoroutine(TestInternetAvailability());
		
		IDLabel.text = "ID: " + GetUniqueID();
		
		Application.targetFrameRate = 30;
		
		AndroidJNI.AttachCurrentThread();
		
		gpsActivityJavaClass = new AndroidJavaClass("com.dorriria.drivehelp.GPSTest");
				
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		if(PlayerPrefs.HasKey("LanguageAbbrev")) {
			LanguageSelector.ChangeLanguage(PlayerPrefs.GetString("LanguageAbbrev"));
		}
		
		// Only the presence of the key matters, because SwitchToMetric deletes it rather than
		// storing 0.
		if(PlayerPrefs.HasKey("ImperialUnits")) {
			ImperialUnits = true;
			FuelLiterLabel.SetActive(false);
			FuelGallonLabel.SetActive(true);
			ImperialFuelButton.isEnabled = false;
			MetricFuelButton.isEnabled = true;
		} else {
			ImperialUnits = false;
			FuelLiterLabel.SetActive(true);
			FuelGallonLabel.SetActive(false);
			ImperialFuelButton.isEnabled = true;
			MetricFuelButton.isEnabled = false;
		}
		
		// The Java class has to exist by this point, because UpdateGPS queries it for the GPS
		// status.
		UpdateGPS();

		StartTimeLabel.text = "--";
		DurationTimeLabel.text = "--";
		DistanceLabel.text = "--";
		CostLabel.text = "--";
		CurTimeLabel.text = "--";
		PoliceAddress.text = "--";
		AverageSpeedLabel.text = "--";
		TopSpeedLabel.text = "--";

		// Until the EULAAccepted key exists, the EULA panel is shown instead of the main menu and
		// no banner is requested.
		if(!PlayerPrefs.HasKey("EULAAccepted")) {
			EULA.SetActive(true);
		} else {
			MainMenu.SetActive(true);
			StartCoroutine(ShowAdMobBanner());
		}
	
		
		AdMobAndroid.SendMessage("LoadIntestitialSR", SendMessageOptions.DontRequireReceiver);
		
		// Starting one second below the 60 s threshold makes the first analytics send and status
		// refresh happen about a second after the engine starts running.
		SendAnalyticsCounter = 59;
		
		// GetReports returns at once if no position is known yet; Update retries every five
		// seconds.
		StartCoroutine(GetReports());
		
	}

	
	/// <summary>
	/// Picks an interstitial or a banner with equal odds.
	/// </summary>
	public virtual void ShowAdMob() {
		
		if (UnityEngine.Random.Range(0f, 1f) < 0.5f) {
			ShowAdMobIntestitial();
		}
		else
		{
			StartCoroutine(ShowAdMobBanner());
		}
		
	}
	
	/// <summary>
	/// Shows the loaded interstitial and immediately requests the next one. The HR variant is
	/// loaded only when a position is known and it lies more than 100 km from a fixed coordinate;
	/// otherwise the SR variant is loaded.
	/// </summary>
	public virtual void ShowAdMobIntestitial() {
		
		AdMobAndroid.SendMessage("ShowInterstitial", SendMessageOptions.DontRequireReceiver);
		
		if (GetDistance(NewPos.x,NewPos.y,44.813f,20.458f) > 100 && NewPos.x != 0) {
			AdMobAndroid.SendMessage("LoadIntestitialHR", SendMessageOptions.DontRequireReceiver);
		} else {
			AdMobAndroid.SendMessage("LoadIntestitialSR", SendMessageOptions.DontRequireReceiver);
		}
		
	}
	
	/// <summary>
	/// BannerInit makes the init message go out once. After a 0.3 s wait BannerShow is set, but the
	/// show message is skipped when the stored FuelPer100KM equals one of three exact values.
	/// float.Parse throws if the stored text is not a number.
	/// </summary>
	public virtual IEnumerator ShowAdMobBanner() {
		
		if (!BannerInit) {
			AdMobAndroid.SendMessage("InitAdMobBanner", SendMessageOptions.DontRequireReceiver);
		}
		BannerInit = true;
		
		yield return new WaitForSeconds(0.3f);
		
		BannerShow = true;
		
		if(PlayerPrefs.HasKey("FuelPer100KM")) {
			if(float.Parse(PlayerPrefs.GetString("FuelPer100KM")) == 5.555f || float.Parse(PlayerPrefs.GetString("FuelPer100KM")) == 6.666f || float.Parse(PlayerPrefs.GetString("FuelPer100KM")) == 7.777f) {
				yield break;
			}
		}
		
		AdMobAndroid.SendMessage("ShowAdMobBanner", SendMessageOptions.DontRequireReceiver);
		
	}
	
	public virtual void DestroyAdMobBanner() {
		AdMobAndroid.SendMessage("DestroyAdMobBanner", SendMessageOptions.DontRequireReceiver);
	}
	
	public virtual void Update () {

		
		// Each visibility flag starts true, and the rules below can only clear it, so an element
		// shows only when no rule objects. This part runs every frame, even while the engine is
		// stopped.
		bool reportTest = true;
		bool reportButtonTest = true;
		bool removeReportTest = true;
		bool confirmReportTest = true;
		
		bool internetTest = true;
		bool gpsTest = true;
		bool bothTest = true;
		
		bool bannedTest = true;
		
		// Great-circle distance in km to report 0. For example, at 0.07 km the zone flag keeps
		// whatever value it already had.
		float dis = GetDistance(Reports[0].x,Reports[0].y,NewPos.x,NewPos.y);
		
		if (dis < 0.05f) {
			ReportZone = true;
		}
		
		if (dis > 0.1f && ReportZone) {
			ReportZone = false;
		}
		
		if (!ReportZone) {
			removeReportTest = false;
			confirmReportTest = false;
		}
		
		
		// Any stored status other than "banned", including none, counts as not banned. The report
		// button also needs a position, an accepted step and no report in progress.
		if (PlayerPrefs.GetString("Status") != "banned") {
			bannedTest = false;
			if (NewPos.x != 0 && LastTime != 0 && !SendingReport) {
				reportButtonTest = true;
			} else {
				reportButtonTest = false;
				removeReportTest = false;
				confirmReportTest = false;
			}
		} else {
			reportButtonTest = false;
			removeReportTest = false;
			confirmReportTest = false;
		}
		
		// While a report is counting down or uploading, the cancel button replaces the report,
		// remove and confirm buttons.
		if (!SendingReport) {
			reportTest = false;
		}
		
		if (SendingReport) {
			confirmReportTest = false;
			removeReportTest = false;
		}
		
		// Without both GPS and internet, the whole report group is hidden. Below, GONoInternetGPS
		// shows only when both are missing, while the other two warnings each follow their own
		// check.
		if (GPSStatusMessage != "Enabled" || PlayerPrefs.GetInt("InternetAvailable") != 1) {
			reportButtonTest = false;
			reportTest = false;
			removeReportTest = false;
			confirmReportTest = false;
			bannedTest = false;
		}
		
		if (GPSStatusMessage == "Enabled") {
			gpsTest = false;
		}
		
		if (PlayerPrefs.GetInt("InternetAvailable") == 1) {
			internetTest = false;
		}
		
		if (GPSStatusMessage == "Enabled" || PlayerPrefs.GetInt("InternetAvailable") == 1) {
			bothTest = false;
		}
		
		
		ReportCancelButton.SetActive(reportTest);
		ReportButton.SetActive(reportButtonTest);
		BannedButton.SetActive(bannedTest);
		RemoveButton.SetActive(removeReportTest);
		ConfirmButton.SetActive(confirmReportTest);
		
		
		GONoInternet.SetActive(internetTest);
		GONoGPS.SetActive(gpsTest);
		GONoInternetGPS.SetActive(bothTest);
						
		if(ImperialUnits) {
			DistanceUnit.text = "mi";
			PoliceDistanceUnit.text = "mi";
			SpeedUnit.text = "mph";
			
			SpeedoImperial.SetActive(true);
			SpeedoMetric.SetActive(false);
			
		} else {
			DistanceUnit.text = "km";
			PoliceDistanceUnit.text = "km";
			SpeedUnit.text = "km/h";
			
			SpeedoImperial.SetActive(false);
			SpeedoMetric.SetActive(true);
		}
		
		// StartMessage clears only when fuel cost, fuel consumption and currency are all stored
		// and UpdateGPS has coloured Status green. Otherwise the missing-details message wins over
		// the GPS message because it is assigned last. If neither condition applies, the text is
		// left unchanged.
		if (PlayerPrefs.HasKey("FuelCost") && PlayerPrefs.HasKey("FuelPer100KM") && PlayerPrefs.HasKey("Currency") && Status.color == Color.green) {
			StartMessage.text = string.Empty;
		} else {
			
			if(!Input.location.isEnabledByUser) {
				StartMessage.text = Language.Get("ENABLE_GPS");
			}
			
			if (!PlayerPrefs.HasKey("FuelCost")) {
				StartMessage.text = Language.Get("FILL_DETAILS");
			}
			
		}
		
		// The ad objects follow one exact stored fuel value, and keep their state when the key is
		// absent.
		if(PlayerPrefs.HasKey("FuelPer100KM")) {
			if(float.Parse(PlayerPrefs.GetString("FuelPer100KM")) == 5.555f) {
				
				CydazaAd.SetActive(true);
				CydazaAdSmall.SetActive(true);
				
			} else {
				
				CydazaAd.SetActive(false);
				CydazaAdSmall.SetActive(false);
				
			}
		}
		
		
		if(!EngineRunning) {
			return;
		}
		
		GetGPSCounter += Time.deltaTime;
		
		// RetrieveGPS only refreshes the raw values. UpdateGPS runs every frame to turn them into
		// distance, speed and indicator state.
		if(GetGPSCounter > 1.0f) {
			
			RetrieveGPS();
			
			GetGPSCounter = 0.0f;
		}
		
		UpdateGPS();

		UpdateReportTimes();		
		

		if(EngineRunning) {
			
			
			// The warning level comes from the blip's local y minus 1200: above 1000 is gray,
			// between 300 and 1000 is yellow, below 300 is red. Exactly 1000 or 300 matches no
			// branch and leaves the transparent default colour.
			float tmpDistance = ClosestPoliceBlip.localPosition.y-1200;
		
			Color tmpColor = default(Color);
			Color tmpGray = new Color(0.47f,0.47f,0.47f,0.78125f);
			
			if(Reports[0].x != 0 ) {
				if(tmpDistance > 1000) {
					tmpColor = tmpGray;
				}
				if(tmpDistance < 1000 && tmpDistance > 300) {
					tmpColor = Color.yellow;
				}
				if(tmpDistance < 300)  {
					tmpColor = Color.red;
				}
			} else {
				tmpColor = tmpGray;
			}
			
			// Sounds play only when the level changes, judged against the background colour from
			// the previous frame. AudioUp plays when the level rises towards red, and AudioDown
			// when it falls.
			if(tmpColor == tmpGray) {
				if(PoliceBackground.color == Color.yellow || PoliceBackground.color == Color.red) {
					AudioDown.Play();	
				}
			}
			
			if(tmpColor == Color.yellow && PoliceBackground.color == Color.red) {
				AudioDown.Play();	
			}
			
			if(tmpColor == Color.red) {
				if(PoliceBackground.color == Color.yellow || PoliceBackground.color == tmpGray) {
					AudioUp.Play();	
				}
			}
			
			if(tmpColor == Color.yellow && PoliceBackground.color == tmpGray) {
				AudioUp.Play();	
			}
			
			
			if(tmpColor != PoliceBackground.color) {
				PoliceBackground.color = tmpColor;	
			}
		}
		
		
		GetReportsCounter += Time.deltaTime;
		GetCompassCounter += Time.deltaTime;
		SendAnalyticsCounter += Time.deltaTime;
		
		// Every 60 s this sends a hit with the device ID and refreshes the banned status.
		if(SendAnalyticsCounter > 60.0f) {
			SendAnalyticsCounter = 0.0f;
			
			Anals.SendLevelHit(GetUniqueID());
			StartCoroutine(GetUserStatus());
		}
		
		if(GetReportsCounter > 5.0f) {
			GetReportsCounter = 0.0f;
			
			StartCoroutine(GetReports());
		}
		
		if(GetCompassCounter > 0.5f) {
			if(Input.compass.enabled) {
				
				GetCompassCounter = 0.0f;
			}
		}
		
		UpdateCurrentTime();
		
		UpdateCost();
		
		// Trip figures show while a trip is active, otherwise the lifetime totals. Both are held
		// in km and converted only for display.
		if(TripActive) {
			DistanceHeader.text = Language.Get("TRIP_DISTANCE");	
			if(ImperialUnits) {
				DistanceLabel.text = (TripDistance / 1.60934f).ToString("F3");
			} else {
				DistanceLabel.text = TripDistance.ToString("F3");
			}
			UpdateTripTimes();
		} else {
			DistanceHeader.text = Language.Get("TOTAL_DISTANCE");	
			if(ImperialUnits) {
				DistanceLabel.text = (Distance / 1.60934f).ToString("F3");
			} else {
				DistanceLabel.text = Distance.ToString("F3");
			}
		}
					
	}

	/// <summary>
	/// The stored consumption is read as L/100 km in metric mode, and as US miles per gallon in
	/// imperial mode, where 235.21458 / mpg converts it. For example, 30 mpg gives about 7.84 L/100
	/// km.
	/// </summary>
	public virtual void UpdateCost() {
		
		CostCurrency.text = PlayerPrefs.GetString("Currency");
		
		float total = 0;
		float fuelUsage = 0;
		
		if(PlayerPrefs.HasKey("FuelPer100KM")) {
			fuelUsage = float.Parse(PlayerPrefs.GetString("FuelPer100KM"));
			if(ImperialUnits) {
				fuelUsage = 235.21458f / fuelUsage;	
			}
		}
		
		if(TripActive) {
			CostHeader.text = Language.Get("TRIP_COST");
			if(TripDistance > 0) {
				if(PlayerPrefs.HasKey("FuelPer100KM") && PlayerPrefs.HasKey("FuelCost")){
					// Distances are always kept in km. For example, 250 km at 6 L/100 km and a
					// fuel cost of 1.5 gives 250/100 * 6 * 1.5 = 22.50. The cost stays 0 until
					// FuelCost is set; float.Parse throws if it is not a number.
					total = ((TripDistance / 100) * fuelUsage) * float.Parse(PlayerPrefs.GetString("FuelCost"));
				}
			}			
		} else {			
			CostHeader.text = Language.Get("TOTAL_COST");
			if(Distance > 0) {
				if(PlayerPrefs.HasKey("FuelPer100KM") && PlayerPrefs.HasKey("FuelCost")){
					total = ((Distance / 100) * fuelUsage) * float.Parse(PlayerPrefs.GetString("FuelCost"));
				}
			}
		}
		
		// Shows 0.00 whenever no distance has been covered or a fuel key is missing.
		CostLabel.text = total.ToString("F2");
		
	}
	
	/// <summary>
	/// Posts the position and ID, then rebuilds Reports from the reply. The array is cleared only
	/// after a reply without error.
	/// </summary>
	public virtual IEnumerator GetReports() {
		
		if(NewPos.x == 0) { 
			yield break;
		}
		string url = "http://reports.example/policehud/get_reports.php";
       	WWWForm form = new WWWForm();
		
		if(NewPos.x == 0) {
			yield break;
		}

        form.AddField( "lat", NewPos.x.ToString() );
        form.AddField( "lon", NewPos.y.ToString() );
		form.AddField( "userid", GetUniqueID() );
		
		WWW www = new WWW( url, form );
        yield return www;
        
		print(www.text);
		// A failed request keeps the reports and the address already known.
		if(!string.IsNullOrEmpty(www.error)) {
			yield break;
		}
        string[] split;
		string[] data;
		// The reply is a list of records, each ending in '?', with fields lat*lon*address*age; the
		// piece after the last '?' is dropped. For example, "45.1*19.2*Main St*30?" gives one
		// record with address "Main St" and age 30.
		split = www.text.Split("?"[0]);

		// All ten entries are zeroed first. Entries the reply does not fill, and records that fail
		// to parse, then have an x of 0, which the rest of the class treats as no report.
		for(int j = 0;j < 10;j++) {
			Reports[j] = new Vector3(0.0f,0.0f,0.0f);
		}

		string tmpPoliceAddress;
		tmpPoliceAddress = "--";
		 for(int i = 0;i < split.Length-1 && i < Reports.Length;i++) {
			data = split[i].Split("*"[0]);
			float reportLat;
			float reportLon;
			float reportAge;
			if(data.Length < 4
				|| !float.TryParse(data[0].Trim(), out reportLat)
				|| !float.TryParse(data[1].Trim(), out reportLon)
				|| !float.TryParse(data[3].Trim(), out reportAge)) {
				continue;
			}
			Reports[i].x = reportLat;
			Reports[i].y = reportLon;
			Reports[i].z = reportAge;
			// Only the first record supplies the address, with its accented letters replaced by
			// FixString. If that record fails to parse, the address stays "--".
			if(i==0) {
				tmpPoliceAddress = FixString(data[2].Trim());
			}
		}
		
		PoliceAddress.text = tmpPoliceAddress;

	}

	/// <summary>
	/// Ages each of the ten reports by the frame time, so their age keeps counting between server
	/// refreshes, which overwrite it.
	/// </summary>
	public virtual void UpdateReportTimes() {
		
		Reports[0].z = Reports[0].z+Time.deltaTime;
		Reports[1].z = Reports[1].z+Time.deltaTime;
		Reports[2].z = Reports[2].z+Time.deltaTime;
		Reports[3].z = Reports[3].z+Time.deltaTime;
		Reports[4].z = Reports[4].z+Time.deltaTime;
		Reports[5].z = Reports[5].z+Time.deltaTime;
		Reports[6].z = Reports[6].z+Time.deltaTime;
		Reports[7].z = Reports[7].z+Time.deltaTime;
		Reports[8].z = Reports[8].z+Time.deltaTime;
		Reports[9].z = Reports[9].z+Time.deltaTime;

	}
	
	/// <summary>
	/// Splits the elapsed real time into whole hours, minutes and seconds. For example, 3725 s
	/// becomes 01:02:05.
	/// </summary>
	public virtual void UpdateTripTimes() {
		
		float time;
		
		time = Time.realtimeSinceStartup-TripStart;
			
		int hours = Mathf.FloorToInt(time / 3600);
		time -= hours * 3600;
		int minutes = Mathf.FloorToInt(time/60);
		time -= minutes * 60;
		int seconds = Mathf.FloorToInt(time);
			
		DurationTimeLabel.text = String.Format("{0:D2}:{1:D2}:{2:D2}", hours, minutes, seconds);
	}
	
	public virtual void UpdateCurrentTime() {
		DateTime curTime = DateTime.Now;
		CurTimeLabel.text = curTime.ToString("HH:mm:ss");
	}
	
	/// <summary>
	/// Uses real time since startup, which Time.timeScale does not affect. TripString is appended
	/// to, not cleared, so unsent data from an earlier trip stays in front.
	/// </summary>
	public virtual void StartTrip() {
		TripStartButton.SetActive(false);
		TripEndButton.SetActive(true);
		TripStart = Time.realtimeSinceStartup;
		TripActive = true;
		TripDistance = 0;
		TripTime = 0;
		TripString += "****";
		TripStartTime = DateTime.Now;
		TripString += TripStartTime.ToString();
	}
	
	/// <summary>
	/// Ends the trip in the UI at once, then uploads the whole TripString with the device ID. The
	/// buffer is cleared only when the request reports no error.
	/// </summary>
	public virtual IEnumerator EndTrip() {
		
		TripActive = false;
		StartTimeLabel.text = "--";
		DurationTimeLabel.text = "--";
		TripStartButton.SetActive(true);
		TripEndButton.SetActive(false);
		string url;
		WWWForm form = new WWWForm();
		form.AddField( "userid", GetUniqueID() );
		form.AddField( "trip", TripString );
		
		url = "http://reports.example/policehud/savetrip.php";
		
		WWW www = new WWW( url, form );
		yield return www;
		print(www.text);
		
		if(string.IsNullOrEmpty(www.error)) {
			TripString = string.Empty;	
		}
	}
	
	/// <summary>
	/// Asks the server to remove a report at the current position, then refreshes the list whatever
	/// the reply.
	/// </summary>
	public virtual IEnumerator RemoveReport() {
	
		string url = "http://reports.example/policehud/remove_report.php";
       	WWWForm form = new WWWForm();
        form.AddField( "lat", NewPos.x.ToString() );
        form.AddField( "lon", NewPos.y.ToString() );
		form.AddField( "userid", GetUniqueID() );
		
		WWW www = new WWW( url, form );
        yield return www;
        
		print(www.text);
		StartCoroutine(GetReports());
		
		
	}

	
	/// <summary>
	/// Polls the Java class for latitude, longitude, accuracy and speed, all as strings. "Unknown"
	/// keeps the previous value. Any other text goes through float.Parse, which uses the current
	/// culture and throws if the text is not a number.
	/// </summary>
	public virtual void RetrieveGPS() {
		
		string tmpLat;
		tmpLat = gpsActivityJavaClass.CallStatic<string>("getLatitude");
		
		if(tmpLat != "Unknown") { 
			NewPos.x = float.Parse(tmpLat);
		}
		
		string tmpLong;
		tmpLong = gpsActivityJavaClass.CallStatic<string>("getLongitude");
		
		if(tmpLong != "Unknown") { 
			NewPos.y = float.Parse(tmpLong);
		}
		
		string tmpAccuracy;
		tmpAccuracy = gpsActivityJavaClass.CallStatic<string>("getAccuracy");
		
		if(tmpAccuracy != "Unknown") {
			NewAccuracy = float.Parse(tmpAccuracy);
		}
		
		string tmpSpeed;
		tmpSpeed = gpsActivityJavaClass.CallStatic<string>("getSpeed");
		
		if(tmpSpeed != "Unknown") {
			NewSpeed = float.Parse(tmpSpeed);
		}
		
		print("SPEED - " + tmpSpeed + "*** GPS - " + tmpLat + ", " + tmpLong + "*** ACC - " + tmpAccuracy);
		
	}	 
	
	/// <summary>
	/// Runs on every running frame and once in Start. It reads the GPS status, accepts or rejects
	/// the latest position as a step, and updates distance, the speed dial, top and average speed
	/// and the radar heading. While no new step arrives, it ages the accuracy and speed.
	/// </summary>
	public virtual void UpdateGPS() {
		
		GPSStatusMessage = gpsActivityJavaClass.CallStatic<string>("getGPSStatus");
		
		if(Reports[0].x != 0) {
			if(ImperialUnits) {
				ClosestPoliceDistanceHeading.text = (GetDistance(Reports[0].x,Reports[0].y,NewPos.x,NewPos.y) / 1.60934f).ToString("F3");
			} else {
				ClosestPoliceDistanceHeading.text = (GetDistance(Reports[0].x,Reports[0].y,NewPos.x,NewPos.y)).ToString("F3");
			}			
		} else {
			ClosestPoliceDistanceHeading.text = "--";
		}

			string Alt;
			
			Alt = NewAltitude.ToString();
			
			float stepDistance;
			float tmpSpeed;
			stepDistance = 0.0f;
			tmpSpeed = 0.0f;
		
			if(NewPos != LastPos) {
				
				// The bearing from the last accepted point becomes the target heading that the
				// radar turns towards.
				CompassHeading = GetBearing(LastPos,NewPos);
				
				// For the first accepted position, the step is measured from the new point to
				// itself, giving 0 km, so no distance is added from the origin.
				if(LastTime==0) {
					LastPos = NewPos;
				}
				stepDistance = GetDistance(LastPos.x,LastPos.y,NewPos.x,NewPos.y);
				
				
				// && binds tighter than ||, so a step is accepted when it is between 0.005 km and
				// 1 km, or when nothing has been accepted yet. Smaller moves and larger jumps are
				// both rejected and leave LastPos unchanged.
				if(stepDistance > 0.005f && stepDistance < 1 || LastTime == 0) {
				
					RadarManager.UpdateRotations();
					
					// Step speed in km/h is km per second times 3600. For example, 0.02 km over 2
					// s gives 36 km/h.
					tmpSpeed = stepDistance / (Time.realtimeSinceStartup-LastTime) * 3600;
					
					// Distance is added only when the step speed is within 200 km/h of the
					// reported speed and the reported speed is above 1, so standing still adds no
					// drift.
					if(Mathf.Abs(tmpSpeed-NewSpeed) < 200 && NewSpeed > 1) {
						
						Distance += stepDistance;
						
						if(TripActive) {
							// A LastPos.x of 0 means there is no earlier point, so a step from the
							// origin is not counted towards the trip.
							if(LastPos.x != 0) {
								TripDistance += stepDistance;	
							}
							
							// Each point is written with longitude before latitude.
							TripString += "*" + (Time.realtimeSinceStartup-TripStart).ToString() + "," + NewPos.y + "," + NewPos.x + "," + Alt + "," + tmpSpeed;
													
						}
						
					}
					
					LastTime = Time.realtimeSinceStartup;
					LastPos = NewPos;
				}
			}
			
				
		// When NewSpeed differs from OldSpeed, OldSpeed takes the current smoothed Speed. Speed
		// then moves a deltaTime fraction of the way towards NewSpeed each frame.
		if(NewSpeed != OldSpeed) {
			OldSpeed = Speed;
		}
		Speed = Mathf.Lerp(OldSpeed, NewSpeed, Time.deltaTime);

		if(NewSpeed != -1) {

			if(ImperialUnits) {
				SpeedLabel.text = (NewSpeed / 1.60934f).ToString("F0");
			} else {
				SpeedLabel.text = NewSpeed.ToString("F0");
			}
			
			// The dial turns -0.99 degrees per km/h of smoothed speed, so 100 km/h points at -99
			// degrees. The dial stays in km/h even in imperial mode.
			Vector3 dialAngle = new Vector3(0,0,Speed*-0.99f);
			Quaternion dialRotation = SpeedDial.rotation;
			dialRotation.eulerAngles = dialAngle;
			SpeedDial.rotation = dialRotation;
		} else {
			SpeedLabel.text = "---";
			
			Vector3 dialAngle1 = new Vector3(0,0,0);
			Quaternion dialRotation1 = SpeedDial.rotation;
			dialRotation1.eulerAngles = dialAngle1;
			SpeedDial.rotation = dialRotation1;
		}
		
		
		// Top speed is kept in km/h from the raw value, not the smoothed one.
		if(NewSpeed > TopSpeed) {
			TopSpeed = NewSpeed;
		}		
		
		if(ImperialUnits) {
			TopSpeedLabel.text = (TopSpeed / 1.60934f).ToString("F1");
		} else {
			TopSpeedLabel.text = TopSpeed.ToString("F1");
		}
		
		
		Speed = Mathf.Lerp(OldSpeed, NewSpeed, Time.deltaTime);
		
		// The average is taken over frames, not distance. Each frame with a smoothed speed above 1
		// adds one sample, so frame rate and time spent at a speed weight the result.
		if(Speed > 1) {		
			AverageSpeedSum += Speed;
			AverageSpeedNumber += 1.0f;
			AverageSpeed = AverageSpeedSum / AverageSpeedNumber;
		}
		
		if(ImperialUnits) {
			AverageSpeedLabel.text = (AverageSpeed / 1.60934f).ToString("F1");
		} else {
			AverageSpeedLabel.text = AverageSpeed.ToString("F1");
		}
		
		// LerpAngle takes the short way around 0/360, turning the radar a deltaTime fraction of
		// the way to the heading each frame.
		RadarRotation = Mathf.LerpAngle(Radar.localRotation.eulerAngles.z, CompassHeading, Time.deltaTime); 		
		Radar.localRotation = Quaternion.Euler(0,0,RadarRotation);
		
		
				
		if(GPSStatusMessage == "Enabled") {
			Status.color = Color.green;
		} else {
			Status.color = Color.red;
			// With GPS off, the accuracy is forced to 300, which turns all bars red.
			NewAccuracy = 300;
		}
				
		// These penalties stack and are added every frame, so NewAccuracy climbs until RetrieveGPS
		// reads a fresh value. More than 10 s after the last accepted step, it grows by 240 per
		// frame.
		if(Time.realtimeSinceStartup-LastTime>3) {
			NewAccuracy += 20;
		}
		
		if(Time.realtimeSinceStartup-LastTime>5) {
			NewAccuracy += 70;
		}
		
		if(Time.realtimeSinceStartup-LastTime>7) {
			NewAccuracy += 50;
		}
		
		if(Time.realtimeSinceStartup-LastTime>10) {
			NewAccuracy += 100;
		}
		
		// The same tiers each lower NewSpeed by deltaTime, so after 10 s without a step it falls
		// by 4 km/h per second.
		if(Time.realtimeSinceStartup-LastTime>3) {
			NewSpeed = NewSpeed - Time.deltaTime;
		}
		
		if(Time.realtimeSinceStartup-LastTime>5) {
			NewSpeed = NewSpeed - Time.deltaTime;
		}
		
		if(Time.realtimeSinceStartup-LastTime>7) {
			NewSpeed = NewSpeed - Time.deltaTime;
		}
		
		if(Time.realtimeSinceStartup-LastTime>10) {
			NewSpeed = NewSpeed - Time.deltaTime;
		}	

		// The negated test also catches NaN, so any negative or NaN speed becomes 0.1.
		if(!(NewSpeed >= 0)) {
			NewSpeed = 0.1f;
		}
		
		// Later checks override earlier ones, so the lowest matching threshold wins. For example,
		// 60 passes <200, <100 and <70 and ends with three green bars. A value of exactly 200
		// matches neither the red nor the yellow branch and leaves the previous colours.
		if(NewAccuracy > 200) {

			AccuracySprite[0].color = Color.red;
			AccuracySprite[1].color = Color.red;
			AccuracySprite[2].color = Color.red;
			AccuracySprite[3].color = Color.red;
			AccuracySprite[4].color = Color.red;

		} 
		
		if(NewAccuracy < 200) {
			AccuracySprite[0].color = Color.yellow;
			AccuracySprite[1].color = Color.yellow;
			AccuracySprite[2].color = Color.grey;
			AccuracySprite[3].color = Color.grey;
			AccuracySprite[4].color = Color.grey;
		}
		
		if(NewAccuracy < 100) {
			AccuracySprite[0].color = Color.green;
			AccuracySprite[1].color = Color.green;
			AccuracySprite[2].color = Color.grey;
			AccuracySprite[3].color = Color.grey;
			AccuracySprite[4].color = Color.grey;
		}

		if(NewAccuracy < 70) {
			AccuracySprite[0].color = Color.green;
			AccuracySprite[1].color = Color.green;
			AccuracySprite[2].color = Color.green;
			AccuracySprite[3].color = Color.grey;
			AccuracySprite[4].color = Color.grey;
		}

		if(NewAccuracy < 50) {
			AccuracySprite[0].color = Color.green;
			AccuracySprite[1].color = Color.green;
			AccuracySprite[2].color = Color.green;
			AccuracySprite[3].color = Color.green;
			AccuracySprite[4].color = Color.grey;
		}

		if(NewAccuracy < 30) {
			AccuracySprite[0].color = Color.green;
			AccuracySprite[1].color = Color.green;
			AccuracySprite[2].color = Color.green;
			AccuracySprite[3].color = Color.green;
			AccuracySprite[4].color = Color.green;
		}		
	}
	
	/// <summary>
	/// Haversine great-circle distance in km on a sphere of radius 6371 km, with all inputs in
	/// degrees. For example, 0.001 degrees of latitude gives about 0.111 km.
	/// </summary>
	public virtual float GetDistance(float lat1, float lon1, float lat2, float lon2) {
		
		float dLat;
		float dLon;
		
		float a;
		
		float c;
		
			
		float R = 6371;
		
	    dLat = (lat2-lat1) * Mathf.Deg2Rad;
	    dLon = (lon2-lon1) * Mathf.Deg2Rad; 
	    a = Mathf.Sin(dLat/2) * Mathf.Sin(dLat/2) +
	            Mathf.Sin(dLon/2) * Mathf.Sin(dLon/2) * Mathf.Cos(lat1 * Mathf.Deg2Rad) * Mathf.Cos(lat2 * Mathf.Deg2Rad); 
	    c = 2 * Mathf.Atan2(Mathf.Sqrt(a), Mathf.Sqrt(1-a)); 
	    return R * c;
		
	}

	/// <summary>
	/// Captures the position first, so the report uses where the button was pressed. It then counts
	/// down ten seconds, one frame at a time, updating the label; the upload starts only if the
	/// countdown was not cancelled.
	/// </summary>
	public virtual IEnumerator StartReport() {
		
		SendingReport = true;
		
		ReportCancelCounter = 10;
		ReportCancelLabel.text = Language.Get("CANCEL_REPORT");
		
		ReportLocation = NewPos;
		
		while(ReportCancelCounter > 0) {
			ReportCancelCounter -= Time.deltaTime;
			ReportCancelCountLabel.text = Language.Get("REPORTING_IN") + " " + Mathf.RoundToInt(ReportCancelCounter).ToString() + " s";
			yield return null;
		}
		
		// SaveReport sets SendingReport again for as long as its upload runs.
		SendingReport = false;
		// CancelReport sets the counter to -56, which both ends the loop above and marks the
		// cancel here.
		if(ReportCancelCounter != -56) {
			StartCoroutine(SaveReport());	
		}

	}
	
	public virtual void CancelReport() {
		
		ReportCancelCounter = -56;
		
	}
	
	/// <summary>
	/// Uploads the location captured by StartReport, not the current one, but only while a current
	/// position is known. Otherwise nothing is sent and SendingReport stays false. A successful
	/// path finishes with a refresh of the reports.
	/// </summary>
	public virtual IEnumerator SaveReport() {
		
		if(NewPos.x != 0) {
			
			SendingReport = true;
			
			string url;
	       	WWWForm form = new WWWForm();
	       	form.AddField( "userid", GetUniqueID() );
	        form.AddField( "type", "1");
	        form.AddField( "lat", ReportLocation.x.ToString() );
	        form.AddField( "long", ReportLocation.y.ToString() );
				
			url = "http://reports.example/policehud/reporter.php";
			
			WWW www = new WWW( url, form );
			print(url);
	        yield return www;
	 
			print(www.text);
			SendingReport = false;
			
			StartCoroutine(GetReports());
		}
	}
	

	/// <summary>
	/// On the first call, creates and saves an ID under the ID key, made of seconds since a fixed
	/// UTC reference, Time.time in microseconds and a random number below 1000000000, joined by
	/// '-'. Later calls return the saved value, so the ID lasts until PlayerPrefs are cleared.
	/// </summary>
	public virtual string GetUniqueID() {
		
		string idKey;
		idKey = "ID";
		
		string theID;
	
		if(PlayerPrefs.HasKey(idKey)) {
			theID = PlayerPrefs.GetString(idKey);
		} else {
				
			System.Random idGenerator;
			idGenerator = new System.Random();				
				
			TimeSpan t;
			t = (DateTime.UtcNow - new DateTime(1970, 1, 1, 8,0,0,DateTimeKind.Utc));
			double timespan = t.TotalSeconds;
			theID = timespan.ToString() + "-" + System.Convert.ToInt32(Time.time*1000000).ToString() + "-" + idGenerator.Next(1000000000).ToString();
			PlayerPrefs.SetString(idKey,theID);
			PlayerPrefs.Save();
			Debug.Log("Generated Unique ID: " + theID);
		}
	
		return theID;
	}
	
	/// <summary>
	/// Replaces the listed lowercase and uppercase letters with their plain Latin base letters. All
	/// other characters pass through unchanged.
	/// </summary>
	public virtual string FixString(string inString) {
		
		
		inString = inString.Replace("č","c");
		inString = inString.Replace("ć","c");
		inString = inString.Replace("Č","C");
		inString = inString.Replace("Ć","C");
		
		inString = inString.Replace("š","s");
		inString = inString.Replace("Š","S");
		
		inString = inString.Replace("ž","z");
		inString = inString.Replace("Ž","Z");
		
		inString = inString.Replace("đ","d");
		inString = inString.Replace("Đ","D");	
		
		return inString;
	}

	public virtual void QuitApp() {
		Application.Quit();
	}

	/// <summary>
	/// Takes a speed as text, ignores -1 and multiplies any other value by 3.6, the factor from
	/// metres per second to km/h. float.Parse throws on text that is not a number.
	/// </summary>
	public virtual void GPSData(string message) {
		if(float.Parse(message) != -1) {
			NewSpeed = float.Parse(message) * 3.6f;
			print("Speed: " + NewSpeed);
		}
	}
	
	public virtual void ShowFacebookGroup() {
		// Opening an external view or composer stops the engine; StartRunning has to be called to
		// resume GPS and the readouts.
		EngineRunning = false;
		EtceteraAndroid.showWebView("https://www.facebook.com/groups/000000000000000/");
	}
	
	public virtual void ShowSMSComposer() {
		EngineRunning = false;
		EtceteraAndroid.showSMSComposer(Language.Get("SMS"));
	}
	
	public virtual void ShowMailComposer() {
		EngineRunning = false;
		EtceteraAndroid.showEmailComposer("",  Language.Get("MAIL_SUBJECT"), Language.Get("MAIL"), true);
	}
	
	
	public virtual void StartRunning() {
		EngineRunning = true;
	}
	
	public virtual void StopRunning(){
		EngineRunning = false;
	}
	
	/// <summary>
	/// Posts the device ID and stores the result in the Status key. Update reads that key every
	/// frame to show the banned button and hide reporting.
	/// </summary>
	public virtual IEnumerator GetUserStatus() {
		
		string url;
       	WWWForm form = new WWWForm();
       	form.AddField( "userid", GetUniqueID() );
		
		url = "http://reports.example/policehud/user_status.php";
		
		WWW www = new WWW( url, form );
        yield return www;
		
		print("User status: " + www.text);
		
		// A failed request keeps the status already known. Any other reply than "banned" sets the
		// status to normal.
		if(!string.IsNullOrEmpty(www.error)) {
			yield break;
		}
		if(www.text == "banned") {
			print("BANNED");
			PlayerPrefs.SetString("Status", "banned");
			PlayerPrefs.Save();
		} else {
			PlayerPrefs.SetString("Status", "normal");
			PlayerPrefs.Save();
		}
		
	}
		
	public virtual void BannerEnable() {
		BannerShow = true;
	}

	public virtual void BannerDisable() {
		BannerShow = false;
	}
	
	/// <summary>
	/// Initial great-circle bearing in degrees from the first point to the second, with x as
	/// latitude and y as longitude; 0.01745 and 57.29577 are the degree-radian factors. Negative
	/// results are moved into 0 to 360, so a point due west gives 270.
	/// </summary>
	public virtual float GetBearing(Vector2 tmpPosition1, Vector2 tmpPosition2) {
		
		float dLon = (tmpPosition2.y-tmpPosition1.y) * Mathf.Deg2Rad;
		    float lat1 = tmpPosition1.x *  0.01745f;
		    float lat2 = tmpPosition2.x * 0.01745f;
		    
		    float y = Mathf.Sin(dLon) * Mathf.Cos(lat2);
		    float x = Mathf.Cos(lat1)*Mathf.Sin(lat2) - Mathf.Sin(lat1)*Mathf.Cos(lat2)*Mathf.Cos(dLon);
		    float bearing = Mathf.Atan2(y, x) * 57.29577f;
		    
		    if(bearing < 0) {
		    	bearing = 360 - Mathf.Abs(bearing);
		    }
		    
		    return bearing;
		
	}
	
	/// <summary>
	/// Loops for as long as the object runs: it pings, waits up to 5 s of frame time, and stores 0
	/// in InternetAvailable on timeout or 1 if the ping finishes in time. It then waits 5 s before
	/// the next ping. Update reads this key every frame.
	/// </summary>
	public virtual IEnumerator TestInternetAvailability() {
	
		float timeTaken = 0f;
		float maxTime = 5f;
		
		while (true) {
		
		    Ping testPing = new Ping(PingAddress);
		 
		    // This while loop will run until the ping returns a value
		    timeTaken = 0f;
		    while ( !testPing.isDone ) {
		        timeTaken += Time.deltaTime;
				if(timeTaken > maxTime) {
					PlayerPrefs.SetInt("InternetAvailable",0);
					PlayerPrefs.Save();
					break;
				}
		        yield return null;
		    }
		 
		    if(timeTaken < maxTime) {
		 
				PlayerPrefs.SetInt("InternetAvailable",1);
				PlayerPrefs.Save();
		    	
		    }
	
			yield return new WaitForSeconds(5.0f);
		}
	}
	
	// Imperial Units
	
	public virtual void SwitchToImperial() {
		
		// The choice is stored as the presence of the ImperialUnits key, which Start reads; the
		// stored 1 itself is never read.
		ImperialUnits = true;
		ImperialFuelButton.isEnabled = false;
		MetricFuelButton.isEnabled = true;
		PlayerPrefs.SetInt("ImperialUnits",1);
		PlayerPrefs.Save();
		
	}
	
	public virtual void SwitchToMetric() {
		
		ImperialUnits = false;
		ImperialFuelButton.isEnabled = true;
		MetricFuelButton.isEnabled = false;
		// Deleting the key, rather than storing 0, is what makes Start choose metric units.
		PlayerPrefs.DeleteKey("ImperialUnits");
		PlayerPrefs.Save();
	}
	
}
