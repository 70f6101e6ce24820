/*
 * Simulates and displays one footballer. Each physics tick it advances the timers, clamps
 * positions, moves the body toward runTo or through the current action, turns it, picks animator
 * states, and places the shadow and control markers. Actions start through the public do* methods.
 * These clear every other action counter via resetStats, then set one counter and an animator
 * state. Anim then runs the first non-zero counter in a fixed priority order and returns to
 * doStand or doStandUp when the move ends. pos3d is the simulated position that Position copies to
 * the transform, except in ragdoll, when the pelvis drives it, and while colliding, when the
 * rigidbody does.
 */
using System;
using UnityEngine;

public class Stick : MonoBehaviour
{
	/// <summary>
	/// Each member name is passed through ToString as an animator trigger or state name, so
	/// renaming a member needs the same change in the animator controller.
	/// </summary>
	public enum AnimationState
	{
		Unknown     = -1, //!< none of the defined states
		Stand       = 0,  //!< standing
		Run         = 1,  //!< running
		Walk        = 2,  //!< walking
		Kick        = 3,  //!< kicking (prepare and kick)
		Header      = 4,  //!< heading
		ThrowIn     = 5,  //!< throw-in (prepare and release)
		StandUp     = 6,  //!< after ragdoll going to Stand state
		Tackle      = 7,  //!< tackling
		Stumble     = 8,  //!< stumbling
		BodyBlock   = 9,  //!< (dive for a) bodyblock
		Slide       = 10, //!< sliding
		ChearJump   = 11, //!< jumping for joy
		Dance       = 12, //!< some dance move
	}

	[Header("Assembling")]
	public GameEngineAnimatedCharacter animatedCharacterPlayer;
	public GameEngineAnimatedCharacter animatedCharacterGoalie;
	public GameEngineAnimatedCharacter animatedCharacterPlayerGirl;
	public GameEngineAnimatedCharacter animatedCharacterGoalieGirl;
	public Transform visualParts;
	public Transform shadow1;
	public Transform shadow2;
	public Transform control;
	public Transform arrow;
	public Transform bodyCollider;
	protected SpriteRenderer spriteRendererArrow;
	protected SpriteRenderer spriteRendererControl;
	protected Animator animator;

	[Header("Configuration")]
	public int KI = 0;
	public Game.Team team;
	[HideInInspector]
	public bool playbackAnimatorWasEnabled;


	Game.Role _role;
	public Game.Role role
	{
		// Chooses one of four rigs from the role and the team's isWoman flag, destroys the other
		// three at once, and then colors the kept rig. Team1 reads selectedTeam1 and
		// teamColors[0]; any other team value reads the second entries.
		set {
			animator.enabled = false;
			TeamDefinition team = null;
			int colorIndex = 0;
			PlayerProfile playerProfile = PlayerProfile.Instance;
			if (this.team == Game.Team.Team1) {
				team = playerProfile.selectedTeam1;
				colorIndex = playerProfile.teamColors[0];
			}
			else {
				team = playerProfile.selectedTeam2;
				colorIndex = playerProfile.teamColors[1];
			}
			if (value == Game.Role.Goal) {
				if (team.isWoman) {
					animatedCharacter = animatedCharacterGoalieGirl;
					DestroyImmediate(animatedCharacterPlayer.gameObject);
					DestroyImmediate(animatedCharacterPlayerGirl.gameObject);
					DestroyImmediate(animatedCharacterGoalie.gameObject);
				}
				else {
					animatedCharacter = animatedCharacterGoalie;
					DestroyImmediate(animatedCharacterPlayer.gameObject);
					DestroyImmediate(animatedCharacterPlayerGirl.gameObject);
					DestroyImmediate(animatedCharacterGoalieGirl.gameObject);
				}
			}
			else {
				if (team.isWoman) {
					animatedCharacter = animatedCharacterPlayerGirl;
					DestroyImmediate(animatedCharacterPlayer.gameObject);
					DestroyImmediate(animatedCharacterGoalieGirl.gameObject);
					DestroyImmediate(animatedCharacterGoalie.gameObject);
				}
				else {
					animatedCharacter = animatedCharacterPlayer;
					DestroyImmediate(animatedCharacterGoalieGirl.gameObject);
					DestroyImmediate(animatedCharacterPlayerGirl.gameObject);
					DestroyImmediate(animatedCharacterGoalie.gameObject);
				}
			}
			// The animator stays disabled while its avatar is swapped, then is re-enabled and
			// rebound so it drives the bones of the kept rig.
			animator.avatar = animatedCharacter.avatar;
			animator.enabled = true;
			animator.Rebind();
			this.isWoman = team.isWoman;
			// _role is stored before SetColor, so the getter used in that call already reports the
			// new role.
			_role = value;
			Color color = Color.black;
			Color pants=color, shirt=color, socks=color;
			// Color index 0 takes kit 1 and index 1 takes kit 2, while 2 and 3 ask the team for
			// computed alternatives. Any other index leaves pants, shirt and socks black.
			if (colorIndex == 0) {
				pants = team.colPants1;
				shirt = team.colShirt1;
				socks = team.colSocks1;
			}
			else if (colorIndex == 1) {
				pants = team.colPants2;
				shirt = team.colShirt2;
				socks = team.colSocks2;
			}
			else if (colorIndex == 2) {
				team.CalcAlternativeColor1(ref pants, ref shirt, ref socks);
			}
			else if (colorIndex == 3) {
				team.CalcAlternativeColor2(ref pants, ref shirt, ref socks);
			}
			ChangeCharacterColor.SetColor(this.animatedCharacter, pants, shirt, socks, this.role == Game.Role.Goal);
		}
		get
		{
			return _role;
		}
	}
	public bool isWoman = false;

