// The scene's objects with the values a Unity scene would hold, made the way a scene loads: each
// object inactive while its fields are filled, so that Awake sees them.
using UnityEngine;
using E = MenuStrings.enumAchieve;

public class Scene
{
	public UIAtlas atlas;
	public GameObject profile, menu, notice, updater, player, bulletPrefab, turretObject, flyerObject, rock, viewportObject;
	public AchievementMenuNGUI achievementMenu;
	public UpdateAchievements update;
	public Collider playerCollider;
	public AimingAI turret;
	public Rigidbody flyerBody;
	public FlyToAI flyer;
	public UIViewport viewport;

	/// <summary>
	/// The parent is set before the position, so the position is taken as world space and turned
	/// into the parent's frame. For example, Tentacle at (5, -11, 0) under Flyer at (5, -10, 0)
	/// gets localPosition (0, -1, 0).
	/// </summary>
	static GameObject Obj(string name, Vector3 position = default, GameObject parent = null)
	{
		GameObject gameObject = new GameObject(name);
		gameObject.transform.parent = parent?.transform;
		gameObject.transform.position = position;
		return gameObject;
	}

	static T Add<T>(GameObject gameObject) where T : Component, new() => gameObject.AddComponent<T>();

	/// <summary>
	/// The description is title + 1 because the enum puts each description right after its title,
	/// e.g. WindTitle (4) + 1 = WindDesc (5). The icon name is the title's enum name, already a key
	/// of atlas.spriteSizes.
	/// </summary>
	void Achievement<T>(E title, int condition, bool showStatus) where T : AchievementDaWindci, new()
	{
		T achievement = Add<T>(profile);
		achievement.m_uiatlas = atlas;
		achievement.m_enumStringTitle = title;
		achievement.m_enumStringDesc = title + 1;
		achievement.m_iCondition = condition;
		achievement.m_bShowStatus = showStatus;
		achievement.m_strIcon = title.ToString();
	}

