using UnityEngine;

/// <summary>
/// Runs the goat with its CScrollObject; a tap on the screen turns it. In tutorial mode the game
/// pauses before a turn until the turn help is confirmed, and the third turn ends the tutorial.
/// </summary>
public class CPlayerMovement : MonoBehaviour
{
	private const int TUTORIAL_TURN_COUNT = 3;

	public CScrollObject scroll_object { get; private set; }

	private CPlayerAnimationController animation_controller;
	private CPlayerCollision player_collision;
	private Vector3 start_position;
	private bool is_running;
	private int turn_count;

	void Awake()
	{
		scroll_object = GetComponent<CScrollObject>();
		animation_controller = GetComponent<CPlayerAnimationController>();
		player_collision = GetComponent<CPlayerCollision>();
	}

	public void initialize(float default_speed)
	{
		start_position = transform.position;
		scroll_object.update_speed(default_speed);
	}

	public void update_from_leveldata(RefLevel leveldata)
	{
		scroll_object.update_speed_ratio(leveldata.speed_ratio);
	}

	public void restart()
	{
		is_running = true;
		turn_count = 0;
		player_collision.enable_colliders(true);
		scroll_object.restart(true);
		animation_controller.play((byte)ANIMATION_INDEX.RUNNING);
		// The hop sound loops while the game is playing.
		CSingletonMonobehaviour<CGameManager>.Instance.SoundCheck();
	}

	public void pause()
	{
		is_running = false;
		scroll_object.pause();
		CSoundUtility.stop(CSoundManager.SOUND_ID.JUMP);
	}

	public void fall()
	{
		animation_controller.play((byte)ANIMATION_INDEX.FALL);
	}

	public float get_direction()
	{
		return scroll_object.get_direction();
	}

	public void reset_position()
	{
		transform.position = start_position;
		animation_controller.play((byte)ANIMATION_INDEX.IDLE);
	}

	public void plus_turn_count()
	{
		++turn_count;

		CGameManager game_manager = CSingletonMonobehaviour<CGameManager>.Instance;
		if (game_manager.bTutorialMode && turn_count >= TUTORIAL_TURN_COUNT)
		{
			CSingleton<DRADAFEN_Prefs>.Instance.SetString("tutorial", "clear");
			game_manager.bTutorialMode = false;
		}
	}

	// Stops the game and shows the help image of this turn (0 to 2).
	public void PauseMovementTutorial()
	{
		Time.timeScale = 0f;
		CUIManager.get_uimanager().set_visible(UISTATE.TURN_TUTORIAL, true);
		CUIManager.get_uimanager().get_object(UISTATE.TURN_TUTORIAL).GetComponent<CUITurnHelp>().ShowImage(turn_count);
	}

	public void ResumeMovementTutorial()
	{
		Time.timeScale = 1f;
		CUIManager.get_uimanager().set_visible(UISTATE.TURN_TUTORIAL, false);
	}

	void Update()
	{
		// A tap that is not on a UI object turns the goat while it runs (not while paused).
		if (is_running && Time.timeScale > 0f && Input.GetMouseButtonDown(0) && UICamera.hoveredObject == null)
		{
			scroll_object.invert_direction();
			CSoundUtility.play(CSoundManager.SOUND_ID.TURN);
		}
	}
}