	[HideInInspector]
	public GameEngineAnimatedCharacter animatedCharacter;

	public float        speed = 1;
	public bool         active = false;
	public bool         dontRun = false;
	public bool         dontMove = false;
	public bool         dontWalk = false;
	public bool         rotationFixed = false;
	public bool         holdingBall = false;

	public Vector3      basePos;
	public Vector3      pos3d;
	public Vector3      runTo;
	public Vector2      runDir;
	public Vector3      posShadow;

	public float        rot3d=0;
	public float        rot3dnow=0;
	public float        rot3dspeed=0;
	public float        curSpeed=0;
	public float        interceptCnt;

	/// <summary>
	/// When non-zero, this slows the running pace to 0.1 unless dontWalk is set, and LookAt keeps
	/// facing the ball instead of runTo.
	/// </summary>
	public float        defend=0;
	/// <summary>
	/// Action counters. Zero means inactive, and Anim handles only the first non-zero one in its
	/// priority order. Several use 1 for the first tick and a higher value for later phases.
	/// </summary>
	public int          run=0;
	public int          faint=0;
	public int          standup=0;
	public int          chearJump=0;
	public int          dance=0;

	/// <summary>
	/// While non-zero and no action runs, the stick stays put until timer * 100 exceeds it; for
	/// example, 50 ends once timer passes 0.5.
	/// </summary>
	public int          waitMs = 0;
	public int          trip=0;
	public int          goaljump=0;
	public int          pass=0;
	public int          kick=0;
	public int          throwin=0;
	public int          slide=0;
	public int          receive=0;
	public int          jump=0;
	public int          chear=0;
	/// <summary>
	/// Accumulates Game.deltaTime and is cleared by resetStats, so every action measures its
	/// durations from its own start. timerEvalRun and life are never cleared here.
	/// </summary>
	public float        timer = 0;
	public float        timerEvalRun = 0;
	public float        life;

	Ball                ball;
	Game                game;
	ParticleSystem      grasParticleRun;
	string              gizmo = "";

	public Vector3      basePosOrg;
	public float        goaljumpHeight;

	Vector3             scaleArrow;

	[Header("Audio Clips")]
	public AudioClip audioClipGrunt1;
	public AudioClip audioClipGrunt2;
	public AudioClip audioClipGrunt3;
	public AudioClip audioClipPain;

	public AudioClip audioClipGrunt1girl;
	public AudioClip audioClipGrunt2girl;
	public AudioClip audioClipGrunt3girl;
	public AudioClip audioClipPaingirl;
	Joypad joypad;

	/// <summary>
	/// Number of collisions currently open. It rises in OnCollisionEnter, falls in OnCollisionExit,
	/// and switches Position to rigidbody-driven movement while non-zero.
	/// </summary>
	int             colliding = 0;

	public AnimationState animationState = AnimationState.Unknown;


	void Awake()
	{
		// Defaults to the outfield rig until the role setter chooses the final one.
		animatedCharacter = animatedCharacterPlayer;

		animator = GetComponent<Animator>();
		animationState = AnimationState.Unknown;


		spriteRendererArrow = arrow.GetComponent<SpriteRenderer>();
		spriteRendererControl = control.GetComponent<SpriteRenderer>();

		// Ball and Game are found by scene object name, so both objects must exist with exactly
		// these names.
		ball = GameObject.Find("Ball").GetComponent<Ball>();
		game = GameObject.Find("Game").GetComponent<Game>();

		grasParticleRun = visualParts.FindChild("GrasParticleRun").GetComponent<ParticleSystem>();

		// The body collider starts inactive, which also makes the rigidbody kinematic.
		SetBodyColliderActive(false);
	}


	void Start()
	{
		// basePos is copied in Start, so whatever value it holds by then becomes basePosOrg.
		basePosOrg = basePos;
		scaleArrow = arrow.transform.localScale;

		joypad = game.joypad;
	}

	public bool isPhysics()
	{
		// A non-zero faint means the ragdoll phase is running, so stand and stand-up requests are
		// refused or the move is not re-aimed.
		return faint != 0;
	}

	public bool IsConcentrated()
	{
		return game.isGameRunning;
	}


	public void FixedUpdate()
	{
		// Timers advance even in playback mode, but no movement or drawing runs there.
		timer += Game.deltaTime;
		timerEvalRun += Game.deltaTime;
		life += Game.deltaTime;

		if (!Game.playbackModeActive)
		{
			Player();
			Position();
			Rotations();
			Anim();	
			LookAt ();
			DrawShadowsArrows ();
		}
	}

	public void Player()
	{
		// x is clamped to ±53 for everyone, and a goalkeeper's target is further limited to
		// ±44.325. z is clamped to ±31 only while game.start is non-zero and game.end is zero.
		pos3d.x = Mathf.Clamp (pos3d.x, -53.0f, 53f);
		runTo.x = Mathf.Clamp (runTo.x, -53.0f, 53f);

		if (role == Game.Role.Goal) {
			runTo.x = Mathf.Clamp (runTo.x, -44.325f, 44.325f);
		}

		if (game.start != 0 && game.end == 0)
		{
			pos3d.z = Mathf.Clamp(pos3d.z, -31.0f, 31f);
			runTo.z = Mathf.Clamp(runTo.z, -31.0f, 31f);
		}
	}

