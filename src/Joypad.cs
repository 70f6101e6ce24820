/*
 * Tracks per-player button and stick state for five input slots and draws the on-screen stick and
 * buttons for the first slot. Joypad owns an array of JoypadData, creates the slots in Awake,
 * advances the active ones once per Update, and forwards its properties and queries to the slot
 * chosen by currentJoypad. Each JoypadData reads controller axes and buttons for its player index,
 * and reads touch input only when it holds the visuals link. It keeps each button as a small
 * counter: 0 when idle, 1 on the press update, rising while held, and negative for a few updates
 * after release.
 */
using UnityEngine;
using Rewired;

public class Joypad : MonoBehaviour {

	/// <summary>
	/// Button counter values: a press sets PUSH_START and each later update counts up while held; a
	/// release sets PUSH_END and later updates count down to -4 before dropping back to 0.
	/// </summary>
	public const int PUSH_START = 1;
	public const int PUSH_END = -1;

	public Canvas canvas;
	public GameObject joyBack;
	public GameObject joyFront;
	public GameObject button1go;
	public GameObject button2go;

	public bool showControls;
	public bool ignoreInput;

	/// <summary>
	/// Index into data used by the forwarding properties, Reset, and the single-joypad queries.
	/// </summary>
	public int currentJoypad;

	/// <summary>
	/// Slots 0 to 3 use player indices 0 to 3; Awake gives slot 4 index -1, so its update only ages
	/// its button counters and reads no input.
	/// </summary>
	public JoypadData[] data = new JoypadData[5];

	public int button1 { get { return data[currentJoypad].button1; } set { data[currentJoypad].button1 = value; } }
	public int button2 { get { return data[currentJoypad].button2; } set { data[currentJoypad].button2 = value; } }

	public Vector2 joy { get { return data[currentJoypad].joy; } set { data[currentJoypad].joy = value; } }

	public float buttonPressTime { get { return data[currentJoypad].buttonPressTime; } set { data[currentJoypad].buttonPressTime = value; } }

	public int lastButtonPushed { get { return data[currentJoypad].lastButtonPushed; } }

	public float lastButtonPressTime { get { return data [currentJoypad].lastButtonPressTime; } }

	public float timeSinceLastButtonPushed { get { return data[currentJoypad].timeSinceLastButtonPushed; } }

	/// <summary>
	/// On-screen controls stay hidden in demo and playback modes; otherwise the stored ShowControls
	/// flag decides, with touch availability passed as the fallback argument. Call it again
	/// whenever those modes change, as MenuRecord does on open and close.
	/// </summary>
	public void UpdateControls()
	{
		if (GameEngineSingleton<PlayerProfile>.Instance.demo || Game.playbackModeActive)
			showControls = false;
		else
			showControls = GameEngineSingleton<GameEngineStorage>.Instance.plist.getBool("ShowControls", GameEngineSingleton<GameEngineInput>.Instance.hasTouch);
	}

	void Awake()
	{
		var player = GameEngineSingleton<PlayerProfile>.Instance;

		for (int i = 0; i < 5; ++i)
		{
			data[i] = new JoypadData();
			data[i].indexPlayer = i;
			data[i].Reset();
		}
		// Only slot 0 gets the visuals link, so only slot 0 handles touch, shows or hides the
		// controls, and moves the stick knob.
		data [0].joypadVisuals = this;

		data[4].indexPlayer = -1;

		// The slots were already reset in the loop, so this mainly clears ignoreInput.
		Reset();

		UpdateControls();
	}

	/// <summary>
	/// Slot 0 always updates, slots 1 to players-1 only when that many players exist, and slot 4
	/// always; counters of unused player slots stay frozen.
	/// </summary>
	void Update () 
	{
		data[0].UpdateData();
		for (int i = 1; i < GameEngineSingleton<PlayerProfile>.Instance.players; ++i)
		{
			data[i].UpdateData();
		}
		data[4].UpdateData();
	}

	/// <summary>
	/// Clears only the current slot's state and re-enables input; the other slots keep their
	/// counters.
	/// </summary>
	public void Reset()
	{
		data[currentJoypad].Reset();
		ignoreInput = false;
	}

	/// <summary>
	/// Button 1 or 2 clears that counter and 0 clears both; with allJoypads it clears slots 0 to
	/// players-1, not slot 4.
	/// </summary>
	public void ButtonReset(int button, bool allJoypads = false)
	{
		if (!allJoypads)
		{
			data[currentJoypad].ButtonReset(button);
		}
		else
		{
			for (int i = 0; i < GameEngineSingleton<PlayerProfile>.Instance.players; ++i)
				data[i].ButtonReset(button);
		}
			
	}

