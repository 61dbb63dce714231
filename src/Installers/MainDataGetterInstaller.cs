/*
 * Zenject installer asset that binds each data-getter interface to its chosen implementation. It
 * finds the binders by reflecting over its own public instance fields.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DanceBattle.DataRefreshers.Networking.DataGetters;
using Zenject;
using UnityEngine;

namespace Installers
{
    [CreateAssetMenu(fileName = "MainDataGetterInstaller", menuName = "Installers/MainDataGetterInstaller")]
    public class MainDataGetterInstaller : ScriptableObjectInstaller<MainDataGetterInstaller>
    {
        public DanceBattle.DataRefreshers.Networking.DataGetters.TutorialDataGetter.TutorialConfigGetterBinder TutorialConfigGetterBinder;

        public override void InstallBindings()
        {
            var binders = Binders;
            foreach (var binder in binders)
            {
                // Transient binding: each resolution creates a new instance.
                Container.Bind(binder.Binding.Key).To(binder.Binding.Value).AsTransient();
            }
        }

        public List<ABinder> Binders
        {
            get
            {
                // Each public instance field is cast to ABinder, so adding a getter means adding a
                // public binder field. A field of any other type makes the cast throw
                // InvalidCastException.
                var allFields = BindingFlags.Instance | BindingFlags.Public;
                return GetType()
                    .GetFields(allFields)
                    .Select(field => (ABinder) field.GetValue(this)).ToList();
            }
        }
    }
}
