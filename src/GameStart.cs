using UnityEngine;

/// <summary>
/// The start, on the object that holds the achievement components: connects GameCircle, registers
/// the achievements and restores the saved profile (cloud, else the local file).
/// </summary>
public class GameStart : MonoBehaviour
{
	void Awake()
	{
		AGSClient.Init(true);
		PlayerProfile.m_arrayAchievements = gameObject.GetComponents<AchievementDaWindci>();
		GameCircleSaveLoad.Load<SaveDataPlayer>("PlayerProfile", PlayerProfile.pasteData);
	}
}
