// The engine's state is static: tests run one at a time.
using System;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;
using Xunit;
using E = MenuStrings.enumAchieve;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from the state the constructor resets and drives the game through Engine.Step
/// in fixed 0.1-second frames, so a frame count maps straight to game time.
/// </summary>
public class Tests : IDisposable
{
	/// <summary>
	/// Set by Load so that Dispose can switch off whatever that scene created.
	/// </summary>
	Scene m_scene;
	/// <summary>
	/// Only their order matters: merge tests expect the earlier of two achievement dates to win.
	/// </summary>
	static readonly DateTime s_early = new DateTime(2025, 1, 1), s_late = new DateTime(2026, 1, 1);

	/// <summary>
	/// Deletes every persisted file, zeroes the static totals and run counters, and sets the cloud
	/// "PlayerProfile" string to "Null", which Load treats as holding no value, so no test sees
	/// data left by another.
	/// </summary>
	public Tests()
	{
		Array.ForEach(Directory.GetFiles(Application.persistentDataPath), File.Delete);
		PlayerProfile.m_fTotalDistance = InGameStats.m_fTotalDistance = 0;
		PlayerProfile.m_iTotalTornados = PlayerProfile.m_iTotalWind = PlayerProfile.m_iTotalStars = PlayerProfile.m_iStars = 0;
		InGameStats.m_fTotalTornados = InGameStats.m_fTotalWind = 0;
		AGSClient.Init(true);
		AGSSyncableDeveloperString cloud = AGSWhispersyncClient.GetGameData().getDeveloperString("PlayerProfile");
		cloud.setValue("Null");
		cloud.markAsResolved();
	}

	// Leaves nothing of this test's scene running.
	public void Dispose()
	{
		// Walks Scene's public fields; a GameObject is deactivated directly, a Component through
		// its gameObject, and any other field type yields null and is passed over by the
		// null-conditional call.
		if (m_scene != null)
			foreach (var field in typeof(Scene).GetFields())
				(field.GetValue(m_scene) as GameObject ?? (field.GetValue(m_scene) as Component)?.gameObject)?.SetActive(false);
	}

	Scene Load() => m_scene = new Scene();

	/// <summary>
	/// Eleven frames, for example, advance 1.1 seconds of game time.
	/// </summary>
	static void Steps(int frames)
	{
		for (int i = 0; i < frames; i++) Engine.Step(0.1f);
	}

	/// <summary>
	/// Titles are turned into stored IDs by the same mapping the game uses, so WindTitle becomes
	/// "achievement_windtitle".
	/// </summary>
	static SaveDataPlayer Data(int wind, int tornados = 0, params (E title, bool achieved, DateTime date)[] achievements)
	{
		SaveDataPlayer data = new SaveDataPlayer { m_iTotalWind = wind, m_iTotalTornados = tornados };
		foreach (var a in achievements)
			data.m_listAchievements.Add(new SaveDataAchievement { m_strID = MenuStrings.strAchieveToAndroidID(a.title), m_bAchieved = a.achieved, m_dateTime = a.date });
		return data;
	}

	/// <summary>
	/// Produces the string form that the cloud store holds, so tests can put data on the cloud as
	/// another device would.
	/// </summary>
	static string Xml(SaveDataPlayer data)
	{
		StringWriter writer = new StringWriter();
		new XmlSerializer(typeof(SaveDataPlayer)).Serialize(writer, data);
		return writer.ToString();
	}

	/// <summary>
	/// updateData copies the achieved flag and date but leaves progress at 4; reset clears both
	/// flag and progress.
	/// </summary>
	[Fact]
	public void AchievementTakesFlagAndDateFromSaveData()
	{
		AchievementWind wind = new GameObject("Wind").AddComponent<AchievementWind>();
		wind.m_enumStringTitle = E.WindTitle;
		wind.iProgress = 4;
		wind.updateData(new SaveDataAchievement { m_bAchieved = true, m_dateTime = s_early });
		Assert.Equal((true, s_early, 4, "achievement_windtitle"), (wind.bAchieved, wind.m_dateTime, wind.iProgress, wind.strID()));
		wind.reset();
		Assert.Equal((false, 0), (wind.bAchieved, wind.iProgress));
	}

