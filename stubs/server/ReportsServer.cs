// Stand-in for the app's reports web server: a small working replacement that answers the five
// .php addresses Manager posts its forms to. Reports live in memory; the banned list and the
// trips file are plain files (settings BannedFile and TripsFile). It listens on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

public static class ReportsServer
{
	class Report
	{
		public double Lat, Lon;
		public DateTime Made = DateTime.UtcNow;
	}

	public static void Main(string[] args) => Start(args).WaitForShutdown();

	public static WebApplication Start(params string[] args)
	{
		var builder = WebApplication.CreateBuilder(args);
		builder.Logging.SetMinimumLevel(LogLevel.Warning);
		var app = builder.Build();
		if (app.Configuration["urls"] == null)
			app.Urls.Add("http://127.0.0.1:5080");
		string banned = app.Configuration["BannedFile"] ?? "banned.txt";
		string trips = app.Configuration["TripsFile"] ?? "trips.txt";
		var reports = new List<Report>();

		// Reports within 100 m of the form's position.
		List<Report> Near(double lat, double lon) => reports.Where(r => Km(r.Lat, r.Lon, lat, lon) < 0.1).ToList();

		void Post(string page, Func<IFormCollection, string> answer) =>
			app.MapPost("/policehud/" + page, async (HttpRequest request) =>
			{
				var form = await request.ReadFormAsync();
				lock (reports)
					return answer(form);
			});

		Post("reporter.php", form =>
		{
			double lat = Number(form["lat"]), lon = Number(form["long"]);
			var near = Near(lat, lon);
			if (near.Count == 0)
				reports.Add(new Report { Lat = lat, Lon = lon });
			near.ForEach(r => r.Made = DateTime.UtcNow);
			return "OK";
		});
		Post("get_reports.php", form =>
		{
			double lat = Number(form["lat"]), lon = Number(form["lon"]);
			// There is no geocoder here, so a report's address is its coordinates as text.
			return string.Concat(reports.OrderBy(r => Km(r.Lat, r.Lon, lat, lon)).Take(10)
				.Select(r => $"{r.Lat}*{r.Lon}*{r.Lat}, {r.Lon}*{(int)(DateTime.UtcNow - r.Made).TotalSeconds}?"));
		});
		Post("remove_report.php", form =>
			reports.RemoveAll(Near(Number(form["lat"]), Number(form["lon"])).Contains).ToString());
		Post("user_status.php", form =>
			File.Exists(banned) && File.ReadLines(banned).Any(id => id.Trim() == form["userid"]) ? "banned" : "normal");
		Post("savetrip.php", form =>
		{
			File.AppendAllText(trips, form["userid"] + "\t" + form["trip"] + "\n");
			return "OK";
		});
		app.Start();
		return app;
	}

	static double Number(string text) => double.Parse(text, CultureInfo.InvariantCulture);

	/// <summary>Haversine distance in km.</summary>
	static double Km(double lat1, double lon1, double lat2, double lon2)
	{
		double radians = Math.PI / 180;
		double a = Math.Pow(Math.Sin((lat2 - lat1) * radians / 2), 2)
			+ Math.Cos(lat1 * radians) * Math.Cos(lat2 * radians) * Math.Pow(Math.Sin((lon2 - lon1) * radians / 2), 2);
		return 12742 * Math.Asin(Math.Sqrt(a));
	}
}
