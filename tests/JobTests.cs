/*
 * Runs the scene through the host's text commands and checks what a user would see: which objects
 * are active, label texts, colours, how often the stubs log a given message, and Manager's static
 * fields. Several tests start the scene again partway through to check what PlayerPrefs keeps
 * across starts. Time passes only through wait commands. Each wait is a whole number of simulated
 * frames, so the timings are exact.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The jobs that need no reports server, each run through the host example's commands.</summary>
public class JobTests : SceneTest
{
	[Fact]
	public void EulaGateShowsTheMainMenuAndBannerOnlyOnceAccepted()
	{
		Assert.True(Shown("EULA"));
		Assert.False(Shown("MainMenu"));
		Restart();
		Assert.True(Shown("EULA"));
		Run("click AcceptEULA");
		Restart();
		// wait 0.5 runs 15 frames of 1/30 s before the menu and banner are checked.
		Run("wait 0.5");
		Assert.False(Shown("EULA"));
		Assert.True(Shown("MainMenu"));
		Assert.Equal(1, Count("Ads: ShowAdMobBanner"));
		Run("set FuelPer100KM 6.666");
		Restart();
		Run("wait 0.5");
		Assert.Equal(1, Count("Ads: ShowAdMobBanner"));
	}

	[Fact]
	public void UniqueIdIsMadeOnceAndKept()
	{
		var id = Text("IDLabel");
		Assert.Matches(@"^ID: [\d.]+-\d+-\d+$", id);
		Restart();
		Assert.Equal(id, Text("IDLabel"));
	}

	[Fact]
	public void LanguageButtonRelabelsAndIsRemembered()
	{
		Run("click SR");
		Assert.Equal("Najbliža policija", Text("ClosestPoliceHeader"));
		Assert.Equal("Nema GPS signala", Text("NoGPSLabel"));
		Restart();
		Assert.Equal("Prijavi policiju", Text("ReportPoliceLabel"));
		Run("click EN");
		Assert.Equal("Report police", Text("ReportPoliceLabel"));
	}

	[Fact]
	public void TutorialIsShownOnceByAspectThenTheNormalScreen()
	{
		Run("click TutorialChecker");
		Assert.True(Shown("GOWideTutorial"));
		Assert.False(Shown("GOTutorial"));
		Run("click TutorialChecker");
		Assert.True(Shown("GONormalScreen"));
		Assert.False(Shown("MainMenu"));
		PlayerPrefs.DeleteKey("TutorialShown");
		Screen.width = 1024;
		Screen.height = 768;
		// Screen's size is static and shared by every test, so finally puts back 1920 × 1080 even
		// when an assertion fails. 1024 × 768 is 4:3 against 16:9, so the narrower tutorial is
		// expected here.
		try
		{
			Restart();
			Run("click TutorialChecker");
			Assert.True(Shown("GOTutorial"));
		}
		finally
		{
			Screen.width = 1920;
			Screen.height = 1080;
		}
	}

	[Fact]
	public void UnitsAreRememberedAndLabelsFollow()
	{
		// A 100 km/h fix shown in miles per hour is 100 × 0.6214 = 62.1, which is expected as 62.
		Run("send SwitchToImperial", "send StartRunning", "gps 44.8 20.4 10 100", "wait 1.5");
		Assert.Equal("mph", Text("SpeedUnit"));
		Assert.Equal("mi", Text("DistanceUnit"));
		Assert.Equal("62", Text("SpeedLabel"));
		Assert.True(Shown("SpeedoImperial"));
		Assert.False(Shown("SpeedoMetric"));
		Restart();
		Assert.True(Manager.ImperialUnits);
		Assert.True(Shown("FuelGallonLabel"));
		Assert.False(Find("ImperialFuelButton").GetComponent<UIButton>().isEnabled);
		Run("send SwitchToMetric");
		Restart();
		Run("wait 0.1");
		Assert.Equal("km/h", Text("SpeedUnit"));
		Assert.True(Shown("SpeedoMetric"));
		Assert.True(Shown("FuelLiterLabel"));
	}

	[Fact]
	public void SpeedometerFollowsTheGps()
	{
		Run("send StartRunning", "gps 44.8 20.4 20 80", "wait 2");
		Assert.Equal("80", Text("SpeedLabel"));
		Assert.Equal("80.0", Text("TopSpeedLabel"));
		Assert.True(float.Parse(Text("AverageSpeedLabel")) > 0);
		Assert.True(Find("SpeedDial").transform.rotation.eulerAngles.z > 180);
		Assert.All(Manager.AccuracySprite, sprite => Assert.Equal(Color.green, sprite.color));
		Assert.Equal(Color.green, Find("Status").GetComponent<UILabel>().color);
		Run("send GPSData 10", "wait 0.1");
		// The expected 36 is 10 × 3.6.
		Assert.Equal("36", Text("SpeedLabel"));
		Run("gps 44.8 20.4 20 50", "click RefreshGPS");
		Assert.Equal(50, Manager.NewSpeed);
		Run("gps off", "wait 0.1");
		Assert.Equal(Color.red, Find("Status").GetComponent<UILabel>().color);
	}

	[Fact]
	public void DistanceAndCostAddUpFromGpsSteps()
	{
		Run("send StartRunning", "set FuelPer100KM 6");
		for (int step = 0; step < 5; step++)
			Run($"gps {44.8 + step * 0.00018} 20.4 10 72", "wait 1.1");
		Assert.Equal("Please fill in the fuel details in Options", Text("StartMessage"));
		Assert.Equal(Manager.Distance.ToString("F3"), Text("DistanceLabel"));
		// No fuel cost has been set yet, so the cost label stays at 0.00 while the message asks
		// for fuel details.
		Assert.Equal("0.00", Text("CostLabel"));
		Run("set FuelCost 1.5", "set Currency EUR", "wait 0.1");
		Assert.Equal("", Text("StartMessage"));
		Assert.InRange(Manager.Distance, 0.075f, 0.085f);
		Assert.Equal(Manager.Distance.ToString("F3"), Text("DistanceLabel"));
		// At about 0.080 km, 6 per 100 km and 1.5 per unit, the cost is 0.080 / 100 × 6 × 1.5 =
		// 0.0072, formatted as 0.01.
		Assert.Equal((Manager.Distance / 100 * 6 * 1.5f).ToString("F2"), Text("CostLabel"));
		Assert.Equal("EUR", Text("CostCurrency"));
	}

	[Fact]
	public void TripShowsItsOwnDistanceCostAndDuration()
	{
		Run("click TripStartButton", "send StartRunning", "wait 65");
		Assert.False(Shown("TripStartButton"));
		Assert.True(Shown("TripEndButton"));
		Assert.Equal("Trip distance", Text("DistanceHeader"));
		Assert.Equal("Trip cost", Text("CostHeader"));
		// wait 65 is 1950 frames, or 65 simulated seconds, which reads as 00:01:05.
		Assert.Equal("00:01:05", Text("DurationTimeLabel"));
	}

	[Fact]
	public void OfflineBannersAndStartMessageAskForGps()
	{
		Run("set FuelCost 1.5", "set FuelPer100KM 6", "set Currency EUR", "send StartRunning", "gps off", "wait 0.1");
		Assert.True(Shown("GONoGPS"));
		Assert.False(Shown("GONoInternet"));
		Assert.Equal("Please enable GPS", Text("StartMessage"));
		// The .invalid domain is reserved and never resolves, so a ping to it gets no reply and
		// the stub's isDone stays false.
		Restart("nohost.invalid");
		Run("gps off", "send StartRunning", "wait 6");
		Assert.True(Shown("GONoInternetGPS"));
		Run("gps 44.8 20.4 10 50", "wait 2");
		Assert.True(Shown("GONoInternet"));
		Assert.False(Shown("ReportButton"));
		Restart();
		Run("gps 44.8 20.4 10 50", "send StartRunning", "wait 2");
		Assert.False(Shown("GONoInternet"));
		Assert.True(Shown("ReportButton"));
	}

	[Fact]
	public void AnalyticsHitsEachMinuteAndOnFakeHit()
	{
		Run("send StartRunning", "wait 1.1");
		// wait 1.1 is 33 frames. The first hit carries the unique ID.
		Assert.Equal(1, Count("Analytics hit: " + Manager.GetUniqueID()));
		Run("wait 60");
		// Sixty more simulated seconds bring a second hit, and the FakeHit click adds a third.
		Assert.Equal(2, Count("Analytics hit"));
		Run("click FakeHit");
		Assert.Equal(3, Count("Analytics hit"));
	}

	[Fact]
	public void AdsFollowTheirRules()
	{
		Run("send ShowAdMobIntestitial");
		Assert.Equal(1, Count("Ads: ShowInterstitial"));
		Assert.Equal(2, Count("Ads: LoadIntestitialSR"));
		Run("send StartRunning", "gps 48.2 16.4 10 50", "wait 1.1", "send ShowAdMobIntestitial");
		Assert.Equal(1, Count("Ads: LoadIntestitialHR"));
		Run("send ShowAdMob", "wait 0.5");
		Assert.Equal(3, Count("Ads: ShowInterstitial") + Count("Ads: ShowAdMobBanner"));
		Run("send DestroyAdMobBanner", "send BannerDisable");
		Assert.Equal(1, Count("Ads: DestroyAdMobBanner"));
		Assert.False(Manager.BannerShow);
		Run("set FuelPer100KM 5.555", "wait 0.1");
		Assert.True(Shown("CydazaAd"));
		Assert.True(Shown("CydazaAdSmall"));
		Run("click AdLink");
		Assert.Equal(1, Count("Web view: https://ads.example/drive"));
	}

	[Fact]
	public void ShareStopsTheEngineInTheCurrentLanguage()
	{
		Run("click SR", "send ShowSMSComposer");
		Assert.False(Manager.EngineRunning);
		Assert.Equal(1, Count("SMS composer: Probaj ovaj HUD"));
		Run("send StartRunning");
		Assert.True(Manager.EngineRunning);
		Run("send ShowMailComposer", "send ShowFacebookGroup");
		Assert.Equal(1, Count("subject \"HUD za vožnju na tvom telefonu\""));
		Assert.Equal(1, Count("Web view: https://www.facebook.com/groups/"));
		Assert.False(Manager.EngineRunning);
	}

	[Fact]
	public void QuitAppEndsTheRun()
	{
		Run("send QuitApp");
		Assert.True(Host.Quit);
	}

	[Fact]
	public void ResetNudgeStoresTheGravityY()
	{
		Input.gyro.gravity = new Vector3(0, -0.8f, 0.2f);
		Run("click ResetNudge");
		Assert.Equal(-0.8f, Manager.NudgeOffset);
	}

	[Fact]
	public void RadarScanTurnsAndAnObjectCopiesAnotherX()
	{
		Find("Source").transform.position = new Vector3(5, 1, 0);
		var scan = Find("RadarScanRotator").transform;
		float before = scan.rotation.eulerAngles.z;
		Run("wait 1");
		// The scan is expected to turn back 30° per simulated second. Precision 2 compares the
		// angles to two decimals.
		Assert.Equal(before - 30, scan.rotation.eulerAngles.z, 2);
		Assert.Equal(5, Find("CopyXPosition").transform.position.x);
	}

	[Fact]
	public void GpsTestShowsDistanceSpeedAndLongitude()
	{
		Assert.Equal(1, Count("Location service started"));
		// 0.00899° of latitude is about 0.00899 × 111.19 = 0.9996 km, covered in the 60 s between
		// the two fixes, so about 60 km/h.
		Run("gps 44.8 20.4 10 60", "wait 60", "gps 44.80899 20.4 10 60", "wait 0.1");
		var test = Find("gipiestest").GetComponent<gipiestest>();
		Assert.InRange(test.Distance, 0.99f, 1.01f);
		Assert.Equal(60, test.TimeDifference, 0);
		Assert.InRange(test.Speed, 59, 61);
		// Single requires exactly one label to have been drawn in the last frame.
		Assert.Equal("Longitude 20.4", GUI.labels.Single());
	}
}
