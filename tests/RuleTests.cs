/*
 * Checks Manager's rules against the scene that SceneTest builds fresh for each test. Some tests
 * set Manager fields and call its update methods directly. Others drive the scene with Run script
 * lines such as send, gps, set and wait, then read labels by object name. The report test stands
 * up its own throwaway web app and points http_proxy at it, so the scene's requests reach that
 * app.
 */
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Hosting;
using UnityEngine;
using Xunit;

/// <summary>The rules that the jobs rest on.</summary>
public class RuleTests : SceneTest
{
	/// <summary>
	/// Each row gives an accuracy reading and the expected counts of green and yellow bars; a row
	/// with neither, such as 250, expects all five bars red.
	/// </summary>
	[Theory]
	[InlineData(250, 0, 0)]
	[InlineData(150, 0, 2)]
	[InlineData(80, 2, 0)]
	[InlineData(60, 3, 0)]
	[InlineData(40, 4, 0)]
	[InlineData(20, 5, 0)]
	public void AccuracyBarsFollowTheThresholds(float accuracy, int greens, int yellows)
	{
		Manager.NewAccuracy = accuracy;
		// The last-fix time is set to now before UpdateGPS runs, so the reading is handled as a
		// fresh one.
		Manager.LastTime = Time.realtimeSinceStartup;
		Manager.UpdateGPS();
		Assert.Equal(greens, Manager.AccuracySprite.Count(sprite => sprite.color == Color.green));
		Assert.Equal(yellows, Manager.AccuracySprite.Count(sprite => sprite.color == Color.yellow));
		Assert.Equal(greens + yellows == 0 ? 5 : 0, Manager.AccuracySprite.Count(sprite => sprite.color == Color.red));
	}

	[Fact]
	public void SpeedDecaysWhileFixesAreMissing()
	{
		// A GPSData value of 10 is expected back as 36, which is 10 × 3.6, a speed in m/s shown as
		// km/h.
		Run("send StartRunning", "send GPSData 10", "wait 1");
		Assert.Equal(36, Manager.NewSpeed, 3);
		// No fix arrives after this point; the speed first drops about 1 per second, later about 4
		// per second, and settles at 0.1 rather than zero.
		Run("wait 3");
		float before = Manager.NewSpeed;
		Run("wait 1");
		Assert.Equal(before - 1, Manager.NewSpeed, 1);
		Run("wait 7");
		before = Manager.NewSpeed;
		Run("wait 1");
		Assert.Equal(before - 4, Manager.NewSpeed, 1);
		Run("wait 10");
		Assert.Equal(0.1f, Manager.NewSpeed, 3);
	}

	[Fact]
	public void OnlyStepsFrom5MetresTo1KmAtTheGpsSpeedAreAdded()
	{
		// The gps fields are latitude, longitude, accuracy and speed; 44.80001 is about 1 m from
		// 44.8, under the 5 m floor.
		Run("send StartRunning", "gps 44.8 20.4 10 72", "wait 1.1", "gps 44.80001 20.4 10 72", "wait 1.1");
		Assert.Equal(0, Manager.Distance);
		// 44.82 is over 2 km away, above the 1 km cap.
		Run("gps 44.82 20.4 10 72", "wait 1.1");
		Assert.Equal(0, Manager.Distance);
		// About 20 m in 1.1 s is roughly 65 km/h, far below the reported 300, so this step is
		// dropped as well.
		Run("gps 44.80018 20.4 10 300", "wait 1.1");
		Assert.Equal(0, Manager.Distance);
		Run("gps 44.80036 20.4 10 72", "wait 1.1");
		// 0.00018° of latitude is about 20 m, so 0.02 km shows the step is measured from the
		// rejected fix at 44.80018, not from 44.8.
		Assert.Equal(0.02f, Manager.Distance, 3);
	}

