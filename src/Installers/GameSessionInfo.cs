/*
 * Counts game sessions. Initialize loads the persisted record, or starts a new one at zero, then
 * increments the count, logs it and writes it back.
 */
using Services.Filesystem;
using UnityEngine;
using Zenject;

namespace Installers
{
    public class SessionData
    {
        public int session_count;
    }

    public class GameSessionInfo : IInitializable
    {
        private const string FileName = "SessionsData";

        private readonly FilesystemService _filesystemService;

        private SessionData _sessionData;

        public GameSessionInfo(FilesystemService filesystemService)
        {
            _filesystemService = filesystemService;
        }

        /// <summary>
        /// _sessionData is null until Initialize runs, so this value is only available after that
        /// call.
        /// </summary>
        public long SessionCount => _sessionData.session_count;

        public void Initialize()
        {
            if (!_filesystemService.PersistentFileExists(FileName))
            {
                _sessionData = new SessionData();
            }
            else
            {
                _sessionData = _filesystemService.ReadPersistentJson<SessionData>(FileName);
            }

            // On the first launch the count goes from 0 to 1, so the log shows session 1.
            _sessionData.session_count++;

            Debug.LogFormat("Starting game session: {0}", SessionCount);
            _filesystemService.WritePersistentJson(FileName, _sessionData);
        }
    }
}
