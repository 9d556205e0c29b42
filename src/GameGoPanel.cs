using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The match intro panel. It stays up timeToDisplay seconds, then hides itself and lets GameLogic
/// start play.
/// </summary>
public class GameGoPanel : MonoBehaviour
{
    public Text         txtHomeTeam;
    public Text         txtAwayTeam;
    public Text         txtLeague;
    public Text         txtRound;

    public GameLogic    gameLogic;
    public float        timeToDisplay = 3.0f;

    private float       m_DispTimer;

    //-----------------------------------------------------------
    void OnEnable()
    {
        m_DispTimer = 0.0f;
    }

    //-----------------------------------------------------------
    void Update()
    {
        // The intro waits while the match is paused.
        if(gameLogic.state == GameLogic.GameState.GamePause)
        {
            return;
        }

        m_DispTimer += Time.deltaTime;

        if(m_DispTimer > timeToDisplay)
        {
            gameObject.SetActive(false);
            gameLogic.StartIntroEnd();
        }
    }
}
