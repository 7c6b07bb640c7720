/// <summary>
/// Counters of the current run; UpdateAchievements moves them into PlayerProfile.
/// </summary>
public static class InGameStats
{
	public static float m_fTotalDistance;
	public static int m_fTotalTornados;
	public static int m_fTotalWind;
}
