/*
 * Exposes the particle, image and container references used by the bundle opening animation, and
 * relays the lid-opening moment to listeners.
 */
using UiParticles;
using UnityEngine;
using UnityEngine.UI;

namespace Ui.Shop.BundleOpening
{
    public class BundleOpeningAnimationView : MonoBehaviour
    {
        /// <summary>
        /// An empty delegate by default, so Invoke works without subscribers unless it is set to
        /// null.
        /// </summary>
        public System.Action BundleOpeningAnimationStarted = () => { };

        public UiParticles.UiParticles ParticleExplosion;
        public Image CardsSpamPointImage;
        public RectTransform CardsContainerRectTransform;

        private static System.Action crr;

        public void BundleLidOpeningAnimationStarted()
        {
            BundleOpeningAnimationStarted.Invoke();
        }
    }
}