	public Scene()
	{
		// The profile object: the achievements and the start.
		atlas = Add<UIAtlas>(Obj("Atlas"));
		// Every enum name maps to a 64×64 size, so the NGUI stub's MakePixelPerfect scales a
		// sprite named after any of them to (64, 64, 1).
		foreach (E title in System.Enum.GetValues<E>()) atlas.spriteSizes[title.ToString()] = new Vector2(64, 64);
		profile = Obj("Profile");
		// While the object is inactive, AddComponent runs no Awake. SetActive(true) below then
		// gives each behaviour, in the order added, its Awake and then its OnEnable, so the five
		// achievements wake before GameStart.
		profile.SetActive(false);
		Achievement<AchievementDistance>(E.DistanceTitle, 100, true);
		Achievement<AchievementStars>(E.StarsTitle, 3, false);
		Achievement<AchievementTwister>(E.TwisterTitle, 6, true);
		Achievement<AchievementWind>(E.WindTitle, 12, true);
		Achievement<AchievementFacebookPost>(E.FacebookPostTitle, 1, false);
		Add<GameStart>(profile);
		profile.SetActive(true);

		// The achievement menu with its grid and row prefab.
		GameObject rowPrefab = Obj("Row");
		AchievementUI row = Add<AchievementUI>(rowPrefab);
		row.m_uispriteIcon = Add<UISprite>(Obj("Icon", default, rowPrefab));
		row.m_uilabelTitle = Add<UILabel>(Obj("Title", default, rowPrefab));
		row.m_uilabelDescription = Add<UILabel>(Obj("Description", default, rowPrefab));
		row.m_uilabelPoints = Add<UILabel>(Obj("Points", default, rowPrefab));
		menu = Obj("Menu");
		achievementMenu = Add<AchievementMenuNGUI>(menu);
		achievementMenu.m_uigrid = Add<UIGrid>(Obj("Grid", default, menu));
		// UIGrid.Reposition puts child i at y = -80·i, e.g. the third row at -160.
		achievementMenu.m_uigrid.cellHeight = 80;
		achievementMenu.m_achievementuiPrefab = row;

		// The notice panel, hidden, and the periodic update with its show and hide reactions.
		notice = Obj("Notice");
		updater = Obj("Achievements");
		updater.SetActive(false);
		update = Add<UpdateAchievements>(updater);
		update.m_fUpdateTime = 1;
		update.m_fWaitInTime = update.m_fWaitOutTime = 0.5f;
		update.m_uiSpriteAchievementIcon = Add<UISprite>(Obj("NoticeIcon", default, notice));
		update.m_uiSpriteAchievementIcon.atlas = atlas;
		update.m_uiLabelAchievementTitle = Add<UILabel>(Obj("NoticeTitle", default, notice));
		update.m_uiLabelAchievementDescription = Add<UILabel>(Obj("NoticeDescription", default, notice));
		// show is set to m_bActive true and hide keeps the default false; both target the notice,
		// so their react() switches it on and off.
		ReactionSetActive show = Add<ReactionSetActive>(updater), hide = Add<ReactionSetActive>(updater);
		show.m_gameObjectTarget = hide.m_gameObjectTarget = notice;
		show.m_bActive = true;
		update.m_reactionShowAchievement = show;
		update.m_reactionHideAchievement = hide;
		notice.SetActive(false);
		updater.SetActive(true);

		// The player, a turret with its bullet prefab, and a flyer below the enemies' height.
		player = Obj("Player", new Vector3(0, 0, 8));
		// m_transPlayer is the player's own transform, the same one playerCollider.transform
		// returns, so Bullet.OnTriggerEnter matches when Program sends this collider. Player.Awake
		// has already run inside AddComponent and set s_Player.
		Add<Player>(player).m_transPlayer = player.transform;
		playerCollider = Add<Collider>(player);
		bulletPrefab = Obj("Bullet");
		Add<Bullet>(bulletPrefab);
		turretObject = Obj("Turret");
		turretObject.SetActive(false);
		turret = Add<AimingAI>(turretObject);
		turret.m_transformBullet = bulletPrefab.transform;
		// The turret sits at the origin unrotated, so the bullet start is at world (0, 0, 1), 7
		// units short of the player at (0, 0, 8).
		turret.m_transformBulletStart = Obj("BulletStart", new Vector3(0, 0, 1), turretObject).transform;
		turret.m_transParticleSmoke = Obj("Smoke", default, turretObject).transform;
		Add<ParticleEmitter>(turret.m_transParticleSmoke.gameObject);
		turret.m_transCannon = Obj("Cannon", Vector3.up, turretObject).transform;
		turret.m_anim = Add<Animation>(turretObject);
		turret.m_audioSource = Add<AudioSource>(turretObject);
		turret.m_audioClipAim = new AudioClip { name = "aim" };
		turret.m_audioClipShot = new AudioClip { name = "shot" };
		turret.c_fObserveInterval = 2;
		turret.m_iMaxBullets = 3;
		turretObject.SetActive(true);

		flyerObject = Obj("Flyer", new Vector3(5, -10, 0));
		flyerObject.SetActive(false);
		flyerBody = Add<Rigidbody>(flyerObject);
		flyer = Add<FlyToAI>(flyerObject);
		// Evaluate gives 2 at time 0 or less, 8 at time 1 or more, and a straight line between,
		// e.g. 5 at 0.5.
		flyer.m_acSpeedCurve = new AnimationCurve(new Keyframe(0, 2), new Keyframe(1, 8));
		flyer.m_rigidTentacle = Add<Rigidbody>(Obj("Tentacle", new Vector3(5, -11, 0), flyerObject));
		flyer.m_audioSource = Add<AudioSource>(flyerObject);
		// m_bActive keeps its default false, so this reaction switches the flyer itself off.
		ReactionSetActive die = Add<ReactionSetActive>(flyerObject);
		die.m_gameObjectTarget = flyerObject;
		flyer.m_arrayReactionsOnCol = new Reaction[] { die };
		flyerObject.SetActive(true);
		rock = Obj("Rock");
		rock.layer = 8;

		// A UI camera and a viewport camera between two corners.
		GameObject uiCameraObject = Obj("UICamera");
		Camera uiCamera = Add<Camera>(uiCameraObject);
		uiCamera.orthographicSize = 1;
		viewportObject = Obj("ViewportCamera");
		viewportObject.SetActive(false);
		Add<Camera>(viewportObject);
		viewport = Add<UIViewport>(viewportObject);
		viewport.sourceCamera = uiCamera;
		// With orthographic size 1 on the 1024×768 screen, the UI camera maps TopLeft to (128,
		// 576) and BottomRight to (512, 192). For TopLeft, x = (-1 / (1024/768) + 1) / 2 · 1024 =
		// 128 and y = (0.5 + 1) / 2 · 768 = 576.
		viewport.topLeft = Obj("TopLeft", new Vector3(-1, 0.5f, 0), uiCameraObject).transform;
		viewport.bottomRight = Obj("BottomRight", new Vector3(0, -0.5f, 0), uiCameraObject).transform;
		viewportObject.SetActive(true);
	}

	// Physics sees every bullet; here they are read from the turret's pool.
	public Bullet[] bullets => (Bullet[])typeof(AimingAI).GetField("m_arrayBullets", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(turret);
}
