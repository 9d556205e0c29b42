using UnityEngine;
using UnityEngine.UI;
using IxdanoSDK;

/// <summary>
/// The referee's call. When shown it picks the penalized side at random and names its team; Accept
/// benches a player of that side. When the home side is penalized and a reward video is ready,
/// NoPenalty offers the video instead, and watching it cancels the penalty.
/// </summary>
public class PenaltyDlg : MonoBehaviour
{
    public GameLogic    gameLogic;
    public Text         txtPenalty;
    public GameObject   goNoPenaltyButton;

    private bool        m_HomePenalty;

    //-----------------------------------------------------------
    void OnEnable()
    {
        m_HomePenalty = UnityEngine.Random.Range(0, 2) == 0;
        txtPenalty.text = "PENALTY: " + TeamName(m_HomePenalty);
        goNoPenaltyButton.SetActive(m_HomePenalty && AdManager.Instance.hasRewardVideo());

        AdManager.OnRewardVideoCompleted += AdManager_OnRewardVideoCompleted;
    }

    //-----------------------------------------------------------
    void OnDisable()
    {
        AdManager.OnRewardVideoCompleted -= AdManager_OnRewardVideoCompleted;
    }

    //-----------------------------------------------------------
    public void AcceptButton()
    {
        gameObject.SetActive(false);
        gameLogic.SetPenalty(m_HomePenalty);
    }

    //-----------------------------------------------------------
    public void HandleEscapeKey()
    {
        AcceptButton();
    }

    //-----------------------------------------------------------
    private void AdManager_OnRewardVideoCompleted(int id)
    {
        //no penalty
        if(id == 2)
        {
            gameObject.SetActive(false);
            gameLogic.PenaltyCanceled();
        }
    }

    //-----------------------------------------------------------
    private string TeamName(bool home)
    {
        //the side's team is the one wearing its material: in reverse play the home players are the away team
        Material material = (home ? gameLogic.smrHomeTeam : gameLogic.smrAwayTeam).material;

        for(int id = 0; id < LeagueManager.TeamCount; id++)
        {
            if(gameLogic.leagueManager.GetTeamMaterial(id) == material)
            {
                return gameLogic.leagueManager.GetTeamName(id, false);
            }
        }
        return "";
    }
}