	public void Position()
	{
		// In ragdoll the pelvis leads and pos3d follows it; otherwise pos3d leads the transform.
		if (!animatedCharacter.isRagdoll)
		{
			if (colliding == 0)
			{
				transform.position = pos3d;
			}
			else
			{
				// While colliding, only the height comes from pos3d. x and z are read back from
				// the rigidbody, which is pushed along runDir at 10 units so physics resolves the
				// contact.
				transform.position = new Vector3(transform.position.x, pos3d.y, transform.position.z);
				pos3d = new Vector3(GetComponent<Rigidbody>().position.x, pos3d.y, GetComponent<Rigidbody>().position.z);
				GetComponent<Rigidbody>().velocity = new Vector3(runDir.x * 10f, 0f, runDir.y * 10f);
				if (game.HasCtrl(KI, true))
				{
					// A controlled stick with a centered stick input gets runTo set to where the
					// rigidbody left it, so it does not keep pushing toward the old target.
					if (joypad.joy.x == 0f && joypad.joy.y == 0f)
					{
						runTo = pos3d;
					}
				}
			}
		}
		else
		{
			pos3d = animatedCharacter.bodyPelvis.position;
		}
	}

	public void Rotations()
	{
		// These loops unwrap rot3dnow to within 180° of rot3d so the turn takes the short way. For
		// example, with rot3d 10 and rot3dnow 350, rot3dnow becomes -10, and a rot3dspeed of 10
		// then moves it to 0.
		while (Mathf.Abs(rot3dnow - rot3d) > 180f && rot3dnow > 0)
		{
			rot3dnow -= 360;
		}
		while (Mathf.Abs(rot3dnow - rot3d) > 180f && rot3dnow < 0)
		{
			rot3dnow += 360;
		}
		// Steps by rot3dspeed until the remaining gap is smaller than one step, then snaps to
		// rot3d exactly.
		if (Mathf.Abs(rot3dnow - rot3d) >= rot3dspeed)
		{
			rot3dnow += rot3dnow >= rot3d ? -rot3dspeed : rot3dspeed;
		}
		else
		{
			rot3dnow = rot3d;
		}

		if (!animatedCharacter.isRagdoll)
		{
			// The 90° offset maps rot3d onto the rig's facing; doStandUp subtracts it again when
			// reading the rig back.
			animatedCharacter.transform.rotation = Quaternion.Euler(0.0f, rot3dnow + 90f, 0.0f);
		}
	}

	public void LookAt()
	{
		// Flattens runTo before it is used as a look target.
		runTo.y = 0;

		// These actions drive their own facing, so the target heading stays unchanged.
		if (isPhysics() || standup != 0 || chearJump != 0 ||trip != 0 || slide != 0)
		{
			return;
		}
		Vector3 lookAt = ball.transform.position;
		// Goal dives face the field center, and dances face a point at z -100. Running and
		// throw-ins face runTo unless defending. Everything else faces the ball.
		if (goaljump != 0)
		{
			lookAt.Set(0f, 0f, 0f);
		}
		else if (dance != 0)
		{
			lookAt.Set(0f, 0f, -100f);
		}
		else if (run != 0 || throwin != 0 || isPhysics())
		{
			if (defend == 0f)
			{
				lookAt.Set(runTo.x, 0.0f, runTo.z);
			}
		}
		SetRot3d(lookAt);
	}

	public void SetRot3d(Vector3 lookAt)
	{
		if (rotationFixed)
			return;
		// Converts the ground-plane direction to degrees, negated for Unity's clockwise yaw. A
		// target along +x gives 0, and one along +z gives -90.
		rot3d = -360f / 2f / Mathf.PI * Mathf.Atan2(lookAt.z - pos3d.z, lookAt.x - pos3d.x);
	}

