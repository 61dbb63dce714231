/*
 * Maps each Server value to one set of endpoints: an id, a multiplayer WebSocket URL, a resources
 * base URL and a network base URL. Get builds a config on first request through Create and caches
 * it in a static dictionary, so repeat calls for the same server return the same instance. The
 * properties have private setters, so only Create fills them.
 */
using System;
using System.Collections.Generic;

namespace Config.RemoteServers
{
    public class RemoteServersConfig
    {
        /// <summary>
        /// A static cache shared by every caller for the lifetime of the process.
        /// </summary>
        private static readonly Dictionary<Server, RemoteServersConfig> Cache
            = new Dictionary<Server, RemoteServersConfig>();

        public static RemoteServersConfig Get(Server server)
        {
            RemoteServersConfig config;
            if (Cache.TryGetValue( server, out config ))
            {
                return config;
            }

            // Create throws for unknown values before Add runs, so failed lookups never enter the
            // cache.
            config = Create(server);
            Cache.Add(server, config);
            
            return config;
        }

        private static RemoteServersConfig Create(Server server)
        {
            RemoteServersConfig config;

            // Each case builds a fresh config. MultiplayerUrl is a socket.io endpoint with EIO=4
            // over the websocket transport, and the two http base URLs end in '/' so relative
            // paths can be appended.
            switch (server)
            {
                case Server.Local:
                    config = new RemoteServersConfig();
                    config.Id = "local";
                    config.MultiplayerUrl = "ws://node.local:8081/socket.io/?EIO=4&transport=websocket";
                    config.ResourcesBaseUrl = "http://static.local:8081/";
                    config.NetworkBaseUrl = "http://app.local:8081/";
                    return config;
                case Server.Dev:
                    config = new RemoteServersConfig();
                    config.Id = "dev";
                    config.MultiplayerUrl = "ws://ws.game-dev.example/socket.io/?EIO=4&transport=websocket";
                    config.ResourcesBaseUrl = "http://static.game-dev.example/";
                    config.NetworkBaseUrl = "http://app.game-dev.example/";
                    return config;
                case Server.Alpha:
                    config = new RemoteServersConfig();
                    config.Id = "alpha";
                    config.MultiplayerUrl = "ws://ws.game-alpha.example/socket.io/?EIO=4&transport=websocket";
                    config.ResourcesBaseUrl = "http://static.game-alpha.example/";
                    config.NetworkBaseUrl = "http://app.game-alpha.example/";
                    return config;
                case Server.Prod:
                    config = new RemoteServersConfig();
                    config.Id = "prod";
                    config.MultiplayerUrl = "ws://ws.game-prod.example/socket.io/?EIO=4&transport=websocket";
                    config.ResourcesBaseUrl = "http://static.game-prod.example/";
                    config.NetworkBaseUrl = "http://app.game-prod.example/";
                    return config;
                case Server.NewDev:
                    config = new RemoteServersConfig();
                    // NewDev's Id is "dev2", not its enum name.
                    config.Id = "dev2";
                    config.MultiplayerUrl = "ws://ws.game-dev2.example/socket.io/?EIO=4&transport=websocket";
                    config.ResourcesBaseUrl = "http://static.game-dev2.example/";
                    config.NetworkBaseUrl = "http://app.game-dev2.example/";
                    return config;
                default:
                    // Reached by any Server value without a case, such as an integer cast to the
                    // enum.
                    throw new Exception($"Unknown server '{server}'");
            } 
        }

        public string Id { get; private set; }
        public string MultiplayerUrl { get; private set; }
        public string ResourcesBaseUrl { get; private set; }
        public string NetworkBaseUrl { get; private set; }
    }
}