	/// <summary>
	/// Row 0 has progress 3 and is not achieved, so its description ends in "3/100" and its icon is
	/// half-alpha grey; row 1 is achieved, so its icon is white and its description carries no
	/// count.
	/// </summary>
	[Fact]
	public void MenuMakesOneRowPerAchievement_StatusAndGreyOnlyWhereDue()
	{
		Scene scene = Load();
		PlayerProfile.m_arrayAchievements[0].iProgress = 3;
		PlayerProfile.m_arrayAchievements[1].bAchieved = true;
		Engine.Step(0.1f);
		Transform grid = scene.achievementMenu.m_uigrid.transform;
		AchievementUI Row(int i) => grid.GetChild(i).GetComponent<AchievementUI>();
		Assert.Equal(5, grid.childCount);
		Assert.Equal(("Globetrotter", "Fly a long distance 3/100", "20 Points", 64f), (Row(0).m_uilabelTitle.text, Row(0).m_uilabelDescription.text, Row(0).m_uilabelPoints.text, Row(0).m_uispriteIcon.transform.localScale.x));
		Assert.Equal("Collect stars in one run", Row(1).m_uilabelDescription.text);
		Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 0.5f), Row(0).m_uispriteIcon.color);
		Assert.Equal(new Color(1, 1, 1, 1), Row(1).m_uispriteIcon.color);
		// Row 1 sits at -80 on the grid.
		Assert.Equal(-80, grid.GetChild(1).localPosition.y);
	}

	/// <summary>
	/// After 1.1 seconds the run counters have moved into the profile totals; 150 distance passes
	/// the first achievement and 3 stars the second, and the distance achievement is written to the
	/// saved profile.
	/// </summary>
	[Fact]
	public void UpdateMovesCountersChecksAchievementsAndSaves()
	{
		Load();
		InGameStats.m_fTotalDistance = 150;
		InGameStats.m_fTotalTornados = 2;
		InGameStats.m_fTotalWind = 1;
		PlayerProfile.m_iStars = 3;
		Steps(11);
		Assert.Equal((150f, 2, 1, 3), (PlayerProfile.m_fTotalDistance, PlayerProfile.m_iTotalTornados, PlayerProfile.m_iTotalWind, PlayerProfile.m_iTotalStars));
		Assert.Equal(new[] { true, true, false, false, false }, Array.ConvertAll(PlayerProfile.m_arrayAchievements, a => a.bAchieved));
		Assert.True(SaveLoad.Load<SaveDataPlayer>("PlayerProfile").findAchievement("achievement_distancetitle").m_bAchieved);
	}

	/// <summary>
	/// Total stars stay at 2 against a run of 1, so stars keep the best run rather than adding up;
	/// the 2 tornados move into the profile and the run counter drops to 0, and with no newly
	/// reached achievement no file is written.
	/// </summary>
	[Fact]
	public void UpdateClearsCounters_KeepsBestStars_SavesNothingWithoutNewAchievement()
	{
		Load();
		PlayerProfile.m_iTotalStars = 2;
		PlayerProfile.m_iStars = 1;
		InGameStats.m_fTotalTornados = 2;
		Steps(21);
		Assert.Equal((2, 2, 0), (PlayerProfile.m_iTotalStars, PlayerProfile.m_iTotalTornados, InGameStats.m_fTotalTornados));
		Assert.Empty(Directory.GetFiles(Application.persistentDataPath));
	}

	/// <summary>
	/// Two notices are queued: the first shows by 0.2 seconds and is gone by 0.9, and the second,
	/// "Twister", shows only after that, by 1.7 seconds.
	/// </summary>
	[Fact]
	public void NoticesShowAndHideOneAtATime()
	{
		Scene scene = Load();
		scene.update.ShowAchievement(PlayerProfile.m_arrayAchievements[0]);
		scene.update.ShowAchievement(PlayerProfile.m_arrayAchievements[2]);
		Steps(2);
		Assert.True(scene.notice.activeSelf);
		Assert.Equal("Globetrotter", scene.update.m_uiLabelAchievementTitle.text);
		Assert.Equal("Fly a long distance", scene.update.m_uiLabelAchievementDescription.text);
		Steps(7);
		Assert.False(scene.notice.activeSelf);
		Steps(8);
		Assert.True(scene.notice.activeSelf);
		Assert.Equal("Twister", scene.update.m_uiLabelAchievementTitle.text);
	}

	/// <summary>
	/// The player is placed at x = 8, straight along +x, so after one second the turret faces yaw
	/// 90 with the cannon raised to 45; the engine sound reaches volume 0.4 within 0.2 seconds, and
	/// by 2.1 seconds bullet 0 of the pool is flying with the smoke at the muzzle.
	/// </summary>
	[Fact]
	public void TurretTurnsRaisesCannonAndFiresPooledBulletAtPlayer()
	{
		Scene scene = Load();
		AimingAI turret = scene.turret;
		Transform player = scene.player.transform;
		player.position = new Vector3(8, 0, 0);
		scene.turretObject.SendMessage("OnTriggerEnter", scene.playerCollider);
		Steps(2);
		Assert.Equal(0.4f, turret.m_audioSource.volume, 0.01f);
		Steps(8);
		Assert.Equal(45, turret.m_transCannon.localEulerAngles.x, 1);
		Assert.Equal(90, turret.transform.eulerAngles.y, 1);
		Steps(11);
		Bullet bullet = scene.bullets[0];
		Assert.True(bullet.gameObject.activeSelf && turret.m_anim.isPlaying);
		Assert.Equal(turret.m_transformBulletStart.position.x, turret.m_transParticleSmoke.position.x, 0.01f);
		float distance = (bullet.transform.position - player.position).magnitude;
		Steps(5);
		// Half a second later the bullet must be more than 2 units nearer the player, and touching
		// the player switches it off.
		Assert.True((bullet.transform.position - player.position).magnitude < distance - 2);
		bullet.gameObject.SendMessage("OnTriggerEnter", scene.playerCollider);
		Assert.False(bullet.gameObject.activeSelf);
	}

	/// <summary>
	/// A collider that is not the player starts nothing, so no bullet is out after 2.5 seconds.
	/// </summary>
	[Fact]
	public void TurretIgnoresOthers_WrapsPool_StopsAndLowersCannonOnExit()
	{
		Scene scene = Load();
		scene.turretObject.SendMessage("OnTriggerEnter", new GameObject("Other").AddComponent<Collider>());
		Steps(25);
		Assert.False(scene.bullets[0].gameObject.activeSelf);
		scene.turretObject.SendMessage("OnTriggerEnter", scene.playerCollider);
		Steps(85);
		Vector3 start = scene.turret.m_transformBulletStart.position;
		// After 8.5 seconds of firing, bullet 0 is closer to the muzzle than bullet 2, which shows
		// index 0 was fired again after index 2.
		Assert.True((scene.bullets[0].transform.position - start).magnitude < (scene.bullets[2].transform.position - start).magnitude);
		AimingAI turret = scene.turret;
		while (turret.m_anim.isPlaying) Steps(1);
		Steps(3);
		Assert.True(turret.m_transCannon.localEulerAngles.x > 10);
		// Once the player leaves, within one second the cannon is back at 0 and the sound is
		// silent and stopped.
		scene.turretObject.SendMessage("OnTriggerExit", scene.playerCollider);
		Steps(10);
		Assert.Equal((0f, 0f, false), (turret.m_transCannon.localEulerAngles.x, turret.m_audioSource.volume, turret.m_audioSource.isPlaying));
		Steps(30);
		// Bullets already fired keep travelling after the exit: bullet 1 ends more than 20 units
		// from the muzzle.
		Assert.True((scene.bullets[1].transform.position - start).magnitude > 20);
	}

	/// <summary>
	/// After 2 seconds the flyer is at or above height 0 with tentacle gravity on; a second later
	/// it holds that height while closing on the player, and its speed stays under its maximum plus
	/// 1.01.
	/// </summary>
	[Fact]
	public void FlyerRisesChasesAndIsSwitchedOffByHardHit()
	{
		Scene scene = Load();
		Transform flyer = scene.flyer.transform, player = scene.player.transform;
		Steps(20);
		Vector3 position = flyer.position;
		Assert.True(position.y >= 0 && scene.flyer.m_rigidTentacle.useGravity);
		Steps(10);
		Assert.Equal(position.y, flyer.position.y);
		Assert.True((flyer.position - player.position).magnitude < (position - player.position).magnitude);
		Steps(30);
		Assert.True(scene.flyerBody.velocity.magnitude < scene.flyer.m_fMaxSpeed + 1.01f);
		// Reversing the velocity makes the rock impact of power 20 count as a hard hit against the
		// direction of travel, which switches the flyer off and frees its constraints.
		scene.flyerBody.velocity = -scene.flyerBody.velocity;
		scene.flyerObject.SendMessage("OnCollisionEnter", new Collision(scene.rock, new Vector3(20, 0, 0)));
		Assert.Equal((false, RigidbodyConstraints.None), (scene.flyerObject.activeSelf, scene.flyerBody.constraints));
	}

	[Fact]
	public void FlyerIgnoresStraightSoftAndHarmlessHits_LogsNullReaction()
	{
		Scene scene = Load();
		Steps(30);
		Vector3 velocity = scene.flyerBody.velocity;
		// Sets the velocity the collision is judged against before sending it.
		void Hit(GameObject by, float power, Vector3 newVelocity)
		{
			scene.flyerBody.velocity = newVelocity;
			scene.flyerObject.SendMessage("OnCollisionEnter", new Collision(by, new Vector3(power, 0, 0)));
		}
		// A hit along the direction of travel, a soft hit of 5 and a hit from an object without
		// effect all leave the flyer active.
		Hit(scene.rock, 20, velocity);
		Hit(scene.rock, 5, -velocity);
		Hit(new GameObject("Harmless"), 20, -velocity);
		Assert.True(scene.flyerObject.activeSelf);
		// A null first entry is logged as an error, yet the following ReactionSetActive still runs
		// and switches the flyer off.
		scene.flyer.m_arrayReactionsOnCol = new Reaction[] { null, scene.flyerObject.GetComponent<ReactionSetActive>() };
		StringWriter error = new StringWriter();
		Console.SetError(error);
		Hit(scene.rock, 20, -velocity);
		Assert.Contains("Flyer m_arrayReactions null item!", error.ToString());
		Assert.False(scene.flyerObject.activeSelf);
	}

	/// <summary>
	/// The camera rect follows the corner objects, giving x 0.125, y 0.25, width 0.375 and height
	/// 0.5 with orthographic size 0.5; with topLeft removed the rect set by hand stays as it is.
	/// </summary>
	[Fact]
	public void ViewportFitsCameraBetweenCorners_UntouchedWhileCornerMissing()
	{
		Scene scene = Load();
		Engine.Step(0.1f);
		Rect rect = scene.viewport.camera.rect;
		Assert.Equal((0.125f, 0.25f, 0.375f, 0.5f), (rect.x, rect.y, rect.width, rect.height));
		Assert.Equal(0.5f, scene.viewport.camera.orthographicSize, 0.001f);
		scene.viewport.camera.rect = new Rect(0, 0, 1, 1);
		scene.viewport.topLeft = null;
		Engine.Step(0.1f);
		Assert.Equal(new Rect(0, 0, 1, 1), scene.viewport.camera.rect);
	}

	[Fact]
	public void CloudSaveLoadMergeAndCopyToLocal()
	{
		// The cloud holds wind 5; merging local wind 1 and tornados 2 keeps the larger of each, 5
		// and 2, and writes the result to the local file too.
		GameCircleSaveLoad.Save(Data(5), "PlayerProfile");
		SaveDataPlayer merged = null;
		GameCircleSaveLoad.MergeAndSave(Data(1, 2), "PlayerProfile", data => merged = data);
		Assert.Equal((5, 2), (merged.m_iTotalWind, merged.m_iTotalTornados));
		Assert.Equal(2, SaveLoad.Load<SaveDataPlayer>("PlayerProfile").m_iTotalTornados);
		GameCircleSaveLoad.SaveCloudToLocalFile<SaveDataPlayer>("PlayerProfile", "Copy");
		Assert.Equal(2, SaveLoad.Load<SaveDataPlayer>("Copy").m_iTotalTornados);
		// Merging null under a key with no data yields a default profile with wind 0.
		GameCircleSaveLoad.MergeAndSave<SaveDataPlayer>(null, "Blank", data => merged = data);
		Assert.Equal(0, merged.m_iTotalWind);
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		// A delivery that carries an error text is reported as a sync failure on standard output.
		AGSWhispersyncClient.DeliverFromOtherDevice("PlayerProfile", "", "offline");
		Assert.Contains("Sync Failed! Error: offline", log.ToString());
	}

	[Fact]
	public void LoadTakesLocalFileUnlessCloudHoldsAValue()
	{
		// The local file holds wind 1; an empty or "Null" cloud string falls back to it, a real
		// XML value of wind 2 wins, and after Init(false) the local file is used again.
		SaveLoad.Save(Data(1), "Fallback", true);
		int Wind()
		{
			int wind = -1;
			GameCircleSaveLoad.Load<SaveDataPlayer>("Fallback", data => wind = data.m_iTotalWind);
			return wind;
		}
		Assert.Equal(1, Wind());
		var cloud = AGSWhispersyncClient.GetGameData().getDeveloperString("Fallback");
		cloud.setValue("");
		Assert.Equal(1, Wind());
		cloud.setValue("Null");
		Assert.Equal(1, Wind());
		cloud.setValue(Xml(Data(2)));
		Assert.Equal(2, Wind());
		AGSClient.Init(false);
		Assert.Equal(1, Wind());
	}

	/// <summary>
	/// Saved wind 3 merged with a delivery of wind 1 and tornados 4 gives 3 and 4; after Delete the
	/// next delivery of 9 tornados is dropped and the one after it, 7, is taken.
	/// </summary>
	[Fact]
	public void CloudConflictsMerge_ExceptTheOneAfterDelete()
	{
		Load();
		PlayerProfile.m_iTotalWind = 3;
		PlayerProfile.saveToDisc();
		AGSWhispersyncClient.DeliverFromOtherDevice("PlayerProfile", Xml(Data(1, 4)));
		Assert.Equal((3, 4), (PlayerProfile.m_iTotalWind, PlayerProfile.m_iTotalTornados));
		GameCircleSaveLoad.Delete(Data(0), "PlayerProfile");
		AGSWhispersyncClient.DeliverFromOtherDevice("PlayerProfile", Xml(Data(0, 9)));
		Assert.Equal(0, PlayerProfile.m_iTotalTornados);
		AGSWhispersyncClient.DeliverFromOtherDevice("PlayerProfile", Xml(Data(0, 7)));
		Assert.Equal(7, PlayerProfile.m_iTotalTornados);
	}

	/// <summary>
	/// Totals keep the larger value, 3 wind and 8 tornados; the wind achievement keeps the earlier
	/// date, twister comes in from the cloud and stars stays unachieved.
	/// </summary>
	[Fact]
	public void MergeKeepsLargerTotalsAndEarlierAchievements_FlagsWhatCloudLacks()
	{
		SaveDataPlayer local = Data(1, 8, (E.WindTitle, true, s_late), (E.StarsTitle, false, default));
		SaveDataPlayer cloud = Data(3, 2, (E.WindTitle, true, s_early), (E.TwisterTitle, true, s_late));
		bool bLacks = false;
		SaveDataPlayer merged = local.mergeData(cloud, ref bLacks);
		// The flag is set because local data holds what the cloud does not.
		Assert.True(bLacks);
		Assert.Equal((3, 8), (merged.m_iTotalWind, merged.m_iTotalTornados));
		Assert.Equal(s_early, merged.findAchievement("achievement_windtitle").m_dateTime);
		Assert.Equal((true, false), (merged.findAchievement("achievement_twistertitle").m_bAchieved, merged.findAchievement("achievement_starstitle").m_bAchieved));
		// The flag goes from true to false here, so mergeData assigns it on each call; merging
		// null returns the same object and sets it again.
		cloud.mergeData(merged, ref bLacks);
		Assert.False(bLacks);
		Assert.Same(local, local.mergeData(null, ref bLacks));
		Assert.True(bLacks);
	}

	/// <summary>
	/// Each achievement takes progress from its own total: 100, 3, 5 and 11 for the first four,
	/// while index 4 keeps its preset 1. Indexes 0, 1 and 4 report newly reached, and asking for
	/// index 0 again returns false.
	/// </summary>
	[Fact]
	public void UpdateAchievementTakesEachKindsOwnTotalOnce()
	{
		Load();
		(PlayerProfile.m_fTotalDistance, PlayerProfile.m_iTotalStars, PlayerProfile.m_iTotalTornados, PlayerProfile.m_iTotalWind) = (100, 3, 5, 11);
		AchievementDaWindci[] achievements = PlayerProfile.m_arrayAchievements;
		achievements[4].iProgress = 1;
		Assert.Equal(new[] { true, true, false, false, true }, Array.ConvertAll(new[] { 0, 1, 2, 3, 4 }, PlayerProfile.updateAchievement));
		Assert.Equal(new[] { 100, 3, 5, 11, 1 }, Array.ConvertAll(achievements, a => a.iProgress));
		Assert.False(PlayerProfile.updateAchievement(0));
	}

	[Fact]
	public void StartRestoresSavedProfile()
	{
		// A profile saved with wind 6 and the distance achievement comes back after Load with the
		// service ready, five achievements, and the flag and date restored.
		SaveLoad.Save(Data(6, 0, (E.DistanceTitle, true, s_early)), "PlayerProfile", true);
		Load();
		AchievementDaWindci distance = PlayerProfile.m_arrayAchievements[0];
		Assert.Equal((true, 5, 6, true, s_early), (AGSClient.IsServiceReady(), PlayerProfile.m_arrayAchievements.Length, PlayerProfile.m_iTotalWind, distance.bAchieved, distance.m_dateTime));
	}
}
