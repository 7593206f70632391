// Stand-in for the phone: its web view and composers (the Etcetera plug-in), which write what
// would open, and the Android GPS plug-in, which answers from the fix the host gives the phone.
using UnityEngine;

public static class EtceteraAndroid
{
	public static void showWebView(string url) => Debug.Log("Web view: " + url);

	public static void showSMSComposer(string message) => Debug.Log("SMS composer: " + message);

	public static void showEmailComposer(string toAddress, string subject, string text, bool isHTML) =>
		Debug.Log("Mail composer: to \"" + toAddress + "\", subject \"" + subject + "\": " + text);
}

namespace com.dorriria.drivehelp
{
	public static class GPSTest
	{
		/// <summary>The fix's speed in km/h.</summary>
		public static float speed;

		static string FromFix(float value) => Input.location.lastData.timestamp > 0 ? value.ToString() : "Unknown";

		public static string getLatitude() => FromFix(Input.location.lastData.latitude);

		public static string getLongitude() => FromFix(Input.location.lastData.longitude);

		public static string getAccuracy() => FromFix(Input.location.lastData.horizontalAccuracy);

		public static string getSpeed() => FromFix(speed);

		public static string getGPSStatus() => Input.location.isEnabledByUser ? "Enabled" : "Disabled";
	}
}
