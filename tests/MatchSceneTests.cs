/*
 * Builds a whole match scene in code (canvas and menus, game with joypad, ball, recorder, HUD,
 * replay and pause menus, follow camera and two figures) and drives it to check figure animation,
 * touch and controller input, replay, pause, camera, goal nets and the scrolling board. BuildScene
 * creates each root inactive, wires all references (by reflection where field names follow a
 * pattern), then activates the roots, so components start only once fully wired. Each test calls
 * BuildScene first and then advances time with Frames and StandIn.Tick. Dispose clears Rewired
 * input so held axes and buttons do not leak into the next test.
 */
using System;
using System.Linq;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class MatchSceneTests : TestWorld
{
	/// <summary>
	/// Handles into the built scene, filled by BuildScene and read by the tests.
	/// </summary>
	PlayerProfile profile;
	Game game;
	Joypad joypad;
	Ball ball;
	Recorder recorder;
	MenuManager menuManager;
	Hud hud;
	MenuRecord menuRecord;
	MenuPause menuPause;
	CameraMove cameraMove;

	/// <summary>
	/// Creates a bare asset through its non-public constructor (the true argument allows it) and
	/// names it, because Kit matches materials by name and sprites are compared by reference.
	/// </summary>
	static T Asset<T>(string name) where T : Object
	{
		T asset = (T)Activator.CreateInstance(typeof(T), true);
		asset.name = name;
		return asset;
	}

	/// <summary>
	/// Roots start inactive so Awake and OnEnable of components added to them wait until BuildScene
	/// has set every reference and activates the root.
	/// </summary>
	static GameObject Root(string name)
	{
		GameObject root = new GameObject(name);
		root.SetActive(false);
		return root;
	}

	/// <summary>
	/// worldPositionStays is false, so height is a local offset above the parent; Part uses it to
	/// place the pelvis, head and knees.
	/// </summary>
	static GameObject Child(GameObject parent, string name, float height = 0)
	{
		GameObject child = new GameObject(name);
		child.transform.SetParent(parent.transform, false);
		child.transform.localPosition = new Vector3(0, height, 0);
		return child;
	}

	/// <summary>
	/// Adds a RectTransform before the component, and GetComponent comes first so that when T is
	/// RectTransform the one just added is returned instead of adding another.
	/// </summary>
	static T UI<T>(GameObject parent, string name, float x = 0, float y = 0) where T : Component
	{
		GameObject child = Child(parent, name);
		child.AddComponent<RectTransform>();
		// World position is set after parenting; the joypad test's touch coordinates are taken in
		// these same units (JoyBack at 150,150).
		child.transform.position = new Vector3(x, y, 0);
		if (typeof(T) == typeof(Button))
			child.AddComponent<Image>();
		return child.GetComponent<T>() ?? child.AddComponent<T>();
	}

	/// <summary>
	/// The order and names match MenuPause's Text[] fields and the order in which the pause test
	/// joins its expected statistics string.
	/// </summary>
	static readonly string[] StatRows = { "goals", "possession", "shots", "passes", "passesCompleted", "corners", "penalties" };

	/// <summary>
	/// Sends the click straight to the button, without raycasts, so the button's listeners run at
	/// once even while the menu is inactive.
	/// </summary>
	static void Click(Button button)
	{
		button.OnPointerClick(new PointerEventData(null));
	}

	// The "Game" scene; Team2 is a women's team, figure 0 a player, figure 1 its goalkeeper.
	void BuildScene(int kit1 = 0, int kit2 = 1)
	{
		Time.fixedDeltaTime = 1f / 60f; // the project's fixed step: a frame of the 60 fps game
		profile = GameEngineSingleton<PlayerProfile>.Instance;
		profile.selectedGameModeDefinition = profile.gameModeDefinitions[1];
		profile.selectedTeam1 = profile.teamDefinitions[0];
		profile.selectedTeam2 = profile.teamDefinitions[11];
		profile.players = 1;
		// Kit index per team; the first figure test passes 1 and 2 and checks the resulting shirt,
		// pants and shirt colours.
		profile.teamColors = new[] { kit1, kit2 };

		GameObject ui = Root("Canvas");
		Canvas canvas = ui.AddComponent<Canvas>();
		Child(ui, "EventSystem").AddComponent<EventSystem>();
		GameObject managerObject = Child(ui, "MenuManager");
		managerObject.AddComponent<AudioSource>();
		menuManager = managerObject.AddComponent<MenuManager>();

		GameObject gameObject = Root("Game");
		game = gameObject.AddComponent<Game>();
		joypad = game.joypad = gameObject.AddComponent<Joypad>();
		joypad.canvas = canvas;
		// A 200 by 200 stick base centred at (150,150) gives a radius of 100, which sets the
		// joystick values in the joypad test.
		joypad.joyBack = UI<RectTransform>(ui, "JoyBack", 150, 150).gameObject;
		joypad.joyBack.GetComponent<RectTransform>().sizeDelta = new Vector2(200, 200);
		joypad.joyFront = UI<RectTransform>(joypad.joyBack, "JoyFront", 150, 150).gameObject;
		// Button1 and Button2 sit at the same x and differ only in y, matching the touch zones the
		// joypad test hits at y 50 and y 200.
		joypad.button1go = UI<RectTransform>(ui, "Button1", 1180, 100).gameObject;
		joypad.button2go = UI<RectTransform>(ui, "Button2", 1180, 250).gameObject;

		GameObject ballObject = Root("Ball");
		ball = game.ball = ballObject.AddComponent<Ball>();
		ball.audioClipBallStop = Asset<AudioClip>("BallStop");
		GameObject recorderObject = Root("Recorder");
		recorder = game.recorder = recorderObject.AddComponent<Recorder>();

		hud = Child(ui, "Hud").AddComponent<Hud>();
		hud.buttonPause = UI<Button>(hud.gameObject, "Pause");
		hud.buttonRecord = UI<Button>(hud.gameObject, "Record");
		hud.buttonRecord.onClick.AddPersistentListener(hud, "OnRecordClicked");
		hud.time = UI<Text>(hud.gameObject, "Time");

		GameObject recordObject = Child(ui, "MenuRecord");
		recordObject.SetActive(false);
		menuRecord = hud.menuRecord = recordObject.AddComponent<MenuRecord>();
		menuRecord.hud = hud;
		menuRecord.recorder = recorder;
		menuRecord.game = game;
		// Each pair names a Button field (button + name) and the MenuRecord method its click
		// calls; a renamed field makes GetField return null and SetValue throw.
		foreach (var (name, handler) in new[] { ("Close", "OnCloseClicked"), ("PlayPause", "Play"), ("Prev", "PlaybackPrev"), ("Next", "PlaybackNext"), ("Rewind", "PlayRewind"), ("Record", "Record") })
		{
			Button button = UI<Button>(recordObject, name);
			button.onClick.AddPersistentListener(menuRecord, handler);
			typeof(MenuRecord).GetField("button" + name).SetValue(menuRecord, button);
		}
		foreach (string name in new[] { "RecordOn", "RecordOff", "Pause", "Play" })
			typeof(MenuRecord).GetField("image" + name).SetValue(menuRecord, Asset<Sprite>(name));
		menuRecord.sliderPosition = UI<Slider>(recordObject, "Slider");
		// Wiring the slider to PlaybackSeek is what lets the replay test seek by assigning
		// sliderPosition.value.
		menuRecord.sliderPosition.onValueChanged.AddPersistentListener(menuRecord, "PlaybackSeek");
		menuRecord.labelTimeStart = UI<Text>(recordObject, "Start");
		menuRecord.labelTimeEnd = UI<Text>(recordObject, "End");

		GameObject pauseObject = Child(ui, "MenuPause");
		pauseObject.SetActive(false);
		menuPause = pauseObject.AddComponent<MenuPause>();
		// The pause tests wait five frames after pressing pause; at the 1/60 step that is about
		// 0.083 s, past this 0.05 s delay.
		menuPause.openDelayTime = 0.05f;
		menuPause.buttonResume = UI<Button>(pauseObject, "Resume");
		menuPause.buttonBack = UI<Button>(pauseObject, "Back");
		menuPause.buttonShowControls = UI<Button>(pauseObject, "Controls");
		UI<Text>(menuPause.buttonShowControls.gameObject, "Label");
		// Resume pops the menu through MenuManager rather than calling MenuPause directly, while
		// pause is pushed through the lambda below.
		menuPause.buttonResume.onClick.AddPersistentListener(menuManager, "PopMenu");
		menuPause.buttonBack.onClick.AddPersistentListener(menuPause, "OnBackToMenuClicked");
		menuPause.buttonShowControls.onClick.AddPersistentListener(menuPause, "OnControlsClicked");
		hud.buttonPause.onClick.AddPersistentListener(() => menuManager.PushMenu(menuPause));
		foreach (string row in StatRows)
			typeof(MenuPause).GetField(row).SetValue(menuPause, new[] { UI<Text>(pauseObject, row + "1"), UI<Text>(pauseObject, row + "2") });
		menuPause.imageLogoTeamLeft = UI<Image>(pauseObject, "LogoLeft");
		menuPause.imageLogoTeamRight = UI<Image>(pauseObject, "LogoRight");

		GameObject follow = Root("CameraFollow");
		// The follow camera starts at (0,5,-60), kept as basePos so the camera test can check
		// Reset returns here.
		follow.transform.position = new Vector3(0, 5, -60);
		follow.AddComponent<Camera>().fieldOfView = 10f;
		cameraMove = follow.AddComponent<CameraMove>();
		cameraMove.basePos = follow.transform.position;
		// Four boundary markers: x -60 and 60 for the sides, z -200 at the bottom and y -1000, z
		// 500 at the top.
		cameraMove.maxLeft = Marker(-60, 0, 0);
		cameraMove.maxRight = Marker(60, 0, 0);
		cameraMove.maxBottom = Marker(0, 0, -200);
		cameraMove.maxTop = Marker(0, -1000, 500);
		menuRecord.cameraFollow = follow.GetComponent<Camera>();
		// Creates cameraGoalLeft, cameraGoalRight and cameraTop as separate inactive roots; the
		// replay test switches to Top and back.
		foreach (string name in new[] { "GoalLeft", "GoalRight", "Top" })
			typeof(MenuRecord).GetField("camera" + name).SetValue(menuRecord, Root("Camera" + name).AddComponent<Camera>());

		// Figure KI 0 plays for Team1 and KI 1 for Team2; the recorder, menus and tests address
		// figures by these indexes.
		game.sticks = new[] { NewStick(0, Game.Team.Team1), NewStick(1, Game.Team.Team2) };
		foreach (GameObject root in new[] { ui, ballObject, recorderObject, gameObject, game.sticks[0].gameObject, game.sticks[1].gameObject, follow })
			root.SetActive(true);
		// Roles are set after activation: figure 0 the field player, figure 1 the goalkeeper.
		game.sticks[0].role = Game.Role.Player;
		game.sticks[1].role = Game.Role.Goal;
	}

	static GameObject Marker(float x, float y, float z)
	{
		GameObject marker = new GameObject("Marker");
		marker.transform.position = new Vector3(x, y, z);
		marker.AddComponent<MeshRenderer>();
		return marker;
	}

	/// <summary>
	/// Every figure gets all four bodies; the first figure test checks which one the team and role
	/// keep.
	/// </summary>
	Stick NewStick(int ki, Game.Team team)
	{
		GameObject root = Root("Stick" + ki);
		Animator animator = root.AddComponent<Animator>();
		root.AddComponent<Rigidbody>();
		Stick stick = root.AddComponent<Stick>();
		stick.KI = ki;
		stick.team = team;
		stick.visualParts = Child(root, "VisualParts").transform;
		Child(stick.visualParts.gameObject, "GrasParticleRun").AddComponent<ParticleSystem>();
		stick.control = Child(root, "Control").AddComponent<SpriteRenderer>().transform;
		stick.arrow = Child(root, "Arrow").AddComponent<SpriteRenderer>().transform;
		stick.bodyCollider = Child(root, "BodyCollider").transform;
		foreach (string name in new[] { "Player", "Goalie", "PlayerGirl", "GoalieGirl" })
			typeof(Stick).GetField("animatedCharacter" + name).SetValue(stick, Body(root, name, animator));
		stick.audioClipPain = Asset<AudioClip>("Pain");
		stick.audioClipPaingirl = Asset<AudioClip>("PainGirl");
		return stick;
	}

	static GameEngineAnimatedCharacter Body(GameObject stick, string name, Animator animator)
	{
		GameObject go = Child(stick, name);
		SkinnedMeshRenderer renderer = go.AddComponent<SkinnedMeshRenderer>();
		// Materials are named by kit part so Kit can find the shirt, pants or socks colour.
		renderer.sharedMaterials = new[] { Asset<Material>("Pants"), Asset<Material>("Shirt"), Asset<Material>("Socks") };
		GameEngineAnimatedCharacter body = go.AddComponent<GameEngineAnimatedCharacter>();
		body.meshRenderer = renderer;
		body.parentAnimator = animator;
		// Pelvis at height 1, head at 1.7 and knees at 0.5; the faint test lowers the head to 0.2
		// to make a ragdoll lie flat.
		body.bodyPelvis = Part(go, "Pelvis", 1f);
		body.bodyHead = Part(go, "Head", 1.7f);
		body.bodyLeftKnee = Part(go, "LeftKnee", 0.5f);
		body.bodyRightKnee = Part(go, "RightKnee", 0.5f);
		body.transformLeftFoot = Child(go, "LeftFoot").transform;
		body.transformRightFoot = Child(go, "RightFoot").transform;
		return body;
	}

	/// <summary>
	/// Each body part gets a collider and a rigidbody, which the ragdoll in the faint test uses.
	/// </summary>
	static Rigidbody Part(GameObject body, string name, float height)
	{
		GameObject part = Child(body, name, height);
		part.AddComponent<Collider>();
		return part.AddComponent<Rigidbody>();
	}

	static Color Kit(Stick stick, string part)
	{
		// StartsWith rather than equality because Unity's materials property returns per-renderer
		// copies whose names gain an " (Instance)" suffix; First throws if no name matches.
		return stick.animatedCharacter.meshRenderer.materials.First(material => material.name.StartsWith(part)).color;
	}

	static Animator AnimatorOf(Stick stick)
	{
		return stick.GetComponent<Animator>();
	}

	static bool InState(Stick stick, string state)
	{
		// Only layer 0 is checked, so states on other animator layers do not count.
		return AnimatorOf(stick).GetCurrentAnimatorStateInfo(0).IsName(state);
	}

	/// <summary>
	/// Rewired player state outlives a test, so every player's axes and Shoot button are released
	/// before the base teardown.
	/// </summary>
	public override void Dispose()
	{
		foreach (Player player in ReInput.players.GetPlayers())
		{
			player.SetAxis("Move Horizontal", 0);
			player.SetAxis("Move Vertical", 0);
			player.SetButton("Shoot", false);
		}
		base.Dispose();
	}

	// Job 1: the player figure.
	[Fact]
	public void FigureTakesItsBodyAndKitThenRunsEasingToItsTargetAndStands()
	{
		BuildScene(1, 2);
		Stick player = game.sticks[0], goalie = game.sticks[1];
		Frames(1);

		// A destroyed Unity object compares as false, so this checks the Team1 field player kept
		// only its male player body.
		Assert.True(player.animatedCharacterPlayer);
		Assert.False(player.animatedCharacterGoalie || player.animatedCharacterPlayerGirl || player.animatedCharacterGoalieGirl);
		// With kit index 1 the Team1 shirt takes the team's second shirt colour.
		Assert.Equal(profile.selectedTeam1.colShirt2, Kit(player, "Shirt"));
		Assert.Same(goalie.animatedCharacterGoalieGirl, goalie.animatedCharacter);
		// The Team2 goalkeeper in kit 2 wears the team's first shirt colour on the pants and a
		// white shirt.
		Assert.Equal(profile.selectedTeam2.colShirt1, Kit(goalie, "Pants"));
		Assert.Equal(Color.white, Kit(goalie, "Shirt"));

		player.active = true;
		player.runTo = new Vector3(10, 0, 0);
		// Speed eases up: 0.036 after the first 0.02 s tick, then 0.0648, so the second step adds
		// 0.0288, four fifths of the first.
		StandIn.Tick(0.02f);
		Assert.Equal(0.036f, player.curSpeed, 4);
		Assert.True(InState(player, "Run"));
		StandIn.Tick(0.02f);
		Assert.Equal(0.0648f, player.curSpeed, 4);
		// After 150 frames the figure has stopped just short of x 10, within 0.25, and gone back
		// to standing.
		Frames(150);
		Assert.InRange(player.pos3d.x, 9.75f, 10f);
		Assert.True(InState(player, "Stand"));
	}

	[Fact]
	public void EachActionPlaysItsAnimationAndReturnsToStandingOnceItIsOver()
	{
		BuildScene();
		Stick stick = game.sticks[0];
		stick.active = true;
		ball.transform.position = new Vector3(0, 5, 0);
		Animator animator = AnimatorOf(stick);
		// Each action is paired with the animator state it must reach; a pass reuses Kick and
		// receiving reuses ChearJump.
		var actions = new (Action act, string state)[] {
			(() => stick.doKick(false), "Kick"), (() => stick.doKick(true), "Header"), (stick.doPass, "Kick"),
			(() => stick.doTrip(false), "Stumble"), (stick.doSlide, "Slide"), (() => stick.doGoalJump(), "BodyBlock"),
			(() => stick.doDance(2), "Dancing2"), (stick.doChearJump, "ChearJump"), (() => stick.doReceive(true), "ChearJump"),
			(stick.doThrowin, "ThrowIn") };
		foreach (var (act, state) in actions)
		{
			Frames(2);
			act();
			Frames(3);
			Assert.True(InState(stick, state), state);
			// With the ball at height 5 the dive height is 2.25, while the walking test gets 1.2
			// for a ball at 1.2.
			if (state == "BodyBlock")
				Assert.Equal(2.25f, stick.goaljumpHeight);
			if (state == "ThrowIn")
			{
				// The throw-in only ends once the release event has run, so the ball is released
				// and moved to (20,0,0) before waiting.
				stick.throwInReleaseBallEvent();
				ball.transform.position = new Vector3(20, 0, 0);
			}
			// Forces the animator out of the action state, then 150 frames must bring the figure
			// back to Stand and able to run again.
			animator.Play("Idle");
			Frames(150);
			Assert.True(InState(stick, "Stand"), state);
			Assert.True(stick.canRun(), state);
		}
	}

	[Fact]
	public void FigureFaintsIntoARagdollAndStandsUpFromBackOrFace()
	{
		BuildScene();
		Stick player = game.sticks[0], goalie = game.sticks[1];
		Frames(2);
		AudioSource effects = GameEngineSingleton<GameEngineAudio>.Instance.audioSourceEffects;
		goalie.doFaint();
		// The goalkeeper plays for Team2, so fainting plays the PainGirl clip; the field player
		// plays the plain Pain clip.
		Assert.Same(goalie.audioClipPaingirl, effects.lastOneShotClip);
		player.doFaint();
		Assert.Same(player.audioClipPain, effects.lastOneShotClip);
		Assert.True(player.animatedCharacter.isRagdoll);
		Assert.False(AnimatorOf(player).enabled);
		// Pelvis pitched -90 leaves the player on the back and +90 the goalkeeper on the face,
		// which pick StandUpBack and StandUpFront.
		player.animatedCharacter.bodyPelvis.transform.rotation = Quaternion.Euler(-90, 0, 0);
		goalie.animatedCharacter.bodyPelvis.transform.rotation = Quaternion.Euler(90, 0, 0);

		Frames(160);
		// After 160 frames the goalkeeper has stood up and its animator is back on, while the
		// player is only at faint stage 1.
		Assert.Equal(1, player.faint);
		Assert.True(InState(goalie, "StandUpFront"));
		Assert.True(AnimatorOf(goalie).enabled);

		// Dropping the head to 0.2 moves the player to faint stage 2 within two frames; 35 more
		// frames reach StandUpBack with the body rotation caught up.
		player.animatedCharacter.bodyHead.transform.position = new Vector3(0, 0.2f, 0);
		Frames(2);
		Assert.Equal(2, player.faint);
		Frames(35);
		Assert.True(InState(player, "StandUpBack"));
		Assert.Equal(player.rot3d, player.rot3dnow);
		AnimatorOf(player).Play("Idle");
		Frames(40);
		Assert.True(InState(player, "Stand"));
	}

	[Fact]
	public void FigureWalksTurnsTheShortWayDivesBySideAndStaysInsideTheField()
	{
		BuildScene();
		Stick player = game.sticks[0], goalie = game.sticks[1];
		player.active = true;
		// dontRun makes the figure walk, at 0.02 after one 0.02 s tick instead of the 0.036 it
		// reaches when running.
		player.dontRun = true;
		player.runTo = new Vector3(0, 0, 20);
		StandIn.Tick(0.02f);
		Assert.True(InState(player, "Walk"));
		Assert.Equal(0.02f, player.curSpeed, 4);

		player.dontMove = true;
		ball.transform.position = new Vector3(-10, 0, 1);
		Frames(5);
		// Starting at 170 degrees the turn crosses 180 rather than sweeping back through 0, ending
		// at -180.
		player.rot3dnow = 170;
		StandIn.Tick(0.02f);
		Assert.Equal(-180f, player.rot3dnow, 3);

		// Placed outside the field at (60,0,40), the player is clamped to x 53 and the
		// goalkeeper's target to x 44.325.
		player.pos3d = player.runTo = goalie.runTo = new Vector3(60, 0, 40);
		StandIn.Tick(0.02f);
		Assert.Equal(new Vector3(53, player.pos3d.y, 40), player.pos3d);
		Assert.Equal(44.325f, goalie.runTo.x, 3);
		// Once start is 1 the z limit tightens from 40 to 31.
		game.start = 1;
		StandIn.Tick(0.02f);
		Assert.Equal(31f, player.pos3d.z);

		// The dive takes the ball's height, 1.2; a target at negative z mirrors the body-block
		// animation and one at positive z does not.
		ball.transform.position = new Vector3(40, 1.2f, 0);
		goalie.pos3d = new Vector3(40, 0, 0);
		goalie.runTo = new Vector3(40, 0, -5);
		goalie.doGoalJump();
		Assert.Equal(1.2f, goalie.goaljumpHeight);
		Assert.True(AnimatorOf(goalie).GetBool("MirrorBodyBlock"));
		goalie.doStand();
		goalie.runTo = new Vector3(40, 0, 5);
		goalie.doGoalJump();
		Assert.False(AnimatorOf(goalie).GetBool("MirrorBodyBlock"));
	}

	[Fact]
	public void MarkerAndArrowShowForTheControlledPlayerAndPassTargetAndIdlePicksItsPose()
	{
		BuildScene();
		Stick first = game.sticks[0], second = game.sticks[1];
		SpriteRenderer firstMarker = first.control.GetComponent<SpriteRenderer>(), secondMarker = second.control.GetComponent<SpriteRenderer>();
		profile.players = 2;
		// controlledKI lists the figure each player slot controls: slot 0 takes figure 1 and slot
		// 1 takes figure 0, so figure 0 gets the blue marker and figure 1 the red one.
		game.controlledKI = new[] { 1, 0, -1, -1 };
		Frames(2);
		Assert.True(firstMarker.enabled && secondMarker.enabled && first.arrow.GetComponent<SpriteRenderer>().enabled);
		Assert.Equal(new Color(0, 0, 1, 0.4f), firstMarker.color);
		Assert.Equal(new Color(1, 0, 0, 0.4f), secondMarker.color);

		profile.players = 1;
		game.controlledKI = new[] { 0, -1, -1, -1 };
		// With one player the controlled figure's marker is white; the pass target's marker shows
		// while its own arrow stays off.
		game.passTarget = 1;
		Frames(2);
		Assert.Equal(new Color(1, 1, 1, 0.4f), firstMarker.color);
		Assert.True(secondMarker.enabled);
		Assert.False(second.arrow.GetComponent<SpriteRenderer>().enabled);
		// During kickoff the pass target marker and the controlled figure's arrow hide; demo mode
		// then hides the controlled marker too.
		game.kickoff = 1;
		Frames(2);
		Assert.False(secondMarker.enabled || first.arrow.GetComponent<SpriteRenderer>().enabled);
		Assert.True(firstMarker.enabled);
		profile.demo = true;
		Frames(2);
		Assert.False(firstMarker.enabled);

		// Idle pose selection: holding the ball gives 8, a running game gives 9, otherwise a
		// random pick among the three states, 0 to 2.
		IdleStateMachineBehaviour idle = ScriptableObject.CreateInstance<IdleStateMachineBehaviour>();
		idle.parameterName = "Idle";
		idle.states = new int[3];
		Animator animator = AnimatorOf(second);
		animator.AddBehaviour("Stand", idle);
		second.holdingBall = true;
		animator.Play("Stand");
		Assert.Equal(8, animator.GetInteger("Idle"));
		second.holdingBall = false;
		game.isGameRunning = true;
		animator.Play("Stand");
		Assert.Equal(9, animator.GetInteger("Idle"));
		game.isGameRunning = false;
		// Seeding the random generator keeps the random idle pick repeatable.
		UnityEngine.Random.InitState(3);
		animator.Play("Stand");
		Assert.InRange(animator.GetInteger("Idle"), 0, 2);
	}

	/// <summary>
	/// Sets a single touch for the next frame and advances one frame so the joypad reads it.
	/// </summary>
	static void Touch(float x, float y, TouchPhase phase)
	{
		Input.SetTouches(new Touch { position = new Vector2(x, y), phase = phase });
		Frames(1);
	}

	// Job 2: input.
	[Fact]
	public void JoypadReadsTouchZonesAndCountsPushHoldAndRelease()
	{
		BuildScene();
		Frames(1);
		// x 800, y 50 falls in button 1's zone, so the push starts on the first frame.
		Touch(800, 50, TouchPhase.Began);
		Assert.True(joypad.ButtonPushStart(1));
		Touch(800, 50, TouchPhase.Stationary);
		Frames(2);
		// The hold count is 4 after four frames down (Began, Stationary and two more), which
		// matches the 4/60 s press time after release.
		Assert.Equal(4, joypad.button1);
		Touch(800, 50, TouchPhase.Ended);
		Assert.True(joypad.ButtonPushEnd(1));
		Assert.Equal(1, joypad.lastButtonPushed);
		Assert.Equal(4 / 60f, joypad.lastButtonPressTime, 4);
		Input.SetTouches();
		Frames(3);
		// Release counts downward: -1 on the Ended frame, -4 three frames later, and 0 one frame
		// after that.
		Assert.Equal(-4, joypad.button1);
		Frames(1);
		Assert.Equal(0, joypad.button1);

		// y 200 hits button 2's zone and leaves button 1 at 0.
		Touch(800, 200, TouchPhase.Began);
		Assert.Equal((0, 1), (joypad.button1, joypad.button2));
		// 50 right of the stick's centre over a radius of 100 gives 0.5; 250 up is clamped to 1.
		Touch(200, 150, TouchPhase.Moved);
		Assert.Equal(new Vector2(0.5f, 0), joypad.joy);
		Touch(150, 400, TouchPhase.Moved);
		Assert.Equal(new Vector2(0, 1), joypad.joy);
		Touch(150, 600, TouchPhase.Ended);
		Assert.Equal(Vector2.zero, joypad.joy);
		// After the stick is released, a Moved touch near the centre leaves it at zero.
		Touch(155, 150, TouchPhase.Moved);
		Assert.Equal(Vector2.zero, joypad.joy);
	}

	[Fact]
	public void ControllersHaveADeadZoneAndCountButtonsPerPlayerSlot()
	{
		BuildScene();
		profile.players = 2;
		// Player slot 1 is assigned to Team2, so its pushes count for Team2 only.
		profile.playersTeam[1] = Game.Team.Team2;
		Player pad = ReInput.players.GetPlayer(1);
		// 0.15 falls inside the dead zone and reads as 0, while -0.6 passes through unchanged.
		pad.SetAxis("Move Horizontal", 0.15f);
		pad.SetAxis("Move Vertical", -0.6f);
		pad.SetButton("Shoot", true);
		Frames(3);
		JoypadData data = joypad.data[1];
		Assert.Equal(new Vector2(0, -0.6f), data.joy);
		Assert.Equal(3, data.button2);
		Assert.True(joypad.ButtonPush(2, true, Game.Team.Team2));
		// A push filtered for Team1, or asked for with no team, does not see slot 1's button.
		Assert.False(joypad.ButtonPush(2, true, Game.Team.Team1) || joypad.ButtonPush(2));
		pad.SetButton("Shoot", false);
		pad.SetAxis("Move Vertical", 0);
		Frames(1);
		Assert.Equal(-1, data.button2);
		Assert.Equal(2, data.lastButtonPushed);
		Assert.Equal(Vector2.zero, data.joy);

		// With one player, slot 1's pad is no longer read and its count stays at -1, while slot
		// 4's count advances from 1 to 3 over the two frames.
		profile.players = 1;
		joypad.data[4].button1 = 1;
		pad.SetButton("Shoot", true);
		Frames(2);
		Assert.Equal(-1, data.button2);
		Assert.Equal(3, joypad.data[4].button1);
		profile.demo = true;
		joypad.UpdateControls();
		Assert.False(joypad.showControls);
	}

	/// <summary>
	/// Advances the ball by 1/60 per frame, so ball.x equals match seconds and serves as a clock
	/// for checking which recorded frame is shown.
	/// </summary>
	void PlayMatch(int frames)
	{
		for (int i = 0; i < frames; i++)
		{
			ball.x += 1 / 60f;
			Frames(1);
		}
	}

	// Job 3: replay.
	[Fact]
	public void RecordButtonReplaysTheLastRecordedFramesFromTheStartAndCloseRestoresTheMatch()
	{
		BuildScene();
		PlayMatch(800);
		// 800 frames make live about 13.33 s; oldest is where the recorded window begins.
		float live = ball.x, oldest = live - Defs.recordTimeInSeconds;
		Click(hud.buttonRecord);
		Assert.True(menuRecord.IsOpen && Game.playbackModeActive);
		Assert.Equal(0f, Time.timeScale);
		// Opening the replay shows the oldest recorded frame, within 0.03 s, about two frames.
		Assert.InRange(ball.x, oldest - 0.03f, oldest + 0.03f);
		// Labels show whole seconds: the window runs from 0:03 to 0:13 for 13.33 s of play.
		Assert.Equal("0:03", menuRecord.labelTimeStart.text);
		Assert.Equal("0:13", menuRecord.labelTimeEnd.text);
		Assert.False(hud.buttonPause.gameObject.activeSelf || hud.buttonRecord.gameObject.activeSelf || joypad.showControls);
		Assert.False(AnimatorOf(game.sticks[0]).enabled);

		// Closing puts the ball back at its live position, restores time scale 1 and brings back
		// the HUD buttons, joypad and figure animators.
		Click(menuRecord.buttonClose);
		Assert.Equal(live, ball.x);
		Assert.Equal(1f, Time.timeScale);
		Assert.False(menuRecord.gameObject.activeSelf || Game.playbackModeActive);
		Assert.True(hud.buttonPause.gameObject.activeSelf && hud.buttonRecord.gameObject.activeSelf && joypad.showControls);
		Assert.True(AnimatorOf(game.sticks[0]).enabled);
	}

	[Fact]
	public void ReplayPlaysPausesStepsSeeksCatchesUpAndSwitchesCameras()
	{
		BuildScene();
		PlayMatch(800);
		Click(hud.buttonRecord);
		// Playback advances one recorded frame per game frame, 10 after ten frames, and the slider
		// follows.
		Click(menuRecord.buttonPlayPause);
		Assert.Same(menuRecord.imagePause, menuRecord.buttonPlayPause.image.sprite);
		Frames(10);
		Assert.Equal(10, recorder.PlaybackPosition());
		Assert.Equal(10f, menuRecord.sliderPosition.value);
		// A 0.1 s tick at 60 frames per second covers six frames: 10 + 6 = 16.
		StandIn.Tick(0.1f);
		Assert.Equal(16, recorder.PlaybackPosition());
		Click(menuRecord.buttonPlayPause);
		Frames(5);
		// While paused, Next gives 17 and two Prevs give 15.
		Click(menuRecord.buttonNext);
		Click(menuRecord.buttonPrev);
		Click(menuRecord.buttonPrev);
		Assert.Equal(15, recorder.PlaybackPosition());
		// Frame 300 is five seconds into a window starting near 3.33 s, so the HUD clock reads
		// 0:08, and the ball takes its recorded position.
		menuRecord.sliderPosition.value = 300;
		Assert.Equal("0:08", hud.time.text);
		Assert.Equal(recorder.objects[0].position[300], ball.transform.position);
		Click(menuRecord.buttonRewind);
		Assert.Equal(0, recorder.PlaybackPosition());
		// Rewind returns to 0; 700 frames run past the end, so playback stops on the last frame
		// and autoplay turns off.
		Frames(700);
		Assert.Equal(Defs.recordFrames - 1, recorder.PlaybackPosition());
		Assert.False(menuRecord.autoplayBack);

		menuRecord.OnCameraSelected("Top");
		Assert.True(menuRecord.cameraTop.gameObject.activeSelf);
		Assert.False(menuRecord.cameraFollow.gameObject.activeSelf);
		Click(menuRecord.buttonClose);
		Assert.True(menuRecord.cameraFollow.gameObject.activeSelf);
		Assert.False(menuRecord.cameraTop.gameObject.activeSelf);
		// After closing and ten more frames, opening the replay again starts at position 0.
		PlayMatch(10);
		hud.OnRecordClicked();
		Assert.Equal(0, recorder.PlaybackPosition());
	}

	[Fact]
	public void ReplayPlaysItsRecordedSoundAndRecordsAVideoWithTheScore()
	{
		BuildScene();
		// Index 1 is Team1 and index 2 Team2, which gives the logged scoreSelf=2, scoreOther=1.
		game.stat_score = new[] { 0, 2, 1 };
		PlayMatch(400);
		// The clip is played through the recordable path midway through the match, so the recorder
		// keeps one audio source for it.
		Game.PlayRecordableAudioClip(ball.audioClipBallStop, Vector3.zero, 0.5f);
		PlayMatch(400);
		Click(hud.buttonRecord);
		AudioSource sound = recorder.audioSources.Single();
		// Video recording disables the play button; the recorded sound is not yet heard after 100
		// frames, is heard after 700, and recording has finished by then.
		Click(menuRecord.buttonRecord);
		Assert.True(Everyplay.IsRecording());
		Assert.False(menuRecord.buttonPlayPause.interactable);
		Frames(100);
		Assert.False(sound.isPlaying);
		Frames(600);
		Assert.True(sound.isPlaying);
		Assert.False(Everyplay.IsRecording());
		Assert.Contains("teamSelf=" + profile.selectedTeam1.nameTeam, Log);
		Assert.Contains("scoreSelf=2, scoreOther=1", Log);
		Assert.True(menuRecord.buttonPlayPause.interactable);
		Click(menuRecord.buttonClose);
		Assert.False(sound.isPlaying);
		// Switching to game mode 0 makes the record button non-interactable after
		// UpdateButtonState.
		profile.selectedGameModeDefinition = profile.gameModeDefinitions[0];
		menuRecord.UpdateButtonState();
		Assert.False(menuRecord.buttonRecord.interactable);
	}

	// Job 4: pause.
	[Fact]
	public void PauseMenuShowsTheStatisticsPausesAndResumes()
	{
		BuildScene();
		// Index 0 is unused; possession 2 to 1 shows 67% and 33%, and 3 of 4 passes shows 75%
		// while 0 of 0 shows 0%.
		game.stat_score = new[] { 0, 2, 1 };
		game.stat_ball = new[] { 0, 2, 1 };
		game.stat_shots = new[] { 0, 5, 3 };
		game.stat_passes = new[] { 0, 4, 0 };
		game.stat_passok = new[] { 0, 3, 0 };
		game.stat_corner = new[] { 0, 1, 0 };
		game.stat_penalty = new[] { 0, 0, 1 };
		Frames(1);
		Click(hud.buttonPause);
		Frames(5);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal("2 1 67% 33% 5 3 4 0 75% 0% 1 0 0 1", string.Join(" ", StatRows.SelectMany(row => (Text[])typeof(MenuPause).GetField(row).GetValue(menuPause)).Select(text => text.text)));
		Assert.Same(profile.selectedTeam2.logo, menuPause.imageLogoTeamRight.sprite);
		Click(menuPause.buttonResume);
		Assert.Equal(1f, Time.timeScale);
		Assert.False(menuPause.gameObject.activeSelf);
	}

	[Fact]
	public void PauseWithoutResumeKeepsPlayingTogglesControlsAndBackLeavesAPartyMatchAsALoss()
	{
		BuildScene();
		// Game mode 5 with a party player set is played as a party match.
		profile.selectedGameModeDefinition = profile.gameModeDefinitions[5];
		profile.partyPlayer = profile.partyPlayers[0];
		// Leaving the match loads the "Menu" scene, registered here to create a MainMenu object.
		StandIn.RegisterScene("Menu", () => new GameObject("MainMenu"));
		GameEnginePropertyList plist = GameEngineSingleton<GameEngineStorage>.Instance.plist;
		Click(hud.buttonPause);
		Frames(5);
		Text label = menuPause.buttonShowControls.GetComponentInChildren<Text>();
		Assert.Equal("HIDE CONTROLS", label.text);
		Click(menuPause.buttonShowControls);
		Assert.Equal("SHOW CONTROLS", label.text);
		// Hiding the controls is stored as ShowControls false and, after resuming, the joystick is
		// hidden.
		Assert.False(plist.getBool("ShowControls", true));
		Click(menuPause.buttonResume);
		Frames(1);
		Assert.False(joypad.joyBack.activeSelf);
		// After this call pause keeps the game running at time scale 1 and puts selection on the
		// Back button.
		menuPause.HideResumeButtonAndDontPause();
		Click(hud.buttonPause);
		Frames(5);
		Assert.Equal(1f, Time.timeScale);
		Assert.Same(menuPause.buttonBack.gameObject, EventSystem.current.currentSelectedGameObject);

		Click(menuPause.buttonBack);
		Frames(2);
		// Backing out of the party match counts as a loss with five goals against, in the round
		// and the total, and marks one progress step complete.
		Assert.Equal(5, profile.partyPlayer.goalsOtherRound);
		Assert.Equal(5, profile.partyPlayer.goalsOtherTotal);
		Assert.Equal(1, plist.getInt("PartyMode.ProgressCompleted", 0));
		Assert.NotNull(GameObject.Find("MainMenu"));
		Assert.Null(GameObject.Find("Game"));
	}

	// Job 5: camera, goal and field.
	[Fact]
	public void CameraFollowsUpToTheFieldMarkersMovesToATargetResetsAndWidensOnNarrowScreens()
	{
		BuildScene();
		Frames(1);
		Transform camera = cameraMove.transform, target = new GameObject("Target").transform;
		target.position = new Vector3(-200, 1, 0);
		// The first frame moves the camera a small step towards the target, to about x -6.23.
		cameraMove.Follow(target.gameObject, 2, 5, -60);
		Frames(1);
		Assert.True((camera.position - new Vector3(-6.23f, 5.0105f, -60)).magnitude < 0.001f);
		Frames(300);
		// Following a target far left stops between x -55 and -50, near the -60 marker; a target
		// moved right pulls the camera right within one frame.
		Assert.InRange(camera.position.x, -55f, -50f);
		target.position = new Vector3(200, 0, 0);
		Frames(1);
		Assert.True(camera.position.x > -50f);

		target.position = new Vector3(0, 20, -30);
		target.rotation = Quaternion.Euler(30, 0, 0);
		// Within 250 frames the camera reaches the target's position; Reset then restores basePos
		// and identity rotation.
		cameraMove.TransformTo(target);
		Frames(250);
		Assert.True((camera.position - target.position).magnitude < 0.01f);
		cameraMove.Reset();
		Assert.Equal(cameraMove.basePos, camera.position);
		Assert.Equal(Quaternion.identity, camera.rotation);
		// A narrower screen widens the field of view: width 1000 gives 11 and 900 gives 11.5.
		foreach (var (width, fieldOfView) in new[] { (1000, 11f), (900, 11.5f) })
		{
			Screen.width = width;
			Frames(1);
			Assert.Equal(fieldOfView, camera.GetComponent<Camera>().fieldOfView);
		}
	}

	Goal NewGoal(float x)
	{
		GameObject root = Root("Goal");
		root.transform.position = new Vector3(x, 0, 0);
		Goal goal = root.AddComponent<Goal>();
		// Each public field of Goal gets a child transform named after it, so every such field
		// must be a Transform.
		foreach (var net in typeof(Goal).GetFields())
			net.SetValue(goal, Child(root, net.Name).transform);
		root.SetActive(true);
		return goal;
	}

	[Fact]
	public void NetWobblesByTheBallSpeedAndSettlesAndTheBoardScrollsWithPauses()
	{
		BuildScene();
		Goal right = NewGoal(50), left = NewGoal(-50);
		GameObject board = Root("Bande");
		board.AddComponent<MeshRenderer>().sharedMaterial = Asset<Material>("Board");
		board.AddComponent<Bande>();
		board.SetActive(true);
		Frames(1);
		// At ball speed 12 the right net's back bulges 0.1 to 0.12 outward (+x) and the left net's
		// the same towards -x; after 60 frames it has settled within 0.01.
		ball.speed = 12;
		right.NetHit(ball);
		left.NetHit(ball);
		Frames(2);
		Assert.InRange(right.netBack1.position.x - 50, 0.1f, 0.12f);
		Assert.InRange(left.netBack1.position.x + 50, -0.12f, -0.1f);
		Frames(60);
		Assert.InRange(right.netBack1.position.x - 50, -0.01f, 0.01f);
		// A slower ball at speed 3 bulges the net less, 0.04 to 0.06.
		ball.speed = 3;
		right.NetHit(ball);
		Frames(2);
		Assert.InRange(right.netBack1.position.x - 50, 0.04f, 0.06f);

		Material material = board.GetComponent<MeshRenderer>().sharedMaterial;
		// The board's texture offset is at 0.5 after 30 frames, still 0.5 after 180, and back to 0
		// after 240, so it scrolls in steps with pauses between.
		Frames(30);
		Assert.Equal(0.5f, material.mainTextureOffset.y);
		Frames(150);
		Assert.Equal(0.5f, material.mainTextureOffset.y);
		Frames(60);
		Assert.Equal(0f, material.mainTextureOffset.y);
	}
}
