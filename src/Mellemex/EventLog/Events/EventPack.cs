/*
 * Collects event lines in memory as newline-terminated text, so the finished content can be sent
 * as one block.
 */
using System.Text;

namespace Mellemex.EventLog.Events {
    public class EventPack : IEventPack {

        private readonly StringBuilder _data;


        /// <summary>
        /// A null or given string seeds the buffer, which lets a pack be rebuilt from file text.
        /// </summary>
        public EventPack(string data = null)
        {
            _data = new StringBuilder(data);
        }


        public void Add(string item)
        {
            _data.Append(item);
            _data.Append('\n');
        }


        public string GetContent()
        {
            return _data.ToString();
        }
    }
}
