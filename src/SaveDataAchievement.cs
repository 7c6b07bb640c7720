/// <summary>
/// Saved state of one achievement.
/// </summary>
public class SaveDataAchievement
{
	public string m_strID;
	public bool m_bAchieved;
	public System.DateTime m_dateTime;

	public string strID()
	{
		return m_strID;
	}
}
