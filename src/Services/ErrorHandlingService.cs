/*
 * Writes every Unity log message to rotating text files under the app's persistent data folder.
 * After Zenject injection, Init queues existing timestamp-named files oldest first, starts a new
 * file and subscribes to the threaded log event. Each message is appended under a lock and moves
 * to a new file when the current one is gone or full. CreateLogFile deletes the oldest queued
 * files, so at most five matching files remain, counting the current one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Zenject;

namespace Services
{
    public sealed class ErrorHandlingService
    {
        private const int MAX_LOG_FILES = 5;
        /// <summary>
        /// 1 MiB (1,048,576 bytes); once a file reaches this size, the next message goes to a new
        /// file.
        /// </summary>
        private const long MAX_LOG_FILE_SIZE = 1024 * 1024;

        private readonly string _logsDirectory = Path.Combine(Application.persistentDataPath, "logs");
        private readonly Queue<string> _files = new Queue<string>();
        private readonly object _lock = new object();
        /// <summary>
        /// Incremented before each file is created, so the first file gets header "[1]" and a name
        /// ending "_1.txt".
        /// </summary>
        private uint _index;
        private string _currentFile;

        [Inject]
        void OnPostInject()
        {
            Init();
        }
        
        private void Init()
        {
            if (!Directory.Exists(_logsDirectory))
            {
                Directory.CreateDirectory(_logsDirectory);
            }
            
            // Matches the date and time part of names made by GenerateLogFileName; it is tested
            // against full paths.
            var regex = new Regex("\\d+-\\d+-\\d+_\\d+-\\d+-\\d+");
            
            Directory.GetFiles(_logsDirectory)
                .Where(name => regex.IsMatch(name))
                .OrderBy(File.GetCreationTime)
                .ToList()
                .ForEach(_files.Enqueue);
            
            _currentFile = CreateLogFile($"[{++_index}] STARTING NEW SESSION");

            // This callback can run on any thread, which is why OnLogMessage locks.
            Application.logMessageReceivedThreaded += OnLogMessage;
        }

        private void OnLogMessage(string message, string stack, LogType type)
        {
            lock(_lock)
            {
                // A new file is also started when the current file has been deleted outside this
                // code.
                if (!File.Exists(_currentFile)
                    || new FileInfo(_currentFile).Length >= MAX_LOG_FILE_SIZE)
                {
                    _files.Enqueue(_currentFile);
                    _currentFile = CreateLogFile($"[{++_index}] CONTINUING SESSION");
                }
                
                File.AppendAllText(_currentFile, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {type} {message}\n{stack}\n");
            }
        }
        
        private string CreateLogFile(string header)
        {
            if (!Directory.Exists(_logsDirectory))
            {
                Directory.CreateDirectory(_logsDirectory);
            }
            
            string path = Path.Combine(_logsDirectory, GenerateLogFileName());
            
            if (!string.IsNullOrEmpty(header))
            {
                File.AppendAllText(path, $"{header}\n\n");
            }

            // Trims the queue to four files; the file being returned makes five.
            while (_files.Count >= MAX_LOG_FILES)
            {
                File.Delete(_files.Dequeue());
            }
            
            return path;
        }
        
        private string GenerateLogFileName() => $"{DateTime.Now:yyyy-MM-dd_HH-mm-ss}_{_index}.txt";
    }
}
