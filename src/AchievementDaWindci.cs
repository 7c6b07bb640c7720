/*
 * Holds one achievement's inspector settings (points, goal count, atlas, title and description
 * keys, icon name) plus a runtime achieved flag and progress counter. updateData copies the
 * achieved flag and timestamp from a save record, reset clears the flag and progress, and strID
 * maps the title key to an ID.
 */
using UnityEngine;
using System;

public class AchievementDaWindci : MonoBehaviour 
{	
	public int m_iPoints = 20;
	/// <summary>
	/// Shown by AchievementUI as the denominator of "progress/condition" when m_bShowStatus is set.
	/// </summary>
	public int m_iCondition = 6;
	public UIAtlas m_uiatlas;
	public MenuStrings.enumAchieve m_enumStringTitle;
	public MenuStrings.enumAchieve m_enumStringDesc;
	public System.DateTime m_dateTime;
	[HideInInspector]
	public string m_strIcon;
	public bool m_bShowStatus;
	
	bool m_bAchieved = false;
	public bool bAchieved
	{
		get{return m_bAchieved;}
		set{m_bAchieved = value;}
	}
	
	int m_iProgress = 0;
	public int iProgress
	{
		get{return m_iProgress;}
		set{m_iProgress = value;}
	}

	public void updateData(SaveDataAchievement _SaveDataAchievement)
	{
		bAchieved = _SaveDataAchievement.m_bAchieved;
		m_dateTime = _SaveDataAchievement.m_dateTime;
	}
	
	public void reset()
	{
		m_bAchieved = false;
		m_iProgress = 0;
	}
			
	public string strID()
	{
		return MenuStrings.strAchieveToAndroidID(m_enumStringTitle);
	}
}
