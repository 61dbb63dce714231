/*
 * Holds three HUD border positions as plain mutable floats.
 */
namespace Services
{
    public class HudData
    {
        public float LeftBorder;
        public float RightBorder;
        public float TopBorder;
    }
}