	/// <summary>
	/// With anyJoypad, returns true for the first of slots 0 to players-1 holding the button,
	/// skipping players not on onlyTeam unless onlyTeam is NotSet.
	/// </summary>
	public bool ButtonPush(int button, bool anyJoypad = false, Game.Team onlyTeam = Game.Team.NotSet)
	{
		var player = GameEngineSingleton<PlayerProfile>.Instance;

		if (!anyJoypad)
		{
			return data[currentJoypad].ButtonPush(button);
		}
		else
		{			
			for (int i = 0; i < player.players; ++i)
			{
				if (onlyTeam == Game.Team.NotSet || player.playersTeam[i] == onlyTeam)
				{
					if (data[i].ButtonPush(button))
						return true;
				}
			}

			return false;
		}
	}

	public bool ButtonPushAfterStart(int button)
	{
		return data[currentJoypad].ButtonPushAfterStart(button);
	}

	public bool ButtonPushStart(int button)
	{
		return data[currentJoypad].ButtonPushStart(button);
	}

	public bool ButtonPushEnd(int button)
	{
		return data[currentJoypad].ButtonPushEnd(button);
	}
}

/// <summary>
/// Input state for one player slot; Joypad calls UpdateData once per frame, and callers read the
/// counters through the query methods in between.
/// </summary>
public class JoypadData
{
	public int button1;
	public int button2;
	public Vector2 joy;
	public float buttonPressTime;
	public int indexPlayer;
	/// <summary>
	/// Set by a controller press and cleared by a touch press, and shared by both buttons, so
	/// releasing a controller button ends only a push that the controller started.
	/// </summary>
	bool pushStartWithJoypad = false;
	/// <summary>
	/// Stays true while the stick is off centre, so the update after the stick is released still
	/// runs once and writes a zero stick; otherwise joy is left to touch input.
	/// </summary>
	bool runWithJoypad = false;

	public Joypad joypadVisuals = null;

	public int lastButtonPushed;
	public float lastButtonPressTime;
	/// <summary>
	/// Grows by deltaTime every update and is zeroed when a button reaches PUSH_END.
	/// </summary>
	public float timeSinceLastButtonPushed;

	public void Reset()
	{
		button1 = button2 = 0;
		joy.Set(0, 0);
		buttonPressTime = 0;
		lastButtonPushed = 0;
		lastButtonPressTime = 0;
		timeSinceLastButtonPushed = 0;
	}

