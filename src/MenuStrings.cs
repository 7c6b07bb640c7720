/// <summary>
/// Menu texts in English, one table indexed by the enum.
/// </summary>
public static class MenuStrings
{
	/// <summary>
	/// Each title comes just before its description, so Desc = Title + 1, and the values 0 to 15
	/// index the table below.
	/// </summary>
	public enum enumAchieve
	{
		DistanceTitle, DistanceDesc,
		TwisterTitle, TwisterDesc,
		WindTitle, WindDesc,
		StarsTitle, StarsDesc,
		TimeTitle, TimeDesc,
		ProgressTitle, ProgressDesc,
		FacebookImageTitle, FacebookImageDesc,
		FacebookPostTitle, FacebookPostDesc
	}

	/// <summary>
	/// Entries must keep the enum's order, e.g. StarsTitle (6) gives "Star Collector".
	/// </summary>
	static readonly string[] s_arrayStrEnglish =
	{
		"Globetrotter", "Fly a long distance",
		"Twister", "Ride the tornados",
		"Windrider", "Catch the wind",
		"Star Collector", "Collect stars in one run",
		"Marathon", "Stay in the air for a long time",
		"Explorer", "Reach the later levels",
		"Photographer", "Share a picture on Facebook",
		"Messenger", "Post on Facebook"
	};

	public const string strPoints = "Points";

	public static string enumAchieveToString(enumAchieve _enumAchieve)
	{
		return s_arrayStrEnglish[(int)_enumAchieve];
	}

	public static string strAchieveToAndroidID(enumAchieve _enumAchieve)
	{
		// For example, FacebookPostTitle gives "achievement_facebookposttitle".
		return "achievement_" + _enumAchieve.ToString().ToLower();
	}
}
