/*
 * Runs the report, ban and trip jobs against a ReportsServer started for each test. The server
 * gets temp files for banned IDs and uploaded trips. http_proxy is pointed at it before the scene
 * is restarted. Report posts other users' reports, while Run drives the scene through time and GPS
 * fixes. Dispose stops the server before deleting its files and restoring the console.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using Xunit;

/// <summary>The jobs that talk to the reports server; each test has its own server on a free loopback port.</summary>
public class ServerTests : SceneTest
{
	readonly WebApplication server;
	/// <summary>
	/// The server reads banned IDs from the first temp file and writes uploaded trips to the
	/// second.
	/// </summary>
	readonly string banned = Path.GetTempFileName();
	readonly string trips = Path.GetTempFileName();

	public ServerTests()
	{
		server = ReportsServer.Start("--urls", "http://127.0.0.1:0", "--BannedFile", banned, "--TripsFile", trips);
		Environment.SetEnvironmentVariable("http_proxy", server.Urls.First());
		// Restart comes after the proxy switch, so the rebuilt scene's requests reach this server
		// instead of the closed port.
		Restart();
	}

	/// <summary>Another user's report.</summary>
	static void Report(float lat, float lon)
	{
		var form = new WWWForm();
		form.AddField("lat", lat.ToString());
		form.AddField("long", lon.ToString());
		// The host in the URL is never contacted directly; the proxy routes the post to the test
		// server, which answers "OK".
		Assert.Equal("OK", new WWW("http://reports.example/policehud/reporter.php", form).text);
	}

	[Fact]
	public void ReportsComeEveryFiveSecondsOntoTheRadar()
	{
		Report(44.8018f, 20.4f);
		Report(44.8f, 20.42535f);
		// Reports are fetched every 5 s, so at 4 s nothing has arrived and the panel is still
		// grey.
		Run("send StartRunning", "gps 44.8 20.4 10 50", "wait 4");
		Assert.Equal("--", Text("PoliceAddress"));
		Assert.Equal(new Color(0.47f, 0.47f, 0.47f, 0.78125f), Find("PoliceBackground").GetComponent<UISprite>().color);
		Run("wait 2");
		Assert.Equal("44.8018, 20.4", Text("PoliceAddress"));
		// 0.0018° north is 200 m; the other report, 0.02535° east, is about 2 km away at this
		// latitude and sets the second ring label.
		Assert.Equal("0.200", Text("ClosestPoliceDistanceHeading"));
		Assert.InRange(Find("Blip0").transform.localPosition.y, 1399, 1401);
		// The second report lies due east, so its radar marker is turned 90°.
		Assert.Equal(90, Find("Radar1").transform.localRotation.eulerAngles.z, 0);
		Assert.Equal("0.20km", Text("RadarLabel0"));
		Assert.Equal("2.00km", Text("RadarLabel1"));
		Assert.False(Shown("RadarLabel2"));
		Assert.False(Shown("Radar2"));
		Assert.Equal(Color.red, Find("PoliceBackground").GetComponent<UISprite>().color);
		Assert.Equal(1, Count("Sound: AudioUp"));
		Run("send SwitchToImperial", "wait 0.1");
		// 0.200 km / 1.60934 = 0.124 mi.
		Assert.Equal("0.124", Text("ClosestPoliceDistanceHeading"));
		Assert.Equal("0.12mi", Text("RadarLabel0"));
		// Moving west puts the closest report about 0.54 km away; the panel turns yellow,
		// AudioDown plays once and AudioUp does not play again.
		Run("gps 44.8 20.39366 10 50", "wait 5");
		Assert.Equal(Color.yellow, Find("PoliceBackground").GetComponent<UISprite>().color);
		Assert.Equal(1, Count("Sound: AudioDown"));
		Assert.Equal(1, Count("Sound: AudioUp"));
	}

	[Fact]
	public void ReportingCountsDownAndCanBeCancelledOrSentAtOnce()
	{
		Assert.False(Shown("ReportButton"));
		Run("send StartRunning", "gps 44.8 20.4 10 50", "wait 1.1");
		Assert.True(Shown("ReportButton"));
		Run("send StartReport", "wait 2");
		// The countdown starts at 10 s, so it reads 8 after 2 s.
		Assert.Equal("Reporting in 8 s", Text("ReportCancelCountLabel"));
		Assert.True(Shown("ReportCancelButton"));
		Assert.False(Shown("ReportButton"));
		Run("send CancelReport", "wait 10");
		Assert.Equal(0, Manager.Reports[0].x);
		Assert.True(Shown("ReportButton"));
		// The fix moves to 44.81 during the countdown, yet the report carries the position from
		// when the countdown began.
		Run("send StartReport", "wait 1", "gps 44.81 20.4 10 50", "wait 10");
		Assert.Equal(new Vector2(44.8f, 20.4f), (Vector2)Manager.Reports[0]);
		// SendReport skips the countdown and uses the current fix.
		Run("send StartReport", "click SendReport", "wait 0.2");
		Assert.Equal(new Vector2(44.81f, 20.4f), (Vector2)Manager.Reports[0]);
	}

	[Fact]
	public void ReportZoneOffersRemoveAndConfirmAndRemoveDeletesTheReport()
	{
		// About 30 m north of the player's first fix.
		Report(44.80027f, 20.4f);
		Run("send StartRunning", "gps 44.8 20.4 10 50", "wait 6");
		Assert.True(Shown("RemoveButton"));
		Assert.True(Shown("ConfirmButton"));
		// 44.7996 is about 70 m from the report and keeps the buttons; 44.7990, about 137 m away,
		// hides them.
		Run("gps 44.7996 20.4 10 50", "wait 1.1");
		Assert.True(Shown("RemoveButton"));
		Run("gps 44.7990 20.4 10 50", "wait 1.1");
		Assert.False(Shown("RemoveButton"));
		Assert.False(Shown("ConfirmButton"));
		Run("gps 44.8 20.4 10 50", "wait 1.1", "send RemoveReport", "wait 0.2");
		Assert.Equal(0, Manager.Reports[0].x);
		Assert.False(Shown("Radar0"));
	}

	[Fact]
	public void BannedUserSeesTheNoticeAndCannotReport()
	{
		Run("send StartRunning", "gps 44.8 20.4 10 50", "wait 1.1");
		Assert.True(Shown("ReportButton"));
		File.WriteAllText(banned, Manager.GetUniqueID() + "\n");
		// The ban is not picked up after 58 s but is by 61 s.
		Run("wait 58");
		Assert.True(Shown("ReportButton"));
		Run("wait 3");
		Assert.True(Shown("BannedButton"));
		Assert.False(Shown("ReportButton"));
	}

	[Fact]
	public void EndTripUploadsThePointsAndKeepsThemWhileTheServerIsDown()
	{
		Run("send StartRunning", "gps 44.8 20.4 10 72", "wait 1.1", "click TripStartButton", "gps 44.80018 20.4 10 72", "wait 1.1");
		// With the server unreachable, ending the trip keeps its points in TripString; each point
		// lists longitude before latitude.
		Environment.SetEnvironmentVariable("http_proxy", Closed);
		Run("click TripEndButton", "wait 0.1");
		Assert.True(Shown("TripStartButton"));
		Assert.Contains(",20.4,44.80018,0,", Manager.TripString);
		Environment.SetEnvironmentVariable("http_proxy", server.Urls.First());
		// The next upload also carries the kept points: TripString empties, and the file holds the
		// earlier point and two "****" markers.
		Run("click TripStartButton", "click TripEndButton", "wait 0.1");
		Assert.Equal("", Manager.TripString);
		var saved = File.ReadAllText(trips);
		Assert.StartsWith(Manager.GetUniqueID() + "\t****", saved);
		Assert.Contains(",20.4,44.80018,0,", saved);
		Assert.Equal(2, saved.Split("****").Length - 1);
	}

	public override void Dispose()
	{
		// The server is stopped before its files are deleted.
		server.StopAsync().Wait();
		File.Delete(banned);
		File.Delete(trips);
		base.Dispose();
	}
}
