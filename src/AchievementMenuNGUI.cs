/*
 * On Start, builds one AchievementUI row per entry of PlayerProfile.m_arrayAchievements, fills it
 * from that achievement, parents it under the grid and lays the grid out once.
 */
using UnityEngine;

public class AchievementMenuNGUI : MonoBehaviour
{
	public UIGrid m_uigrid;
	public AchievementUI m_achievementuiPrefab;

	void Start()
	{
		CreateUI();
	}
	
	private void CreateUI()
	{
		for(int i = 0; i < PlayerProfile.m_arrayAchievements.Length; i++)
		{
			AchievementUI achievementUI = Instantiate(m_achievementuiPrefab) as AchievementUI;
			achievementUI.UpdateUI(PlayerProfile.m_arrayAchievements[i]);
			achievementUI.transform.parent = m_uigrid.transform;
			// Scale is reset after parenting so the row keeps unit scale under the grid.
			achievementUI.transform.localScale = Vector3.one;
		}
		// Called once after all rows exist, so rows added later are not positioned.
		m_uigrid.Reposition();
	}
}