	[Fact]
	public void ImperialFiguresConvertMilesAndMilesPerGallon()
	{
		Run("send SwitchToImperial", "set FuelCost 1.5", "set FuelPer100KM 30", "set Currency USD", "send StartRunning");
		Run("gps 44.8 20.4 10 72", "wait 1.1", "gps 44.80018 20.4 10 72", "wait 1.1");
		// Distance is kept in kilometres and divided by 1.60934 only for display; the expected
		// cost repeats the label's formula with 235.21458 / 30.
		Assert.Equal((Manager.Distance / 1.60934f).ToString("F3"), Text("DistanceLabel"));
		Assert.Equal((Manager.Distance / 100 * (235.21458f / 30) * 1.5f).ToString("F2"), Text("CostLabel"));
		// The 72 km/h fix becomes the top speed in miles per hour: 72 / 1.60934 ≈ 44.74, shown as
		// 44.7.
		Assert.Equal("44.7", Text("TopSpeedLabel"));
	}

	[Fact]
	public void TripTimeIsShownAsHoursMinutesSeconds()
	{
		// 3725 s is 3600 + 120 + 5, which formats as 01:02:05.
		Manager.TripStart = Time.realtimeSinceStartup - 3725;
		Manager.UpdateTripTimes();
		Assert.Equal("01:02:05", Text("DurationTimeLabel"));
	}

	[Fact]
	public async Task BadReportRecordsAreSkippedAndEarlierSlotsCleared()
	{
		// Records are separated by '?' and fields by '*': latitude, longitude, address, age.
		string reply = "44.8*20.4*Čačak, Šumadijska*5?44.9*20.5*Novi Sad*6?45*20*Subotica*7?";
		// Port 0 lets the OS pick a free port, and http_proxy sends the scene's requests to it
		// whatever host they name.
		var server = WebApplication.Create(new[] { "--urls", "http://127.0.0.1:0" });
		server.MapPost("/policehud/get_reports.php", () => reply);
		server.Start();
		System.Environment.SetEnvironmentVariable("http_proxy", server.Urls.First());
		try
		{
			Run("send StartRunning", "gps 44.8 20.4 10 50", "wait 6");
			// Accented letters in the address come out as plain letters, and the third record
			// fills slot 2.
			Assert.Equal("Cacak, Sumadijska", Text("PoliceAddress"));
			Assert.Equal(45, Manager.Reports[2].x);
			// Only the first record parses: the second has a non-numeric longitude and the third
			// has just three fields; slots 1 and 2 must be zeroed, not left from the earlier
			// fetch.
			reply = "44.8*20.4*Đurđevo Žabalj*9?44.9*x*Novi Sad*6?44.9*20.5*no age?";
			Run("wait 5");
			Assert.Equal("Durdevo Zabalj", Text("PoliceAddress"));
			Assert.Equal(44.8f, Manager.Reports[0].x);
			Assert.All(Manager.Reports.Skip(1), report => Assert.Equal(0, report.x));
		}
		finally
		{
			await server.StopAsync();
		}
	}

	[Fact]
	public void BlipsAreSizedAndColouredByAgeAndOnlyTheSmallestHasNoLabel()
	{
		Manager.NewPos = new Vector2(44.8f, 20.4f);
		// The z component is the report's age; 100, 4000 and 8000 should give scales 40, 35 and 30
		// and colours red, yellow and white.
		Manager.Reports[0] = new Vector3(44.801f, 20.4f, 100);
		Manager.Reports[1] = new Vector3(44.802f, 20.4f, 4000);
		Manager.Reports[2] = new Vector3(44.803f, 20.4f, 8000);
		Run("wait 0.1");
		var radar = Find("RadarManager").GetComponent<RadarManager>();
		Assert.Equal((40, Color.red), (radar.Blips[0].localScale.x, radar.Sprites[0].color));
		Assert.Equal((35, Color.yellow), (radar.Blips[1].localScale.x, radar.Sprites[1].color));
		Assert.Equal((30, Color.white), (radar.Blips[2].localScale.x, radar.Sprites[2].color));
		// 0.002° of latitude north is about 0.22 km.
		Assert.Equal("0.22km", Text("RadarLabel1"));
		Assert.Equal("", Text("RadarLabel2"));
	}
}
