using System;
using UnityEngine;

/// <summary>
/// The start: builds the scene, runs its first frames (the main menu and its interstitial), then
/// plays one typed command a line from standard input until its end or the app quits.
/// </summary>
public static class Program
{
    public static void Main()
    {
        GameScene scene = new GameScene();
        scene.Wait(0.1f);

        string line;
        while(!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            scene.Run(line);
        }

        Engine.Shutdown();
    }
}
