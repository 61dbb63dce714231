/*
 * Names the remote server environments that the configuration can choose between.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace Config.RemoteServers
{
    public enum Server
    {
        Local,
        Dev,
        Alpha,
        Prod,
        NewDev,
    }
}
