using UnityEngine;

/// <summary>
/// The ten teams, ids 0 to 9, and the league played with them.
/// </summary>
public class LeagueManager : MonoBehaviour
{
    public const int    TeamCount = 10;

    //one a team, by team id
    public Material[]   teamMaterials;

    private static readonly string[] s_TeamNames =
    {
        "Northfield Bears", "Lakeside Pike", "Iron Valley Miners", "Harbor Gulls", "Pine Ridge Lynx",
        "Stonebridge Rams", "Frostburg Owls", "Redwater Foxes", "Cedar Hill Moose", "Blue Bay Sharks"
    };

    //0 weakest to 1 strongest: a stronger team's players have larger zones and so react sooner
    private static readonly float[] s_TeamStrength = { 0.9f, 0.5f, 0.7f, 0.3f, 1.0f, 0.4f, 0.8f, 0.2f, 0.6f, 0.1f };

    public int          PlayerTeamID { get; private set; }
    public int          CurrentRound { get; private set; }
    public int          PlayoffRound { get; private set; }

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

    public bool HasLeague() { return false; }
    public bool IsRegularSeason() { return true; }
    public void GetNextGameTeamIds(out int homeTeamId, out int awayTeamId) { homeTeamId = 0; awayTeamId = 1; }
    public void SetPlayerGameResult(int homeGoals, int awayGoals, bool overtime) { }
    public void GenerateRoundGames(bool firstRound) { }
    public void MoveToNextRound() { }
    public void SetPlayoffGameResult(int homeGoals, int awayGoals, bool overtime) { }
    public void GeneratePlayoffGames() { }
    public void MoveToNextPlayoffRound() { }
    public void SaveLeague() { }
}
