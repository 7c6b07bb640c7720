/*
 * Registers itself on PlayerProfile and does two jobs each frame. Every m_fUpdateTime seconds it
 * folds the in-game counters into profile totals, zeroes them, re-evaluates every achievement and
 * saves the profile if any became achieved. It also runs a popup state machine: None dequeues an
 * achievement and fills the labels, In fires the show reaction, WaitIn waits m_fWaitInTime, Out
 * fires the hide reaction, WaitOut waits m_fWaitOutTime and returns to None.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UpdateAchievements : MonoBehaviour 
{
	enum State
	{
		In,
		WaitIn,
		Out,
		WaitOut,
		None
	}
	Queue<AchievementDaWindci> m_queueAchievements = new Queue<AchievementDaWindci>();

	public float m_fUpdateTime = 60.0f;
	public float m_fWaitInTime = 3.0f;
	public float m_fWaitOutTime = 3.0f;

	public Reaction m_reactionShowAchievement;
	public Reaction m_reactionHideAchievement;
	public UISprite m_uiSpriteAchievementIcon;
	public UILabel m_uiLabelAchievementTitle;
	public UILabel m_uiLabelAchievementDescription;

	float m_fTimer;
	State m_eState = State.None;
	float m_fCurrentWaitTime;

	void Awake()
	{
		PlayerProfile.m_updateAchievements = this;
	}

	void Update()
	{
		m_fTimer += Time.deltaTime;

		if(m_fTimer >= m_fUpdateTime)
		{
			// Subtracting keeps the overshoot, e.g. interval 60 and timer 60.4 leaves 0.4 for the
			// next period.
			m_fTimer -= m_fUpdateTime;
			
			PlayerProfile.m_fTotalDistance += InGameStats.m_fTotalDistance;
			PlayerProfile.m_iTotalTornados += InGameStats.m_fTotalTornados;
			PlayerProfile.m_iTotalWind += InGameStats.m_fTotalWind;
			InGameStats.m_fTotalDistance = 0.0f;
			InGameStats.m_fTotalTornados = 0;
			InGameStats.m_fTotalWind = 0;
			// Keeps the highest star count seen rather than adding.
			PlayerProfile.m_iTotalStars = Mathf.Max(PlayerProfile.m_iTotalStars, PlayerProfile.m_iStars);
			
			bool achievementAchieved = false;
			for(int i=0; i<PlayerProfile.m_arrayAchievements.Length; i++)
			{
				// Every achievement is evaluated even after one returns true, so all progress is
				// updated each period.
				if(PlayerProfile.updateAchievement(i))
				{
					achievementAchieved = true;
				}
			}
			if(achievementAchieved) PlayerProfile.saveToDisc();
		}
		
		// One popup at a time: with both waits 3 s each achievement occupies at least 6 s before
		// the next is dequeued.
		switch(m_eState)
		{
		case State.In:
			m_reactionShowAchievement.react();
			m_eState = State.WaitIn;
			m_fCurrentWaitTime = 0.0f;
			break;
		case State.WaitIn:
			m_fCurrentWaitTime += Time.deltaTime;
			if(m_fCurrentWaitTime >= m_fWaitInTime) m_eState = State.Out;
			break;
		case State.Out:
			m_reactionHideAchievement.react();
			m_eState = State.WaitOut;
			m_fCurrentWaitTime = 0.0f;
			break;
		case State.WaitOut:
			m_fCurrentWaitTime += Time.deltaTime;
			if(m_fCurrentWaitTime >= m_fWaitOutTime) m_eState = State.None;
			break;
		case State.None:
			if(m_queueAchievements.Count != 0)
			{
				AchievementDaWindci achievement = m_queueAchievements.Dequeue();
				m_uiLabelAchievementTitle.text = MenuStrings.enumAchieveToString(achievement.m_enumStringTitle);
				m_uiLabelAchievementDescription.text = MenuStrings.enumAchieveToString(achievement.m_enumStringDesc);
				m_uiSpriteAchievementIcon.spriteName = achievement.m_strIcon;
				m_uiSpriteAchievementIcon.MakePixelPerfect();
				m_eState = State.In;
			}
			break;
		}
	}
		
	/// <summary>
	/// Only queues the achievement; it appears once the state machine is back in None.
	/// </summary>
	public void ShowAchievement(AchievementDaWindci _achievement)
	{
		m_queueAchievements.Enqueue(_achievement);
	}
}