	public void DrawShadowsArrows()
	{
		posShadow = pos3d;
		// The shadow and markers sit just above the ground under pos3d, whatever the body's
		// height.
		posShadow.y = 0.01f;

		visualParts.position = posShadow;

		PlayerProfile playerProfile = PlayerProfile.Instance;
		bool hasCtrl = game.HasCtrl(KI, true);
		// The control marker appears only outside demo and auto-run, with no match end or goal
		// running, and only on the controlled stick or the pass target. The arrow additionally
		// requires control.
		spriteRendererControl.enabled = !playerProfile.demo && !playerProfile.autoRun && game.endMatch == 0 && game.goal == 0 && (hasCtrl || (KI == game.passTarget));
		spriteRendererArrow.enabled = (spriteRendererControl.enabled && hasCtrl);
		// With more than one player, the controlled stick takes its joypad's color (red, blue,
		// green or yellow for index 0 to 3). Otherwise both markers are white.
		if ((playerProfile.players > 1) && hasCtrl)
		{
			if (joypad.currentJoypad == 0)
			{
				spriteRendererControl.color = spriteRendererArrow.color = Color.red;
			}
			if (joypad.currentJoypad == 1)
			{
				spriteRendererControl.color = spriteRendererArrow.color = Color.blue;
			}
			if (joypad.currentJoypad == 2)
			{
				spriteRendererControl.color = spriteRendererArrow.color = Color.green;
			}
			if (joypad.currentJoypad == 3)
			{
				spriteRendererControl.color = spriteRendererArrow.color = Color.yellow;
			}
		}
		else
		{
			spriteRendererControl.color = spriteRendererArrow.color = Color.white;
		}

		// During kickoff the arrow is hidden, and in single-player the pass target's marker is
		// hidden too.
		if (game.kickoff != 0)
		{
			if (KI == game.passTarget && playerProfile.players == 1)
			{
				spriteRendererControl.enabled = false;
			}
			spriteRendererArrow.enabled = false;
		}

		if (spriteRendererControl.enabled)
		{
			if (KI == game.passTarget)
			{
				// The pass target pulses between alpha 0 and 0.8 using life.
				spriteRendererControl.color = new Color(
					spriteRendererControl.color.r,
					spriteRendererControl.color.g,
					spriteRendererControl.color.b,
					0.4f + Mathf.Sin(life * 20f) * 0.4f
				);
			}
			else
			{
				spriteRendererControl.color = new Color(
					spriteRendererControl.color.r,
					spriteRendererControl.color.g,
					spriteRendererControl.color.b,
					0.4f
				);
			}
		}

		float angle;
		float move;

		if (spriteRendererArrow.enabled)
		{
			// Without stick input, the arrow points 0° or 180° depending on game.side and the
			// team.
			angle = (((game.side == -1 && team == Game.Team.Team1) || (game.side == 1 && team == Game.Team.Team2)) ? 0 : 180);
			if (joypad.joy.x != 0f || joypad.joy.y != 0f)
			{
				// For example, joy (1, 0) gives 90 - 90 = 0, and joy (0, 1) gives -90.
				angle = 360f / 2f / Mathf.PI * Mathf.Atan2(joypad.joy.x, joypad.joy.y) - 90f;
			}

			move = 0f;
			if (joypad.ButtonPush(0, false, Game.Team.NotSet))
			{
				// Holding button 0 stretches the arrow by six times the press time, capped at 4; a
				// 0.5 press gives 3.
				move = Mathf.Min(4f, joypad.buttonPressTime * 6f);
			}
			
			arrow.rotation = Quaternion.Euler(90.0f, angle, 0.0f);
			// The length grows by move and the width shrinks by move. The x scale also narrows by
			// up to 2.5 as the angle turns away from the axis.
			arrow.localScale = new Vector3(scaleArrow.x - Mathf.Abs(Mathf.Sin(angle * Game.pi / 2f / 90f) * 2.5f) + move, scaleArrow.y - move, 1);
		}
	}

	public void OnPlayback(bool playbackMode)
	{
		if (playbackMode)
		{
			// Remembers whether the animator was running, so leaving playback restores that state
			// rather than forcing it on.
			playbackAnimatorWasEnabled = GetComponent<Animator>().enabled;
			GetComponent<Animator>().enabled = false;
		}
		else
		{
			GetComponent<Animator>().enabled = playbackAnimatorWasEnabled;
		}
	}

	public void SetBodyColliderActive(bool active)
	{
		// Activating the body collider makes the rigidbody dynamic, and deactivating it makes the
		// rigidbody kinematic again.
		bodyCollider.gameObject.SetActive(active);
		GetComponent<Rigidbody>().isKinematic = !active;
	}

	void OnCollisionEnter(Collision other)
	{
		// Contacts with colliders whose physic material name starts with "Bande" play the
		// ball-stop clip at half volume.
		if (other.collider.material.name.StartsWith("Bande"))
		{
			// play sound that we crashed into a wall or pole
			Game.PlayRecordableAudioClip(ball.audioClipBallStop, Vector3.zero, 0.5f);
		}

		colliding++;
	}

	void OnCollisionExit(Collision collision)
	{
		colliding--;
	}

	private bool IsAnimationRunning(AnimationState state)
	{
		return IsAnimationRunning(state.ToString());
	}

	private bool IsAnimationRunning(string anim)
	{
		// Checks only animator layer 0 and only the current state, not one being transitioned
		// into.
		return animator.GetCurrentAnimatorStateInfo(0).IsName(anim);
	}

	private void SetAnimationState(AnimationState newState, int param = 0)
	{
		// Repeated calls with the current state do nothing, which lets Anim request Run or Walk on
		// every tick without restarting the clip.
		if (animationState == newState)
		{
			return;
		}

		animationState = newState;

		// Clears leftover locomotion triggers and the dance selector so they cannot fire after the
		// new state begins.
		animator.ResetTrigger(AnimationState.Stand.ToString());
		animator.ResetTrigger(AnimationState.Run.ToString());
		animator.ResetTrigger(AnimationState.Walk.ToString());
		animator.SetInteger("DanceAnimation", 0);

		switch (animationState)
		{
			// set animation via param
			case AnimationState.StandUp:
				// Param 1 plays the lying-on-back clip, and any other value plays the face-down
				// clip.
				if (param == 1)
				{
					animator.SetTrigger("StandUpBack");
					animator.Play("StandUpBack", 0);
				}
				else
				{
					animator.SetTrigger("StandUpFront");
					animator.Play("StandUpFront", 0);
				}
				break;

			// diving
			case AnimationState.BodyBlock:
				// Param 1 mirrors the dive.
				animator.SetBool("MirrorBodyBlock", param == 1);
				animator.SetTrigger(animationState.ToString());
				animator.Play(animationState.ToString(), 0);
				break;


			case AnimationState.Stand:
			case AnimationState.ChearJump:
				// Stand and ChearJump only set a trigger and let the controller's transition run.
				// The other states also Play at once.
				animator.SetTrigger(animationState.ToString());
				break;

			// hide param in animation type
			case AnimationState.Dance:
				// The dance number selects both the integer parameter and the clip name, so Anim's
				// dance branch recognizes clips named Dancing1 to Dancing3.
				animator.SetInteger("DanceAnimation", param);
				animator.Play("Dancing" + param.ToString(), 0);
				break;

			// all other states
			default:
				animator.SetTrigger(animationState.ToString());
				animator.Play(animationState.ToString(), 0);
				break;
		}
	}


