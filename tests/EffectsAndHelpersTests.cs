/*
 * Xunit tests that run game components through the TestWorld frame loop and check what their
 * assertions pin down: confetti, small animations, a hint finger, scroll views, drag forwarding,
 * snap paging, start-up helpers and GameEngine's events. Each test builds its objects with
 * Inactive, adds components and sets their fields, then switches the objects on and advances time
 * with Frames. View gives a 100x100 ScrollRect with centred content, so a taller or wider content
 * starts at normalized position 0.5: for 1000 high, (-50 - -500) / (1000 - 100) = 0.5. Handlers
 * added to GameEngine's static events are kept in fields so Dispose can remove them, and Dispose
 * also resets Game.deltaTime and every player's scroll buttons, static state that would otherwise
 * carry into the next test.
 */
using System;
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>A drag target that writes B, D and E for each begin, drag and end it gets.</summary>
public class DragRecorder : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	/// <summary>
	/// Letters in arrival order, so one string such as "BDDE" checks the whole sequence of calls.
	/// </summary>
	public string calls = "";
	public void OnBeginDrag(PointerEventData eventData) { calls += "B"; }
	public void OnDrag(PointerEventData eventData) { calls += "D"; }
	public void OnEndDrag(PointerEventData eventData) { calls += "E"; }
}

public class EffectsAndHelpersTests : TestWorld
{
	/// <summary>
	/// The same delegate instances must be passed to -= in Dispose; a handler left on a static
	/// event outlives the test.
	/// </summary>
	Action screenChanged;
	Action<string> locationChanged;

	public override void Dispose()
	{
		GameEngine.screenPropertiesChanged -= screenChanged;
		GameEngine.locationChangedEvent -= locationChanged;
		// Static, and set to 0.25 by SmallMotionsWaveShadowSwaySwingAndSlide, so it is put back to
		// 0 for the next test.
		Game.deltaTime = 0f;
		// Every player's scroll buttons are released, pressed or not, since the scroll test holds
		// them across frames.
		foreach (Player player in ReInput.players.GetPlayers())
		{
			player.SetButton("UIScrollUp", false);
			player.SetButton("UIScrollDown", false);
		}
		base.Dispose();
	}

