// Stand-ins for the small third-party pieces the game touches: the UI particle component
// (UiParticles), the gesture recognizer's result (GestureRecognizer), the in-game debug console's
// visibility (Opencoding.Console) and the Fabric SDK's start (Fabric.Runtime). Only the members the
// game calls; they hold state and draw nothing.
using UnityEngine;

namespace UiParticles
{
    public class UiParticles : MonoBehaviour
    {
    }
}

namespace GestureRecognizer
{
    public class Gesture
    {
        public string id = "";
    }

    public class RecognitionResult
    {
        public Gesture gesture;
    }
}

namespace Opencoding.Console
{
    public static class DebugConsole
    {
        public static bool IsVisible { get; set; }
    }
}

namespace Fabric.Runtime
{
    public static class Fabric
    {
        public static void Initialize() => Debug.Log("Fabric.Initialize");
    }
}
