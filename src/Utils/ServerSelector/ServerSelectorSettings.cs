/*
 * Unity asset that holds one selected server entry and no logic.
 */
using Config.RemoteServers;
using UnityEngine;

namespace Utils.ServerSelector
{
    public class ServerSelectorSettings : ScriptableObject
    {
        public Server SelectedServer;
    }
}
