/*
 * Registers a builder for each of four scenes with Host and then starts "Startup". Each builder
 * makes GameObjects, adds the game's components and fills their fields in code. BuildGame puts
 * together the managers, the world (player, camera, ground, backgrounds, cake spawner) and the
 * canvas, then hands the player, its skeleton data and the background selector to BuildMenus.
 * Prefabs made with Host.CreatePrefab are shared: one explosion prefab serves every cake prefab
 * and the pushed cake.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Renrebex.Game;
using Spine.Unity;
using TinyRoar.Framework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Build;

/// <summary>
/// The scenes "Startup", "Main", "Game" and "Settings", built from what the scripts need, as the
/// scene files would hold them.
/// </summary>
public static partial class Scenes
{
	/// <summary>
	/// The order matters. SoundClips prefixes each character's clip names with these, and
	/// BuildPlayer names one material per index from 0 to 4, so the array needs at least five
	/// entries.
	/// </summary>
	public static readonly string[] CharacterNames = { "Tom", "Angela", "Ben", "Hank", "Ginger" };

	/// <summary>The spawner's autoJump, as its Inspector field would be set.</summary>
	public static bool AutoJump;

	/// <summary>Unity's part before the first frame: player settings, then the first scene.</summary>
	public static void Launch(bool editor, string dataPath, bool autoJump)
	{
		// The game's scripts are loaded before the engine starts them.
		_ = typeof(GameManager);
		// Every setting and scene registration below comes before Host.Start at the end, so the
		// scenes it builds see them.
		Host.Reset();
		Host.DataPath = dataPath;
		Application.isEditor = editor;
		Application.platform = editor ? RuntimePlatform.LinuxEditor : RuntimePlatform.Android;
		Application.productName = "CakeJump";
		// BuildSpawner looks this name up with LayerMask.NameToLayer for the pushed cake prefab,
		// so the name must be defined first.
		LayerMask.Define(8, "PushedCake");
		AutoJump = autoJump;
		Host.RegisterScene("Startup", () => Obj("Startup", null).Add<StartupController>());
		Host.RegisterScene("Main", () => Obj("Main", null).Add<Main>());
		Host.RegisterScene("Game", BuildGame);
		Host.RegisterScene("Settings", BuildSettings);
		Host.Start("Startup");
	}

	#region Game

	static void BuildGame()
	{
		var root = Obj("Game", null);
		var gm = root.Add<GameManager>();
		gm.gameData = ScriptableObject.CreateInstance<GameData>();
		// The GameData instance is overwritten field by field from data/GameData.json beside the
		// executable. If the file is missing, File.ReadAllText throws and the scene is not built.
		JsonUtility.FromJsonOverwrite(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", "GameData.json")), gm.gameData);

		var ui = Obj("UIManager", root.transform).Add<UIManager>();
		var sound = Obj("SoundManager", root.transform).Add<SoundManager>();
		sound.audioClips = SoundClips();
		Obj("Initializer", root.transform).Add<Initializer>();
		Obj("Config", root.transform).Add<Config>().BaseScreenSize = new Vector2i { x = 1080, y = 1920 };
		gm.notificationsManager = Obj("NotificationsManager", root.transform).Add<NotificationsManager>();

		var world = Obj("World", root.transform);
		// The skeleton data made for the player is passed on to BuildMenus.
		var player = BuildPlayer(world.transform, out var skeletons);
		var camera = Obj("Main Camera", world.transform);
		camera.tag = "MainCamera";
		camera.transform.position = new Vector3(0, -1, -10);
		gm.mainCamera = camera.Add<Camera>();
		var follow = camera.Add<CameraFollowPlayer>();
		follow.playerObj = player.gameObject;
		follow.playerJmp = player;
		follow.yPosAdjust = 1f;

		var ground = Obj("Ground", world.transform);
		ground.tag = "Ground";
		ground.transform.position = new Vector3(0, -2.56f, 0);
		SpriteOn(ground, 3f, 1f);
		ground.Add<BoxCollider2D>().size = new Vector2(3f, 1f);

		var backgrounds = Obj("Backgrounds", world.transform);
		// Two backgrounds are built. The third argument to Obj is true only for Background0.
		for (int i = 0; i < 2; i++)
		{
			var bg = Obj("Background" + i, backgrounds.transform, i == 0);
			SpriteOn(bg, 10f, 20f);
			var cloud = Obj("Cloud", bg.transform);
			cloud.transform.position = new Vector3(0, 3f + i, 0);
			// Gravity is off so the cloud's Rigidbody2D does not fall while ApplyForce moves it.
			cloud.Add<Rigidbody2D>().gravityScale = 0f;
			cloud.Add<ApplyForce>().speed = 0.5f;
		}
		var selector = Obj("BackgroundSelector", world.transform).Add<BackgroundSelector>();
		selector.backgroundContainer = backgrounds;

		gm.cakePiecesSpawner = BuildSpawner(world.transform);

		var canvas = Ui("Canvas", root.transform);
		canvas.Add<Canvas>();
		var controller = canvas.Add<GameController>();
		Set(controller, "Canvas", canvas.GetComponent<Canvas>());
		BuildMenus(gm, canvas.transform, controller, player, skeletons, selector);
	}

	static List<AudioClip> SoundClips()
	{
		// There are 11 shared names plus 11 per character. With five characters that makes 66
		// clips, named from the character name followed by a suffix such as Jump01.
		var names = new List<string> { "BGMMain", "SfxLandingCake01", "SfxLandingCake02", "SfxCoin01", "SfxCoin02", "SfxRocket", "SfxHitCake", "PowerUpCollect", "Crack01", "Crack02", "ButtonShow02" };
		foreach (var c in CharacterNames)
		{
			names.AddRange(new[] { "Jump01", "Jump02", "Happy01", "Happy02", "Happy03", "Happy04", "Wow01", "Wow02", "Rocket01", "Hit", "Falling" }.Select(s => c + s));
		}
		// BGMMain gets 60 as Clip's second argument and every other clip gets 0.5.
		return names.Select(n => Clip(n, n == "BGMMain" ? 60f : 0.5f)).ToList();
	}

	static PlayerJump BuildPlayer(Transform world, out SkeletonData[] skeletons)
	{
		var go = Obj("Player", world);
		go.tag = "Player";
		go.transform.position = new Vector3(0, -2.037477f, -0.4f);
		var body = go.Add<Rigidbody2D>();
		// The player can only move vertically and cannot rotate.
		body.constraints = RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezeRotation;
		var box = go.Add<BoxCollider2D>();
		box.size = new Vector2(0.5f, 0.9f);
		// With height 0.9 and offset 0.46, the box spans from 0.01 to 0.91 above the player's
		// pivot. The collision points below sit at its corners, at x ±0.25 and y 0 and 0.9.
		box.offset = new Vector2(0, 0.46f);

		var c = new RuntimeAnimatorController("Player");
		// The FallingSound child's active curve is 0 in PlayerIdle and 1 in Hit.
		c.State("PlayerIdle", 1f, true).Curve("FallingSound", typeof(GameObject), "active", AnimationCurve.Constant(0, 1, 0));
		c.State("StartIdle", 1f, true);
		c.State("PlayerJump", 0.4f);
		c.State("PlayerFalling", 1f, true);
		c.State("Hit", 1f).Curve("FallingSound", typeof(GameObject), "active", AnimationCurve.Constant(0, 1, 1));
		c.State("StaggerLeft", 1f, true);
		c.State("StaggerRight", 1f, true);
		// Empty and hooray take a fourth argument of 1, unlike the states above. hooray runs 0.8
		// and then goes to Empty.
		c.State("Empty", 1f, true, 1);
		c.State("hooray", 0.8f, false, 1).Then("Empty");
		// Jump and Hit fire from any state. Falling true leaves only PlayerJump, and Falling false
		// leaves only PlayerFalling. Each stagger goes out from PlayerIdle and back to it.
		c.OnTrigger("Jump", "PlayerJump").OnTrigger("Hit", "Hit")
			.OnBool("Falling", true, "PlayerFalling", "PlayerJump").OnBool("Falling", false, "PlayerIdle", "PlayerFalling")
			.OnBool("StaggerLeft", true, "StaggerLeft", "PlayerIdle").OnBool("StaggerLeft", false, "PlayerIdle", "StaggerLeft")
			.OnBool("StaggerRight", true, "StaggerRight", "PlayerIdle").OnBool("StaggerRight", false, "PlayerIdle", "StaggerRight");
		Animate(go, c);

		// There is one entry per character, with the material named after it. The player starts
		// with entry 0.
		skeletons = Many(5, i => new SkeletonData
		{
			skeletonDataAsset = ScriptableObject.CreateInstance<SkeletonDataAsset>(),
			material = new Material(Shader.Find("Spine/Skeleton")) { name = CharacterNames[i] },
		});
		go.Add<SkeletonAnimator>().skeletonDataAsset = skeletons[0].skeletonDataAsset;
		go.Add<MeshRenderer>().material = skeletons[0].material;

		var jump = go.Add<PlayerJump>();
		jump.liftOff = 2.34f;
		jump.gravityScale = 0.4f;
		jump.airTime = 0.1f;
		jump.jumpHeight = 0.7f;
		go.Add<CalcValues>();

		var helmet = Obj("Helmet", go.transform, false);
		var hc = new RuntimeAnimatorController("Helmet");
		hc.State("Idle", 1f);
		// The event fires at 0.5, the end of the 0.5 clip, and the DisableGameObject component
		// added below sits on the same object.
		hc.State("HelmetDestroyLeft", 0.5f).Event(0.5f, "DisableThisGameObject");
		hc.State("HelmetDestroyRight", 0.5f).Event(0.5f, "DisableThisGameObject");
		Animate(helmet, hc);
		helmet.Add<DisableGameObject>();
		Obj("Rocket", go.transform, false);

		var coin = Obj("Coin", go.transform, false);
		coin.transform.localPosition = new Vector3(0, 1.2f, 0);
		var coinClip = new RuntimeAnimatorController("Coin");
		// The clip raises two differently named events, at 0.1 and at its end (0.4). DisableCoin
		// and DisableGameObject are both added below.
		coinClip.State("CoinPop", 0.4f).Event(0.1f, "DisableGameobject").Event(0.4f, "DisableThisGameObject");
		Animate(coin, coinClip);
		coin.Add<DisableCoin>();
		coin.Add<DisableGameObject>();

		var points = new[] { new Vector3(-0.25f, 0), new Vector3(0.25f, 0), new Vector3(0.25f, 0.9f), new Vector3(-0.25f, 0.9f) };
		var t = Many(4, i => Obj("CollisionPoint" + (i + 1), go.transform).transform);
		for (int i = 0; i < 4; i++) t[i].localPosition = points[i];
		jump.collisionPointOne = t[0];
		jump.collisionPointTwo = t[1];
		jump.collisionPointThree = t[2];
		jump.collisionPointFour = t[3];

		jump.SweatParticle = Obj("SweatParticle", go.transform).Add<ParticleSystem>();
		jump.StarsParticle = Obj("StarsParticle", go.transform).Add<ParticleSystem>();
		jump.RocketEffect = Obj("RocketEffect", go.transform, false);
		jump.HelmetEffect = Obj("HelmetEffect", go.transform, false);
		jump.DoubleCoinsEffect = Obj("DoubleCoinsEffect", go.transform, false);
		// This is a prefab from Effect, not a child of the player.
		jump.hitParticleEffect = Effect("HitEffect");

		var falling = Obj("FallingSound", go.transform, false);
		falling.Add<AudioSource>();
		falling.Add<PlayFallingSound>();
		return jump;
	}

	/// <summary>A particle effect prefab that removes itself (DestroyParticle).</summary>
	static GameObject Effect(string name)
	{
		var fx = Host.CreatePrefab(name);
		var ps = fx.Add<ParticleSystem>();
		ps.duration = 0.5f;
		ps.startLifetime = 0.5f;
		fx.Add<DestroyParticle>();
		return fx;
	}

	static CakePiecesSpawner BuildSpawner(Transform world)
	{
		var go = Obj("CakePiecesSpawner", world);
		var spawner = go.Add<CakePiecesSpawner>();
		spawner.autoJump = AutoJump;
		spawner.fixedCakesContainer = Obj("FixedCakes", go.transform).transform;
		spawner.movingCakesContainer = Obj("MovingCakes", go.transform).transform;
		spawner.powerUpsContainer = Obj("PowerUps", go.transform).transform;
		spawner.spaceBetweenCakePieces = 0.05f;
		spawner.leftAnchorSpawnPos = Obj("LeftAnchor", go.transform);
		spawner.leftAnchorSpawnPos.transform.position = new Vector3(-3f, 0, 0);
		spawner.rightAnchorSpawnPos = Obj("RightAnchor", go.transform);
		spawner.rightAnchorSpawnPos.transform.position = new Vector3(3f, 0, 0);

		var explosion = Effect("CakeExplosion");
		// The pushed cake goes on the layer defined in Launch. It falls under gravity 1 with a
		// trigger collider, and DestroyAfter is given 2 seconds and the shared explosion.
		var pushed = Host.CreatePrefab("PushedCake");
		pushed.layer = LayerMask.NameToLayer("PushedCake");
		SpriteOn(pushed, 0.7f, 0.3f);
		pushed.Add<Rigidbody2D>().gravityScale = 1f;
		pushed.Add<BoxCollider2D>().isTrigger = true;
		var after = pushed.Add<DestroyAfter>();
		after.seconds = 2f;
		after.explosionParticleEffect = explosion;

		// The three plain pieces CakePiece0 to CakePiece2 get the pushed prefab. The two pickups
		// get null for it and a trigger collider instead.
		spawner.cakePiecesPrefabsObj = Many(3, i => CakePrefab("CakePiece" + i, 0.7f, 0.3f, PowerUps.None, false, explosion, pushed));
		spawner.specialObjectInvincibilityObj = CakePrefab("HelmetPickup", 0.4f, 0.4f, PowerUps.Invincibility, true, explosion, null);
		spawner.specialObjectSuperJumpObj = CakePrefab("RocketPickup", 0.4f, 0.4f, PowerUps.SuperJump, true, explosion, null);

		var ribbon = Obj("HighScoreRibbon", go.transform);
		var rc = new RuntimeAnimatorController("Ribbon");
		rc.State("Idle", 1f, true);
		// RibbonReset lasts 0.1 and returns to Idle. The triggers Ribbon and Reset start
		// RibbonPlay and RibbonReset.
		rc.State("RibbonReset", 0.1f).Then("Idle");
		rc.State("RibbonPlay", 1f);
		rc.OnTrigger("Ribbon", "RibbonPlay").OnTrigger("Reset", "RibbonReset");
		Animate(ribbon, rc);
		ribbon.Add<RibbonAnimate>();
		spawner.highScoreLineObj = ribbon;
		return spawner;
	}

	static GameObject CakePrefab(string name, float width, float height, PowerUps powerUp, bool trigger, GameObject explosion, GameObject pushed)
	{
		var go = Host.CreatePrefab(name);
		// Plain cake pieces share the "Ground" tag with the ground object. Power-up pickups are
		// "Untagged".
		go.tag = powerUp == PowerUps.None ? "Ground" : "Untagged";
		SpriteOn(go, width, height);
		var body = go.Add<Rigidbody2D>();
		body.gravityScale = 0f;
		body.freezeRotation = true;
		var box = go.Add<BoxCollider2D>();
		box.size = new Vector2(width, height);
		box.isTrigger = trigger;
		var piece = go.Add<CakePiece>();
		piece.powerUp = powerUp;
		// The curve is a constant 1 over the range 0 to 1.
		piece.speedCurveMultiplier = AnimationCurve.Constant(0, 1, 1);
		piece.explosionParticleEffect = explosion;
		piece.cakePiecePushed = pushed;

		var cake = Obj("Cake", go.transform);
		SpriteOn(cake, width, height);
		// The squash animator starts disabled.
		Animate(cake, Clips("Cake", ("CakeSquash", 0.3f))).enabled = false;
		var perfect = Obj("Perfect", go.transform, false);
		SpriteOn(perfect, width, 0.1f);
		var puff = Obj("JumpOnEffect", go.transform, false);
		var pc = new RuntimeAnimatorController("Puff");
		// The Destroy event fires at the end of the 0.3 clip, and DestroyCoin is added on the same
		// object.
		pc.State("Puff", 0.3f).Event(0.3f, "Destroy");
		Animate(puff, pc);
		puff.Add<DestroyCoin>();
		piece.jumpOnParticleEffect = puff;
		return go;
	}

	#endregion
}
