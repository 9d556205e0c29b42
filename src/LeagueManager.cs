using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The ten teams, ids 0 to 9, and the league the player's team plays with them: a regular season
/// where every team meets every other once, then best-of-three play-offs for the top four.
/// </summary>
public class LeagueManager : MonoBehaviour
{
    public const int    TeamCount = 10;
    public const int    RoundCount = TeamCount - 1;

    //one a team, by team id
    public Material[]   teamMaterials;

    public MenuManager  menuManager;
    public Text         txtTeamNames;
    public Text         txtLeagueTable;
    public GameObject   goPlayMatchButton;

    private static readonly string[] s_TeamNames =
    {
        "Northfield Bears", "Lakeside Pike", "Iron Valley Miners", "Harbor Gulls", "Pine Ridge Lynx",
        "Stonebridge Rams", "Frostburg Owls", "Redwater Foxes", "Cedar Hill Moose", "Blue Bay Sharks"
    };

    //0 weakest to 1 strongest: a stronger team's players have larger zones and so react sooner
    private static readonly float[] s_TeamStrength = { 0.9f, 0.5f, 0.7f, 0.3f, 1.0f, 0.4f, 0.8f, 0.2f, 0.6f, 0.1f };

    private enum LeagueState { None, Playing, Champion, Out }

    private LeagueState m_State;
    private int[]       m_Games = new int[TeamCount];
    private int[]       m_Points = new int[TeamCount];
    private int[]       m_GoalsFor = new int[TeamCount];
    private int[]       m_GoalsAgainst = new int[TeamCount];

    //the current round's games, home and away team ids
    private List<int[]> m_RoundGames = new List<int[]>();

    //the semi-finals 1st v 4th and 2nd v 3rd, then the final: the higher-placed team, the other
    //team, and each one's wins; the teams are -1 while the series is not made
    private int[]       m_Series = new int[12];

    public int          PlayerTeamID { get; private set; }
    public int          CurrentRound { get; private set; }

    //semi-final games 0 to 2, final games 3 to 5
    public int          PlayoffRound => IsRegularSeason() ? 0 : (SeriesMade(2) ? 3 : 0) + Played(PlayerSeries());

    //-----------------------------------------------------------
    void Awake()
    {
        LoadLeague();
    }

    //-----------------------------------------------------------
    void Start()
    {
        txtTeamNames.text = string.Join("\n", Enumerable.Range(0, TeamCount).Select(id => "Team " + id + ": " + GetTeamName(id, false)));
    }

    //-----------------------------------------------------------
    public Material GetTeamMaterial(int teamId)
    {
        return teamMaterials[teamId];
    }

    //-----------------------------------------------------------
    public string GetTeamName(int teamId, bool shortName)
    {
        string name = s_TeamNames[teamId];
        return shortName ? name.Substring(0, 3).ToUpper() : name;
    }

    //-----------------------------------------------------------
    public void SetEnemyAI(int teamId, out Vector3 goalSize, out Vector3 defense1Size, out Vector3 centerSize, out Vector3 defense2Size)
    {
        float s = s_TeamStrength[teamId];

        goalSize = new Vector3(6.0f + 6.0f * s, 2.0f, 4.0f);
        defense1Size = new Vector3(8.0f + 6.0f * s, 2.0f, 8.0f + 6.0f * s);
        defense2Size = defense1Size;
        centerSize = new Vector3(10.0f + 6.0f * s, 2.0f, 8.0f + 6.0f * s);
    }

    //-----------------------------------------------------------
    public void CreateLeague(int teamId)
    {
        PlayerTeamID = teamId;
        CurrentRound = 0;
        m_State = LeagueState.Playing;
        m_Games = new int[TeamCount];
        m_Points = new int[TeamCount];
        m_GoalsFor = new int[TeamCount];
        m_GoalsAgainst = new int[TeamCount];

        for(int s = 0; s < 3; s++)
        {
            SetSeries(s, -1, -1);
        }

        GenerateRoundGames(true);
        SaveLeague();
        menuManager.OpenLeagueDlg();
    }

    //-----------------------------------------------------------
    public bool HasLeague()
    {
        return m_State == LeagueState.Playing;
    }

    //-----------------------------------------------------------
    public bool IsRegularSeason()
    {
        return CurrentRound < RoundCount;
    }

    //-----------------------------------------------------------
    public void GetNextGameTeamIds(out int homeTeamId, out int awayTeamId)
    {
        int[] game = IsRegularSeason() ? PlayerGame() : SeriesGame(PlayerSeries());
        homeTeamId = game[0];
        awayTeamId = game[1];
    }

    //-----------------------------------------------------------
    public void SetPlayerGameResult(int homeGoals, int awayGoals, bool overtime)
    {
        int[] playerGame = PlayerGame();
        AddResult(playerGame[0], playerGame[1], homeGoals, awayGoals, overtime);

        foreach(int[] game in m_RoundGames.Where(g => g != playerGame))
        {
            PlayRandomGame(game[0], game[1]);
        }
    }

