// Stand-in for the Unity engine's modules that the game's scripts import: UI (Text, Slider),
// Audio (mixer and snapshots), CrashLog, Analytics and SceneManagement. Only the called members;
// what would be seen or heard is printed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine.UI
{
    public class Text : Component
    {
        private string m_Text = "";

        public string text
        {
            get => m_Text;
            set
            {
                if(value != m_Text)
                {
                    m_Text = value;
                    Engine.Print("text " + name + ": " + value);
                }
            }
        }
    }

    public class Slider : Component
    {
        public float minValue = 0.0f;
        public float maxValue = 1.0f;
        public Action<float> onValueChanged;
        private float m_Value;

        public float value
        {
            get => m_Value;
            set
            {
                float v = Math.Clamp(value, minValue, maxValue);

                if(v != m_Value)
                {
                    m_Value = v;
                    onValueChanged?.Invoke(v);
                }
            }
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer
    {
        public string name;

        public bool SetFloat(string name, float value)
        {
            Engine.Print("mixer " + name + " " + value.ToString(CultureInfo.InvariantCulture));
            return true;
        }
    }

    public class AudioMixerSnapshot
    {
        public string name;

        public void TransitionTo(float timeToReach) => Engine.Print("snapshot " + name);
    }
}

namespace UnityEngine.CrashLog
{
    // No crash reports are sent from here.
    public static class CrashReporting
    {
        public static void Init(string appId, string appVersion, string userMetadata) { }
    }
}

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData) =>
            Engine.Print("analytics " + customEventName + " " + string.Join(" ", eventData.Select(p => p.Key + "=" + p.Value)));
    }
}

namespace UnityEngine.SceneManagement
{
    // GameLogic imports this namespace but calls nothing in it.
    public static class SceneManager { }
}
