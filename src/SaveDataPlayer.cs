using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Saved profile: the totals and one entry per achievement.
/// </summary>
public class SaveDataPlayer : IMergeable<SaveDataPlayer>
{
	public float m_fTotalDistance;
	public int m_iTotalTornados;
	public int m_iTotalWind;
	public int m_iTotalStars;
	public List<SaveDataAchievement> m_listAchievements = new List<SaveDataAchievement>();

	/// <summary>
	/// Each total takes the larger value; an achievement reached on either side stays reached, with
	/// the earlier date. _bResolved is set when the result differs from _other, i.e. the cloud lacks
	/// something; a null _other gives this data.
	/// </summary>
	public SaveDataPlayer mergeData(SaveDataPlayer _other, ref bool _bResolved)
	{
		if(_other == null)
		{
			_bResolved = true;
			return this;
		}
		SaveDataPlayer merged = new SaveDataPlayer();
		merged.m_fTotalDistance = System.Math.Max(m_fTotalDistance, _other.m_fTotalDistance);
		merged.m_iTotalTornados = System.Math.Max(m_iTotalTornados, _other.m_iTotalTornados);
		merged.m_iTotalWind = System.Math.Max(m_iTotalWind, _other.m_iTotalWind);
		merged.m_iTotalStars = System.Math.Max(m_iTotalStars, _other.m_iTotalStars);
		foreach(SaveDataAchievement achievement in m_listAchievements.Concat(_other.m_listAchievements))
		{
			SaveDataAchievement mergedAchievement = merged.findAchievement(achievement.strID());
			if(mergedAchievement == null)
			{
				merged.m_listAchievements.Add(mergedAchievement = new SaveDataAchievement());
				mergedAchievement.m_strID = achievement.strID();
			}
			if(achievement.m_bAchieved && (!mergedAchievement.m_bAchieved || achievement.m_dateTime < mergedAchievement.m_dateTime))
			{
				mergedAchievement.m_bAchieved = true;
				mergedAchievement.m_dateTime = achievement.m_dateTime;
			}
		}
		_bResolved = merged.m_fTotalDistance != _other.m_fTotalDistance || merged.m_iTotalTornados != _other.m_iTotalTornados
			|| merged.m_iTotalWind != _other.m_iTotalWind || merged.m_iTotalStars != _other.m_iTotalStars
			|| merged.m_listAchievements.Exists(achievement => _other.findAchievement(achievement.strID()) is not { } otherAchievement
				|| otherAchievement.m_bAchieved != achievement.m_bAchieved || otherAchievement.m_dateTime != achievement.m_dateTime);
		return merged;
	}

	public SaveDataPlayer getDefaultData()
	{
		return new SaveDataPlayer();
	}

	public SaveDataAchievement findAchievement(string _strID)
	{
		return m_listAchievements.Find(achievement => achievement.strID() == _strID);
	}
}
