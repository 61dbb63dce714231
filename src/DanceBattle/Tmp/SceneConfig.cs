namespace DanceBattle.Tmp
{
    /// <summary>
    /// The dance scene's pauses (seconds), the timeline's layout, and the error animation and
    /// sound, read from Resources/DanceBattle/Tmp/danceScene.
    /// </summary>
    public class SceneConfig
    {
        public int BeforeStartPeriod;
        public int AfterEndPeriod;
        public int BeforeRoundPause;
        public float VisibleTimeLinePart;
        public float CrosshairPosition;
        public int Delta;
        public string ErrorAnimation;
        public string FailSound;
    }
}