	/// <summary>
	/// Order matters: last update's counters are aged first, then touch and controller input may
	/// set PUSH_START or PUSH_END, so callers see a new press as exactly 1 and a release as -1
	/// until the next UpdateData.
	/// </summary>
	public void UpdateData()
	{
		var input = GameEngineSingleton<GameEngineInput>.Instance;

		// apply visuals
		if (joypadVisuals != null)
		{
			joypadVisuals.joyBack.SetActive(joypadVisuals.showControls);
			joypadVisuals.button1go.SetActive(joypadVisuals.showControls);
			joypadVisuals.button2go.SetActive(joypadVisuals.showControls);

			// While ignoreInput is set, slot 0 returns before ageing its counters, so its button
			// states freeze rather than reset.
			if (joypadVisuals.ignoreInput) {
				return;
			}
		}

		var player = GameEngineSingleton<PlayerProfile>.Instance;

		// A released button steps from -1 to -2, -3 and -4 over successive updates and then
		// returns to 0, so ButtonPushEnd stays true for four updates.
		if (button1 <= -1)
			ButtonResetInternal(1);
		if (button2 <= -1)
			ButtonResetInternal(2);
		// Held buttons count up each update; buttonPressTime gets deltaTime once per held button,
		// so holding both adds it twice.
		if (button1 >= 1)
		{
			button1++;
			buttonPressTime += Game.deltaTime;
		}
		if (button2 >= 1)
		{
			button2++;
			buttonPressTime += Game.deltaTime;
		}

		// Slot 4 stops here, with no input read.
		if (indexPlayer == -1)
			return;

		// joypad visuals are only for player zero
		if (joypadVisuals != null)
		{
			bool useMouse = false;
			bool useTouch = false;
			useTouch = true;

			if (useMouse)
			{
			if (input.GetMouseButtonDown(0) || input.GetMouseButtonUp(0) || input.GetMouseButton(0))
				{
					TouchPhase touchPhase = TouchPhase.Moved;
					if (input.GetMouseButtonDown(0))
						touchPhase = TouchPhase.Began;
					if (input.GetMouseButtonUp(0))
						touchPhase = TouchPhase.Ended;

					HandleTouchInput(input.mousePosition, touchPhase);
				}
			}
			if (useTouch)
			{
				// touches
				foreach (Touch touch in input.touches)
				{
					HandleTouchInput(touch.position, touch.phase);
				}
			}
		}
		// controller
		if (Mathf.Abs(input.GetAxis("Move Horizontal", indexPlayer)) > 0.01f || 
			Mathf.Abs(input.GetAxis("Move Vertical", indexPlayer)) > 0.01f || 
			runWithJoypad)
		{
			// Any axis above 0.01 enters this block and overwrites a touch-set stick; axes under
			// 0.2 are then snapped to zero.
			joy.x = input.GetAxis("Move Horizontal", indexPlayer);
			joy.y = input.GetAxis("Move Vertical", indexPlayer);
			if (Mathf.Abs(joy.x) < 0.2)
				joy.x = 0;
			if (Mathf.Abs(joy.y) < 0.2)
				joy.y = 0;

			runWithJoypad = !(joy.x == 0 && joy.y == 0);

			// joy front
			if (joypadVisuals != null)
			{
				RectTransform rt = joypadVisuals.joyBack.GetComponent<RectTransform>();
				// r is the back's radius in screen pixels, and dividing by scaleFactor again
				// returns to canvas units, so the knob travels up to 90% of the radius. For
				// example, width 200 and joy.x 1 put the knob 90 units right.
				float r = rt.rect.width * 0.5f * joypadVisuals.canvas.scaleFactor;
				joypadVisuals.joyFront.GetComponent<RectTransform>().localPosition = new Vector3(joy.x*r*0.9f / joypadVisuals.canvas.scaleFactor, joy.y*r*0.9f / joypadVisuals.canvas.scaleFactor, 0);
			}
		}
		
		bool bControllerButton1Pressed = input.GetButton("Pass", indexPlayer);
		bool bControllerButton1Down = input.GetButtonDown("Pass", indexPlayer);

		// if the push was started with the joypad and the button
		// is no longer pressed, end the push
		if (!bControllerButton1Pressed && button1 > 0 && pushStartWithJoypad)
		{
			button1 = Joypad.PUSH_END;
		}
		else
		// new push
		if (bControllerButton1Down && button1 == 0) 
		{
			// A new press is accepted only from idle 0, so a press during the four release updates
			// is lost.
			button1 = Joypad.PUSH_START;
			pushStartWithJoypad = true;
		}
		
		bool bControllerButton2Pressed = input.GetButton("Shoot", indexPlayer);
		bool bControllerButton2Down = input.GetButtonDown("Shoot", indexPlayer);

		// if the push was started with the joypad and the button
		// is no longer pressed, end the push
		if (!bControllerButton2Pressed && button2 > 0 && pushStartWithJoypad)
		{
			button2 = Joypad.PUSH_END;
		}
		else
		// new push
		if (bControllerButton2Down && button2 == 0) 
		{
			button2 = Joypad.PUSH_START;
			pushStartWithJoypad = true;
		}

		if (button1 == Joypad.PUSH_START || button2 == Joypad.PUSH_START)
		{
			// This runs after the increments above, so a press restarts the hold timer and it
			// counts from the next update.
			buttonPressTime = 0;
		}

		timeSinceLastButtonPushed += Game.deltaTime;
		
		// Button 1 wins if both buttons end in the same update; the recorded hold time is the
		// shared timer covering both buttons.
		if (button1 == Joypad.PUSH_END) {
			lastButtonPushed = 1;
			lastButtonPressTime = buttonPressTime;
			timeSinceLastButtonPushed = 0;
		}
		else if (button2 == Joypad.PUSH_END) {
			lastButtonPushed = 2;
			lastButtonPressTime = buttonPressTime;
			timeSinceLastButtonPushed = 0;
		}
	}

