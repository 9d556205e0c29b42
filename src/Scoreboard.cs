/*
 * Keeps the match score and mirrors it on two text fields. HomeGoals and AwayGoals change only
 * through these methods, and each change is followed by ShowGoals, so the shown numbers match the
 * counts.
 */
using UnityEngine;
using UnityEngine.UI;

public class Scoreboard : MonoBehaviour
{
    public Text         txtHomeName;
    public Text         txtAwayName;
    public Text         txtHomeGoals;
    public Text         txtAwayGoals;

    public int          HomeGoals { get; private set; }
    public int          AwayGoals { get; private set; }

    //-----------------------------------------------------------
    public void ResetScoreBoard()
    {
        HomeGoals = 0;
        AwayGoals = 0;
        ShowGoals();
    }

    //-----------------------------------------------------------
    public void IncHomeGoals()
    {
        HomeGoals ++;
        ShowGoals();
    }

    //-----------------------------------------------------------
    public void IncAwayGoals()
    {
        AwayGoals ++;
        ShowGoals();
    }

    //-----------------------------------------------------------
    public void SetTeamNames(string homeTeam, string awayTeam)
    {
        // Names are set apart from the goals, so ResetScoreBoard leaves them as they were.
        txtHomeName.text = homeTeam;
        txtAwayName.text = awayTeam;
    }

    //-----------------------------------------------------------
    private void ShowGoals()
    {
        txtHomeGoals.text = HomeGoals.ToString();
        txtAwayGoals.text = AwayGoals.ToString();
    }
}
