// Unity's part and no more: loads the scene, steps frames, delivers the trigger and collision
// messages that physics would, and prints what the project's own objects did.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

static class Program
{
	static void Say(string text) => Console.WriteLine($"t={Time.time:F1} {text}");
	static string State(AchievementDaWindci a) => a.strID() + (a.bAchieved ? " achieved " + a.m_dateTime.ToString("u") : " not achieved");

	static void Main()
	{
		Scene scene = new Scene();
		Say($"GameCircle ready {AGSClient.IsServiceReady()}, saved distance {PlayerProfile.m_fTotalDistance}");
		foreach (AchievementDaWindci a in PlayerProfile.m_arrayAchievements) Say("restored " + State(a));

		// Play: the run's counters, and the player walks into the turret's trigger.
		(InGameStats.m_fTotalDistance, InGameStats.m_fTotalTornados, InGameStats.m_fTotalWind, PlayerProfile.m_iStars) = (60, 3, 6, 3);
		// SendMessage calls the named method on every enabled behaviour of the turret object, in
		// place of the trigger event physics would raise.
		scene.turretObject.SendMessage("OnTriggerEnter", scene.playerCollider);
		Transform grid = scene.achievementMenu.m_uigrid.transform, player = scene.player.transform;
		bool shown = false;
		// Ninety steps of 0.1 s each: frame 1 is at t=0.1 and the last frame is at t=9.0.
		for (int frame = 1; frame <= 90; frame++)
		{
			Engine.Step(0.1f);
			// The frame test sits in the loop condition, so the rows print only once, after the
			// first step has run each behaviour's Start and Update.
			for (int i = 0; frame == 1 && i < grid.childCount; i++)
			{
				AchievementUI row = grid.GetChild(i).GetComponent<AchievementUI>();
				// The NGUI stub's MakePixelPerfect sets an icon's scale to (64, 64, 1) only when
				// its atlas lists its sprite name; otherwise the scale stays (1, 1, 1).
				Say($"row {row.m_uilabelTitle.text} | {row.m_uilabelDescription.text} | {row.m_uilabelPoints.text} | icon {row.m_uispriteIcon.transform.localScale} {row.m_uispriteIcon.color}");
			}
			if (frame == 1) Say($"viewport camera rect {scene.viewport.camera.rect}, size {scene.viewport.camera.orthographicSize}");
			if (frame == 10) Say($"totals {PlayerProfile.m_fTotalDistance} m, {PlayerProfile.m_iTotalTornados} tornados, {PlayerProfile.m_iTotalWind} wind, {PlayerProfile.m_iTotalStars} stars; reached {string.Join(", ", PlayerProfile.m_arrayAchievements.Where(a => a.bAchieved).Select(a => a.strID()))}; saved {File.GetLastWriteTime(Application.persistentDataPath + "/PlayerProfile.xml"):T}");
			// Assigning shown inside the message keeps it current, so each change of the notice is
			// printed once, with the labels' text at that moment.
			if (scene.notice.activeSelf != shown) Say($"notice {((shown = scene.notice.activeSelf) ? "shown" : "hidden")}: {scene.update.m_uiLabelAchievementTitle.text} - {scene.update.m_uiLabelAchievementDescription.text}");
			if (frame % 5 == 0 && frame <= 65) Say($"cannon pitch {scene.turret.m_transCannon.localEulerAngles.x:F0}, bullets at {string.Join(" ", scene.bullets.Select(b => b.gameObject.activeSelf ? b.transform.position + "" : "-"))}");
			// A 0.5-unit distance test takes the place of physics: each active bullet that close
			// to the player is sent the player's collider.
			foreach (Bullet bullet in scene.bullets.Where(b => b.gameObject.activeSelf && (b.transform.position - player.position).magnitude < 0.5f))
			{
				Say("a bullet hits the player");
				bullet.gameObject.SendMessage("OnTriggerEnter", scene.playerCollider);
			}
			// Engine.Step zeroes the y part of each move for a body with FreezePositionY, so the
			// flag shows whether the flyer's height is held.
			if (frame % 5 == 0 && scene.flyerObject.activeSelf) Say($"flyer at {scene.flyerObject.transform.position}, velocity {scene.flyerBody.velocity}, Y frozen {scene.flyerBody.constraints.HasFlag(RigidbodyConstraints.FreezePositionY)}");
			if (frame == 50)
			{
				// A rock hits the flyer hard and physics turns it back.
				scene.flyerBody.velocity = -scene.flyerBody.velocity;
				// The rock's layer 8 is the one bit in GameMonoBehaviour.c_flagHitDamage (1 << 8 =
				// 256); the relative velocity is 20 units along -x.
				scene.flyerObject.SendMessage("OnCollisionEnter", new Collision(scene.rock, new Vector3(-20, 0, 0)));
				Say($"a rock hits the flyer: active {scene.flyerObject.activeSelf}, constraints {scene.flyerBody.constraints}");
			}
			if (frame == 58)
			{
				scene.turretObject.SendMessage("OnTriggerExit", scene.playerCollider);
				Say("the player leaves the turret's trigger");
			}
		}

		// Another device has posted on Facebook and caught more wind; GameCircle delivers it.
		AGSWhispersyncClient.DeliverFromOtherDevice("PlayerProfile", "<SaveDataPlayer><m_iTotalWind>40</m_iTotalWind><m_listAchievements><SaveDataAchievement><m_strID>achievement_facebookposttitle</m_strID><m_bAchieved>true</m_bAchieved><m_dateTime>2026-01-01T00:00:00</m_dateTime></SaveDataAchievement></m_listAchievements></SaveDataPlayer>");
		// Last() is the Facebook-post achievement because Scene adds it last and GetComponents
		// keeps the order of adding. This is the first delivery, so the GameCircle stub raises
		// OnFirstSynchronizeEvent.
		Say($"merged from another device: wind {PlayerProfile.m_iTotalWind}, {State(PlayerProfile.m_arrayAchievements.Last())}");
	}
}