	void Anim()
	{
		float impulse, downForce;
		float ballSpeed;
		float jumpAngle, jumpSin, jumpStrength;
		float timerCoeff, timerAngle, tripSin, tripStrength;
		float slideAngle, slideSin, slideEnd;
		float jumpAngle2, jumpSin2, timerAngle2, timerSin2;
		float arcAngle, arcHeight;
		float diveDistance, distToRunTo, curRunningSpeedCoeff;

		// Lifts the body so the lower foot sits at 0.1. If the head is below 0.5, the correction
		// instead raises the head to 0.5. Callers apply half of it per tick, so the height
		// converges over several ticks.
		float heightCorrection = -Mathf.Min(animatedCharacter.transformLeftFoot.position.y, animatedCharacter.transformRightFoot.position.y) + 0.1f;

		if (animatedCharacter.bodyHead.position.y < 0.5f)
		{
			heightCorrection = 0.5f - animatedCharacter.bodyHead.position.y;
		}

		if (faint != 0)
		{
			// Phase 1 keeps sliding the body forward while speed decays by 5% a tick.
			if (faint == 1)
			{
				pos3d.x += runDir.x * curSpeed;
				pos3d.z += runDir.y * curSpeed;
				curSpeed *= 0.95f;
				// While the pelvis is still rising, each knee is pushed forward and down with a
				// randomized 450 to 550 impulse, and the head and pelvis are pushed back. Once the
				// pelvis falls, a 3000 downward force plants it.
				if (animatedCharacter.bodyPelvis.velocity.y > 0f)
				{
					impulse = 500f + UnityEngine.Random.Range(-50f, 50f);
					animatedCharacter.bodyLeftKnee.AddForce(
						  runDir.x * impulse
						, impulse * -0.2f
						, runDir.y * impulse
					);
					impulse = 500f + UnityEngine.Random.Range(-50f, 50f);
					animatedCharacter.bodyRightKnee.AddForce(
						  runDir.x * impulse
						, impulse * -0.2f
						, runDir.y * impulse
					);

					animatedCharacter.bodyHead.AddForce(
						  runDir.x * -impulse
						, impulse * 0.5f
						, runDir.y * -impulse
					);
					animatedCharacter.bodyPelvis.AddForce(
						  runDir.x * -impulse
						, 0f
						, runDir.y * -impulse
					);
				}
				else
				{
					downForce = -3000f;

					animatedCharacter.bodyPelvis.AddForce(
						  0f
						, downForce
						, 0f
					);
				}
				// Phase 2 starts when the head is down or after 5 (goalkeeper 2) timer units.
				// Standing up follows 0.5 later.
				if (animatedCharacter.bodyHead.transform.position.y < 0.5f || timer > ((role != Game.Role.Goal) ? 5.0f : 2.0f))
				{
					faint = 2;
					timer = 0;
				}
			}
			else
			if (faint == 2)
			{
				if (timer > 0.5f)
				{
					doStandUp();
				}
			}
		} // if faint
		else
		if (trip > 0)
		{
			if (trip == 1)
			{
				if (timer <= 0.5f)
				{
					// Tackle arc of height 1.5, peaking at timer 0.2; after 0.5 the height
					// correction takes over.
					timerCoeff = timer / 0.4f;
					timerAngle = timerCoeff * Game.pi;
					tripSin = Mathf.Sin(timerAngle);
					tripStrength = 1.5f;
					pos3d.y = tripSin * tripStrength;
				}
				else
				{
					pos3d.y += heightCorrection * 0.5f;
				}
				curSpeed *= 0.92f;
			}
			else if (trip == 2)
			{
				// A stumble creeps backward at a fixed 0.05, along the reversed direction doTrip
				// set.
				curSpeed = 0.05f;
				pos3d.y += heightCorrection * 0.5f;
			}
			pos3d.x += runDir.x * curSpeed;
			pos3d.z += runDir.y * curSpeed;

			// The action ends when neither the Tackle nor the Stumble clip is current.
			if (!IsAnimationRunning(AnimationState.Tackle) && !IsAnimationRunning(AnimationState.Stumble))
			{
				trip = 0;
			}
		} // if trip
		else
		if (slide > 0)
		{
			if (slide == 1)
			{
				// Done once: aims at runTo at speed 0.3 and turns the body 70° off the slide line.
				// Raising slide to 2 skips this on later ticks.
				runDir.Set(runTo.x - pos3d.x, runTo.z - pos3d.z);
				runDir.Normalize();
				curSpeed = 0.3f;
				SetRot3d(runTo);
				rot3d -= 70f;
				slide = slide + 1;
			}
			if (timer <= 0.5f)
			{
				// The body sinks to -0.375 at timer 0.5, following a sine.
				slideAngle = timer / 1f * Game.pi;
				slideSin = Mathf.Sin(slideAngle);
				slideEnd = -0.375f;		
				pos3d.y = slideSin * slideEnd;
			}
			pos3d.x += runDir.x * curSpeed;
			pos3d.z += runDir.y * curSpeed;

			curSpeed *= 0.95f;

			if (!IsAnimationRunning(AnimationState.Slide))
			{
				slide = 0;
			}
		} // if slide
		else
		if (goaljump > 0)
		{
			if (goaljump == 1)
			{
				// Dive speed is 0.0333 per unit of distance, capped at 0.25. A target 6 away gives
				// 0.2, and one 9 away gives 0.25.
				runDir.Set(runTo.x - pos3d.x, runTo.z - pos3d.z);
				diveDistance = runDir.magnitude;
				runDir.Normalize();
				curSpeed = diveDistance * 0.0333f;
				if (curSpeed > 0.25f)
				{
					curSpeed = 0.25f;
				}
				goaljump = goaljump + 1;
			}
			if (timer <= 0.5f)
			{
				// The height follows a sine of goaljumpHeight peaking at timer 0.225. After 0.5,
				// speed decays and the height correction lowers the body.
				jumpAngle = timer / 0.45f * Game.pi;
				jumpSin = Mathf.Sin(jumpAngle);
				pos3d.y = jumpSin * goaljumpHeight;
			}
			else
			{
				curSpeed *= 0.92f;
				pos3d.y += heightCorrection * 0.5f;
			}
			pos3d.x += runDir.x * curSpeed;
			pos3d.z += runDir.y * curSpeed;

			if (!IsAnimationRunning(AnimationState.BodyBlock))
			{
				goaljump = 0;
			}
		} // if goaljump
		else
		if (standup != 0)
		{
			pos3d.y += heightCorrection * 0.5f;
			// Stand-up runs at least 0.5 and until both stand-up clips have left layer 0.
			if (timer > 0.5f && !IsAnimationRunning("StandUpBack") && !IsAnimationRunning("StandUpFront"))
			{
				doStand();
			}
		} // if standup
		else
		if (receive > 0)
		{
			// Stops the approach once the ball moves faster than 0.1 per tick and slower than the
			// player; ball.speed is scaled by 1/70 for this comparison.
			ballSpeed = ball.speed / 70f;
			if (ballSpeed > 0.1f && curSpeed > ballSpeed)
			{
				curSpeed = 0f;
			}
			if (jump != 0)
			{
				jumpAngle2 = timer / 0.5f * Game.pi;
				jumpSin2 = Mathf.Sin(jumpAngle2);
				jumpStrength = 1f;
				pos3d.y = jumpSin2 * jumpStrength;
			}
			// Receiving never carries the body beyond |x| 43.875 or |z| 24.375, but it is not
			// pulled back if already outside.
			if (Mathf.Abs(pos3d.x) < 43.875)
			{
				pos3d.x += runDir.x * curSpeed;
			}
			if (Mathf.Abs(pos3d.z) < 24.375)
			{
				pos3d.z += runDir.y * curSpeed;
			}
			if (jump != 0)
			{
				curSpeed *= 0.95f;
			}
			// Receiving ends after 0.3 without a jump, or 0.5 with one.
			if ((jump == 0 && timer > 0.3f) || (jump != 0 && timer > 0.5f))
			{
				doStand();
			}
		} // if receive
		else
		if (kick == 1)
		{
			pos3d.x += runDir.x * curSpeed;
			pos3d.z += runDir.y * curSpeed;
			curSpeed *= 0.95f;
			// Kick hop of 1.5 peaking at timer 0.25, ended by the Kick clip leaving layer 0.
			if (timer <= 0.5f)
			{
				timerAngle2 = timer / 0.5f * Game.pi;
				timerSin2 = Mathf.Sin(timerAngle2);
				arcHeight = 1.5f;
				pos3d.y = timerSin2 * arcHeight;
			}
			if (!IsAnimationRunning(AnimationState.Kick))
			{
				doStand();
			}
		} // if kick
		else
		if (kick == 2)
		{
			pos3d.x += runDir.x * curSpeed;
			pos3d.z += runDir.y * curSpeed;
			curSpeed *= 0.75f;
			// Header jump of 1.5 between timer 0.1 and 0.6, peaking at 0.35, with faster braking
			// (25% a tick).
			if (timer >= 0.1f && timer <= 0.6f)
			{
				arcAngle = (timer - 0.1f) / 0.5f * Game.pi;
				arcHeight = 1.5f;
				pos3d.y = Mathf.Sin(arcAngle) * arcHeight;
			}
			if (!IsAnimationRunning(AnimationState.Header))
			{
				doStand();
			}
		} // kick == 2
		else
		if (pass > 0)
		{
			pos3d.x += runDir.x * curSpeed;
			pos3d.z += runDir.y * curSpeed;
			curSpeed *= 0.95f;

			if (!IsAnimationRunning(AnimationState.Kick))
			{
				doStand();
			}
		} // if pass
		else
		if (chearJump != 0)
		{
			// Celebration drifts at 0.025 and leaps 2.5 high between timer 0.1 and 0.6, ending
			// after 0.6 once the clip is over.
			curSpeed = 0.025f;
			pos3d.x += runDir.x * curSpeed;
			pos3d.z += runDir.y * curSpeed;
			if (timer > 0.1f && timer <= 0.6f)
			{
				arcAngle = (timer - 0.1f) / 0.5f * Game.pi;
				arcHeight = 2.5f;
				pos3d.y = Mathf.Sin(arcAngle) * arcHeight;
			}
			if (timer > 0.6f && !IsAnimationRunning(AnimationState.ChearJump))
			{
				doStand();
			}
		} // if chearJump
		else
		if (dance != 0)
		{
			pos3d.y += heightCorrection * 0.5f;
			if (timer > 0.1f)
			{
				// The dance selector is cleared after 0.1, so the dance clip does not restart from
				// the parameter.
				animator.SetInteger("DanceAnimation", 0);
			}
			if (timer > 0.5f && !IsAnimationRunning("Dancing1") && !IsAnimationRunning("Dancing2") && !IsAnimationRunning("Dancing3"))
			{
				doStand();
			}
		} // if dance
		else
		if (throwin != 0)
		{
			// The thrower creeps at 0.08 along the direction doThrowin set. Once throwin is 2, the
			// state ends as soon as game.distToBall exceeds 5.
			curSpeed = 0.08f;
			pos3d.x += runDir.x * curSpeed;
			pos3d.z += runDir.y * curSpeed;

			if (throwin == 2 && game.distToBall(this) > 5)
			{
				throwin = 0;
			}
		} // if throwin
		else
		if (waitMs != 0)
		{
			if (timer * 100.0f > waitMs)
			{
				waitMs = 0;
			}
		}
		else
		{
			// Default steering toward runTo, with a 0.25 dead zone so a stick that arrives stops
			// instead of jittering.
			pos3d.y += heightCorrection * 0.5f;

			runDir.Set(runTo.x - pos3d.x, runTo.z - pos3d.z);
			distToRunTo = runDir.magnitude;
			runDir.Normalize();
			if (distToRunTo > 0.25f && !dontMove)
			{
				curRunningSpeedCoeff = 0.18f;
				if (defend != 0.0f && !dontWalk)
				{
					curRunningSpeedCoeff = 0.1f;
				}
				if (dontRun && !dontWalk)
				{
					SetAnimationState(AnimationState.Walk);
					curRunningSpeedCoeff = 0.1f;
				}
				else
				{
					SetAnimationState(AnimationState.Run);
				}
				// Smooths toward speed * coefficient, taking one fifth of the gap per tick. From
				// rest with speed 1 and coefficient 0.18, it goes 0.036, 0.065, 0.088 and so on.
				curSpeed = (speed * curRunningSpeedCoeff + curSpeed * 4f) / 5f;
				pos3d.x += runDir.x * curSpeed;
				pos3d.z += runDir.y * curSpeed;

				// Snaps onto runTo when one step would overshoot it.
				if (curSpeed > distToRunTo)
				{
					pos3d = runTo;
				}

				// Marks running, which also clears timer and every action counter each tick the
				// stick moves.
				doRun();
			}
			else
			{
				// Only active sticks switch to the Stand animation on arrival; inactive ones just
				// stop.
				if (active)
				{
					doStand();
				}
				run = 0;
				curSpeed = 0;
			}
		} // else

	}


