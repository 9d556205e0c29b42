/*
 * Drives a LeagueManager through a season and its playoffs, either by clicks on the scene through
 * Play or by calling the manager directly, and reads results back from the table text. PlayRound
 * and PlayPlayoffGame repeat the call order of one finished game: read the next pairing, record
 * the player's result in home/away order, generate the remaining games, then advance. PlayRound
 * also saves after advancing.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class LeagueTests
{
    // The player's game as GameLogic records it, the goals in that game's home/away order.
    private static int PlayRound(LeagueManager league, int playerGoals, int otherGoals, bool overtime)
    {
        // The player's team can be on either side, so atHome sets the goal order: a 3-1 player win
        // away is recorded as 1 home, 3 away.
        league.GetNextGameTeamIds(out int home, out int away);
        bool atHome = home == league.PlayerTeamID;
        league.SetPlayerGameResult(atHome ? playerGoals : otherGoals, atHome ? otherGoals : playerGoals, overtime);
        // Each call adds one game to every team, which the season test checks as ten rows of 9
        // games after nine calls.
        league.GenerateRoundGames(false);
        league.MoveToNextRound();
        league.SaveLeague();
        return atHome ? away : home;
    }

    private static void PlayPlayoffGame(LeagueManager league, bool playerWins)
    {
        league.GetNextGameTeamIds(out int home, out int away);
        // The home side wins when the player's win and the player's home place agree: a player
        // away and losing gives homeWins true. Every game ends 3-1.
        bool homeWins = playerWins == (home == league.PlayerTeamID);
        league.SetPlayoffGameResult(homeWins ? 3 : 1, homeWins ? 1 : 3, false);
        league.GeneratePlayoffGames();
        league.MoveToNextPlayoffRound();
    }

    private static string Table(LeagueManager league)
    {
        // The table text is rebuilt here so it reflects manager calls made since the last refresh.
        league.UpdateLeagueDlg();
        return league.txtLeagueTable.text;
    }

    private static int Home(LeagueManager league)
    {
        league.GetNextGameTeamIds(out int home, out int away);
        return home;
    }

    [Fact]
    public void ALeagueMatchPlayedToItsEndIsRecordedAndSaved()
    {
        using Play play = new Play();
        // League opens the create dialog, and picking Team 1 there opens the league dialog.
        play.Run("click League");
        Assert.True(play.scene.menu.goCreateLeagueDlg.activeSelf);
        play.Run("click Team 1");
        Assert.True(play.scene.menu.goLeagueDlg.activeSelf);

        // round 1: Lakeside Pike away at Cedar Hill Moose, so played in reverse
        play.game.puck.startSpeed = 0.0f;
        string printed = play.Run("click PlayMatch", "wait 3.5");
        Assert.Contains("text txtHomeTeam: Cedar Hill Moose\ntext txtAwayTeam: Lakeside Pike\ntext txtRound: ROUND 1", printed);
        play.Shoot(true);
        Assert.Contains("text txtAwayGoals: 1", play.Printed);
        printed = play.Run("wait 130", "click Continue");
        Assert.Contains("show goVictoryDlg", printed);
        Assert.Contains("Lakeside Pike *  1 games  2 pts", printed);
        Assert.True(play.scene.menu.goLeagueDlg.activeSelf);

        // A restart reloads the league from the saved prefs file, with one round done.
        play.Start();
        LeagueManager league = play.game.leagueManager;
        Assert.True(league.HasLeague());
        Assert.Equal(1, league.CurrentRound);
        // The round shown is one past CurrentRound: 1 done, so ROUND 2.
        Assert.Contains("text txtRound: ROUND 2", play.Run("click League", "click PlayMatch", "wait 0.1"));

        // left through Pause, Quit: nothing recorded
        play.Run("wait 4", "click Pause", "click Quit");
        Assert.Equal(1, league.CurrentRound);
        Assert.Contains("Lakeside Pike *  1 games", Table(league));
    }

    [Fact]
    public void TheSeasonMeetsEachTeamOnceAndGivesTwoOneOrNoPoints()
    {
        using Play play = new Play();
        LeagueManager league = play.game.leagueManager;
        league.CreateLeague(4);

        // Regulation win 2 points, overtime loss 1, regulation loss 0: running totals 2, 3, 3.
        PlayRound(league, 3, 1, false);
        Assert.Contains("Pine Ridge Lynx *  1 games  2 pts", Table(league));
        PlayRound(league, 2, 3, true);
        Assert.Contains("Pine Ridge Lynx *  2 games  3 pts", Table(league));
        PlayRound(league, 0, 2, false);
        Assert.Contains("Pine Ridge Lynx *  3 games  3 pts", Table(league));

        // Six more rounds make nine, and six distinct opponents show that no pairing repeats in
        // that span.
        int[] opponents = Enumerable.Range(0, 6).Select(i => PlayRound(league, 1, 2, false)).ToArray();
        Assert.Equal(6, opponents.Distinct().Count());
        Assert.False(league.IsRegularSeason());
        Assert.Equal(10, Regex.Matches(Table(league), " 9 games").Count);
    }

    [Fact]
    public void ThePlayoffsGoFromTheTopFourToAChampionOrOut()
    {
        using Play play = new Play();
        LeagueManager league = play.game.leagueManager;
        league.CreateLeague(7);
        for(int i = 0; i < LeagueManager.RoundCount; i++)
        {
            PlayRound(league, 4, 0, false);
        }

        // first in the table: the semi-final against the 4th, games 1 and 3 at home
        Assert.StartsWith("1. Redwater Foxes *", Table(league));
        // The player's team, created as 7, is home for semi-final game 1 and, per the later check,
        // not for game 2.
        Assert.Equal(7, Home(league));
        Assert.Contains("text txtRound: SEMI-FINAL ROUND 1", play.Run("click League", "click PlayMatch", "wait 0.1"));
        play.Run("wait 4", "click Pause", "click Quit");

        PlayPlayoffGame(league, true);
        // Playoff rounds count games, 0-2 for the semi-final and 3-5 for the final, so a 2-0
        // semi-final skips round 2 and lands on 3.
        Assert.Equal(1, league.PlayoffRound);
        Assert.NotEqual(7, Home(league));
        PlayPlayoffGame(league, true);
        Assert.Equal(3, league.PlayoffRound);
        Assert.Contains("Semi-final: RED 2 - 0", Table(league));
        Assert.Contains("text txtRound: FINAL ROUND 1", play.Run("wait 1", "click League", "click PlayMatch", "wait 0.1"));

        // A loss then a win levels the final at round 5, and the third win ends the league.
        PlayPlayoffGame(league, false);
        PlayPlayoffGame(league, true);
        Assert.Equal(5, league.PlayoffRound);
        PlayPlayoffGame(league, true);
        Assert.False(league.HasLeague());
        Assert.EndsWith("Redwater Foxes are the champions", Table(league));
        Assert.False(league.goPlayMatchButton.activeSelf);

        // a team that loses every game is out after the season
        league.CreateLeague(0);
        for(int i = 0; i < LeagueManager.RoundCount; i++)
        {
            PlayRound(league, 0, 1, false);
        }
        Assert.False(league.HasLeague());
        Assert.EndsWith("Northfield Bears are out", Table(league));
    }
}
