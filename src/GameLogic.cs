/*
 * Runs one tap-hockey match from the main menu to the result screen. SetGameState is the state
 * machine that button handlers, ad callbacks and timers all go through, and Update drives the
 * clock, the goal delay and tap input each frame. Puck and ad events arrive through static events
 * and only raise pending flags, which Update consumes later and checks again against the current
 * state before it scores or restarts play. The player taps home-side rigidbodies to push them,
 * while the away side reacts to puck trigger reports with fixed velocities. Penalties, overtime, a
 * one-off referee button and reward-video extra time sit on top of the regular countdown, and a
 * league result is recorded when the player quits after the clock has run out.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.CrashLog;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using IxdanoSDK;

public class GameLogic : MonoBehaviour
{
    public CameraAdjust         camAdjust;

    public GameObject goSponsorPanel;

    /// <summary>
    /// Resized at the start of every quick or league match from the four sizes that
    /// leagueManager.SetEnemyAI returns for the opposing team.
    /// </summary>
    public BoxCollider[]        bcAwayTeam;

    [Header("DIALOGS...")]
    public GameGoPanel          gameGoPanel;

    /// <summary>
    /// Team look per match: when m_ReversePlay is set, the home mesh takes the away league team's
    /// material, so the player's side keeps the player's colours.
    /// </summary>
    public SkinnedMeshRenderer  smrHomeTeam;
    public SkinnedMeshRenderer  smrAwayTeam;

    public LeagueManager        leagueManager;

    public GameObject           goRefereeButton;
    public GameObject           goPenaltyHomeParticle;
    public GameObject           goPenaltyAwayParticle;

    public Transform            trPenaltyHomePos;
    public Transform            trPenaltyAwayPos;

    public GameObject           goPenaltyHome;
    public GameObject           goPenaltyAway;

    public Text                 txtPenaltyHome;
    public Text                 txtPenaltyAway;
    public PenaltyDlg           penaltyDlg;

    [Header("Audio Settings...")]
    public AudioMixerSnapshot   menuSnapshot;
    public AudioMixerSnapshot   gameSnapshot;
    public AudioMixer           mainAudioMixer;
    public AudioClip            acMainMenu;
    public AudioClip            acGame;
    public AudioClip            acRefereeWhistle;
    public AudioClip            acSkate;
    public AudioClip            acHorn;

    public Slider               sliderAudio;
    public Slider               sliderMusic;

    public Text[]               textGameResults;

    public GameObject           goDefeatAdBtn;

    //music base BPM
    public float            bpm = 128.0f;
    //music quater note
    private float   m_QuaterNote;

    //audio transition
    private float   m_TransitionIn;

    /// <summary>
    /// Gates tap input and every clock in Update. The Goal case does not clear it, so players can
    /// still be tapped during the goal delay.
    /// </summary>
    public bool             gameOn = true;

    /// <summary>
    /// Velocity given to a tapped home skater along z, or to a tapped goalie along x. Rigidbody
    /// units per second.
    /// </summary>
    public float            playerVelocity = 10.0f;
    public float            goalieVelocity = 20.0f;
    public float            goalDelay = 5.0f;
    /// <summary>
    /// Fixed velocities the away side uses when it reacts to Puck_OnAwayTrigger.
    /// </summary>
    private float           awayPlayerVelocity = 10.0f;
    private float           awayGoalieVelocity = 20.0f;
    /// <summary>
    /// Threshold against Random.Range(0, 100), which yields 0..99. With 50, a second away player is
    /// pushed on 49 of every 100 draws.
    /// </summary>
    private float           awayRndMove = 50.0f;

    //referee button related
    private float           m_RefereeButtonTimer;
    /// <summary>
    /// Set once the referee button has appeared, so it shows at most once per match. StartGame
    /// clears it.
    /// </summary>
    private bool            m_RefereeButtonUsed;

    //do not show Interstitial when panel switch
    private bool            m_ShowInterstitial;

    /// <summary>
    /// StartGame, GamePauseResume and QuitGame are passing states: SetGameState leaves state at
    /// StartIntro, at GameOn (or the paused intro/goal state) and at MainMenu respectively, so
    /// Update never sees them.
    /// </summary>
    public enum GameState
    {
        None            = 0,
        MainMenu        = 1,
        StartGame       = 2,
        StartIntro      = 3,
        GameOn          = 4,
        GamePause       = 5,
        GamePauseResume = 6,
        Goal            = 7,
        QuitGame        = 8,
        GameEnd         = 9,
        Overtime        = 10,
        RefereeDlg      = 11
    }

    public GameState                state;

    public GameObject               goHomeTeamGroup;
    public GameObject               goAwayTeamGroup;

    public MenuManager              m_MenuManager;
    public Scoreboard               m_ScoreBoard;
    public GameObject               goGameMenu;

    /// <summary>
    /// Regular playing time in seconds. It is copied into gameTimer at StartGame and counts down
    /// from there.
    /// </summary>
    public float                    gameTime = 120.0f;

    public Rigidbody[]              homePlayers;
    public Rigidbody[]              awayPlayers;

    public Animator                 []homePlayersReserve;
    public Animator                 []awayPlayersReserve;

    public Animator                 mainCamAnim;

    /// <summary>
    /// Any inspector values are replaced in Start by the live rigidbody positions, so entry i
    /// always matches homePlayers[i] or awayPlayers[i]. ResetPlayerPositions and PenaltyOver put
    /// players back here.
    /// </summary>
    public Vector3                  []homeStartPos;
    public Vector3                  []awayStartPos;

    public Camera                   cam;

    public LayerMask                stopLayerMask;
    /// <summary>
    /// Only colliders on this layer can be hit by the tap raycast in HandleInputDown.
    /// </summary>
    public LayerMask                playerTriggerMask;

    private RaycastHit              m_HitInfo;

    public Puck                     puck;

    public Collider                 homeGoalieCollider;
    public Collider                 awayGoalieCollider;
    public Collider                 homeStopCollider;
    public Collider                 awayStopCollider;

    /// <summary>
    /// The Puck and AdManager events are static, so this flag stops a second OnEnable from adding
    /// the handlers twice and keeps unsubscribing balanced.
    /// </summary>
    private bool                    eventsSubscribed;

    public AudioClip                audioHomeGoal;
    public AudioClip                audioAwayGoal;
    public AudioClip                audioCheers;

    /// <summary>
    /// Seconds spent in the Goal state. It is reset on entry and only advances while state is Goal,
    /// so a pause freezes it.
    /// </summary>
    private float                   goalTimer;

    public GameObject               goHomeGoalLight;
    public GameObject               goAwayGoalLight;

    private AudioSource             asMusic;

    public Text                     txtGameTime;

    /// <summary>
    /// Collects frame time so the clock text is rebuilt about once a second instead of every frame.
    /// </summary>
    private float                   secondTimer;

    /// <summary>
    /// Raised with true when play pauses and with false when it resumes.
    /// </summary>
    public static event Action<bool> OnGamePause;

    /// <summary>
    /// At most one of the two penalty flags is true: SetPenalty sets one and clears the other, and
    /// PenaltyOver clears both.
    /// </summary>
    private bool                    penaltyHomeTeam;
    private bool                    penaltyAwayTeam;
    private float                   penaltyTimer;
    /// <summary>
    /// A value from 0 to 2 that indexes homePlayers or awayPlayers, depending on which penalty flag
    /// is set. That player ignores taps or AI triggers until the penalty ends.
    /// </summary>
    private int                     penaltyPlayerIndex;
    private int                     m_HomeTeamId;
    private int                     m_AwayTeamId;

    /// <summary>
    /// Remaining regular time in seconds. It stays at 0 through overtime, and HandleGameEnd relies
    /// on that to know the match was played out.
    /// </summary>
    private float                   gameTimer;
    private bool                    m_overTime;
    /// <summary>
    /// True when the player's league team is the visitor. The player still controls homePlayers,
    /// but the scoreboard follows the league's home and away, so goal events and the win test are
    /// swapped.
    /// </summary>
    private bool                    m_ReversePlay;

    /// <summary>
    /// Cleared as soon as a league result is recorded, so a result is recorded at most once per
    /// match.
    /// </summary>
    private bool                    m_LeagueMatch;

    /// <summary>
    /// Whole seconds last shown on the penalty clock. It lets UpdatePenaltyTime skip rewriting the
    /// text on frames where the second has not changed.
    /// </summary>
    private int                     m_prevPenaltyTime;

    /// <summary>
    /// The pending flags are set by event handlers and consumed in Update, so scoring and state
    /// changes happen in the frame loop rather than inside the puck's or ad manager's callback.
    /// </summary>
    private bool                    m_AdManager_OnInterstitialStatusChangedPending;

    private bool                    m_Puck_OnPuckOverRinkPending;
    private bool                    m_AddMoreTimePending;
    private bool                    m_Puck_OnAwayGoalPending;
    private bool                    m_Puck_OnHomeGoalPending;
    /// <summary>
    /// The state play was in when the pause began. GamePauseResume reads it to return to the intro
    /// or the goal delay.
    /// </summary>
    private GameState               m_PausedState;

    // Use this for initialization
    private void Start ()
    {
        CrashReporting.Init("YOUR_CRASH_REPORTING_APP_ID", PygmyMonkey.AdvancedBuilder.AppParameters.Get.bundleVersion, "GP");
        SCAnalytics.LogScreen("TapIceHockey Main");

        // Both penalty panels stay hidden until SetPenalty shows one of them.
        goPenaltyHome.SetActive(false);
        goPenaltyAway.SetActive(false);

        // One beat in seconds. At the default 128 bpm this is 60 / 128 = 0.46875 s, and it is used
        // as the mixer snapshot transition time.
        m_QuaterNote = 60.0f / bpm;
        m_TransitionIn = m_QuaterNote;

        // Must be fetched before SetGameState(MainMenu), because SetBackgroundMusic uses this
        // source.
        asMusic = GetComponent<AudioSource>();

        //set audio/music sliders
        SetSliders();

        // Entering MainMenu hides the teams and the puck, starts the menu music and advances the
        // rating-prompt and interstitial logic.
        SetGameState(GameState.MainMenu);

        // Rebuilt from the rigidbodies so the start arrays always have the same length and order
        // as the player arrays.
        homeStartPos = new Vector3[homePlayers.Length];
        for(int i = 0; i < homePlayers.Length; i++)
        {
            homeStartPos[i] = homePlayers[i].position;
        }

        awayStartPos = new Vector3[awayPlayers.Length];
        for(int i = 0; i < awayPlayers.Length; i++)
        {
            awayStartPos[i] = awayPlayers[i].position;
        }

        //ignore goalie collider collisions
        if (homeGoalieCollider != null && homeStopCollider != null)
        {
            // Lets each goalie pass through its stop collider.
            Physics.IgnoreCollision(homeGoalieCollider,homeStopCollider);            
        }

        if (awayGoalieCollider != null && awayStopCollider != null)
        {
            Physics.IgnoreCollision(awayGoalieCollider,awayStopCollider);            
        }
    }

    /// <summary>
    /// Puts every player back on its recorded start spot and zeroes its velocity so it does not
    /// keep sliding. Rotation is left as it is.
    /// </summary>
    private void ResetPlayerPositions()
    {
        for(int i = 0; i < homePlayers.Length; i++)
        {
            homePlayers[i].position = homeStartPos[i];
            homePlayers[i].velocity = Vector3.zero;
        }

        for(int i = 0; i < awayPlayers.Length; i++)
        {
            awayPlayers[i].position = awayStartPos[i];
            awayPlayers[i].velocity = Vector3.zero;
        }
    }

    /// <summary>
    /// Shows the penalty clock as 00:ss, using the integer part of penaltyTimer. For example, 19.7
    /// gives 19 and the text "00:19". Only the penalised team's label is written.
    /// </summary>
    private void UpdatePenaltyTime(bool forceUpdate)
    {
        int pt = (int)penaltyTimer;

        // SetPenalty forces a write so the full 20 appears at once. After that, the text changes
        // only when the whole second changes.
        if(forceUpdate || pt != m_prevPenaltyTime)
        {
            if(penaltyHomeTeam)
            {
                txtPenaltyHome.text = "00:" + pt.ToString("D2");
            }
            else
            {
                txtPenaltyAway.text = "00:" + pt.ToString("D2");
            }
        }

        m_prevPenaltyTime = pt;
    }

    /// <summary>
    /// Formats gameTimer as mm:ss. For example, 95.4 gives 1 minute and 95 - 60 = 35 seconds, so
    /// the text is "01:35".
    /// </summary>
    private void UpdateGameTime()
    {
        int minutes = (int)(gameTimer / 60.0f);
        int seconds = (int)gameTimer - minutes * 60;

        txtGameTime.text = minutes.ToString("D2") + ":" + seconds.ToString("D2");
    }

    /// <summary>
    /// The single place that changes state. Each case sets up UI, audio, puck and gameOn for that
    /// state, and some cases immediately move on to another state.
    /// </summary>
    public void SetGameState(GameState newstate)
    {
        // Only the state before a pause is remembered, so a second pause request while already
        // paused would overwrite it with GamePause.
        if(newstate == GameState.GamePause)
        {
            m_PausedState = state;
        }

        state = newstate;
        switch(state)
        {
            case GameState.StartGame:
                camAdjust.setGameMode = true;
                gameGoPanel.gameObject.SetActive(true);

                //referee button aldready used
                m_RefereeButtonUsed = false;
                // The referee button appears once the countdown drops to this value. With a 120 s
                // game it is drawn between 72 and 96 s remaining, that is after 24 to 48 s of
                // play.
                m_RefereeButtonTimer = UnityEngine.Random.Range(gameTime * 0.6f, gameTime * 0.8f);

                //reset penalty timer
                penaltyAwayTeam = false;
                penaltyHomeTeam = false;

                m_overTime = false;
                // The clock starts at the full game length, and secondTimer starts empty so the
                // first text refresh comes about a second in.
                gameTimer = gameTime;
                secondTimer = 0.0f;
                UpdateGameTime();

                mainCamAnim.SetBool("MenuCam", false);
                mainCamAnim.SetBool("GameCam", true);
                SetBackgroundMusic();
                // Teams are shown but the puck is hidden. It only appears when GameOn calls
                // PuckStart.
                ShowTeamsAndPuck(true, false);
                AnimatePlayers(true, "Reset");
                AnimatePlayers(false, "Reset");
                m_ScoreBoard.ResetScoreBoard();
                m_MenuManager.CloseMainMenu();

                if(!m_ScoreBoard.gameObject.activeSelf)
                {
                    m_ScoreBoard.gameObject.SetActive(true);
                    GUIAnimSystem.Instance.MoveIn(m_ScoreBoard.transform, true);
                }

                if(!goGameMenu.activeSelf)
                {
                    goGameMenu.SetActive(true);
                    GUIAnimSystem.Instance.MoveIn(goGameMenu.transform, true);
                }

                ResetPlayerPositions();
                gameOn = false;
                // State is switched without running another case. Play waits in StartIntro until
                // StartIntroEnd moves it to GameOn.
                state = GameState.StartIntro;
                break;
            case GameState.MainMenu:
                // A penalised player is put back on the rink before the teams are hidden, so the
                // next match starts with a full side.
                if(penaltyHomeTeam || penaltyAwayTeam)
                {
                    PenaltyOver();
                }

                // Stops the self-rescheduling PlayCheers loop.
                CancelInvoke();
                camAdjust.setNonGameMode = true;
                mainCamAnim.SetBool("GameCam", false);
                mainCamAnim.SetBool("MenuCam", true);
                mainCamAnim.SetTrigger("Reset");

                ShowTeamsAndPuck(false, false);
                SetBackgroundMusic();

                if(goGameMenu.activeSelf)
                {
                    GUIAnimSystem.Instance.MoveOut(goGameMenu.transform, true);
                }

                if(m_ScoreBoard.gameObject.activeSelf)
                {
                    GUIAnimSystem.Instance.MoveOut(m_ScoreBoard.transform, true);
                }

                gameOn = false;
                m_MenuManager.OpenMainMenu();
                // Runs on every return to the menu, including after a quit.
                ShowInterstitial();
                break;
            case GameState.GamePause:
                // Stops the cheers loop, since no crowd noise plays while paused.
                CancelInvoke();
                gameOn = false;
                puck.PausePuck();

                if(OnGamePause != null)
                {
                    OnGamePause(true);
                }

                m_MenuManager.OpenGamePauseDlg();
                break;
            case GameState.GamePauseResume:
                // The state is set straight to GameOn without running the GameOn case, so the puck
                // resumes where it was and is not started again. A pause in the intro or a goal
                // delay goes back to it, so its end still moves play on.
                state = GameState.GameOn;
                if(m_PausedState == GameState.StartIntro || m_PausedState == GameState.Goal)
                {
                    state = m_PausedState;
                }
                CancelInvoke();
                // The pause cancelled the cheers loop, so it is started again here.
                Invoke("PlayCheers", UnityEngine.Random.Range(2.0f, 5.0f));

                gameOn = true;
                puck.ResumePuck();

                if(OnGamePause != null)
                {
                    OnGamePause(false);
                }
                break;
            // GameOn is entered at kickoff, after each goal delay, after the puck leaves the rink,
            // after the referee dialog, after the overtime dialog and after extra time. Each path
            // restarts the puck through PuckStart.
            case GameState.GameOn:
                CancelInvoke();
                Invoke("PlayCheers", UnityEngine.Random.Range(2.0f, 5.0f));

                if(!m_ScoreBoard.gameObject.activeSelf)
                {
                    GUIAnimSystem.Instance.MoveIn(m_ScoreBoard.transform, true);
                }

                PuckStart();

                gameOn = true;
                break;
            case GameState.Goal:
                // Only the puck slows. gameOn stays true, and Update ends the Goal state after
                // goalDelay seconds.
                puck.SlowDown();
                goalTimer = 0.0f;
                break;
            case GameState.QuitGame:
                CancelInvoke();
                gameOn = false;

                if(m_ScoreBoard.gameObject.activeSelf)
                {
                    GUIAnimSystem.Instance.MoveOut(m_ScoreBoard.transform, true);
                }

                if(goGameMenu.activeSelf)
                {
                    goGameMenu.SetActive(true);
                    GUIAnimSystem.Instance.MoveOut(goGameMenu.transform, true);
                }

                // The recursive call runs the MainMenu case, so QuitGame ends with state set to
                // MainMenu.
                SetGameState(GameState.MainMenu);
                break;
            case GameState.GameEnd:
                CancelInvoke();

                UnityEngine.Analytics.Analytics.CustomEvent("gameOver", new Dictionary<string, object>
                {
                    { "Home", m_ScoreBoard.HomeGoals },
                    { "Away", m_ScoreBoard.AwayGoals },
                    { "Ot", m_overTime }
                });

                gameOn = false;
                // The player wins when the player's side has more goals. For example, with
                // reversed play and a score of home 2, away 3, the player's league team is the
                // away side, so this branch is taken.
                if((!m_ReversePlay && m_ScoreBoard.HomeGoals > m_ScoreBoard.AwayGoals) ||
                    m_ReversePlay && m_ScoreBoard.AwayGoals > m_ScoreBoard.HomeGoals)
                {
                    AudioManager.Instance.PlayClip(audioHomeGoal);
                    m_MenuManager.OpenVictoryDlg();
                    AnimatePlayers(true, "GameWin");
                    AnimatePlayers(false, "GameLose");
                    mainCamAnim.SetTrigger("HomeWin");
                }
                else
                {
                    AudioManager.Instance.PlayClip(audioAwayGoal);

                    // The extra-time ad button is offered only after a loss in regular time, and
                    // only while a reward video is available.
                    if(m_overTime)
                    {
                        goDefeatAdBtn.SetActive(false);
                    }
                    else if(AdManager.Instance.hasRewardVideo())
                    {
                        goDefeatAdBtn.SetActive(true);
                    }
                    else
                    {
                        goDefeatAdBtn.SetActive(false);
                    }

                    m_MenuManager.OpenDefeatDlg();
                    AnimatePlayers(true, "GameLose");
                    AnimatePlayers(false, "GameWin");
                    mainCamAnim.SetTrigger("AwayWin");
                }

                camAdjust.setNonGameMode = true;
                break;
            // The puck is hidden and the clock is stopped here. OverTimeDlgContinue starts
            // overtime play.
            case GameState.Overtime:
                m_overTime = true;
                puck.gameObject.SetActive(false);
                gameOn = false;
                m_MenuManager.OpenOverTimeDlg();
                break;
            // Play stops while the penalty dialog is open. SetPenalty and PenaltyCanceled both
            // return to GameOn.
            case GameState.RefereeDlg:
                gameOn = false;
                puck.gameObject.SetActive(false);
                m_MenuManager.OpenPenaltyDlg();
                break;
        }
    }

    /// <summary>
    /// Plays one cheer, then schedules itself again 5 to 15 s later. The loop runs until
    /// CancelInvoke is called.
    /// </summary>
    private void PlayCheers()
    {
        AudioManager.Instance.PlayClip(audioCheers);
        Invoke("PlayCheers", UnityEngine.Random.Range(5.0f, 15.0f));
    }

    private void OnEnable()
    {
        SubscribeEvents();
    }

    /// <summary>
    /// Also cancels pending Invoke calls, so cheers do not resume when the object is enabled again.
    /// </summary>
    private void OnDisable()
    {
        UnSubscribeEvents();
        CancelInvoke();
    }

    private void UnSubscribeEvents()
    {
        if(eventsSubscribed)
        {
            eventsSubscribed = false;
            Puck.OnHomeGoal             -= Puck_OnHomeGoal;
            Puck.OnAwayGoal             -= Puck_OnAwayGoal;
            Puck.OnAwayTrigger          -= Puck_OnAwayTrigger;
            Puck.OnPuckOverRink         -= Puck_OnPuckOverRink;

            AdManager.OnRewardVideoCompleted   -= AdManager_OnRewardVideoCompleted;
            AdManager.OnInterstitialStatusChanged -= AdManager_OnInterstitialStatusChanged;
        }
    }

    private void SubscribeEvents()
    {
        if(!eventsSubscribed)
        {
            eventsSubscribed = true;
            Puck.OnHomeGoal             += Puck_OnHomeGoal;
            Puck.OnAwayGoal             += Puck_OnAwayGoal;
            Puck.OnAwayTrigger          += Puck_OnAwayTrigger;
            Puck.OnPuckOverRink         += Puck_OnPuckOverRink;

            AdManager.OnRewardVideoCompleted   += AdManager_OnRewardVideoCompleted;
            AdManager.OnInterstitialStatusChanged += AdManager_OnInterstitialStatusChanged;
        }
    }

    /// <summary>
    /// Only raises a flag. The sponsor panel is hidden in Update on the next frame.
    /// </summary>
    void AdManager_OnInterstitialStatusChanged (int obj)
    {
        m_AdManager_OnInterstitialStatusChangedPending = true;
    }

    void Puck_OnPuckOverRink ()
    {
        // Like a goal, it only counts while play is on: after the horn it would restart play.
        if(state == GameState.GameOn)
        {
            // The over-rink restart is deferred to Update, where it is dropped if a goal is
            // handled in the same frame.
            m_Puck_OnPuckOverRinkPending = true;
        }
    }

    /// <summary>
    /// Id 1 grants extra time through a flag that Update handles. Id 2 has no effect here.
    /// </summary>
    private void AdManager_OnRewardVideoCompleted(int id)
    {
        //add more time
        if (id == 1)
        {
            m_AddMoreTimePending = true;
        }
        //no penalty
        else if (id == 2)
        {
        }
    }

    /// <summary>
    /// Away-side AI, driven by the puck's trigger reports. playerIndex picks the away player, and
    /// pos is a z coordinate for skaters 0 to 2 or an x coordinate for player 3.
    /// </summary>
    private void Puck_OnAwayTrigger(int playerIndex, float pos)
    {
        bool movePlayer = true;

        //ignore penalty player
        if(penaltyAwayTeam && penaltyPlayerIndex == playerIndex)
        {
            return;
        }

        // A skater moves only when it is beyond pos. For example, a player at z 5 with pos 3 gets
        // velocity.z = -10 at the default speed, and no second player is pushed.
        if(playerIndex >= 0 && playerIndex <= 2)
        {
            if(awayPlayers[playerIndex].position.z > pos)
            {
                movePlayer = false;

                //move closer to Home gate
                Vector3 velocity = awayPlayers[playerIndex].velocity;
                velocity.z = -awayPlayerVelocity;

                awayPlayers[playerIndex].velocity = velocity;
                AudioManager.Instance.PlayClip(acSkate);
            }
        }
        else if(playerIndex == 3)
        {
            // Player 3 moves along x toward pos. For example, at x 2 with pos 0 it gets
            // -awayGoalieVelocity.
            Vector3 velocity = awayPlayers[playerIndex].velocity;

            if(awayPlayers[playerIndex].position.x > pos)
            {
                velocity.x = -awayGoalieVelocity;
            }
            else
            {
                velocity.x = awayGoalieVelocity;
            }

            awayPlayers[playerIndex].velocity = velocity;
            AudioManager.Instance.PlayClip(acSkate);
        }

        //on some random cases move other player
        if(movePlayer && UnityEngine.Random.Range(0, 100) > awayRndMove)
        {
            // Extra push: another away player is sent forward at half skater speed. It applies
            // when no skater was moved above, including after a goalie move.
            int otherPlayerIndex = 0;

            //goalie can move defenceman
            if(playerIndex == 0 || playerIndex == 3)
            {
                otherPlayerIndex = UnityEngine.Random.Range(1, 2);
            }

            Vector3 velocity = awayPlayers[otherPlayerIndex].velocity;
            velocity.z = 0.5f * awayPlayerVelocity;

            // The penalised away player is not pushed, even when the random pick lands on it.
            if(!penaltyAwayTeam || penaltyPlayerIndex != otherPlayerIndex)
            {
                //set player velocity
                awayPlayers[otherPlayerIndex].velocity = velocity;
                AudioManager.Instance.PlayClip(acSkate);
            }
        }
    }

    /// <summary>
    /// Fires the trigger on every rink player's Animator and on every reserve. This needs an
    /// Animator on each player rigidbody's GameObject.
    /// </summary>
    private void AnimatePlayers(bool home, string triggerName)
    {
        if(home)
        {
            for(int i = 0; i < homePlayers.Length; i++)
            {
                homePlayers[i].GetComponent<Animator>().SetTrigger(triggerName);
            }

            for(int i = 0; i < homePlayersReserve.Length; i++)
            {
                homePlayersReserve[i].SetTrigger(triggerName);
            }
        }
        else
        {
            for(int i = 0; i < awayPlayers.Length; i++)
            {
                awayPlayers[i].GetComponent<Animator>().SetTrigger(triggerName);
            }

            for(int i = 0; i < awayPlayersReserve.Length; i++)
            {
                awayPlayersReserve[i].SetTrigger(triggerName);
            }
        }
    }

    //-----------------------------------------------------------
    private void Puck_OnAwayGoal()
    {
        // A goal counts only during live play. With reversed play the side is swapped so the
        // scoreboard follows the league's home and away teams.
        if(m_ScoreBoard != null && state == GameState.GameOn)
        {
            if(m_ReversePlay)
            {
                m_Puck_OnHomeGoalPending = true;
            }
            else
            {
                m_Puck_OnAwayGoalPending = true;
            }
        }
    }

    //-----------------------------------------------------------
    private void Puck_OnHomeGoal()
    {
        if(m_ScoreBoard != null && state == GameState.GameOn)
        {
            if(m_ReversePlay)
            {
                m_Puck_OnAwayGoalPending = true;
            }
            else
            {
                m_Puck_OnHomeGoalPending = true;
            }
        }
    }

    //-----------------------------------------------------------
    void Update()
    {
        // Update order matters: ad flags, then Escape, then extra time, then at most one goal or
        // over-rink event, then the goal delay, then input and clocks.
        if (m_AdManager_OnInterstitialStatusChangedPending)
        {
            m_AdManager_OnInterstitialStatusChangedPending = false;

            if(goSponsorPanel.activeSelf)
            {
                goSponsorPanel.SetActive(false);
            }
        }

        // Takes two frames: the first shows the sponsor panel, and the next, finding it active,
        // clears the flag and shows the interstitial.
        if (m_ShowInterstitial)
        {
            if(goSponsorPanel.activeSelf)
            {
                m_ShowInterstitial = false;
                AdManager.Instance.ShowInterstitial(false, AdManager.InterstitialOperators.None);
            }
            else
            {
                goSponsorPanel.SetActive(true);
            }
        }

        // Escape closes the first open layer in this order: sponsor panel, penalty dialog, menu
        // dialogs. Only when none of these is open does it pause a running game.
        if(Input.GetKeyUp(KeyCode.Escape))
        {
            if(goSponsorPanel.activeSelf)
            {
                goSponsorPanel.SetActive(false);
                return;
            }
            else if(penaltyDlg.gameObject.activeSelf)
            {
                penaltyDlg.HandleEscapeKey ();
                return;
            }
            else if(m_MenuManager.CheckAndCloseDialogs(state == GameState.MainMenu))
            {
                //some dialog was opened
                //check for game pause
                if(state == GameState.Overtime)
                {
                    OverTimeDlgContinue();
                }
                else if(state == GameState.GamePause)
                {
                    SetGameState(GameState.GamePauseResume);
                }
                return;
            }
            else if(state != GameState.MainMenu)
            {
                SetGameState(GameState.GamePause);
            }
        }
        
        // Reward for the extra-time video: players are reset and the game resumes with 30 s on the
        // clock in regular time.
        if(m_AddMoreTimePending)
        {
            mainCamAnim.SetBool("GameCam", true);
            AnimatePlayers(true, "Reset");
            AnimatePlayers(false, "Reset");
            ResetPlayerPositions();

            m_AddMoreTimePending = false;
            gameTimer = 30.0f;
            secondTimer = 0.0f;
            UpdateGameTime();
            camAdjust.setGameMode = true;
            SetGameState(GameState.GameOn);
        }

        if(m_Puck_OnAwayGoalPending)
        {
            m_Puck_OnAwayGoalPending = false;
            // An over-rink event from the same frame is dropped, so it cannot restart play during
            // the goal delay.
            m_Puck_OnPuckOverRinkPending = false;

            if(m_ScoreBoard != null && state == GameState.GameOn)
            {
                // Entering Goal first makes the state checks in the goal handlers fail, so further
                // goal events are ignored until play restarts.
                SetGameState(GameState.Goal);
                AudioManager.Instance.PlayClip(acRefereeWhistle);
                m_ScoreBoard.IncAwayGoals();

                if(!m_ReversePlay)
                {
                    AudioManager.Instance.PlayClip(audioAwayGoal);
                    goHomeGoalLight.SetActive(true);
                    AnimatePlayers(true, "OwnGoal");
                    AnimatePlayers(false, "Goal");

                    //own goal
                    if(penaltyHomeTeam)
                    {
                        // A goal by the team that is short a player ends the penalty at once.
                        PenaltyOver();
                    }
                }
                else
                {
                    goAwayGoalLight.SetActive(true);
                    AudioManager.Instance.PlayClip(audioHomeGoal);
                    AnimatePlayers(true, "Goal");
                    AnimatePlayers(false, "OwnGoal");

                    //own goal
                    if(penaltyAwayTeam)
                    {
                        PenaltyOver();
                    }
                }
            }
        }
        else if(m_Puck_OnHomeGoalPending)
        {
            m_Puck_OnHomeGoalPending = false;
            m_Puck_OnPuckOverRinkPending = false;

            if(m_ScoreBoard != null && state == GameState.GameOn)
            {
                SetGameState(GameState.Goal);
                m_ScoreBoard.IncHomeGoals();
                AudioManager.Instance.PlayClip(acRefereeWhistle);

                if(!m_ReversePlay)
                {
                    goAwayGoalLight.SetActive(true);
                    AudioManager.Instance.PlayClip(audioHomeGoal);
                    AnimatePlayers(true, "Goal");
                    AnimatePlayers(false, "OwnGoal");

                    //own goal
                    if(penaltyAwayTeam)
                    {
                        PenaltyOver();
                    }
                }
                else
                {
                    AudioManager.Instance.PlayClip(audioAwayGoal);
                    goHomeGoalLight.SetActive(true);
                    AnimatePlayers(true, "OwnGoal");
                    AnimatePlayers(false, "Goal");

                    //own goal
                    if(penaltyHomeTeam)
                    {
                        PenaltyOver();
                    }
                }

            }
        }
        else if(m_Puck_OnPuckOverRinkPending)
        {
            // Re-entering GameOn restarts the puck through PuckStart. No score changes.
            m_Puck_OnPuckOverRinkPending = false;
            SetGameState(GameState.GameOn);
        }

        //----------------------------------------------
        if(state == GameState.Goal)
        {
            goalTimer += Time.deltaTime;

            if(goalTimer >= goalDelay)
            {
                // In overtime the first goal decides the match, so once the goal delay ends the
                // game moves to GameEnd instead of restarting play.
                if(!m_overTime)
                {
                    SetGameState(GameState.GameOn);
                }
                else
                {
                    UpdateResultsText();
                    SetGameState(GameState.GameEnd);
                }
            }
        }

        //----------------------------------------------
        if(gameOn)
        {
            // Mouse input is checked first. Touch input is used only on the frame a touch begins.
            if(Input.GetMouseButtonDown(0))
            {
                HandleInputDown(cam.ScreenPointToRay(Input.mousePosition));
            }
            else if(Input.touchCount > 0)
            {
                Touch touch = Input.GetTouch(0);

                if(touch.phase == TouchPhase.Began)
                {
                    HandleInputDown(cam.ScreenPointToRay(touch.position));
                }
            }

            if(state == GameState.GameOn)
            {
                // The penalty clock runs only in live play, including overtime, and stops during
                // goal delays and pauses.
                if(penaltyHomeTeam || penaltyAwayTeam)
                {
                    penaltyTimer -= Time.deltaTime;
                    UpdatePenaltyTime(false);

                    if(penaltyTimer <= 0.0f)
                    {
                        PenaltyOver();
                    }
                }

                if(!m_overTime)
                {
                    gameTimer -= Time.deltaTime;

                    // The referee button appears once per match, when the clock first reaches the
                    // random point drawn at StartGame.
                    if(!m_RefereeButtonUsed && gameTimer <= m_RefereeButtonTimer)
                    {
                        m_RefereeButtonUsed = true;
                        goRefereeButton.SetActive(true);
                        GUIAnimSystem.Instance.MoveIn(goRefereeButton.transform, true);
                    }

                    if(gameTimer <= 0.0f)
                    {
                        gameTimer = 0.0f;
                        UpdateGameTime();
                        UpdateResultsText();

                        AudioManager.Instance.PlayClip(acHorn);

                        // Regulation ends with the horn: a decided score ends the game, and a tie
                        // goes to overtime.
                        if(m_ScoreBoard.HomeGoals != m_ScoreBoard.AwayGoals)
                        {
                            SetGameState(GameState.GameEnd);
                        }
                        else
                        {
                            SetGameState(GameState.Overtime);
                        }
                    }

                    secondTimer += Time.deltaTime;

                    if(gameTimer > 0.0f)
                    {
                        // In the last 4 s the clock text is rebuilt every frame rather than once a
                        // second.
                        if(secondTimer >= 1.0f || gameTimer < 4.0f)
                        {
                            secondTimer -= 1.0f;
                            UpdateGameTime();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reactivates the puck if an earlier state hid it, then starts it again.
    /// </summary>
    private void PuckStart()
    {
        if(!puck.gameObject.activeSelf)
        {
            puck.gameObject.SetActive(true);
        }

        puck.StartPuck();
    }

    //-----------------------------------------------------------
    private void HandleInputDown(Ray ray)
    {
        // Finds the tapped home player by comparing the hit transform's name with each rigidbody's
        // name, so the names must be distinct. The penalised player is skipped.
        if(Physics.Raycast(ray, out m_HitInfo, Mathf.Infinity, playerTriggerMask))
        {
            for(int i = 0; i < homePlayers.Length; i++)
            {
                if(penaltyHomeTeam && penaltyPlayerIndex == i)
                {
                    continue;
                }

                if(m_HitInfo.transform.name == homePlayers[i].name)
                {
                    Vector3 v = homePlayers[i].velocity;

                    if(m_HitInfo.transform.tag == "Goalie")
                    {
                        // The tapped player is pushed away from the tap point. For example, a tap
                        // at x 1 on a goalie at x 2 gives v.x = +goalieVelocity.
                        if(m_HitInfo.point.x < homePlayers[i].position.x)
                        {
                            v.x = goalieVelocity;
                        }
                        else
                        {
                            v.x = -goalieVelocity;
                        }
                    }
                    else if(m_HitInfo.point.z < homePlayers[i].position.z)
                    {
                        v.z = playerVelocity;
                    }
                    else
                    {
                        v.z = -playerVelocity;
                    }

                    homePlayers[i].velocity = v;
                    AudioManager.Instance.PlayClip(acSkate);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Only logs what entered the trigger. It has no effect on play.
    /// </summary>
    private void OnTriggerEnter(Collider col)
    {
        Debug.Log("OnTriggerEnter: " + col.transform.name);
    }

    #region Game UI
    //-----------------------------------------------------------
    public void PauseButton()
    {
        AudioManager.Instance.PlayButtonClick();
        SetGameState(GameState.GamePause);
    }

    //-----------------------------------------------------------
    public void PauseResumeButton()
    {
        AudioManager.Instance.PlayButtonClick();
        SetGameState(GameState.GamePauseResume);
    }

    //-----------------------------------------------------------
    public void PlayGameButton()
    {
        m_MenuManager.OpenQuickMatchDlg();
    }

    //-----------------------------------------------------------
    public void GameQuit()
    {
        AudioManager.Instance.PlayButtonClick();

        // QuitGame returns to the main menu first. HandleGameEnd then reads the scores and
        // gameTimer, which the menu transition leaves unchanged.
        SetGameState(GameState.QuitGame);
        HandleGameEnd();
    }

    //-----------------------------------------------------------
    private void SetSliders()
    {
        // Slider values are mixer volumes in dB from -80 to 0. A stored value outside that range,
        // such as 5, and a missing key both fall back to -20.
        if(PlayerPrefs.HasKey("AudioVol"))
        {
            float f = PlayerPrefs.GetFloat("AudioVol", 1.0f);

            if(f < -80.0f || f > 0.0f)
            {
                f = -20.0f;
            }

            sliderAudio.value = f;
        }
        else
        {
            sliderAudio.value = -20.0f;
        }

        if(PlayerPrefs.HasKey("MusicVol"))
        {
            float f = PlayerPrefs.GetFloat("MusicVol", 1.0f);

            if(f < -80.0f || f > 0.0f)
            {
                f = -20.0f;
            }

            sliderMusic.value = f;
        }
        else
        {
            sliderMusic.value = -20.0f;
        }
    }

    public void OnSliderAudioChanged()
    {
        // Writes the slider value to the mixer's exposed SFXVol parameter.
        mainAudioMixer.SetFloat("SFXVol", sliderAudio.value);
    }

    public void OnSliderMusicChanged()
    {
        mainAudioMixer.SetFloat("MusicVol", sliderMusic.value);
    }

    /// <summary>
    /// Saves the volume settings when the app is sent to the background.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if(pauseStatus)
        {
            PlayerPrefs.SetFloat("MusicVol", sliderMusic.value);
            PlayerPrefs.SetFloat("AudioVol", sliderAudio.value);
            PlayerPrefs.Save();
        }
    }

    //-----------------------------------------------------------
    public void SettingsExit()
    {
        PlayerPrefs.SetFloat("MusicVol", sliderMusic.value);
        PlayerPrefs.SetFloat("AudioVol", sliderAudio.value);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The puck is active only when showPuck is true, and showing it also starts it. The home and
    /// away groups are switched together.
    /// </summary>
    public void ShowTeamsAndPuck(bool showTeam, bool showPuck)
    {
        puck.gameObject.SetActive(showPuck);

        if(showPuck)
        {
            puck.StartPuck();
        }

        goHomeTeamGroup.SetActive(showTeam);
        goAwayTeamGroup.SetActive(showTeam);
    }

    /// <summary>
    /// Writes the final score, for example "3 - 2", to every results label, and adds "  (OT)" when
    /// overtime was played.
    /// </summary>
    void UpdateResultsText()
    {
        for(int i = 0; i < textGameResults.Length; i++)
        {
            textGameResults[i].text = m_ScoreBoard.HomeGoals.ToString() + " - " + m_ScoreBoard.AwayGoals.ToString();

            if(m_overTime)
            {
                textGameResults[i].text += "  (OT)";
            }
        }
    }

    //-----------------------------------------------------------
    public void OverTimeDlgContinue()
    {
        // The clock label reads "OT", since gameTimer stays at 0 during overtime. The puck is
        // hidden so that GameOn's PuckStart starts it again.
        txtGameTime.text = "OT";
        puck.gameObject.SetActive(false);
        SetGameState(GameState.GameOn);
    }

    //-----------------------------------------------------------
    public void AddMoreTimeRewardButton()
    {
        // Logs the request, then asks for reward video 1. AdManager_OnRewardVideoCompleted grants
        // the extra time when id 1 completes.
        SCAnalytics.LogEvent("TapIceHockey", "Add More Time", "Ad Show", 1);
        AdManager.Instance.showRewardVideo(1);
    }

    //-----------------------------------------------------------
    public void PenaltyYesWithAdButton()
    {
        // Asks for reward video 2.
        AdManager.Instance.showRewardVideo(2);
    }

    public void SetPenalty(bool home)
    {
        //set player that should go to penalty room
        penaltyPlayerIndex = UnityEngine.Random.Range(0,3);
        // A penalty lasts 20 s. The player index drawn just above is 0, 1 or 2, so it never
        // selects player 3.
        penaltyTimer = 20.0f;

        if(home)
        {
            penaltyHomeTeam = true;
            penaltyAwayTeam = false;
            goPenaltyAway.SetActive(false);
            goPenaltyHome.SetActive(true);
            goPenaltyHomeParticle.SetActive(true);

            // The penalised player is moved to the penalty box spot. PenaltyOver later returns it
            // to its start position.
            homePlayers[penaltyPlayerIndex].transform.position = trPenaltyHomePos.position;
            homePlayers[penaltyPlayerIndex].transform.rotation = trPenaltyHomePos.rotation;
        }
        else
        {
            penaltyHomeTeam = false;
            penaltyAwayTeam = true;
            goPenaltyAway.SetActive(true);
            goPenaltyHome.SetActive(false);
            goPenaltyAwayParticle.SetActive(true);

            awayPlayers[penaltyPlayerIndex].transform.position = trPenaltyAwayPos.position;
            awayPlayers[penaltyPlayerIndex].transform.rotation = trPenaltyAwayPos.rotation;
        }

        UpdatePenaltyTime(true);
        // Live play resumes at once. This also restarts the puck.
        SetGameState(GameState.GameOn);
    }

    //-----------------------------------------------------------
    public void PenaltyCanceled()
    {
        // Closes the referee dialog outcome without a penalty and restarts play.
        SetGameState(GameState.GameOn);
    }

    //-----------------------------------------------------------
    public void RefereeButton()
    {
        AudioManager.Instance.PlayButtonClick();
        goRefereeButton.SetActive(false);
        SetGameState(GameState.RefereeDlg);
    }
    #endregion

    /// <summary>
    /// Picks the menu or game track from the current state. The clip is only replaced, and the
    /// mixer snapshot only changed, when the clip differs, so repeated calls do not restart the
    /// music.
    /// </summary>
    private void SetBackgroundMusic()
    {
        if(state == GameState.MainMenu)
        {
            if(asMusic.clip != acMainMenu)
            {
                if(asMusic.isPlaying)
                {
                    asMusic.Stop();
                }

                asMusic.clip = acMainMenu;
                asMusic.Play();
                menuSnapshot.TransitionTo(m_TransitionIn);
            }
        }
        else
        {
            if(asMusic.clip != acGame)
            {
                if(asMusic.isPlaying)
                {
                    asMusic.Stop();
                }
                asMusic.clip =  acGame;
                asMusic.Play();
                gameSnapshot.TransitionTo(m_TransitionIn);
            }
        }
    }

    /// <summary>
    /// Returns the penalised player to its start spot with identity rotation and plays the particle
    /// effect. If neither penalty flag is set, the away branch runs.
    /// </summary>
    void PenaltyOver()
    {
        if(penaltyHomeTeam)
        {
            goPenaltyHomeParticle.SetActive(true);
            homePlayers[penaltyPlayerIndex].transform.position = homeStartPos[penaltyPlayerIndex];
            homePlayers[penaltyPlayerIndex].transform.rotation = Quaternion.identity;
        }
        else
        {
            goPenaltyAwayParticle.SetActive(true);
            awayPlayers[penaltyPlayerIndex].transform.position = awayStartPos[penaltyPlayerIndex];
            awayPlayers[penaltyPlayerIndex].transform.rotation = Quaternion.identity;
        }

        penaltyHomeTeam = false;
        penaltyAwayTeam = false;
        goPenaltyAway.SetActive(false);
        goPenaltyHome.SetActive(false);
    }

    //-----------------------------------------------------------
    public void LeagueButtonPress()
    {
        // Opens league creation when no league exists, and the league dialog otherwise.
        if(!leagueManager.HasLeague())
        {
            m_MenuManager.OpenCreateLeagueDlg();
        }
        else
        {
            m_MenuManager.OpenLeagueDlg();
        }
    }

    //-----------------------------------------------------------
    public void PlayQuickMatch(int homeTeamId)
    {
        SCAnalytics.LogEvent("TapIceHockey", "Play", "Quick Match", 1);

        m_HomeTeamId = homeTeamId;
        // Random.Range with int bounds gives 0 to 9. On a clash the away id is shifted: home 0
        // gives 1, and for example home 4 with a draw of 4 gives 3.
        m_AwayTeamId = UnityEngine.Random.Range(0, 10);

        if(m_AwayTeamId == m_HomeTeamId)
        {
            if(m_HomeTeamId == 0)
            {
                m_AwayTeamId ++;
            }
            else
            {
                m_AwayTeamId --;
            }
        }

        m_LeagueMatch = false;
        // Quick matches are never reversed, and they never report a league result.
        m_ReversePlay = false;

        //set Team Materials
        smrHomeTeam.material = leagueManager.GetTeamMaterial(m_HomeTeamId);
        smrAwayTeam.material = leagueManager.GetTeamMaterial(m_AwayTeamId);

        //Home team player size
        Vector3 goalsize, defense1size, defense2size, centersize;
        // The away side's collider sizes follow the opponent's AI profile from the league manager.
        leagueManager.SetEnemyAI(m_AwayTeamId, out goalsize, out defense1size, out centersize, out defense2size);

        //Away team player size
        bcAwayTeam[0].size = goalsize;
        bcAwayTeam[1].size = defense1size;
        bcAwayTeam[2].size = defense2size;
        bcAwayTeam[3].size = centersize;

        gameGoPanel.txtHomeTeam.text = leagueManager.GetTeamName(m_HomeTeamId, false);
        gameGoPanel.txtAwayTeam.text = leagueManager.GetTeamName(m_AwayTeamId, false);

        gameGoPanel.txtLeague.gameObject.SetActive(false);
        gameGoPanel.txtRound.text = "QUICK MATCH";

        m_ScoreBoard.SetTeamNames(gameGoPanel.txtHomeTeam.text, gameGoPanel.txtAwayTeam.text);
        SetGameState(GameState.StartGame);
    }

    //-----------------------------------------------------------
    public void PlayLeagueMatch()
    {
        SCAnalytics.LogEvent("TapIceHockey", "Play", "League Match", 1);

        int homeTeamId = 0;
        int awayTeamId = 0;

        // The league decides both teams. Whichever one is not the player's team becomes the enemy,
        // and play is reversed when the player is the visitor.
        leagueManager.GetNextGameTeamIds(out homeTeamId, out awayTeamId);
        m_HomeTeamId = homeTeamId;
        m_AwayTeamId = awayTeamId;
        m_LeagueMatch = true;

        int enemyTeamId = 0;

        //visitor team
        if(homeTeamId == leagueManager.PlayerTeamID)
        {
            enemyTeamId = awayTeamId;
            m_ReversePlay = false;

            //set Team Materials
            smrHomeTeam.material = leagueManager.GetTeamMaterial(homeTeamId);
            smrAwayTeam.material = leagueManager.GetTeamMaterial(awayTeamId);
        }
        else
        {
            enemyTeamId = homeTeamId;
            m_ReversePlay = true;

            //set Team Materials
            smrHomeTeam.material = leagueManager.GetTeamMaterial(awayTeamId);
            smrAwayTeam.material = leagueManager.GetTeamMaterial(homeTeamId);
        }

        //Away team player size
        Vector3 goalsize, defense1size, defense2size, centersize;
        leagueManager.SetEnemyAI(enemyTeamId, out goalsize, out defense1size, out centersize, out defense2size);

        //Away team player size
        bcAwayTeam[0].size = goalsize;
        bcAwayTeam[1].size = defense1size;
        bcAwayTeam[2].size = defense2size;
        bcAwayTeam[3].size = centersize;

        gameGoPanel.txtHomeTeam.text = leagueManager.GetTeamName(homeTeamId, false);
        gameGoPanel.txtAwayTeam.text = leagueManager.GetTeamName(awayTeamId, false);

        if(!gameGoPanel.txtLeague.gameObject.activeSelf)
        {
            gameGoPanel.txtLeague.gameObject.SetActive(true);
        }

        // Regular season shows CurrentRound + 1. Playoff rounds 0 to 2 show "SEMI-FINAL ROUND 1"
        // to "3", and later rounds count again from 1, for example round 3 gives "FINAL ROUND 1".
        if(leagueManager.IsRegularSeason())
        {
            gameGoPanel.txtRound.text = "ROUND " + (leagueManager.CurrentRound + 1).ToString();
        }
        else
        {
            int round = leagueManager.PlayoffRound;
            if(round >= 0 && round <= 2)
            {
                gameGoPanel.txtRound.text = "SEMI-FINAL ROUND " + (round+1).ToString();
            }
            else
            {
                gameGoPanel.txtRound.text = "FINAL ROUND " + (round-2).ToString();
            }
        }

        m_ScoreBoard.SetTeamNames(gameGoPanel.txtHomeTeam.text, gameGoPanel.txtAwayTeam.text);
        SetGameState(GameState.StartGame);
    }

    //-----------------------------------------------------------
    private void HandleGameEnd()
    {
        // A league result is recorded only after a league match whose clock ran out. Quitting
        // mid-game records nothing, and the flag is cleared before saving.
        if(m_LeagueMatch && gameTimer <= 0.0f)
        {
            m_LeagueMatch = false;

            if(leagueManager.IsRegularSeason())
            {
                leagueManager.SetPlayerGameResult(m_ScoreBoard.HomeGoals, m_ScoreBoard.AwayGoals, m_overTime);
                leagueManager.GenerateRoundGames(false);
                leagueManager.MoveToNextRound();
            }
            else
            {
                leagueManager.SetPlayoffGameResult(m_ScoreBoard.HomeGoals, m_ScoreBoard.AwayGoals, m_overTime);
                leagueManager.GeneratePlayoffGames();
                leagueManager.MoveToNextPlayoffRound();
            }

            leagueManager.SaveLeague();
            m_MenuManager.OpenLeagueDlg();
        }
    }

    //-----------------------------------------------------------
    public void StartIntroEnd()
    {
        if(state == GameState.StartIntro)
        {
            SetGameState(GameState.GameOn);
        }
    }

    #region Rate Game
    /// <summary>
    /// Runs on each return to the main menu. Until the like prompt is done, "mco" counts down from
    /// 15, and at 0 it is reset to 20 and the like dialog opens instead of an ad. For example, a
    /// fresh install reaches 0 on the 15th menu return.
    /// </summary>
    private void ShowInterstitial()
    {
        if(!PlayerPrefs.HasKey("LikeGameDone"))
        {
            int mco = PlayerPrefs.GetInt("mco", 15);
            mco --;

            if(mco <= 0)
            {
                mco = 20;
                PlayerPrefs.SetInt("mco", mco);
                m_MenuManager.OpenLikeGameDlg();
                return;
            }
            else
            {
                PlayerPrefs.SetInt("mco", mco);
            }
        }

        // The interstitial itself is shown from Update through m_ShowInterstitial, after the
        // sponsor panel has been up for a frame.
        if(AdManager.Instance.CanShowInterstitialAd(true))
        {
            if(AdManager.Instance.HasInterstitial())
            {
                m_ShowInterstitial = true;
            }
        }
    }

    //-----------------------------------------------------------
    public void RateGame()
    {
        SCAnalytics.LogEvent("TapIceHockey", "Like Game", "Rate Yes", 1);
        // Marks the like prompt done, so ShowInterstitial stops counting and never opens it again.
        PlayerPrefs.SetInt("LikeGameDone", 1);

        Application.OpenURL("market://details?id=com.ixdano.tap.hockey");
    }

    //-----------------------------------------------------------
    public void RateGameLater()
    {
        SCAnalytics.LogEvent("TapIceHockey", "Like Game", "Rate Later", 1);
        // Postpones the rating prompt by a full 20 menu returns.
        PlayerPrefs.SetInt("mco", 20);
    }

    //-----------------------------------------------------------
    public void LikeGameYes()
    {
        SCAnalytics.LogEvent("TapIceHockey", "Like Game", "Like Yes", 1);
        m_MenuManager.OpenRateGamePanel();
    }

    //-----------------------------------------------------------
    public void LikeGameNo()
    {
        SCAnalytics.LogEvent("TapIceHockey", "Like Game", "Like No", 1);
        // Answering no also ends the prompt for good.
        PlayerPrefs.SetInt("LikeGameDone", 1);
    }
    #endregion
}
