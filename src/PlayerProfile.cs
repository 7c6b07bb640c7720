using UnityEngine;

/// <summary>
/// The player's profile: totals over all runs and the achievements.
/// </summary>
public static class PlayerProfile
{
	public static AchievementDaWindci[] m_arrayAchievements = new AchievementDaWindci[0];
	public static UpdateAchievements m_updateAchievements;
	public static float m_fTotalDistance;
	public static int m_iTotalTornados;
	public static int m_iTotalWind;
	public static int m_iTotalStars;
	public static int m_iStars;

	/// <summary>
	/// An achievement not yet reached takes its progress from its total, if its kind has one; at
	/// m_iCondition it is achieved today and its notice shown. True only when newly reached.
	/// </summary>
	public static bool updateAchievement(int _iIndex)
	{
		AchievementDaWindci achievement = m_arrayAchievements[_iIndex];
		if(achievement.bAchieved) return false;

		if(achievement is AchievementDistance) achievement.iProgress = (int)m_fTotalDistance;
		else if(achievement is AchievementTwister) achievement.iProgress = m_iTotalTornados;
		else if(achievement is AchievementWind) achievement.iProgress = m_iTotalWind;
		else if(achievement is AchievementStars) achievement.iProgress = m_iTotalStars;

		if(achievement.iProgress < achievement.m_iCondition) return false;
		achievement.bAchieved = true;
		achievement.m_dateTime = System.DateTime.Now;
		m_updateAchievements.ShowAchievement(achievement);
		return true;
	}

	public static void saveToDisc()
	{
		SaveDataPlayer saveData = new SaveDataPlayer();
		saveData.m_fTotalDistance = m_fTotalDistance;
		saveData.m_iTotalTornados = m_iTotalTornados;
		saveData.m_iTotalWind = m_iTotalWind;
		saveData.m_iTotalStars = m_iTotalStars;
		foreach(AchievementDaWindci achievement in m_arrayAchievements)
		{
			SaveDataAchievement saveDataAchievement = new SaveDataAchievement();
			saveDataAchievement.m_strID = achievement.strID();
			saveDataAchievement.m_bAchieved = achievement.bAchieved;
			saveDataAchievement.m_dateTime = achievement.m_dateTime;
			saveData.m_listAchievements.Add(saveDataAchievement);
		}
		GameCircleSaveLoad.MergeAndSave<SaveDataPlayer>(saveData, "PlayerProfile", pasteData);
	}

	/// <summary>
	/// Puts saved data back into the profile; null (nothing saved) leaves it as it is.
	/// </summary>
	public static void pasteData(SaveDataPlayer _saveData)
	{
		if(_saveData == null) return;
		m_fTotalDistance = _saveData.m_fTotalDistance;
		m_iTotalTornados = _saveData.m_iTotalTornados;
		m_iTotalWind = _saveData.m_iTotalWind;
		m_iTotalStars = _saveData.m_iTotalStars;
		foreach(AchievementDaWindci achievement in m_arrayAchievements)
		{
			SaveDataAchievement saveDataAchievement = _saveData.findAchievement(achievement.strID());
			if(saveDataAchievement != null) achievement.updateData(saveDataAchievement);
		}
	}
}
