/*
 * Holds the app's version and remote-server configuration, filled once Zenject injection finishes,
 * and can open the app's store page. The version comes from an editor-specific object in the
 * editor and from version.json otherwise. The servers come from the server selected in a
 * ServerSelectorSettings resource.
 */
using Config.RemoteServers;
using Config.Version;
using UnityEngine;
using Utils.ServerSelector;
using Zenject;

namespace Services
{
    public class ApplicationConfig
    {
        public AVersionConfig Version { get; private set; }
		
        public RemoteServersConfig Servers { get; private set; }

        /// <summary>
        /// Both properties stay null until Zenject calls this method after injection.
        /// </summary>
        [Inject]
        private void OnPostInject()
        {
            Version = GetVersionConfig();
            Servers = GetRemoteServersConfig();
        }

        private AVersionConfig GetVersionConfig()
        {
            if ( Application.isEditor )
            {
                return new EditorVersionConfig();
            }
            return new DeviceVersionConfig( "version.json" );
        }

        private RemoteServersConfig GetRemoteServersConfig()
        {
            var settings = Resources.Load<ServerSelectorSettings>( "ServerSelectorSettings" );
            return RemoteServersConfig.Get( settings.SelectedServer );
        }
		
		public void OpenStorePage() 
		{
			string url = string.Empty;
			url = "https://play.google.com/store/apps/details?id=" + Application.identifier;
			Application.OpenURL( url );
		}
    }
}
