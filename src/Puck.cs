using System;
using UnityEngine;

/// <summary>
/// The puck, on its Rigidbody. It tells GameLogic through static events when it enters a net or an
/// away player's zone, and when it leaves the rink.
/// </summary>
public class Puck : MonoBehaviour
{
    public static event Action              OnHomeGoal;
    public static event Action              OnAwayGoal;
    public static event Action<int, float>  OnAwayTrigger;
    public static event Action              OnPuckOverRink;

    public float        startSpeed = 15.0f;
    public Vector3      faceOffSpot;
    //half the rink's width (x) and length (y); beyond them the puck is over the boards
    public Vector2      rinkHalfSize = new Vector2(15.0f, 30.0f);

    public Collider     homeNet;
    public Collider     awayNet;
    //the away players' zones by AI index: skaters 0 to 2, the goalie 3
    public Collider[]   awayPlayerZones;

    private Rigidbody   m_Rigidbody;
    private Vector3     m_PausedVelocity;
    private bool        m_OverRink;

    //-----------------------------------------------------------
    void Awake()
    {
        m_Rigidbody = GetComponent<Rigidbody>();
    }

    //-----------------------------------------------------------
    public void StartPuck()
    {
        m_OverRink = false;
        transform.position = faceOffSpot;

        float angle = UnityEngine.Random.Range(0.0f, 360.0f) * Mathf.Deg2Rad;
        m_Rigidbody.velocity = new Vector3(Mathf.Sin(angle), 0.0f, Mathf.Cos(angle)) * startSpeed;
    }

    //-----------------------------------------------------------
    public void PausePuck()
    {
        m_PausedVelocity = m_Rigidbody.velocity;
        m_Rigidbody.velocity = Vector3.zero;
    }

    //-----------------------------------------------------------
    public void ResumePuck()
    {
        m_Rigidbody.velocity = m_PausedVelocity;
    }

    //-----------------------------------------------------------
    public void SlowDown()
    {
        //stopped where it is, so a goal stays in the net
        m_Rigidbody.velocity = Vector3.zero;
    }

    //-----------------------------------------------------------
    void Update()
    {
        Vector3 p = transform.position;

        if(!m_OverRink && (Mathf.Abs(p.x) > rinkHalfSize.x || Mathf.Abs(p.z) > rinkHalfSize.y))
        {
            m_OverRink = true;

            if(OnPuckOverRink != null)
            {
                OnPuckOverRink();
            }
        }
    }

    //-----------------------------------------------------------
    void OnTriggerEnter(Collider col)
    {
        int playerIndex = Array.IndexOf(awayPlayerZones, col);

        if(col == awayNet)
        {
            if(OnHomeGoal != null)
            {
                OnHomeGoal();
            }
        }
        else if(col == homeNet)
        {
            if(OnAwayGoal != null)
            {
                OnAwayGoal();
            }
        }
        else if(playerIndex >= 0 && OnAwayTrigger != null)
        {
            OnAwayTrigger(playerIndex, playerIndex == 3 ? transform.position.x : transform.position.z);
        }
    }
}
