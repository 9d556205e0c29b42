/*
 * Covers a quick match end to end through Play: the startup menu and saved volumes, team choice
 * and intro, taps on home players, and away players reacting to puck zones. It also covers goals
 * and out-of-rink restarts, the clock and overtime, pause and Escape layering, and sliders kept in
 * PlayerPrefs. Checks match the printed trace, so line order inside a Contains string is asserted
 * too.
 */
using UnityEngine;
using Xunit;

public class QuickMatchTests
{
    [Fact]
    public void StartShowsTheMainMenuWithSavedVolumes()
    {
        using Play play = new Play("AudioVol=-35\nMusicVol=7\n");

        string printed = play.Printed;
        Assert.Contains("show goMainMenu", printed);
        Assert.Contains("music acMainMenu\nsnapshot menuSnapshot", printed);
        // AudioVol feeds the SFXVol mixer channel, and -35 is in range, so it passes through.
        Assert.Contains("mixer SFXVol -35", printed);
        // out of range falls back to -20
        Assert.Contains("mixer MusicVol -20", printed);
        Assert.Contains("hide puck\nhide goHomeTeamGroup\nhide goAwayTeamGroup", printed);
        // Fresh prefs end the first menu visit with mco at 14, one lower per visit.
        Assert.Equal(14, PlayerPrefs.GetInt("mco"));
    }

    [Fact]
    public void TeamChoiceStartsAMatchAfterTheIntro()
    {
        using Play play = new Play();
        play.Run("click Play");
        Assert.True(play.scene.menu.goQuickMatchDlg.activeSelf);

        // Team 3 is Harbor Gulls at home, and 3.5 seconds covers the intro.
        string printed = play.Run("click Team 3", "wait 3.5");
        Assert.Contains("text txtHomeTeam: Harbor Gulls", printed);
        Assert.Contains("text txtRound: QUICK MATCH", printed);
        Assert.Contains("text txtHomeName: Harbor Gulls", printed);
        Assert.Contains("show gameGoPanel", printed);
        // The clock starts at two minutes, which the 130-second waits in other tests run past.
        Assert.Contains("text txtGameTime: 02:00", printed);
        Assert.Contains("music acGame\nsnapshot gameSnapshot", printed);
        Assert.Contains("hide gameGoPanel\nshow puck", printed);
        Assert.DoesNotContain("text txtAwayTeam: Harbor Gulls", printed);
        Assert.Equal(GameLogic.GameState.GameOn, play.game.state);
        Rigidbody puck = play.game.puck.GetComponent<Rigidbody>();
        // The puck starts moving here, unlike in StartMatch, which sets startSpeed to zero.
        Assert.NotEqual(Vector3.zero, puck.velocity);

        // held still, so no restart puts the cheers off
        puck.velocity = Vector3.zero;
        Assert.Contains("sound audioCheers", play.Run("wait 5"));
    }

    [Fact]
    public void TapMovesASkaterAlongZAndTheGoalieAlongX()
    {
        using Play play = new Play();
        play.StartMatch();

        // defence 1 at pixel (360, 540): tapped just below, it skates up the rink
        Assert.Contains("sound acSkate", play.Run("tap 360 530"));
        Assert.True(play.game.homePlayers[0].velocity.z > 0.0f);

        // the goalie at pixel (540, 240): tapped on its left, it slides right
        play.Run("tap 525 240");
        // The goalie moves only along x, at exactly goalieVelocity.
        Assert.Equal(play.game.goalieVelocity, play.game.homePlayers[3].velocity.x);
        Assert.Equal(0.0f, play.game.homePlayers[3].velocity.z);

        // only home players take taps, even with an away skater over defence 2 at pixel (720, 540)
        play.game.awayPlayers[0].position = play.game.homePlayers[1].position;
        Assert.Contains("sound acSkate", play.Run("tap 720 530"));
    }

