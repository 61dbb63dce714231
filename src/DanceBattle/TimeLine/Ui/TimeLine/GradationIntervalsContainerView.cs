/*
 * Builds a coloured bar of accuracy intervals for the debug HUD. When init is ready, each accuracy
 * config entry becomes one child image. Its width is a share of the container width, and its
 * colour runs from red to green by the entry's multiplier. The debug signal shows or hides the
 * whole container.
 */
using DanceBattle.Signals;
using Services.Definitions;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace DanceBattle.TimeLine.Ui.TimeLine
{
    public class GradationIntervalsContainerView : MonoBehaviour
    {
        [SerializeField]
        private Image _gradationLineImagePrefab;

        [Inject]
        private DefinitionService _definitionService;
        
        [Inject]
        private InitReadySignal _initReadySignal;
        
        [Inject]
        private ShowDebugHUDSignal _showDebugHudSignal;

        [Inject]
        private void OnPostInject()
        {
            _initReadySignal.Listen(InitReadySignalHadler);
            _showDebugHudSignal.Listen(ShowDebugHudSignalHadler);
        }
        
        private void OnDestroy()
        {
            _initReadySignal.Unlisten(InitReadySignalHadler);
            _showDebugHudSignal.Unlisten(ShowDebugHudSignalHadler);
        }

        private void InitReadySignalHadler()
        {
            foreach (var intervalData in _definitionService.GetAccuracyConfig())
            {
                // The span is truncated to a whole percent: Beginig 10.5 and End 40 give 29.
                var percent = (int)(intervalData.End - intervalData.Beginig);
                // A multiplier of 1 gives pure green, 0 gives pure red, and 0.5 gives an even mix,
                // all at half alpha.
                var redColor = 1 - intervalData.Multiplyer;
                var greenColor = intervalData.Multiplyer ; 
                var alphaColor = 0.5f;

                var color = new Color(redColor, greenColor, 0, alphaColor);
                InstantiateElement(percent, color, _gradationLineImagePrefab);
            }
        }
        
        private void ShowDebugHudSignalHadler(bool showDebugHud)
        {
            // This deactivates the container's own GameObject, which hides every child bar with
            // it.
            gameObject.SetActive(showDebugHud);
        }

        private Image InstantiateElement(int percent, Color color, Image prefab)
        {
            var instance = Instantiate(prefab);
            instance.color = color;
            // Scale is reset after reparenting, because SetParent keeps world position and can
            // change local scale.
            instance.gameObject.transform.SetParent(gameObject.transform);
            instance.gameObject.transform.localScale = new Vector3(1,1,1);
            // Width is the container width times percent / 100; a container 800 wide with 25
            // percent gives a bar 200 wide. The prefab must carry a LayoutElement for this to
            // apply.
            var width = gameObject.GetComponent<RectTransform>().GetWidth() / 100 * percent;
            instance.GetComponent<LayoutElement>().preferredWidth = width;
            return instance;
        }
    }
}
