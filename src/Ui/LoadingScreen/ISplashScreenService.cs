/*
 * Shows a splash through four overloads, optionally with an AProcessMonitor and a background flag.
 * HideSplash removes it.
 */
using Utils.Monitoring;

namespace Ui.LoadingScreen
{
  public interface ISplashScreenService
  {
    void ShowSplash();
    
    void ShowSplash(bool background);
    
    void ShowSplash(AProcessMonitor monitor);
    
    void ShowSplash(AProcessMonitor monitor, bool background);

    void HideSplash();
  }
}
