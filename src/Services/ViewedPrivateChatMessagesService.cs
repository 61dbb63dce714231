/*
 * Keeps, per interlocutor id, the time that chat was last viewed. The data is persisted as a JSON
 * dictionary in ViewedPrivateChatMessages.json through the filesystem service. The file is read
 * after injection. Each set rewrites the whole file and then raises LastViewDateTimeChanged with
 * the updated pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Services.Filesystem;
using Newtonsoft.Json;
using Zenject;

namespace Services
{
    public class ViewedPrivateChatMessagesService
    {
        private const string FILE_PATH = "ViewedPrivateChatMessages.json";

        [Inject] 
        private FilesystemService _filesystemService;
        
        public event Action<KeyValuePair<int, DateTime>> LastViewDateTimeChanged = delegate { };

        /// <summary>
        /// Stays empty when no file exists yet.
        /// </summary>
        private Dictionary<int, DateTime> _value = new Dictionary<int, DateTime>();
        
        [Inject]
        private void OnPostInject()
        {
            Init();
        }

        /// <summary>
        /// An id that was never set yields DateTime.MinValue, which is earlier than any real view
        /// time.
        /// </summary>
        public DateTime GetLastViewDateTime(int interlocutorId)
        {
            var dateTime = DateTime.MinValue;
            if (_value.Any(x => x.Key == interlocutorId))
            {
                dateTime = _value.First(x => x.Key == interlocutorId).Value;
            }

            return dateTime;
        }

        public void SetLastViewDateTime(int interlocutorId, DateTime lastViewDateTime)
        {
            _value[interlocutorId] = lastViewDateTime;
            var cachedChatListSerialized = JsonConvert.SerializeObject(_value);
            var cachedChatListSerializedBytes = Encoding.UTF8.GetBytes(cachedChatListSerialized);
            _filesystemService.WritePersistentFile(FILE_PATH, cachedChatListSerializedBytes);
            // Raised only after the file has been written, so handlers run once the new time is
            // saved.
            LastViewDateTimeChanged(_value.First(x => x.Key == interlocutorId));
        }

        /// <summary>
        /// Replaces the in-memory dictionary with the file's content; a missing file leaves the
        /// dictionary as it is.
        /// </summary>
        public void Init()
        {
            if (!_filesystemService.PersistentFileExists(FILE_PATH))
            {
                return;
            }

            var cachedChatListSerializedBytes = _filesystemService.ReadPersistentFile(FILE_PATH);
            var cachedChatListSerialized = Encoding.UTF8.GetString(cachedChatListSerializedBytes);
            var cachedChatList = JsonConvert.DeserializeObject<Dictionary<int, DateTime>>(cachedChatListSerialized);
            _value = cachedChatList;
        }
    }
}
