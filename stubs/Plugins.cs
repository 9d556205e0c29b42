// Stand-ins for two editor assets the game uses: the build plug-in's AppParameters (the game's
// version, here the build's Version) and the GUI animation asset's GUIAnimSystem (no animation:
// MoveIn shows the object, MoveOut hides it).
using UnityEngine;

namespace PygmyMonkey.AdvancedBuilder
{
    public class AppParameters
    {
        public static AppParameters Get { get; } = new AppParameters();

        public string bundleVersion => typeof(AppParameters).Assembly.GetName().Version.ToString(3);
    }
}

public class GUIAnimSystem
{
    public static GUIAnimSystem Instance { get; } = new GUIAnimSystem();

    public void MoveIn(Transform trans, bool inChildren) => trans.gameObject.SetActive(true);

    public void MoveOut(Transform trans, bool inChildren) => trans.gameObject.SetActive(false);
}
