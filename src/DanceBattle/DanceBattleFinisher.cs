/*
 * Leaves the dance battle by destroying the object named Camera, unloading the DanceBattle scene,
 * adding the Main scene and showing the splash screen.
 */
using Ui.LoadingScreen;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace DanceBattle
{
    public class DanceBattleFinisher
    {
        private readonly ISplashScreenService _splashScreenService;

        public DanceBattleFinisher(ISplashScreenService splashScreenService)
        {
            _splashScreenService = splashScreenService;
        }

        public void Finish()
        {
            Object.Destroy(  GameObject.Find("Camera"));
            // The unload runs asynchronously, so Main is requested before DanceBattle is fully
            // gone.
            SceneManager.UnloadSceneAsync("DanceBattle");
            SceneManager.LoadScene("Main", LoadSceneMode.Additive);
            _splashScreenService.ShowSplash();
        }
    }
}
