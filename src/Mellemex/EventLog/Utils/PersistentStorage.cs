/*
 * Wraps a directory under Application.persistentDataPath where each file holds newline-terminated
 * lines. It lists, reads, appends to and deletes files by name only.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Mellemex.EventLog.Utils {
    public class PersistentStorage {

        private readonly string _directory;


        public PersistentStorage(string directoryName)
        {
            _directory = Path.Combine(Application.persistentDataPath, directoryName);

            if (!Directory.Exists(_directory)) {
                Directory.CreateDirectory(_directory);
            }
        }


        public IEnumerable<string> List()
        {
            var files = Directory.GetFiles(_directory);
            // Returns bare file names, which callers treat as pack ids.
            return files.Select(Path.GetFileName);
        }


        public string Read(string filename)
        {
            // Throws if the file does not exist.
            return File.ReadAllText(Path.Combine(_directory, filename));
        }

        public void Append(string filename, string data)
        {
            // Appends the same trailing newline as EventPack.Add, so a reloaded file matches the
            // in-memory pack text.
            File.AppendAllText(Path.Combine(_directory, filename), new StringBuilder(data).Append('\n').ToString());
        }

        public void Delete(string filename)
        {
            // File.Delete does not throw when the file is already absent.
            File.Delete(Path.Combine(_directory, filename));
        }
    }
}
