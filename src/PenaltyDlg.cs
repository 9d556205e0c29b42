using UnityEngine;

/// <summary>
/// The referee's call, opened by the referee button.
/// </summary>
public class PenaltyDlg : MonoBehaviour
{
    //-----------------------------------------------------------
    public void HandleEscapeKey()
    {
    }
}
