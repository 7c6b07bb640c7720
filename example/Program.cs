// Unity's part and no more: loads the scene, steps frames, delivers the trigger and collision
// messages that physics would, and prints what the project's own objects did.
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

static class Program
{
	static string Date(AchievementDaWindci a) => a.bAchieved ? "achieved " + a.m_dateTime.ToString("u") : "not achieved";

	static void Main()
	{
		Scene scene = new Scene();
		Console.WriteLine($"J9 start: GameCircle ready {AGSClient.IsServiceReady()}, {PlayerProfile.m_arrayAchievements.Length} achievements, saved distance {PlayerProfile.m_fTotalDistance}");
		foreach (AchievementDaWindci a in PlayerProfile.m_arrayAchievements)
			Console.WriteLine($"J1 restored {a.strID()}: {Date(a)}");

		// Play: the run's counters, and the player walks into the turret's trigger.
		InGameStats.m_fTotalDistance = 60;
		InGameStats.m_fTotalTornados = 3;
		InGameStats.m_fTotalWind = 6;
		PlayerProfile.m_iStars = 3;
		scene.turretObject.SendMessage("OnTriggerEnter", scene.playerCollider);
		Bullet[] bullets = scene.bullets;
		bool noticeShown = false;
		for (int frame = 1; frame <= 90; frame++)
		{
			Engine.Step(0.1f);
			if (frame == 1)
			{
				Transform grid = scene.achievementMenu.m_uigrid.transform;
				for (int i = 0; i < grid.childCount; i++)
				{
					AchievementUI r = grid.GetChild(i).GetComponent<AchievementUI>();
					Console.WriteLine($"J2 row {i}: {r.m_uilabelTitle.text} | {r.m_uilabelDescription.text} | {r.m_uilabelPoints.text} | icon {r.m_uispriteIcon.spriteName} {r.m_uispriteIcon.transform.localScale} {r.m_uispriteIcon.color}");
				}
				Console.WriteLine($"J7 viewport camera rect {scene.viewport.camera.rect}, size {scene.viewport.camera.orthographicSize}");
			}
			if (scene.notice.activeSelf != noticeShown)
			{
				noticeShown = scene.notice.activeSelf;
				Console.WriteLine($"J4 t={Time.time:F1} notice {(noticeShown ? "shown" : "hidden")}: {scene.update.m_uiLabelAchievementTitle.text} - {scene.update.m_uiLabelAchievementDescription.text}");
			}
			if (frame == 10)
				Console.WriteLine($"J3 t={Time.time:F1} profile saved {File.GetLastWriteTime(Path.Combine(Application.persistentDataPath, "PlayerProfile.xml")):T}, totals distance {PlayerProfile.m_fTotalDistance}, tornados {PlayerProfile.m_iTotalTornados}, wind {PlayerProfile.m_iTotalWind}, stars {PlayerProfile.m_iTotalStars}; reached: {string.Join(", ", PlayerProfile.m_arrayAchievements.Where(a => a.bAchieved).Select(a => a.strID()))}");
			if (frame % 5 == 0 && frame <= 65)
				Console.WriteLine($"J5 t={Time.time:F1} cannon pitch {scene.turret.m_transCannon.localEulerAngles.x:F0}, bullets in flight: {string.Join(" ", bullets.Where(b => b.gameObject.activeSelf).Select(b => b.transform.position))}");
			foreach (Bullet bullet in bullets.Where(b => b.gameObject.activeSelf && (b.transform.position - scene.player.transform.position).magnitude < 0.5f))
			{
				Console.WriteLine($"J5 t={Time.time:F1} a bullet hits the player at {bullet.transform.position}");
				bullet.gameObject.SendMessage("OnTriggerEnter", scene.playerCollider);
			}
			if (frame % 5 == 0 && scene.flyerObject.activeSelf)
				Console.WriteLine($"J6 t={Time.time:F1} flyer at {scene.flyerObject.transform.position}, velocity {scene.flyerBody.velocity}, Y frozen {scene.flyerBody.constraints.HasFlag(RigidbodyConstraints.FreezePositionY)}");
			if (frame == 50)
			{
				// A rock hits the flyer hard and physics turns it back.
				scene.flyerBody.velocity = -scene.flyerBody.velocity;
				scene.flyerObject.SendMessage("OnCollisionEnter", new Collision(scene.rock, new Vector3(-20, 0, 0)));
				Console.WriteLine($"J6 t={Time.time:F1} a rock hits the flyer: active {scene.flyerObject.activeSelf}, constraints {scene.flyerBody.constraints}");
			}
			if (frame == 58)
			{
				scene.turretObject.SendMessage("OnTriggerExit", scene.playerCollider);
				Console.WriteLine($"J5 t={Time.time:F1} the player leaves the turret's trigger");
			}
		}

		// Another device has reached the Facebook post and more wind; GameCircle delivers it.
		SaveDataPlayer otherDevice = new SaveDataPlayer { m_iTotalWind = 40 };
		otherDevice.m_listAchievements.Add(new SaveDataAchievement { m_strID = MenuStrings.strAchieveToAndroidID(MenuStrings.enumAchieve.FacebookPostTitle), m_bAchieved = true, m_dateTime = new DateTime(2026, 1, 1) });
		StringWriter writer = new StringWriter();
		new XmlSerializer(typeof(SaveDataPlayer)).Serialize(writer, otherDevice);
		AGSWhispersyncClient.DeliverFromOtherDevice("PlayerProfile", writer.ToString());
		AchievementDaWindci post = PlayerProfile.m_arrayAchievements.Last();
		Console.WriteLine($"J8 merged from another device: wind {PlayerProfile.m_iTotalWind}, {post.strID()} {Date(post)}");
	}
}
