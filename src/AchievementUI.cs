/*
 * Fills one achievement row from an achievement: the GameObject name, icon atlas and sprite,
 * localized title, description and points, and greys the icon when the achievement is not yet
 * achieved.
 */
using UnityEngine;

public class AchievementUI : MonoBehaviour
{
	public UISprite m_uispriteIcon;
	public UILabel m_uilabelTitle;
	public UILabel m_uilabelDescription;
	public UILabel m_uilabelPoints;

	public void UpdateUI(AchievementDaWindci achievement)
	{
		transform.gameObject.name = achievement.name;
		m_uispriteIcon.atlas = achievement.m_uiatlas;
		m_uispriteIcon.spriteName = achievement.m_strIcon;
		m_uispriteIcon.MakePixelPerfect();
		m_uilabelTitle.text = MenuStrings.enumAchieveToString(achievement.m_enumStringTitle);
		// Example: with m_bShowStatus true, progress 3 and condition 6, the text becomes the
		// description followed by " 3/6".
		m_uilabelDescription.text = MenuStrings.enumAchieveToString(achievement.m_enumStringDesc) + (achievement.m_bShowStatus ? " " + achievement.iProgress + "/" + achievement.m_iCondition : string.Empty);
		m_uilabelPoints.text = achievement.m_iPoints.ToString() + " " + MenuStrings.strPoints;
		// The colour is only changed on this branch; achieved rows keep the prefab's sprite
		// colour.
		if(!achievement.bAchieved)
		{
			Color colorGrey = new Color(0.5f, 0.5f, 0.5f, 0.5f);
			m_uispriteIcon.color = colorGrey;
		}
	}
}