	/// <summary>
	/// Switched off before it is parented, so the object and the components added to it stay off
	/// until the test sets their fields and activates it; worldPositionStays false keeps its zero
	/// local values under the parent.
	/// </summary>
	static GameObject Inactive(string name, Transform parent = null)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		go.transform.SetParent(parent, false);
		return go;
	}

	// A 100x100 view whose content has the given size, both centred.
	static ScrollRect View(GameObject go, float contentWidth, float contentHeight)
	{
		go.AddComponent<RectTransform>().sizeDelta = new Vector2(100f, 100f);
		ScrollRect view = go.AddComponent<ScrollRect>();
		view.content = new GameObject("Content").AddComponent<RectTransform>();
		// worldPositionStays false leaves the content's local position at zero, centred in the
		// view.
		view.content.SetParent(go.transform, false);
		view.content.sizeDelta = new Vector2(contentWidth, contentHeight);
		return view;
	}

	[Fact]
	public void ConfettiPoolSpawnsAboutEveryTenthStepAlongTheTopFallsAndIsReused()
	{
		// A fixed seed makes spawns, colours and motions repeat across runs, so the counts
		// asserted below hold.
		UnityEngine.Random.InitState(7);
		GameObject prefab = new GameObject("Glitter");
		prefab.transform.SetParent(Inactive("Prefabs").transform);
		prefab.AddComponent<RectTransform>();
		prefab.AddComponent<Image>();
		prefab.AddComponent<Glitter>();
		GameObject panel = Inactive("Panel");
		panel.AddComponent<RectTransform>().sizeDelta = new Vector2(320f, 400f);
		// The 1.5 scale makes the 320x400 panel span 480x600 world units, the bounds the position
		// asserts use.
		panel.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
		panel.AddComponent<GlitterManager>().prefabGlitter = prefab;
		panel.SetActive(true);

		Frames(1);
		// After one frame the pool holds 50 pieces; the last assert checks the count never grows
		// over 600 frames.
		Assert.Equal(50, panel.transform.childCount);
		var lastPosition = new Dictionary<Transform, Vector3>();
		var colours = new HashSet<string>();
		var switchedOff = new HashSet<Transform>();
		int spawns = 0, reused = 0, drifted = 0, spun = 0, flickered = 0;
		var lastRotation = new Dictionary<Transform, Quaternion>();
		var lastScale = new Dictionary<Transform, float>();
		for (int frame = 0; frame < 600; frame++)
		{
			Frames(1);
			for (int i = 0; i < 50; i++)
			{
				Transform piece = panel.transform.GetChild(i);
				Vector3 position = piece.position, previous;
				// lastPosition only holds pieces that were on in the previous frame, so a hit
				// means this piece was on then.
				bool wasOn = lastPosition.TryGetValue(piece, out previous);
				if (piece.gameObject.activeSelf && !wasOn)
				{
					spawns++;
					reused += switchedOff.Contains(piece) ? 1 : 0;
					// At the top edge, or one step below when a reused piece moves in the same frame.
					Assert.InRange(position.x, -100f / 60f, 480f + 100f / 60f);
					Assert.InRange(position.y, 600f - 220f / 60f, 600f);
					colours.Add(((Color32)piece.GetComponent<Image>().color).ToString());
				}
				else if (piece.gameObject.activeSelf)
				{
					// Start height 600 of 320..640 gives the speed factor 0.9375.
					Assert.InRange(previous.y - position.y, 170f * 0.9375f / 60f - 0.01f, 220f * 0.9375f / 60f + 0.01f);
					Assert.InRange(piece.localScale.y, 0.05f, 1f);
					// These counters only need to pass 1000 over 600 frames of many pieces, so
					// they prove that pieces drift, spin and flicker, not by how much.
					drifted += position.x != previous.x ? 1 : 0;
					spun += !piece.rotation.Equals(lastRotation[piece]) ? 1 : 0;
					flickered += piece.localScale.y != lastScale[piece] ? 1 : 0;
				}
				else if (wasOn)
				{
					switchedOff.Add(piece);
					// A piece goes off within one fall step below -50.
					Assert.InRange(position.y, -50f - 220f / 60f, -50f);
				}
				// Removed first, so a piece that went off leaves no entry and reads as a spawn
				// when it comes back.
				lastPosition.Remove(piece);
				if (piece.gameObject.activeSelf)
				{
					lastPosition[piece] = position;
					lastRotation[piece] = piece.rotation;
					lastScale[piece] = piece.localScale.y;
				}
			}
		}
		Assert.InRange(spawns, 75, 110);
		// More than 10 spawns must reuse a piece seen going off, so the pool recycles rather than
		// creating.
		Assert.True(reused > 10 && drifted > 1000 && spun > 1000 && flickered > 1000);
		// All three colours carry alpha 222 and no other colour may appear.
		Assert.Equal(new HashSet<string> { "RGBA(255, 0, 0, 222)", "RGBA(50, 50, 255, 222)", "RGBA(255, 255, 255, 222)" }, colours);
		Assert.Equal(50, panel.transform.childCount);
	}

	[Fact]
	public void SmallMotionsWaveShadowSwaySwingAndSlide()
	{
		GameObject flag = Inactive("Flag");
		flag.transform.localEulerAngles = new Vector3(0f, 0f, 10f);
		flag.AddComponent<FlagWave>().startAngle = 90;
		GameObject sprite = Inactive("Sprite");
		sprite.transform.position = new Vector3(3f, 2f, 7f);
		sprite.transform.eulerAngles = new Vector3(0f, 30f, 0f);
		sprite.AddComponent<SpriteShadow>().spriteShadow = new GameObject("Shadow").transform;
		GameObject stickman = Inactive("Stickman");
		SkillgameStickman sway = stickman.AddComponent<SkillgameStickman>();
		sway.amplitude = new Vector3(1f, 2f, 0f);
		sway.speed = 2f;
		sway.rotateDegrees = 30f;
		GameObject canvas = Inactive("Canvas");
		canvas.AddComponent<Canvas>().scaleFactor = 2f;
		GameObject logo = Inactive("Logo", canvas.transform);
		logo.SetActive(true);
		logo.AddComponent<MenuLogo>();
		GameObject ticker = Inactive("Ticker");
		ScrollRect text = View(ticker, 1000f, 100f);
		text.horizontalNormalizedPosition = 0f;
		ticker.AddComponent<SlidingText>();
		foreach (GameObject go in new[] { flag, sprite, stickman, canvas, ticker })
			go.SetActive(true);

		// With speed 2, two frames of 0.25 give the sin(1) the stickman asserts expect: 2 x 0.5 =
		// 1.
		Game.deltaTime = 0.25f;
		Frames(2);
		// The shadow keeps the sprite's x and z, sits at height 0.1 and lies flat (90 about x)
		// while keeping the sprite's 30 degree yaw.
		Assert.Equal(new Vector3(3f, 0.1f, 7f), sprite.GetComponent<SpriteShadow>().spriteShadow.position);
		Assert.True(sprite.GetComponent<SpriteShadow>().spriteShadow.rotation == Quaternion.Euler(90f, 30f, 0f));
		float sin = Mathf.Sin(1f);
		Assert.True(Vector3.Distance(new Vector3(sin, 2f * sin, 0f), stickman.transform.localPosition) < 1e-4f);
		Assert.True(stickman.transform.localRotation == Quaternion.Euler(0f, 30f * sin, 0f));
		// With the earlier 2, this makes 60 frames in all for the flag, logo and ticker asserts.
		Frames(58);
		Assert.Equal(10f + Mathf.Cos(8f) + 1f, flag.transform.localEulerAngles.z, 2);
		Assert.True(Vector3.Distance(new Vector3(500f + Mathf.Sin(3f) * 100f, 320f + Mathf.Cos(4f) * 80f, 0f), logo.transform.position) < 0.01f);
		Assert.Equal(Mathf.Sin(2.5f) * 20f, logo.transform.localEulerAngles.z, 2);
		Assert.Equal(0.2f, text.horizontalNormalizedPosition, 3);
		Frames(250);
		// 250 frames later the ticker is back near its start.
		Assert.InRange(text.horizontalNormalizedPosition, 0f, 0.05f);

		// Paused: only the flag, on unscaled time, still waves.
		Time.timeScale = 0f;
		float flagAngle = flag.transform.localEulerAngles.z, textPosition = text.horizontalNormalizedPosition;
		Vector3 logoPosition = logo.transform.position;
		Frames(3);
		Assert.NotEqual(flagAngle, flag.transform.localEulerAngles.z);
		// With timeScale 0 the logo and the ticker stay exactly where they were.
		Assert.Equal(logoPosition, logo.transform.position);
		Assert.Equal(textPosition, text.horizontalNormalizedPosition);
	}

	[Fact]
	public void FingerSwaysUntilItsStorageFlagIsOne()
	{
		GameObject finger = Inactive("Finger");
		finger.AddComponent<RectTransform>();
		finger.AddComponent<Finger>();
		finger.SetActive(true);
		// After 90 frames the sway is at sin(6) x 50 and the scale has reached 1.1.
		Frames(90);
		Assert.Equal(Mathf.Sin(6f) * 50f, ((RectTransform)finger.transform).anchoredPosition.x, 3);
		Assert.Equal(new Vector3(1.1f, 1.1f, 1f), finger.transform.localScale);
		Assert.True(finger.activeSelf);

		SeasonManager.Instance.saveValue(SeasonManager.StorageKey.GameModeFingerShownNew, 1);
		// Once the stored flag is 1, the finger switches itself off on the next frame.
		Frames(1);
		Assert.False(finger.activeSelf);
		// With the flag already set the hint is off before its first Update.
		finger = Inactive("Finger");
		finger.AddComponent<RectTransform>();
		finger.AddComponent<Finger>();
		finger.SetActive(true);
		Frames(1);
		Assert.False(finger.activeSelf);
		// The scale never leaves one, since the hint never swayed.
		Assert.Equal(Vector3.one, finger.transform.localScale);
	}

	[Fact]
	public void ScrollRectControllerScrollsWithTheScrollButtonsOfAnyPlayer()
	{
		GameObject list = Inactive("List");
		ScrollRect view = View(list, 100f, 1000f);
		list.AddComponent<ScrollRectController>().speed = 0.3f;
		list.SetActive(true);
		Frames(1);
		Assert.Equal(0.5f, view.verticalNormalizedPosition, 4);
		// Player 2 holds up: over 30 frames the position rises 0.15, from 0.5 to 0.65.
		ReInput.players.GetPlayer(2).SetButton("UIScrollUp", true);
		Frames(30);
		Assert.Equal(0.65f, view.verticalNormalizedPosition, 3);
		ReInput.players.GetPlayer(0).SetButton("UIScrollDown", true);
		// Up and down held at once by different players cancel, and the position stays at 0.65.
		Frames(30);
		Assert.Equal(0.65f, view.verticalNormalizedPosition, 3);
		ReInput.players.GetPlayer(2).SetButton("UIScrollUp", false);
		Frames(60);
		// Down alone for 60 frames takes it 0.3 lower, from 0.65 to 0.35.
		Assert.Equal(0.35f, view.verticalNormalizedPosition, 3);
	}

	/// <summary>
	/// The press is fixed at (100, 100), so x and y are the pointer's offset from it, the distance
	/// the propagator compares with its thresholds.
	/// </summary>
	static PointerEventData At(float x, float y)
	{
		return new PointerEventData(null) { pressPosition = new Vector2(100f, 100f), position = new Vector2(100f + x, 100f + y) };
	}

	static GameEngineOnDragPropagator Propagator(out DragRecorder first, out DragRecorder second)
	{
		GameObject go = Inactive("Propagator");
		GameEngineOnDragPropagator propagator = go.AddComponent<GameEngineOnDragPropagator>();
		first = Inactive("First").AddComponent<DragRecorder>();
		second = Inactive("Second").AddComponent<DragRecorder>();
		propagator.targets = new Component[] { first, second };
		go.SetActive(true);
		return propagator;
	}

	[Fact]
	public void DragsReachTheTargetsPastTheThresholdWithALateBeginAndEndOnlyAfterBegin()
	{
		DragRecorder first, second;
		GameEngineOnDragPropagator propagator = Propagator(out first, out second);
		propagator.threshold = 10f;
		propagator.OnBeginDrag(At(3f, 4f));
		propagator.OnDrag(At(6f, 0f));
		// (3, 4) and (6, 0) lie 5 and 6 from the press, under the threshold of 10, so nothing
		// reaches the targets yet.
		Assert.Equal("", first.calls);
		// (6, -8) is exactly 10 from the press: a distance equal to the threshold passes and
		// starts the drag late.
		propagator.OnDrag(At(6f, -8f));
		propagator.OnDrag(At(1f, 2f));
		propagator.OnDrag(At(-20f, 0f));
		propagator.OnEndDrag(At(0f, 0f));
		// This second end, after the drag has already ended, adds no second E.
		propagator.OnEndDrag(At(0f, 0f));
		Assert.Equal("BDDE", first.calls);
		// A drag that never passes the threshold sends no end; one begun past it no second begin.
		propagator.OnBeginDrag(At(1f, 0f));
		propagator.OnEndDrag(At(1f, 0f));
		propagator.OnBeginDrag(At(0f, 12f));
		propagator.OnDrag(At(0f, 13f));
		propagator.OnEndDrag(At(0f, 13f));
		Assert.Equal("BDDEBDE", first.calls);
		// Both targets get the same calls in the same order.
		Assert.Equal(first.calls, second.calls);
	}

	[Fact]
	public void AxisThresholdsMeasureTheirOwnAxisOnly()
	{
		DragRecorder first, second;
		GameEngineOnDragPropagator propagator = Propagator(out first, out second);
		propagator.thresholdHorizonal = 10f;
		// With only the horizontal threshold set, 50 vertically counts for nothing and 9 across
		// stays under 10.
		propagator.OnDrag(At(0f, 50f));
		propagator.OnDrag(At(9f, 0f));
		Assert.Equal("", first.calls);
		// -10 across meets the threshold by its size, whatever the sign, and starts a drag with no
		// OnBeginDrag call: B and D, then E on the end.
		propagator.OnDrag(At(-10f, 0f));
		propagator.OnEndDrag(At(-10f, 0f));
		propagator.thresholdHorizonal = 0f;
		// The measured axis swaps: 50 across now counts for nothing, as does 9 down.
		propagator.thresholdVertical = 10f;
		propagator.OnDrag(At(50f, 0f));
		propagator.OnDrag(At(0f, -9f));
		Assert.Equal("BDE", first.calls);
		// -10 down meets the vertical threshold and begins a new drag.
		propagator.OnDrag(At(0f, -10f));
		Assert.Equal("BDEBD", first.calls);
	}

	[Fact]
	public void SnapScrollFillsTeamPagesAndCountsAndNamesPageChanges()
	{
		// Drawing Range(0, 17) with seed 2 and then seeding again predicts how many team nodes the
		// scroll test will create from the same sequence.
		UnityEngine.Random.InitState(2);
		int count = UnityEngine.Random.Range(0, 17);
		UnityEngine.Random.InitState(2);
		GameObject node = new GameObject("TeamNode");
		node.transform.SetParent(Inactive("Prefabs").transform);
		PanelTeamNode prefab = node.AddComponent<PanelTeamNode>();
		prefab.labelTeamName = node.AddComponent<Text>();
		GameObject root = Inactive("ScrollTest");
		GameObject scroll = Inactive("Scroll", root.transform);
		ScrollRect view = View(scroll, 1000f, 100f);
		scrolltest test = root.AddComponent<scrolltest>();
		test.prefabTeamNode = prefab;
		test.scrollViewSnap = scroll.AddComponent<GameEngineSnapScrollView>();
		test.content = view.content;
		test.labelActivePage = root.AddComponent<Text>();
		scroll.SetActive(true);
		root.SetActive(true);

		// Guards the seed: with more than 5 nodes the pages used below exist.
		Assert.True(count > 5);
		Assert.Equal(count, view.content.childCount);
		// The last node's label gives its 1-based position and the total.
		Assert.Equal("Count " + count + "/" + count, view.content.GetChild(count - 1).GetComponent<PanelTeamNode>().labelTeamName.text);
		Assert.Equal(0, test.pageChangeCount);
		test.ScrollToPage(2);
		test.ScrollToPage(2);
		// The second call to page 2 is not counted: the leading 1 is the change count, and page 2
		// is the third node, Count 3.
		Assert.Equal("1: Count 3/" + count, test.labelActivePage.text);
		// Pages sit 1 / (count - 1) apart, so page 2 is at 2 / (count - 1).
		Assert.Equal(2f / (count - 1), view.horizontalNormalizedPosition, 4);
		// 99 lands on the last page; the label changes at once while the view moves over the next
		// frames.
		test.ScrollToPageSlow(99);
		Assert.Equal("2: Count " + count + "/" + count, test.labelActivePage.text);
		Frames(1);
		Assert.InRange(view.horizontalNormalizedPosition, 0.3f, 0.9f);
		Frames(60);
		Assert.Equal(1f, view.horizontalNormalizedPosition, 4);

		Transform oldPage = view.content.GetChild(0);
		test.Fill(0);
		test.scrollViewSnap.RebuildContent();
		test.ScrollToPage(0);
		// A destroyed object compares equal to null under Unity's overloaded ==, so the old page
		// counts as gone.
		Assert.True(oldPage == null && view.content.childCount == 0);
		// Scrolling to page 0 of empty content adds no change.
		Assert.Equal(2, test.pageChangeCount);
		Assert.DoesNotContain("Exception", Log);
	}

	[Fact]
	public void StartUpHelpersCapFramesRemoveEditorObjectsSwitchOffAndPlaceTheHud()
	{
		GameObject limiter = Inactive("FPSLimiter");
		limiter.AddComponent<FPSLimiter>().desiredFPS = 30;
		limiter.SetActive(true);
		// Activation alone sets the cap, and it is 60, not the desiredFPS of 30.
		Assert.Equal(60, Application.targetFrameRate);
		GameObject editorOnly = Inactive("EditorOnly");
		GameObject helper = Inactive("Helper", editorOnly.transform);
		editorOnly.AddComponent<DestroyIfRuntime>();
		editorOnly.SetActive(true);
		// The marked object and its child are both destroyed as soon as it is switched on.
		Assert.True(editorOnly == null && helper == null);
		GameObject panel = Inactive("Panel");
		panel.AddComponent<SetDeactiveOnStart>();
		GameObject hud = Inactive("Hud");
		hud.transform.position = new Vector3(4f, 5f, 6f);
		hud.transform.localScale = new Vector3(2f, 2f, 2f);
		hud.AddComponent<SetHudScaleOnStart>();
		panel.SetActive(true);
		hud.SetActive(true);
		// The panel stays on until the next frame runs, then goes off.
		Assert.True(panel.activeSelf);
		Frames(1);
		Assert.False(panel.activeSelf);
		// The hud is moved to the origin and its scale reset to one.
		Assert.Equal(Vector3.zero, hud.transform.position);
		Assert.Equal(Vector3.one, hud.transform.localScale);
	}

	[Fact]
	public void GameEngineReportsEachScreenChangeOnceAndEveryLocationAssignment()
	{
		int changes = 0;
		var locations = new List<string>();
		// The chained assignment stores the handler in the field Dispose removes it by.
		GameEngine.screenPropertiesChanged += screenChanged = () => changes++;
		GameEngine.locationChangedEvent += locationChanged = locations.Add;
		GameEngine engine = GameEngineSingleton<GameEngine>.Instance;
		Frames(12);
		// Twelve frames with an unchanged screen raise no event.
		Assert.Equal(0, changes);
		Screen.width = 1920;
		Screen.height = 1080;
		// Width and height changed together are reported as one change.
		Frames(7);
		Assert.Equal(1, changes);
		Screen.orientation = ScreenOrientation.Portrait;
		Frames(30);
		Assert.Equal(2, changes);
		Screen.height = 1000;
		Frames(7);
		Assert.Equal(3, changes);

		engine.location = "Menu";
		engine.location = "Menu";
		// Assigning the same location twice raises the event twice.
		Assert.Equal(new[] { "Menu", "Menu" }, locations);
		Assert.Equal("Menu", engine.location);
	}

	[Fact]
	public void BuildWithNoActiveConfigurationLogsTheErrorAndHasNone()
	{
		GameEngineBuildSettings.getPrefab().activeConfigurationName = "iOS";
		// A configuration name that matches no configuration gives null and logs an error naming
		// it.
		Assert.Null(GameEngine.buildConfiguration);
		Assert.Contains("No configuration active or missing. Built with: 'iOS'", Log);
	}
}
