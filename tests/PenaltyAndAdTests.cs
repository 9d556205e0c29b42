/*
 * Tests the referee penalty dialog and what each choice does to the benched side, the reward-video
 * offer after a loss, and the main-menu prompts. Each test gets a fresh Play with its own prefs
 * file, and most checks match printed trace lines, whose order inside one string is part of the
 * check. The like/rate prompt follows the mco pref, which each main-menu visit lowers by one.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PenaltyAndAdTests
{
    // A match to where the referee button has shown, then the penalty dialog opened; true when
    // the home side is penalized.
    private static bool OpenPenaltyDlg(Play play)
    {
        play.StartMatch();
        // Together the two waits place the referee button between 23 and 48 seconds into play.
        Assert.DoesNotContain("show goRefereeButton", play.Run("wait 23"));
        Assert.Contains("show goRefereeButton", play.Run("wait 25"));

        string printed = play.Run("click Referee");
        Assert.Contains("hide goRefereeButton\nhide puck\nshow penaltyDlg", printed);
        // The NoPenalty button's visibility tells the sides apart, which lets the NoPenalty test
        // retry until the home side is called.
        return play.game.penaltyDlg.goNoPenaltyButton.activeSelf;
    }

    /// <summary>
    /// Index of the player standing exactly on the penalty box position, or -1 when none is.
    /// </summary>
    private static int Benched(Rigidbody[] players, Transform penaltyBox) =>
        System.Array.FindIndex(players, p => p.position.Equals(penaltyBox.position));

    [Fact]
    public void AcceptBenchesAPlayerForTwentySecondsAndTapsPassHimBy()
    {
        using Play play = new Play();
        bool home = OpenPenaltyDlg(play);
        GameLogic game = play.game;
        string side = home ? "Home" : "Away";
        // Team 3 from StartMatch is Harbor Gulls. The away name is read from the scoreboard.
        Assert.Contains("text txtPenalty: PENALTY: " + (home ? "Harbor Gulls" : game.m_ScoreBoard.txtAwayName.text), play.Printed);

        string printed = play.Run("click Accept");
        Assert.Contains("text txtPenalty" + side + ": 00:20", printed);
        Assert.Contains("show puck", printed);
        Rigidbody[] players = home ? game.homePlayers : game.awayPlayers;
        int benched = Benched(players, home ? game.trPenaltyHomePos : game.trPenaltyAwayPos);
        // Only indexes 0 to 2, the skaters, can be benched. Index 3 is the goalie.
        Assert.InRange(benched, 0, 2);
        Assert.Contains("text txtPenalty" + side + ": 00:18", play.Run("wait 1"));

        // the penalty box is at pixel (120, 900): a benched home player there does not react
        if(home)
        {
            Assert.DoesNotContain("sound acSkate", play.Run("tap 120 900"));
            Assert.Equal(Vector3.zero, players[benched].velocity);
        }

        // 20.5 seconds after Accept the box is empty, and the player is back with an identity
        // rotation (w of 1).
        Assert.Contains("hide goPenalty" + side, play.Run("wait 19.5"));
        Assert.Equal(-1, Benched(players, home ? game.trPenaltyHomePos : game.trPenaltyAwayPos));
        Assert.Equal(1.0f, players[benched].transform.rotation.w);
    }

    [Fact]
    public void AGoalAgainstTheBenchedSideEndsItsPenalty()
    {
        using Play play = new Play();
        bool home = OpenPenaltyDlg(play);
        play.Run("click Accept");

        // a goal for the benched side leaves the penalty running
        play.Shoot(home);
        Assert.True((home ? play.game.goPenaltyHome : play.game.goPenaltyAway).activeSelf);
        // 5.5 seconds lets the goal delay from the first shot end before the next shot.
        play.Run("wait 5.5");
        play.Shoot(!home);
        Assert.Contains("hide goPenalty" + (home ? "Home" : "Away"), play.Printed);
    }

    [Fact]
    public void NoPenaltyWatchesAVideoAndPlayGoesOnWithNobodyBenched()
    {
        using Play play = new Play();
        // the side is random: matches are played until the home side is called
        for(int i = 0; i < 20 && !OpenPenaltyDlg(play); i++)
        {
            // Accept closes the dialog, Pause and Quit return to the menu, and the next pass
            // starts a new match. At most 20 matches are tried.
            play.Run("click Accept", "click Pause", "click Quit", "wait 1");
        }

        string printed = play.Run("click NoPenalty");
        // The reward video plays before the dialog closes, and no penalty timer or benched home
        // player follows.
        Assert.Contains("ad reward video 2\nhide penaltyDlg\nshow puck", printed);
        Assert.Equal(GameLogic.GameState.GameOn, play.game.state);
        Assert.False(play.game.goPenaltyHome.activeSelf);
        Assert.Equal(-1, Benched(play.game.homePlayers, play.game.trPenaltyHomePos));
    }

    [Fact]
    public void EscapeOnThePenaltyDialogAccepts()
    {
        using Play play = new Play();
        bool home = OpenPenaltyDlg(play);

        // Escape does what Accept does: the dialog closes and the called side's penalty starts.
        play.Run("key Escape");
        Assert.False(play.game.penaltyDlg.gameObject.activeSelf);
        Assert.True((home ? play.game.goPenaltyHome : play.game.goPenaltyAway).activeSelf);
        Assert.Equal(GameLogic.GameState.GameOn, play.game.state);
    }

    [Fact]
    public void AddTimeAfterARegulationLossResumesWithThirtySeconds()
    {
        using Play play = new Play();
        play.StartMatch();
        // One away goal and the full clock make a 0-1 regulation loss, which offers the AddTime
        // ad.
        play.Shoot(false);
        play.Run("wait 130");
        Assert.True(play.game.goDefeatAdBtn.activeSelf);

        // Reward video 1 puts 30 seconds on the clock and returns to play.
        string printed = play.Run("click AddTime", "wait 0.1");
        Assert.Contains("ad reward video 1", printed);
        Assert.Contains("text txtGameTime: 00:30", printed);
        Assert.Equal(GameLogic.GameState.GameOn, play.game.state);
        Assert.False(play.scene.menu.goDefeatDlg.activeSelf);
    }

    [Fact]
    public void NoAddTimeAfterAnOvertimeLoss()
    {
        using Play play = new Play();
        play.StartMatch();
        // wait 125 ends regulation at 0-0 and Continue starts overtime. An away goal there ends
        // the match without the offer.
        play.Run("wait 125", "click Continue");
        play.Shoot(false);
        play.Run("wait 5");

        Assert.True(play.scene.menu.goDefeatDlg.activeSelf);
        Assert.False(play.game.goDefeatAdBtn.activeSelf);
        Assert.Contains("AddTime is not on screen", play.Run("click AddTime"));
    }

    [Fact]
    public void AMainMenuVisitShowsTheSponsorPanelThenTheInterstitial()
    {
        using Play play = new Play();
        // On a normal visit the panel shows, the interstitial plays, and then the panel hides.
        Assert.Contains("show goSponsorPanel\nad interstitial\nhide goSponsorPanel", play.Printed);

        // the back key hides the panel, and does not quit
        play.StartMatch();
        Assert.Contains("show goSponsorPanel", play.Run("click Pause", "click Quit"));
        // Escape while the panel is up only hides it, whereas on the bare menu it quits.
        string printed = play.Run("key Escape");
        Assert.Contains("hide goSponsorPanel", printed);
        Assert.DoesNotContain("quit", printed);
    }

    [Fact]
    public void TheFifteenthVisitAsksForALikeAndRateNeverAsksAgain()
    {
        using Play play = new Play("mco=2\n");
        // Startup lowered mco from 2 to 1, and the next visit, after Quit, shows the like dialog
        // in place of the sponsor panel.
        Assert.Equal(1, PlayerPrefs.GetInt("mco"));

        play.StartMatch();
        string printed = play.Run("click Pause", "click Quit");
        Assert.Contains("show goLikeGameDlg", printed);
        Assert.DoesNotContain("goSponsorPanel", printed);

        play.Run("click Yes");
        Assert.True(play.scene.menu.goRateGamePanel.activeSelf);
        // Yes then Rate opens the store page and closes the panel. After a restart LikeGameDone is
        // set, and the newest menu visit shows no like dialog.
        Assert.Contains("url market://details?id=", play.Run("click Rate"));
        Assert.False(play.scene.menu.goRateGamePanel.activeSelf);

        play.Start();
        Assert.True(PlayerPrefs.HasKey("LikeGameDone"));
        Assert.DoesNotContain("goLikeGameDlg", play.Printed.Split("show goMainMenu").Last());
    }

    [Fact]
    public void LaterRestartsTheCountAtTwentyAndNoNeverAsksAgain()
    {
        using(Play play = new Play("mco=1\n"))
        {
            Assert.True(play.scene.menu.goLikeGameDlg.activeSelf);
            // With mco at 1 the dialog shows at startup. Later resets the count to 20, while No
            // sets LikeGameDone.
            play.Run("click Yes", "click Later");
            Assert.Equal(20, PlayerPrefs.GetInt("mco"));
        }

        using(Play play = new Play("mco=1\n"))
        {
            play.Run("click No");
            Assert.True(PlayerPrefs.HasKey("LikeGameDone"));
        }
    }
}
