/*
 * Switches the active language and relabels the UI in it. OnClick takes the language code from the
 * LanguageAbbrev field, while ChangeLanguage takes it as an argument. Both then store the code
 * under the "LanguageAbbrev" PlayerPrefs key, save, and set every label field's text from
 * Language.Get by key. The switch has to happen before the lookups, or the labels would be filled
 * with strings from the previous language. Each label field is written without a null check, so
 * all of them must be assigned.
 */
using System;
using UnityEngine;

[Serializable]
public class LanguageSelector : MonoBehaviour
{
	/// <summary>
	/// Language code used by OnClick, both for the switch and for the saved preference;
	/// ChangeLanguage ignores it.
	/// </summary>
	public string LanguageAbbrev;

	public UILabel ClosestPoliceHeader;

	public UILabel AverageSpeedHeader;

	public UILabel MaxSpeedHeader;

	public UILabel ReportPoliceLabel;

	public UILabel PoliceDistanceLabel;

	public UILabel CurrentTimeHeader;

	public UILabel TripDurationHeader;

	public UILabel TotalDistanceHeader;

	public UILabel TotalCostHeader;

	public UILabel EulaLabel;

	public UILabel AcceptEULALabel;

	public UILabel DeclineEULALabel;

	public UILabel MainMenuStartLabel;

	public UILabel MainMenuOptionsLabel;

	public UILabel InfoLabel;

	public UILabel MainMenuLabel;

	public UILabel MainMenuLabelInfo;

	public UILabel FuelPriceLabel;

	public UILabel CurrencyLabel;

	public UILabel FuelConsumptionLabel;

	public UILabel StartTripButtonLabel;

	public UILabel EndTripButtonLabel;

	public UILabel ShareSMSLabel;

	public UILabel ShareMainLabel;

	public UILabel ShareFaceLabel;

	public UILabel BannedLabel;

	public UILabel ConfirmReportLabel;

	public UILabel RemoveReportLabel;

	public UILabel NoInternetConnectionLabel;

	public UILabel NoGPSLabel;

	public UILabel NoInternetAndGPSLabel;

	/// <summary>
	/// Click handler that applies LanguageAbbrev, then refreshes every label.
	/// </summary>
	public virtual void OnClick()
	{
		// Switch first, because each Language.Get below returns the string for whichever language
		// is active at the time it is called.
		Language.SwitchLanguage(this.LanguageAbbrev);
		// Persisting the code keeps the choice beyond this session. Save writes it out now rather
		// than leaving it for a later flush.
		PlayerPrefs.SetString("LanguageAbbrev", this.LanguageAbbrev);
		PlayerPrefs.Save();
		// If a label here is unassigned, it throws, and the method stops. The labels after it keep
		// their old text, even though the language and preference have already changed.
		this.ClosestPoliceHeader.text = Language.Get("CLOSEST_POLICE");
		this.AverageSpeedHeader.text = Language.Get("AVERAGE_SPEED");
		this.MaxSpeedHeader.text = Language.Get("TOP_SPEED");
		this.PoliceDistanceLabel.text = Language.Get("POLICE_DISTANCE_HEADER");
		this.ReportPoliceLabel.text = Language.Get("REPORT_POLICE");
		this.CurrentTimeHeader.text = Language.Get("CURRENT_TIME");
		this.TripDurationHeader.text = Language.Get("TRIP_DURATION");
		this.TotalDistanceHeader.text = Language.Get("TOTAL_DISTANCE");
		this.TotalCostHeader.text = Language.Get("TOTAL_COST");
		this.EulaLabel.text = Language.Get("EULA");
		this.AcceptEULALabel.text = Language.Get("ACCEPT");
		this.DeclineEULALabel.text = Language.Get("DECLINE");
		this.MainMenuStartLabel.text = Language.Get("START");
		this.MainMenuOptionsLabel.text = Language.Get("OPTIONS");
		this.InfoLabel.text = Language.Get("CREDITS");
		this.MainMenuLabel.text = Language.Get("MAIN_MENU");
		// MainMenuLabelInfo repeats the MAIN_MENU string, so the two main-menu headers always
		// match.
		this.MainMenuLabelInfo.text = Language.Get("MAIN_MENU");
		this.FuelPriceLabel.text = Language.Get("FUEL_PRICE");
		this.CurrencyLabel.text = Language.Get("CURRENCY");
		this.FuelConsumptionLabel.text = Language.Get("FUEL_CONSUMPTION");
		this.StartTripButtonLabel.text = Language.Get("TRIP_START");
		this.EndTripButtonLabel.text = Language.Get("TRIP_END");
		this.ShareSMSLabel.text = Language.Get("SMS_BUTTON");
		this.ShareMainLabel.text = Language.Get("MAIL_BUTTON");
		this.ShareFaceLabel.text = Language.Get("FB_BUTTON");
		this.BannedLabel.text = Language.Get("REPORTING_DISABLED");
		this.ConfirmReportLabel.text = Language.Get("CONFIRM_REPORT");
		this.RemoveReportLabel.text = Language.Get("REMOVE_REPORT");
		this.NoInternetAndGPSLabel.text = Language.Get("NO_INTERNET_GPS");
		this.NoInternetConnectionLabel.text = Language.Get("NO_INTERNET");
		// The assignment order here has no effect on the result, since each label reads an
		// independent key.
		this.NoGPSLabel.text = Language.Get("NO_GPS");
	}