	#region - actions
	public void resetStats()
	{
		// Leaves defend, the movement flags and runTo untouched.
		run = faint = standup = receive = jump = pass = kick = trip = slide = goaljump = throwin = chear = dance = chearJump = waitMs = 0;
		timer = 0;
	}

	public bool canRun()
	{
		// throwin, dance, chearJump, chear and waitMs do not block this check.
		return faint == 0 && standup == 0 && receive == 0 && jump == 0 && pass == 0 && kick == 0 &&
			trip == 0 && slide == 0 && goaljump == 0 && active;
	}

	public void doStand()
	{
		if(isPhysics())
		{
			return;
		}

		resetStats();
		// Standing turns at 10° per tick in Rotations.
		rot3dspeed = 10f;

		SetAnimationState(AnimationState.Stand);
	}

	public void doRun()
	{
		resetStats();

		run = 1;
	}

	public void doChear(int type)
	{
		// Type 0 is a celebration jump; any other type is passed on as the dance number.
		if(type == 0)
		{
			doChearJump();
		}
		else
		{
			doDance(type);
		}
	}

	public void doDance(int type)
	{
		// A running dance is not replaced, even by a different type.
		if (dance != 0)
		{
			return;
		}
		resetStats();
		dance = type;

		SetAnimationState(AnimationState.Dance, dance);
	}

