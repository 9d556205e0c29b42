/*
 * Builds a playable scene without a scene file and drives it from typed commands. The constructor
 * places the objects whose layout matters, such as the camera, players, puck and nets. Fill then
 * creates every other unset public reference field by reflection, with one shared instance for
 * each game script type, and the dialogs and panels start hidden. Click presses the first
 * registered button of a name that OnScreen finds visible, and Run advances the engine after each
 * command.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's scene, built in code: the objects and links the scripts need, each unset public field
/// of a script filled with a new object named after the field. Runs the frame loop and plays the
/// player's typed commands.
/// </summary>
public class GameScene
{
    /// <summary>
    /// Printed for an unknown command or a number that fails to parse.
    /// </summary>
    public const string Commands = "commands: wait S | click NAME [N] | tap X Y | key Escape | slide NAME V | background | foreground";

    public readonly GameLogic   game;
    public readonly MenuManager menu;

    /// <summary>
    /// GameLogic is entered by hand, so scripts that link back to it get this same instance.
    /// </summary>
    private readonly Dictionary<Type, Component> m_Scripts = new Dictionary<Type, Component>();
    /// <summary>
    /// Searched in insertion order; when button is set, it must be active too, and press gets the
    /// typed number or -1.
    /// </summary>
    private readonly List<(string name, GameObject panel, GameObject button, Action<int> press)> m_Buttons = new List<(string, GameObject, GameObject, Action<int>)>();
    /// <summary>
    /// While any of these is active, buttons on other panels count as covered.
    /// </summary>
    private readonly List<GameObject> m_Dialogs = new List<GameObject>();

    //-----------------------------------------------------------
    public GameScene()
    {
        GameObject main = new GameObject("GameLogic");
        main.AddComponent<AudioSource>();
        game = main.AddComponent<GameLogic>();
        m_Scripts[typeof(GameLogic)] = game;

        GameObject sound = new GameObject("AudioManager");
        sound.AddComponent<AudioSource>();
        Fill(sound.AddComponent<AudioManager>());

        //the camera looks straight down at the rink from above its centre
        GameObject camera = new GameObject("cam");
        camera.transform.position = new Vector3(0.0f, 50.0f, 0.0f);
        game.cam = camera.AddComponent<Camera>();
        game.camAdjust = camera.AddComponent<CameraAdjust>();
        game.mainCamAnim = camera.AddComponent<Animator>();

        //skaters defence 1, defence 2, centre, then the goalie; the home team plays up the screen
        float[,] layout = { { -6.0f, 14.0f }, { 6.0f, 14.0f }, { 0.0f, 7.0f }, { 0.0f, 24.0f } };
        game.homePlayers = new Rigidbody[4];
        game.awayPlayers = new Rigidbody[4];
        for(int i = 0; i < 4; i++)
        {
            // For index 3 this puts the home goalie at z -24 and the away goalie at z 24, three
            // units in front of the nets at -27 and 27.
            game.homePlayers[i] = Player("homePlayers" + i, i == 3, 8, new Vector3(layout[i, 0], 0.0f, -layout[i, 1]));
            game.awayPlayers[i] = Player("awayPlayers" + i, i == 3, 9, new Vector3(layout[i, 0], 0.0f, layout[i, 1]));
        }
        // 1 << 8 is 256, the mask of layer 8 alone, where the home players are.
        game.playerTriggerMask = 1 << 8;

        BoxCollider[] zones = game.awayPlayers.Select(p => p.GetComponent<BoxCollider>()).ToArray();
        // GameLogic takes the zones goalie first, but the puck below takes them skaters 0 to 2
        // then goalie 3, the index it reports with OnAwayTrigger.
        game.bcAwayTeam = new[] { zones[3], zones[0], zones[1], zones[2] };

        GameObject goPuck = new GameObject("puck");
        goPuck.AddComponent<Rigidbody>().drag = 0.1f;
        goPuck.AddComponent<BoxCollider>();
        game.puck = goPuck.AddComponent<Puck>();
        // The puck entering the home net raises OnAwayGoal; entering the away net raises
        // OnHomeGoal.
        game.puck.homeNet = Net("homeNet", -27.0f);
        game.puck.awayNet = Net("awayNet", 27.0f);
        game.puck.awayPlayerZones = zones;

        game.goHomeGoalLight = new GameObject("goHomeGoalLight").AddComponent<GoalLight>().gameObject;
        game.goAwayGoalLight = new GameObject("goAwayGoalLight").AddComponent<GoalLight>().gameObject;
        game.textGameResults = new[] { new GameObject("txtVictoryResult").AddComponent<Text>(), new GameObject("txtDefeatResult").AddComponent<Text>() };

        Fill(game);
        menu = game.m_MenuManager;
        game.trPenaltyHomePos.position = new Vector3(-14.0f, 0.0f, -2.0f);
        game.trPenaltyAwayPos.position = new Vector3(14.0f, 0.0f, 2.0f);
        // GetTeamMaterial indexes this by team id, and PenaltyDlg matches a side's material
        // against it, so each of the ten teams needs its own material.
        game.leagueManager.teamMaterials = Enumerable.Range(0, LeagueManager.TeamCount).Select(i => new Material { name = "team" + i }).ToArray();
        game.gameGoPanel.txtLeague.text = "LEAGUE";

        foreach(Slider slider in new[] { game.sliderAudio, game.sliderMusic })
        {
            slider.minValue = -80.0f;
            slider.maxValue = 0.0f;
        }
        game.sliderAudio.onValueChanged += v => game.OnSliderAudioChanged();
        game.sliderMusic.onValueChanged += v => game.OnSliderMusicChanged();

        // Any public GameObject field of MenuManager other than goMainMenu counts as a dialog.
        m_Dialogs.AddRange(typeof(MenuManager).GetFields().Where(f => f.FieldType == typeof(GameObject) && f.Name != "goMainMenu").Select(f => (GameObject)f.GetValue(menu)));
        m_Dialogs.Add(game.penaltyDlg.gameObject);

        foreach(GameObject go in m_Dialogs.Concat(new[] { menu.goMainMenu, game.gameGoPanel.gameObject, game.m_ScoreBoard.gameObject, game.goGameMenu, game.goRefereeButton,
            game.goSponsorPanel, game.goHomeGoalLight, game.goAwayGoalLight, game.goPenaltyHomeParticle, game.goPenaltyAwayParticle, game.goDefeatAdBtn, game.penaltyDlg.goNoPenaltyButton }))
        {
            // Everything listed starts hidden, so only what the game's scripts turn on is shown.
            go.SetActive(false);
        }

        // Entries of the same name, such as Back, are told apart by which panel is visible.
        // Handlers that do nothing rely on Click hiding the dialog.
        Button("Play", menu.goMainMenu, n => game.PlayGameButton());
        Button("League", menu.goMainMenu, n => game.LeagueButtonPress());
        Button("Settings", menu.goMainMenu, n => menu.OpenSettingsDlg());
        Button("Team", menu.goQuickMatchDlg, n => game.PlayQuickMatch(n));
        Button("Back", menu.goQuickMatchDlg, n => { });
        Button("Back", menu.goSettingsDlg, n => game.SettingsExit());
        Button("Team", menu.goCreateLeagueDlg, n => game.leagueManager.CreateLeague(n));
        Button("Back", menu.goCreateLeagueDlg, n => { });
        // Clickable only while UpdateLeagueDlg shows goPlayMatchButton, which it does only while a
        // league is being played.
        Button("PlayMatch", menu.goLeagueDlg, n => game.PlayLeagueMatch(), game.leagueManager.goPlayMatchButton);
        Button("Back", menu.goLeagueDlg, n => { });
        Button("Pause", game.goGameMenu, n => game.PauseButton());
        Button("Referee", game.goGameMenu, n => game.RefereeButton(), game.goRefereeButton);
        Button("Resume", menu.goGamePauseDlg, n => game.PauseResumeButton());
        Button("Quit", menu.goGamePauseDlg, n => game.GameQuit());
        Button("Continue", menu.goOverTimeDlg, n => game.OverTimeDlgContinue());
        Button("Continue", menu.goVictoryDlg, n => game.GameQuit());
        Button("Continue", menu.goDefeatDlg, n => game.GameQuit());
        Button("AddTime", menu.goDefeatDlg, n => game.AddMoreTimeRewardButton(), game.goDefeatAdBtn);
        Button("Accept", game.penaltyDlg.gameObject, n => game.penaltyDlg.AcceptButton());
        Button("NoPenalty", game.penaltyDlg.gameObject, n => game.PenaltyYesWithAdButton(), game.penaltyDlg.goNoPenaltyButton);
        Button("Yes", menu.goLikeGameDlg, n => game.LikeGameYes());
        Button("No", menu.goLikeGameDlg, n => game.LikeGameNo());
        Button("Rate", menu.goRateGamePanel, n => game.RateGame());
        Button("Later", menu.goRateGamePanel, n => game.RateGameLater());
    }

    //-----------------------------------------------------------
    private Rigidbody Player(string name, bool goalie, int layer, Vector3 position)
    {
        GameObject go = new GameObject(name);
        go.tag = goalie ? "Goalie" : "Untagged";
        go.layer = layer;
        go.transform.position = position;
        go.AddComponent<Animator>();

        //a home player's box is hit by taps, an away player's box is its AI zone
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.size = new Vector3(2.0f, 2.0f, 2.0f);
        // Away boxes are triggers, so the puck passes through them and Puck.OnTriggerEnter reports
        // each entry.
        box.isTrigger = layer == 9;

        Rigidbody rb = go.AddComponent<Rigidbody>();
        rb.drag = 1.5f;
        return rb;
    }

    //-----------------------------------------------------------
    private Collider Net(string name, float z)
    {
        GameObject go = new GameObject(name);
        go.transform.position = new Vector3(0.0f, 0.0f, z);

        BoxCollider box = go.AddComponent<BoxCollider>();
        box.size = new Vector3(4.0f, 2.0f, 2.0f);
        box.isTrigger = true;
        return box;
    }

    //-----------------------------------------------------------
    private void Fill(Component script)
    {
        foreach(FieldInfo f in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            Type t = f.FieldType;

            // Fields that are already set are skipped, which keeps the ones the constructor
            // assigned by hand.
            if(t.IsValueType || f.GetValue(script) != null)
            {
                continue;
            }

            object value;
            if(t.IsArray)
            {
                // Arrays come out empty, so code that indexes them needs them replaced, as
                // teamMaterials is.
                value = Array.CreateInstance(t.GetElementType(), 0);
            }
            else if(t == typeof(GameObject))
            {
                value = new GameObject(f.Name);
            }
            else if(t == typeof(Transform))
            {
                value = new GameObject(f.Name).transform;
            }
            else if(typeof(MonoBehaviour).IsAssignableFrom(t) && t.Assembly == typeof(GameLogic).Assembly)
            {
                //one object a script of the game, shared by all that link to it
                if(!m_Scripts.TryGetValue(t, out Component c))
                {
                    // Registered before it is filled, so a cycle such as MenuManager and
                    // LeagueManager linking to each other finds this instance instead of
                    // recursing.
                    c = m_Scripts[t] = new GameObject(f.Name).AddComponent(t);
                    Fill(c);
                }
                value = c;
            }
            else if(typeof(Component).IsAssignableFrom(t))
            {
                // Other components, such as Text or Slider, get a fresh object for each field and
                // are never shared.
                value = new GameObject(f.Name).AddComponent(t);
            }
            else
            {
                //a clip, material, mixer or snapshot, named after the field
                value = Activator.CreateInstance(t);
                // The type must have a public field called name; otherwise GetField returns null
                // and this line throws.
                t.GetField("name").SetValue(value, f.Name);
            }
            f.SetValue(script, value);
        }
    }

    //-----------------------------------------------------------
    private void Button(string name, GameObject panel, Action<int> press, GameObject button = null)
    {
        m_Buttons.Add((name, panel, button, press));
    }

    //-----------------------------------------------------------
    private bool OnScreen(GameObject panel, GameObject button)
    {
        //a dialog covers the menus under it
        return panel.activeSelf && (button == null || button.activeSelf) && (m_Dialogs.Contains(panel) || !m_Dialogs.Any(d => d.activeSelf));
    }

    //-----------------------------------------------------------
    private void Click(string name, int number)
    {
        // When nothing matches, a default tuple comes back, and its null press means not found
        // below.
        var found = m_Buttons.FirstOrDefault(b => b.name == name && OnScreen(b.panel, b.button));
        bool numbered = name == "Team";

        // Only Team takes a number, 0 to 9. Click Team 4 passes 4, while Team 10, Team -1 or a
        // bare Team are refused. The cast truncates, so 2.7 gives 2.
        if(found.press == null || numbered != number >= 0 || number >= LeagueManager.TeamCount)
        {
            Console.WriteLine(name + (number >= 0 ? " " + number : "") + " is not on screen");
            return;
        }

        //a dialog's buttons close it, as the scene wires them; the penalty dialog closes itself
        if(m_Dialogs.Contains(found.panel) && found.panel != game.penaltyDlg.gameObject)
        {
            // Hiding before the press lets a handler that opens a dialog, even this one, leave it
            // open.
            found.panel.SetActive(false);
        }
        found.press(number);
    }

    //-----------------------------------------------------------
    public void Wait(float seconds)
    {
        // Math.Round rounds halves to even: a product of 2.5 gives 2 frames, 3.5 gives 4, and
        // anything below 0.5 still runs one.
        int frames = Math.Max(1, (int)Math.Round(seconds * Engine.FrameRate));

        for(int i = 0; i < frames && !Engine.QuitRequested; i++)
        {
            Engine.Frame();
        }
    }

    //-----------------------------------------------------------
    /// <summary>Plays one typed command; each runs at least one frame.</summary>
    public void Run(string line)
    {
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);

        try
        {
            switch(w.Length == 0 ? "" : w[0])
            {
                case "wait":
                    // Returns instead of breaking, so no trailing frame is added; Wait already ran
                    // at least one.
                    Wait(Number(w, 1));
                    return;
                case "click" when w.Length >= 2:
                    Click(w[1], w.Length > 2 ? (int)Number(w, 2) : -1);
                    break;
                case "tap":
                    Input.Tap(new Vector2(Number(w, 1), Number(w, 2)));
                    break;
                case "key" when w.Length == 2 && w[1] == "Escape":
                    Input.PressKey(KeyCode.Escape);
                    break;
                case "slide" when w.Length == 3 && (w[1] == "Sound" || w[1] == "Music"):
                    // Setting value raises onValueChanged, which the constructor wired to
                    // GameLogic.
                    if(OnScreen(menu.goSettingsDlg, null))
                    {
                        (w[1] == "Sound" ? game.sliderAudio : game.sliderMusic).value = Number(w, 2);
                    }
                    else
                    {
                        Console.WriteLine(w[1] + " is not on screen");
                    }
                    break;
                case "background":
                case "foreground":
                    Engine.SendToAll("OnApplicationPause", w[0] == "background");
                    break;
                default:
                    Console.WriteLine(Commands);
                    break;
            }
        }
        catch(FormatException)
        {
            // A bad or missing number, wait included, lands here, and the frame below still runs.
            Console.WriteLine(Commands);
        }

        Engine.Frame();
    }

    //-----------------------------------------------------------
    private static float Number(string[] w, int i)
    {
        // A missing word parses as an empty string and throws FormatException. The invariant
        // culture makes a dot the decimal separator.
        return float.Parse(i < w.Length ? w[i] : "", CultureInfo.InvariantCulture);
    }
}