    //-----------------------------------------------------------
    /// <summary>The games of the first round, or of the round after the current one; none after the last.</summary>
    public void GenerateRoundGames(bool firstRound)
    {
        m_RoundGames = RoundGames(firstRound ? 0 : CurrentRound + 1);
    }

    //-----------------------------------------------------------
    private List<int[]> RoundGames(int round)
    {
        List<int[]> games = new List<int[]>();

        if(round >= RoundCount)
        {
            return games;
        }

        //round-robin: team 9 stays, the others move down one place a round; the team in the even
        //place is at home, so a team's home and away games alternate
        int[] t = Enumerable.Range(0, RoundCount).Select(i => (round + i) % RoundCount).ToArray();
        games.Add(round % 2 == 0 ? new[] { RoundCount, t[0] } : new[] { t[0], RoundCount });

        for(int i = 1; i < TeamCount / 2; i++)
        {
            games.Add(i % 2 == 0 ? new[] { t[i], t[RoundCount - i] } : new[] { t[RoundCount - i], t[i] });
        }
        return games;
    }

    //-----------------------------------------------------------
    public void MoveToNextRound()
    {
        CurrentRound ++;

        if(CurrentRound < RoundCount)
        {
            return;
        }

        //the regular season is over: the top four go to the play-offs
        int[] top = Standings().Take(4).ToArray();
        SetSeries(0, top[0], top[3]);
        SetSeries(1, top[1], top[2]);

        if(!top.Contains(PlayerTeamID))
        {
            m_State = LeagueState.Out;
        }
    }

    //-----------------------------------------------------------
    public void SetPlayoffGameResult(int homeGoals, int awayGoals, bool overtime)
    {
        int s = PlayerSeries();
        AddSeriesResult(s, homeGoals, awayGoals);

        //the other semi-final plays its game too
        if(s < 2 && Winner(1 - s) < 0)
        {
            PlayRandomSeriesGame(1 - s);
        }
    }

    //-----------------------------------------------------------
    /// <summary>The final, once both semi-finals are won; an open series' next game follows from its wins.</summary>
    public void GeneratePlayoffGames()
    {
        if(!SeriesMade(2) && Winner(0) >= 0 && Winner(1) >= 0)
        {
            int[] finalists = Standings().Where(id => id == Winner(0) || id == Winner(1)).ToArray();
            SetSeries(2, finalists[0], finalists[1]);
        }
    }

    //-----------------------------------------------------------
    public void MoveToNextPlayoffRound()
    {
        int s = PlayerSeries();
        int winner = Winner(s);

        if(winner < 0)
        {
            return;
        }

        if(winner != PlayerTeamID || s == 2)
        {
            m_State = winner == PlayerTeamID ? LeagueState.Champion : LeagueState.Out;
            return;
        }

        //the player's semi-final is won: the other one is played out, then the final made
        while(Winner(1 - s) < 0)
        {
            PlayRandomSeriesGame(1 - s);
        }
        GeneratePlayoffGames();
    }

    //-----------------------------------------------------------
    public void SaveLeague()
    {
        IEnumerable<int> data = new[] { (int)m_State, PlayerTeamID, CurrentRound };
        data = data.Concat(m_Games).Concat(m_Points).Concat(m_GoalsFor).Concat(m_GoalsAgainst).Concat(m_Series);

        PlayerPrefs.SetString("League", string.Join(",", data));
        PlayerPrefs.Save();
    }

    //-----------------------------------------------------------
    private void LoadLeague()
    {
        int[] data = PlayerPrefs.GetString("League").Split(',').Where(v => v != "").Select(int.Parse).ToArray();

        if(data.Length != 3 + 4 * TeamCount + m_Series.Length)
        {
            return;
        }

        m_State = (LeagueState)data[0];
        PlayerTeamID = data[1];
        CurrentRound = data[2];
        m_Games = data.Skip(3).Take(TeamCount).ToArray();
        m_Points = data.Skip(3 + TeamCount).Take(TeamCount).ToArray();
        m_GoalsFor = data.Skip(3 + 2 * TeamCount).Take(TeamCount).ToArray();
        m_GoalsAgainst = data.Skip(3 + 3 * TeamCount).Take(TeamCount).ToArray();
        m_Series = data.Skip(3 + 4 * TeamCount).ToArray();
        m_RoundGames = RoundGames(CurrentRound);
    }

