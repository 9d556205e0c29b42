using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The start's scene with its PlayerPrefs in a file of its own, its printed lines kept.</summary>
public sealed class Play : IDisposable
{
    public readonly string prefsPath;
    public GameScene scene;
    private readonly TextWriter m_Console = Console.Out;
    private readonly StringWriter m_Out = new StringWriter();

    public Play(string prefs = "")
    {
        prefsPath = Path.GetTempFileName();
        File.WriteAllText(prefsPath, prefs);
        PlayerPrefs.path = prefsPath;
        Console.SetOut(m_Out);
        Start();
    }

    public GameLogic game => scene.game;

    /// <summary>The app closed and started again.</summary>
    public void Start()
    {
        Engine.Shutdown();
        scene = new GameScene();
        scene.Wait(0.1f);
    }

    /// <summary>Plays the typed lines; returns what they printed.</summary>
    public string Run(params string[] lines)
    {
        int from = m_Out.GetStringBuilder().Length;
        foreach(string line in lines)
        {
            scene.Run(line);
        }
        return m_Out.ToString().Substring(from);
    }

    public string Printed => m_Out.ToString();

    /// <summary>A quick match with team 3, past its intro; the puck starts still, so no goal comes by chance.</summary>
    public string StartMatch()
    {
        game.puck.startSpeed = 0.0f;
        return Run("click Play", "click Team 3", "wait 3.5");
    }

    /// <summary>Puts the puck at x,z with a velocity, then runs that many seconds.</summary>
    public void Throw(float x, float z, float vx, float vz, string seconds)
    {
        Rigidbody puck = game.puck.GetComponent<Rigidbody>();
        puck.position = new Vector3(x, 0.0f, z);
        puck.velocity = new Vector3(vx, 0.0f, vz);
        Run("wait " + seconds);
    }

    /// <summary>Sends the puck into a net: the away net (home scores) or the home net.</summary>
    public void Shoot(bool intoAwayNet)
    {
        Throw(0.0f, intoAwayNet ? 24.5f : -24.5f, 0.0f, intoAwayNet ? 15.0f : -15.0f, "0.3");
    }

    public void Dispose()
    {
        Engine.Shutdown();
        Console.SetOut(m_Console);
        File.Delete(prefsPath);
    }
}
