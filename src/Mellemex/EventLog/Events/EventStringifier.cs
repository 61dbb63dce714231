/*
 * Builds one event as a JSON array: "domain__type", time, key object, data object, id.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Mellemex.EventLog.Utils;

namespace Mellemex.EventLog.Events {
    public class EventStringifier {

        public string Stringify(string domain, string type, int time, IEnumerable<KeyValuePair<string, IntOrString>> key, IEnumerable<KeyValuePair<string, IntOrString>> data, int id)
        {
            // Duplicate key names make ToDictionary throw; int values serialize as numbers and
            // string values as strings.
            var keyObj             = key.ToDictionary(p => p.Key, p => p.Value.Value);
            var dataObj            = data.ToDictionary(p => p.Key, p => p.Value.Value);
            var e = new object[] {$"{domain}__{type}", time, keyObj, dataObj, id};
            return JsonConvert.SerializeObject(e);
        }
    }
}