	/// <summary>
	/// Takes the same steps as OnClick but with a caller-supplied code, and leaves the
	/// LanguageAbbrev field untouched. When a label is added, it has to be added to both methods,
	/// or the two paths will leave different labels translated.
	/// </summary>
	public virtual void ChangeLanguage(string LanguageString)
	{
		Language.SwitchLanguage(LanguageString);
		PlayerPrefs.SetString("LanguageAbbrev", LanguageString);
		PlayerPrefs.Save();
		// These lines mirror OnClick's assignments one for one, except that PoliceDistanceLabel is
		// set first, which does not change the outcome.
		this.PoliceDistanceLabel.text = Language.Get("POLICE_DISTANCE_HEADER");
		this.ClosestPoliceHeader.text = Language.Get("CLOSEST_POLICE");
		this.AverageSpeedHeader.text = Language.Get("AVERAGE_SPEED");
		this.MaxSpeedHeader.text = Language.Get("TOP_SPEED");
		this.ReportPoliceLabel.text = Language.Get("REPORT_POLICE");
		this.CurrentTimeHeader.text = Language.Get("CURRENT_TIME");
		this.TripDurationHeader.text = Language.Get("TRIP_DURATION");
		this.TotalDistanceHeader.text = Language.Get("TOTAL_DISTANCE");
		this.TotalCostHeader.text = Language.Get("TOTAL_COST");
		this.EulaLabel.text = Language.Get("EULA");
		this.AcceptEULALabel.text = Language.Get("ACCEPT");
		this.DeclineEULALabel.text = Language.Get("DECLINE");
		this.MainMenuStartLabel.text = Language.Get("START");
		this.MainMenuOptionsLabel.text = Language.Get("OPTIONS");
		this.InfoLabel.text = Language.Get("CREDITS");
		this.MainMenuLabel.text = Language.Get("MAIN_MENU");
		this.MainMenuLabelInfo.text = Language.Get("MAIN_MENU");
		this.FuelPriceLabel.text = Language.Get("FUEL_PRICE");
		this.CurrencyLabel.text = Language.Get("CURRENCY");
		this.FuelConsumptionLabel.text = Language.Get("FUEL_CONSUMPTION");
		this.StartTripButtonLabel.text = Language.Get("TRIP_START");
		this.EndTripButtonLabel.text = Language.Get("TRIP_END");
		this.ShareSMSLabel.text = Language.Get("SMS_BUTTON");
		this.ShareMainLabel.text = Language.Get("MAIL_BUTTON");
		this.ShareFaceLabel.text = Language.Get("FB_BUTTON");
		this.BannedLabel.text = Language.Get("REPORTING_DISABLED");
		this.ConfirmReportLabel.text = Language.Get("CONFIRM_REPORT");
		this.RemoveReportLabel.text = Language.Get("REMOVE_REPORT");
		this.NoInternetAndGPSLabel.text = Language.Get("NO_INTERNET_GPS");
		this.NoInternetConnectionLabel.text = Language.Get("NO_INTERNET");
		this.NoGPSLabel.text = Language.Get("NO_GPS");
	}

	public virtual void Main()
	{
	}
}
