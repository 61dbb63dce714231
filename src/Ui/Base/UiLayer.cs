/*
 * UI layers by declaration order, from Screen 0 to Tutorial 11.
 */
namespace Ui.Base
{
  public enum UiLayer
  {
    Screen,
    MetaMap,
    Slider,
    Shop,
    PopUp,
    Tooltip,
    LoadingScreen,
    Menu,
    Dialog,
    OverLoadingConvas,
    StatsAnimationCanvas,
    Tutorial
  }
}