	/// <summary>
	/// The screen is split in pixel space with the origin at the bottom-left. The right 40% strip,
	/// from the bottom up to the top edge of button 1, is button 1, and the same-height band above
	/// it is button 2; anything else goes to the stick. In button zones, Began starts a push and
	/// Ended ends it; other phases change nothing.
	/// </summary>
	void HandleTouchInput(Vector2 touchPos, TouchPhase touchPhase)
	{
		RectTransform button1rt = joypadVisuals.button1go.GetComponent<RectTransform>();
		float width = Screen.width * 0.4f;
		float height = button1rt.position.y + button1rt.rect.height * 0.5f * joypadVisuals.canvas.scaleFactor;
		Rect rect = new Rect(Screen.width - width, 0, width, height);
		if (rect.Contains(touchPos))
		{
			if (touchPhase == TouchPhase.Began) {
				button1 = Joypad.PUSH_START;
				pushStartWithJoypad = false;
			}
			else if (touchPhase == TouchPhase.Ended)
				button1 = Joypad.PUSH_END;
		}
		else
		{
			Rect rect2 = new Rect(Screen.width - width, height, width, height);
			if (rect2.Contains(touchPos))
			{
				if (touchPhase == TouchPhase.Began) {
					button2 = Joypad.PUSH_START;
					pushStartWithJoypad = false;
				}
				else if (touchPhase == TouchPhase.Ended)
					button2 = Joypad.PUSH_END;
			}
			else
			{
				// Stick zone is the lower-left 60% by 60% of the screen, in screen pixels with the
				// origin at the bottom; a touch that ends outside it centres the stick as well.
				Rect rect3 = new Rect(0, 0, Screen.width * 0.6f, Screen.height * 0.6f);
				if (rect3.Contains(touchPos) || touchPhase == TouchPhase.Ended)
				{
					RectTransform rt = joypadVisuals.joyBack.GetComponent<RectTransform>();
					float r = rt.rect.width * 0.5f * joypadVisuals.canvas.scaleFactor;
					if (touchPhase == TouchPhase.Ended)
					{
						joy.Set(0, 0);
					}
					else
					{
						Vector3 worldPos = rt.TransformPoint(0,0,0);
						// Offset from the stick back's pivot, in screen pixels.
						joy = touchPos - new Vector2(worldPos.x, worldPos.y);
						
						float m = joy.magnitude;
						// Under 10 scaled pixels is a dead zone; inside radius r the offset scales
						// linearly, and beyond r it is normalised. With r 100, (50,0) becomes
						// (0.5,0) and (300,400) becomes (0.6,0.8).
						if (m < 10*joypadVisuals.canvas.scaleFactor)
							joy.Set(0, 0);
						else if (m < r)
							joy.Set(joy.x / r, joy.y / r);
						else
							joy.Set(joy.x / m, joy.y / m);
					}

					// joy front
					joypadVisuals.joyFront.GetComponent<RectTransform>().localPosition = new Vector3(joy.x*r*0.9f / joypadVisuals.canvas.scaleFactor, joy.y*r*0.9f / joypadVisuals.canvas.scaleFactor, 0);
				}
			}

		}
		
	}

	/// <summary>
	/// Called only for negative counters: -1 becomes -2 and so on, and -4 becomes 0.
	/// </summary>
	void ButtonResetInternal(int button)
	{
		if (button == 1)
			button1 = button1 < -3 ? (0) : (button1 - 1);
		if (button == 2)
			button2 = button2 < -3 ? (0) : (button2 - 1);
	}
	
	/// <summary>
	/// Button 0 clears both counters; any reset also wipes the last-push record.
	/// </summary>
	public void ButtonReset(int button)
	{
		if (button == 1 || button == 0)
			button1 = 0;
		if (button == 2 || button == 0)
			button2 = 0;

		lastButtonPushed = 0;
		lastButtonPressTime = 0;
		timeSinceLastButtonPushed = 0;
	}

	/// <summary>
	/// Any button value other than 1 or 2 asks about either button; the result is true for the
	/// press update and every held update.
	/// </summary>
	public bool ButtonPush(int button)
	{
		if (button == 1)
			return button1 >= 1;
		else if (button == 2)
			return button2 >= 1;
		else
			return button1 >= 1 || button2 >= 1;
	}
	
	/// <summary>
	/// Excludes the press update itself, so it is true from the second held update on.
	/// </summary>
	public bool ButtonPushAfterStart(int button)
	{
		if (button == 1)
			return button1 > 1;
		else if (button == 2)
			return button2 > 1;
		else
			return button1 > 1 || button2 > 1;		
	}
	
	public bool ButtonPushStart(int button)
	{
		if (button == 1)
			return button1 == Joypad.PUSH_START;
		else if (button == 2)
			return button2 == Joypad.PUSH_START;
		else
			return button1 == Joypad.PUSH_START || button2 == Joypad.PUSH_START;		
	}
	
	/// <summary>
	/// True for all four release updates, -1 to -4.
	/// </summary>
	public bool ButtonPushEnd(int button)
	{
		if (button == 1)
			return button1 <= -1;
		else if (button == 2)
			return button2 <= -1;
		else
			return button1 <= -1 || button2 <= -1;		
	}
}