	public void doChearJump()
	{
		// Refused while any blocking action runs, the stick is inactive, or a jump is already on.
		if (chearJump != 0 || isPhysics() || !canRun())
		{
			return;
		}
		resetStats();
		chearJump = 1;
		// Turns the target heading by a random game.rnd amount.
		rot3d += game.rnd(-360, 360);

		SetAnimationState(AnimationState.ChearJump);
	}

	public void doFaint()
	{
		if(isPhysics())
		{
			return;
		}

		resetStats();
		faint = 1;

		if (!isWoman)
		{
			Game.PlayRecordableAudioClip(audioClipPain, Vector3.zero, 1f);
		}
		else
		{
			Game.PlayRecordableAudioClip(audioClipPaingirl, Vector3.zero, 1f);
		}

		// Falls toward where the ball will be after ten steps of its acceleration, and faces the
		// opposite extrapolation.
		runTo = new Vector3(ball.x + ball.accX * 10f, 0f, ball.z + ball.accZ * 10f);
		runDir.Set(runTo.x - pos3d.x, runTo.z - pos3d.z);
		runDir.Normalize();

		Vector3 lookAt = new Vector3(ball.x - ball.accX * 10f, 0f, ball.z - ball.accZ * 10f);
		SetRot3d(lookAt);

		rot3dnow = rot3d;

		curSpeed = speed * 0.33f;

		animatedCharacter.EnableRagdoll();
		// Launches the pelvis mostly upward (120) with 25 along the fall direction, after
		// switching the rig to ragdoll.
		animatedCharacter.bodyPelvis.velocity = new Vector3(runDir.x * 25, 120, runDir.y * 25);
	}