    //-----------------------------------------------------------
    /// <summary>The league dialog: the table, the play-off series, then the next game or how it ended.</summary>
    public void UpdateLeagueDlg()
    {
        StringBuilder sb = new StringBuilder();
        int place = 1;

        foreach(int id in Standings())
        {
            sb.AppendLine(place++ + ". " + GetTeamName(id, false) + (id == PlayerTeamID ? " *" : "") + "  " + m_Games[id] + " games  " + m_Points[id] + " pts");
        }

        for(int s = 0; s < 3 && !IsRegularSeason(); s++)
        {
            if(SeriesMade(s))
            {
                sb.AppendLine((s < 2 ? "Semi-final: " : "Final: ") + GetTeamName(m_Series[s * 4], true) + " " + m_Series[s * 4 + 2] + " - " + m_Series[s * 4 + 3] + " " + GetTeamName(m_Series[s * 4 + 1], true));
            }
        }

        if(HasLeague())
        {
            GetNextGameTeamIds(out int home, out int away);
            sb.Append("Next: " + GetTeamName(home, false) + " - " + GetTeamName(away, false));
        }
        else
        {
            sb.Append(GetTeamName(PlayerTeamID, false) + (m_State == LeagueState.Champion ? " are the champions" : " are out"));
        }

        txtLeagueTable.text = sb.ToString();
        goPlayMatchButton.SetActive(HasLeague());
    }

    //-----------------------------------------------------------
    //team ids by points, then goal difference
    private IEnumerable<int> Standings()
    {
        return Enumerable.Range(0, TeamCount).OrderByDescending(id => m_Points[id]).ThenByDescending(id => m_GoalsFor[id] - m_GoalsAgainst[id]);
    }

    //-----------------------------------------------------------
    private int[] PlayerGame()
    {
        return m_RoundGames.First(g => g.Contains(PlayerTeamID));
    }

    //-----------------------------------------------------------
    private void AddResult(int home, int away, int homeGoals, int awayGoals, bool overtime)
    {
        m_Games[home] ++;
        m_Games[away] ++;
        m_GoalsFor[home] += homeGoals;
        m_GoalsAgainst[home] += awayGoals;
        m_GoalsFor[away] += awayGoals;
        m_GoalsAgainst[away] += homeGoals;

        //a win gives 2 points, an overtime loss 1
        m_Points[homeGoals > awayGoals ? home : away] += 2;
        if(overtime)
        {
            m_Points[homeGoals > awayGoals ? away : home] += 1;
        }
    }

    //-----------------------------------------------------------
    private void PlayRandomGame(int home, int away)
    {
        int homeGoals, awayGoals;
        bool overtime = RandomResult(out homeGoals, out awayGoals);
        AddResult(home, away, homeGoals, awayGoals, overtime);
    }

    //-----------------------------------------------------------
    //a draw is settled in overtime by one goal
    private bool RandomResult(out int homeGoals, out int awayGoals)
    {
        homeGoals = UnityEngine.Random.Range(0, 6);
        awayGoals = UnityEngine.Random.Range(0, 6);

        if(homeGoals != awayGoals)
        {
            return false;
        }

        if(UnityEngine.Random.Range(0, 2) == 0)
        {
            homeGoals ++;
        }
        else
        {
            awayGoals ++;
        }
        return true;
    }

    //-----------------------------------------------------------
    private void SetSeries(int s, int higherTeam, int otherTeam)
    {
        m_Series[s * 4] = higherTeam;
        m_Series[s * 4 + 1] = otherTeam;
        m_Series[s * 4 + 2] = 0;
        m_Series[s * 4 + 3] = 0;
    }

    private bool SeriesMade(int s)   { return m_Series[s * 4] >= 0; }
    private int Played(int s)        { return m_Series[s * 4 + 2] + m_Series[s * 4 + 3]; }

    //-----------------------------------------------------------
    //the series the player's team is in: the final once it is made and holds it, else its semi-final
    private int PlayerSeries()
    {
        for(int s = 2; s >= 0; s--)
        {
            if(m_Series[s * 4] == PlayerTeamID || m_Series[s * 4 + 1] == PlayerTeamID)
            {
                return s;
            }
        }
        return 0;
    }

    //-----------------------------------------------------------
    //best of three: the first to two wins; -1 while open
    private int Winner(int s)
    {
        for(int i = 0; i < 2; i++)
        {
            if(m_Series[s * 4 + 2 + i] == 2)
            {
                return m_Series[s * 4 + i];
            }
        }
        return -1;
    }

    //-----------------------------------------------------------
    //games 1 and 3 at the higher-placed team, game 2 at the other
    private int[] SeriesGame(int s)
    {
        int higher = m_Series[s * 4];
        int other = m_Series[s * 4 + 1];
        return Played(s) == 1 ? new[] { other, higher } : new[] { higher, other };
    }

    //-----------------------------------------------------------
    private void AddSeriesResult(int s, int homeGoals, int awayGoals)
    {
        int[] game = SeriesGame(s);
        int winner = homeGoals > awayGoals ? game[0] : game[1];
        m_Series[s * 4 + (winner == m_Series[s * 4] ? 2 : 3)] ++;
    }

    //-----------------------------------------------------------
    private void PlayRandomSeriesGame(int s)
    {
        int homeGoals, awayGoals;
        RandomResult(out homeGoals, out awayGoals);
        AddSeriesResult(s, homeGoals, awayGoals);
    }
}