    [Fact]
    public void PuckInAnAwayZoneMovesThatPlayer()
    {
        using Play play = new Play();
        play.StartMatch();

        // up the rink into defence 1's zone: it skates toward the home net
        play.Throw(-6.0f, 2.0f, 0.0f, 15.0f, "0.7");
        Assert.True(play.game.awayPlayers[0].velocity.z < 0.0f);

        // across into the goalie's zone from its right: it slides toward the puck
        play.Throw(7.5f, 24.0f, -15.0f, 0.0f, "0.4");
        Assert.True(play.game.awayPlayers[3].velocity.x > 0.0f);
    }

    [Fact]
    public void GoalsScoreLightUpAndRestartPlay()
    {
        using Play play = new Play();
        play.StartMatch();

        // The goal count, the whistle and the light over the away net print in that order.
        play.Shoot(true);
        string printed = play.Printed;
        Assert.Contains("text txtHomeGoals: 1\nsound acRefereeWhistle\nshow goAwayGoalLight", printed);
        Assert.Equal(GameLogic.GameState.Goal, play.game.state);

        // The light goes off after 3 s while the state stays Goal. By 5 s play is back on with the
        // puck at the origin.
        Assert.Contains("hide goAwayGoalLight", play.Run("wait 3"));
        Assert.Equal(GameLogic.GameState.Goal, play.game.state);
        play.Run("wait 2");
        Assert.Equal(GameLogic.GameState.GameOn, play.game.state);
        Assert.Equal(Vector3.zero, play.game.puck.transform.position);

        play.Shoot(false);
        Assert.Contains("text txtAwayGoals: 1", play.Printed);
        Assert.Contains("show goHomeGoalLight", play.Printed);
    }

    [Fact]
    public void PuckOverTheBoardsRestartsPlayButNotAfterTheHorn()
    {
        using Play play = new Play();
        play.StartMatch();

        // A puck at x 14 moving +x leaves the rink within 0.3 s and is put back at the origin.
        play.Throw(14.0f, 0.0f, 15.0f, 0.0f, "0.3");
        Assert.Equal(Vector3.zero, play.game.puck.transform.position);

        play.Shoot(true);
        play.Run("wait 130");
        Assert.True(play.scene.menu.goVictoryDlg.activeSelf);
        // After the horn the same throw leaves the state at GameEnd.
        play.Throw(14.0f, 0.0f, 15.0f, 0.0f, "1");
        Assert.Equal(GameLogic.GameState.GameEnd, play.game.state);
    }

    [Fact]
    public void ClockRunsDownToTheHornAndADrawGoesToOvertime()
    {
        using Play play = new Play();
        play.StartMatch();

        // The trailing newline makes the text match exactly, not as a prefix.
        Assert.Contains("text txtGameTime: 01:59\n", play.Run("wait 1.1"));
        string printed = play.Run("wait 119");
        Assert.Contains("text txtGameTime: 00:00\n", printed);
        // Both dialogs' scores are set before the horn. A 0-0 draw opens the overtime dialog with
        // the puck hidden.
        Assert.Contains("text txtVictoryResult: 0 - 0\ntext txtDefeatResult: 0 - 0\nsound acHorn", printed);
        Assert.True(play.scene.menu.goOverTimeDlg.activeSelf);
        Assert.False(play.game.puck.gameObject.activeSelf);

        // In overtime the clock reads OT, and a goal ends the match marked (OT) within 5 seconds.
        Assert.Contains("text txtGameTime: OT\nshow puck", play.Run("click Continue"));
        play.Shoot(true);
        printed = play.Run("wait 5");
        Assert.Contains("text txtVictoryResult: 1 - 0  (OT)", printed);
        Assert.Contains("show goVictoryDlg", printed);
    }

