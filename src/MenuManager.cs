/*
 * Shows the main menu and lets dialogs replace one another. Every Open method goes through
 * OpenDialog, which hides the dialog recorded last before showing and recording the new one.
 * CheckAndCloseDialogs closes that recorded dialog if it is still up, or quits the app when
 * nothing is open and the request comes from the main menu.
 */
using UnityEngine;

/// <summary>
/// The main menu and the dialogs opened over it, one dialog on screen at a time.
/// </summary>
public class MenuManager : MonoBehaviour
{
    public GameObject   goMainMenu;
    public GameObject   goQuickMatchDlg;
    public GameObject   goSettingsDlg;
    public GameObject   goGamePauseDlg;
    public GameObject   goVictoryDlg;
    public GameObject   goDefeatDlg;
    public GameObject   goOverTimeDlg;
    public GameObject   goCreateLeagueDlg;
    public GameObject   goLeagueDlg;
    public GameObject   goLikeGameDlg;
    public GameObject   goRateGamePanel;
    public PenaltyDlg   penaltyDlg;
    public LeagueManager leagueManager;

    /// <summary>
    /// Stays set after its dialog is hidden, so readers must also check activeSelf.
    /// </summary>
    private GameObject  m_OpenDlg;

    //-----------------------------------------------------------
    public void OpenMainMenu()
    {
        goMainMenu.SetActive(true);
    }

    //-----------------------------------------------------------
    public void CloseMainMenu()
    {
        goMainMenu.SetActive(false);
    }

    public void OpenQuickMatchDlg()     { OpenDialog(goQuickMatchDlg); }
    public void OpenSettingsDlg()       { OpenDialog(goSettingsDlg); }
    public void OpenGamePauseDlg()      { OpenDialog(goGamePauseDlg); }
    public void OpenVictoryDlg()        { OpenDialog(goVictoryDlg); }
    public void OpenDefeatDlg()         { OpenDialog(goDefeatDlg); }
    public void OpenOverTimeDlg()       { OpenDialog(goOverTimeDlg); }
    public void OpenPenaltyDlg()        { OpenDialog(penaltyDlg.gameObject); }
    public void OpenCreateLeagueDlg()   { OpenDialog(goCreateLeagueDlg); }
    public void OpenLikeGameDlg()       { OpenDialog(goLikeGameDlg); }
    public void OpenRateGamePanel()     { OpenDialog(goRateGamePanel); }

    //-----------------------------------------------------------
    public void OpenLeagueDlg()
    {
        // The league text is rebuilt before the dialog shows, so it reflects the latest results.
        leagueManager.UpdateLeagueDlg();
        OpenDialog(goLeagueDlg);
    }

    //-----------------------------------------------------------
    public bool CheckAndCloseDialogs(bool mainMenu)
    {
        // The recorded dialog may already be hidden, for example after the penalty dialog hides
        // itself, so activeSelf decides whether anything is open.
        if(m_OpenDlg != null && m_OpenDlg.activeSelf)
        {
            //victory and defeat end only through their buttons
            if(m_OpenDlg != goVictoryDlg && m_OpenDlg != goDefeatDlg)
            {
                m_OpenDlg.SetActive(false);
            }
            // True whenever a recorded dialog was active, even victory or defeat left open, so the
            // caller knows the request was taken.
            return true;
        }

        //back on the main menu with nothing open leaves the app
        if(mainMenu)
        {
            Application.Quit();
        }
        return false;
    }

    //-----------------------------------------------------------
    private void OpenDialog(GameObject dlg)
    {
        // Opening the dialog already recorded just reactivates it.
        if(m_OpenDlg != null && m_OpenDlg != dlg)
        {
            m_OpenDlg.SetActive(false);
        }

        m_OpenDlg = dlg;
        dlg.SetActive(true);
    }
}
