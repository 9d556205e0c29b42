using UnityEngine;

/// <summary>
/// On the Update after GameLogic asks for it, gives the camera the game view or the menu view: the
/// orthographic size that fits the rink, or the menu, on the screen whatever its shape.
/// </summary>
public class CameraAdjust : MonoBehaviour
{
    public bool         setGameMode;
    public bool         setNonGameMode;

    //half the width (x) and the length (y) that each view must show
    public Vector2      gameViewHalfSize = new Vector2(16.0f, 32.0f);
    public Vector2      menuViewHalfSize = new Vector2(10.0f, 20.0f);

    //-----------------------------------------------------------
    void Update()
    {
        if(setNonGameMode)
        {
            setNonGameMode = false;
            FitView(menuViewHalfSize);
        }

        if(setGameMode)
        {
            setGameMode = false;
            FitView(gameViewHalfSize);
        }
    }

    //-----------------------------------------------------------
    private void FitView(Vector2 halfSize)
    {
        GetComponent<Camera>().orthographicSize = Mathf.Max(halfSize.y, halfSize.x * Screen.height / Screen.width);
    }
}