	public void doStandUp()
	{
		// Only the first call after a faint takes effect, because standup stays set until Anim
		// calls doStand.
		if (standup > 0)
		{
			return;
		}
		resetStats();
		standup = 1;

		// A disabled animator marks ragdoll. The pelvis forward axis decides between back and
		// face, and the rig is turned to the pelvis direction flattened onto the ground.
		if (!animator.enabled)
		{
			// we are in ragdoll mode, so start animation again at the current position
			if (animatedCharacter.bodyPelvis.transform.forward.y >= 0)
			{
				Vector3 dir = -animatedCharacter.bodyPelvis.transform.up;
				dir.y = 0.0f;

				// lay on back
				animatedCharacter.transform.rotation = Quaternion.LookRotation(dir, Vector3.up);
				SetAnimationState(AnimationState.StandUp, 1);
			}
			else
			{
				Vector3 dir = animatedCharacter.bodyPelvis.transform.up;
				dir.y = 0.0f;

				// lay on face
				animatedCharacter.transform.rotation = Quaternion.LookRotation(dir, Vector3.up);
				SetAnimationState(AnimationState.StandUp, 0);
			}

			transform.position = pos3d;
			// Takes the rig's yaw minus the 90° offset Rotations adds, so the next Rotations tick
			// keeps the same facing.
			rot3d = rot3dnow = animatedCharacter.transform.rotation.eulerAngles.y - 90f;

			animatedCharacter.EnableAnimation();
		}
	}

	public void throwInReleaseBallEvent()
	{
		// Moves a running throw-in into its second phase, where walking away from the ball ends
		// it.
		throwin = 2;
	}

	public void doThrowin()
	{
		if (throwin > 0)
		{
			return;
		}

		resetStats();
		throwin = 1;
		// The throw-in direction is fixed here from runTo and is not re-aimed later.
		runDir.Set(runTo.x - pos3d.x, runTo.z - pos3d.z);
		runDir.Normalize();

		SetAnimationState(AnimationState.ThrowIn);
	}

	public void doPass()
	{
		if (pass > 0)
		{
			return;
		}
		resetStats();
		pass = 1;

		SetAnimationState(AnimationState.Kick);
	}

	public void doKick(bool header)
	{
		if (kick > 0)
		{
			return;
		}

		resetStats();

		if (!header)
		{
			kick = 1;
			// A kick speeds up the current motion by 50% and a header by 25%; Anim then decays it.
			curSpeed *= 1.5f;

			SetAnimationState(AnimationState.Kick);
		}
		else
		{
			kick = 2;
			curSpeed *= 1.25f;

			SetAnimationState(AnimationState.Header);
		}
	}

	public void doGoalJump(float overrideGoaljumpHeight = 0f)
	{
		if (goaljump > 0)
		{
			return;
		}
		resetStats();
		goaljump = 1;

		// Without an override, the dive height follows the ball's height, capped at 2.25.
		if (overrideGoaljumpHeight != 0f)
		{
			goaljumpHeight = overrideGoaljumpHeight;
		}
		else
		{
			goaljumpHeight = Mathf.Min(2.25f, ball.y);
		}

		int param = 0;
		// Mirrors the dive when the target lies toward positive z on the negative-x half, or
		// toward negative z on the positive-x half.
		if ((pos3d.x < 0f && runTo.z > pos3d.z) || (pos3d.x > 0f && runTo.z < pos3d.z))
		{
			param = 1;
		}

		SetAnimationState(AnimationState.BodyBlock, param);
	}

	public void doReceive(bool dojump)
	{
		if (receive > 0)
		{
			return;
		}
		resetStats();
		receive = 1;

		// A jumping receive reuses the ChearJump animation; without a jump the animator state is
		// left as it was.
		if (dojump)
		{
			jump = 1;

			SetAnimationState(AnimationState.ChearJump);
		}
	}

	public void doTrip(bool randomType=true)
	{
		if (trip > 0)
		{
			return;
		}
		resetStats();

		float random = UnityEngine.Random.value;
		// Passing false makes the trip always a stumble (trip 2). Otherwise about one in three
		// trips is a tackle fall.
		if(!randomType)
		{
			random = 1;
		}
		if (random < 0.33f)
		{
			trip = 1;
		}
		else
		{
			trip = 2;

			// A stumble reverses direction: with runDir (1, 0), runTo becomes 5 units behind and
			// runDir becomes (-1, 0).
			runTo = new Vector3(pos3d.x - runDir.x * 5f, 0f, pos3d.z - runDir.y * 5f);
			runDir.Set(runTo.x - pos3d.x, runTo.z - pos3d.z);
			runDir.Normalize();
		}

		if (trip == 1)
		{
			SetAnimationState(AnimationState.Tackle);
		}
		else if (trip == 2)
		{
			SetAnimationState(AnimationState.Stumble);
		}
	}

	public void doSlide()
	{
		if (slide > 0)
		{
			return;
		}
		resetStats();
		// Direction, speed and heading are set on the first Anim tick, not here.
		slide = 1;

		SetAnimationState(AnimationState.Slide);
	}

	#endregion
}