    [Fact]
    public void PauseFreezesThePuckAndEscapeClosesTheTopLayerFirst()
    {
        using Play play = new Play();
        play.StartMatch();
        Rigidbody puck = play.game.puck.GetComponent<Rigidbody>();
        puck.velocity = new Vector3(1.0f, 0.0f, 0.0f);

        play.Run("click Pause");
        Assert.True(play.scene.menu.goGamePauseDlg.activeSelf);
        // Pausing zeroes the puck's velocity and hides the Pause button. Resume restores the
        // motion.
        Assert.Equal(Vector3.zero, puck.velocity);
        Assert.Contains("Pause is not on screen", play.Run("click Pause"));
        play.Run("click Resume");
        Assert.Equal(GameLogic.GameState.GameOn, play.game.state);
        Assert.NotEqual(Vector3.zero, puck.velocity);

        // The first Escape pauses, and the second closes the pause dialog and resumes.
        play.Run("key Escape");
        Assert.Equal(GameLogic.GameState.GamePause, play.game.state);
        play.Run("key Escape");
        Assert.False(play.scene.menu.goGamePauseDlg.activeSelf);
        Assert.Equal(GameLogic.GameState.GameOn, play.game.state);

        // a pause in a goal delay goes back to it, and play restarts when it ends
        play.Shoot(true);
        // Six paused seconds, more than the goal delay, still resume into Goal. Play restarts only
        // after five more seconds.
        play.Run("click Pause", "wait 6", "click Resume");
        Assert.Equal(GameLogic.GameState.Goal, play.game.state);
        play.Run("wait 5");
        Assert.Equal(GameLogic.GameState.GameOn, play.game.state);
    }

    [Fact]
    public void APauseInTheIntroStartsThePuckWhenTheIntroEnds()
    {
        using Play play = new Play();
        // The intro is paused after one second and held for four. After Resume, 2.5 more seconds
        // end it, 3.5 s of running time in total.
        play.Run("click Play", "click Team 3", "wait 1", "click Pause", "wait 4", "click Resume");
        Assert.Equal(GameLogic.GameState.StartIntro, play.game.state);
        Assert.Contains("hide gameGoPanel\nshow puck", play.Run("wait 2.5"));
    }

    [Fact]
    public void EscapeOnTheMainMenuClosesADialogThenQuits()
    {
        using Play play = new Play();
        play.Run("click Play");

        // The first Escape closes the quick-match dialog, and the second quits.
        Assert.DoesNotContain("quit", play.Run("key Escape"));
        Assert.False(play.scene.menu.goQuickMatchDlg.activeSelf);
        Assert.Contains("quit", play.Run("key Escape"));
    }

    [Fact]
    public void QuitAndVictoryContinueGoBackToTheMainMenu()
    {
        using Play play = new Play();
        play.StartMatch();
        Vector3 start = play.game.homePlayers[0].position;
        // Defence 1 is moved off its spot before leaving the match.
        play.Run("tap 360 530", "wait 1");

        string printed = play.Run("click Pause", "click Quit");
        Assert.Contains("hide goHomeTeamGroup", printed);
        Assert.Contains("show goMainMenu", printed);
        Assert.Equal(GameLogic.GameState.MainMenu, play.game.state);

        play.Run("wait 1");
        play.StartMatch();
        // A new match puts it back at its start position.
        Assert.Equal(start, play.game.homePlayers[0].position);
        play.Shoot(true);
        play.Run("wait 130", "click Continue");
        Assert.True(play.scene.menu.goMainMenu.activeSelf);
        Assert.Equal(GameLogic.GameState.MainMenu, play.game.state);
    }

    [Fact]
    public void SlidersSetTheMixerAndAreKeptAcrossARestart()
    {
        using Play play = new Play();

        // Slider values go to the mixer as given, and -200 is held at -80.
        Assert.Contains("mixer SFXVol -5", play.Run("click Settings", "slide Sound -5"));
        Assert.Contains("mixer MusicVol -80", play.Run("slide Music -200"));
        play.Run("click Back");

        // A restart applies the saved values. Going to the background also saves them, without
        // Back.
        play.Start();
        Assert.Contains("mixer SFXVol -5\nmixer MusicVol -80", play.Printed);

        // going to the background saves them too
        play.Run("click Settings", "slide Sound -60", "background");
        play.Start();
        Assert.Contains("mixer SFXVol -60", play.Printed);
    }
}
