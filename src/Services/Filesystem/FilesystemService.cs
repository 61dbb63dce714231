/*
 * Reads and writes files and folders under Unity's persistent data path, taking relative paths
 * that use '/' as the separator. Paths are converted to the platform separator before use, and
 * writes create any missing parent folders. JSON is written with JsonUtility but read back with
 * Json.NET, so a stored type must serialise the same way under both.
 */
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;

namespace Services.Filesystem
{
    public sealed class FilesystemService
    {
        private static string GetPersistentPath(string filePath)
        {
            // Converts forward slashes, so 'saves/slot1.json' becomes 'saves\slot1.json' on
            // Windows before it is joined to the base path.
            filePath = filePath.Replace('/', Path.DirectorySeparatorChar);
            return Path.Combine(Application.persistentDataPath, filePath);
        }

        public bool PersistentFileExists(string filePath)
        {
            return File.Exists(GetPersistentPath(filePath));
        }

        public bool PersistentDirectoryExists(string directoryPath)
        {
            return Directory.Exists(GetPersistentPath(directoryPath));
        }

        public bool RemovePersistentFile(string filePath)
        {
            // Returns false rather than throwing when there is nothing to delete.
            if (!PersistentFileExists(filePath))
            {
                return false;
            }

            File.Delete(GetPersistentPath(filePath));
            return true;
        }

        public bool RemovePersistentDirectory(string directoryPath)
        {
            if (!PersistentDirectoryExists(directoryPath))
            {
                return false;
            }

            // The delete is recursive, so all files and subfolders inside are removed too.
            Directory.Delete(GetPersistentPath(directoryPath), true);
            return true;
        }

        public void WritePersistentFile(string filePath, string content, bool append = false)
        {
            var bytes = Encoding.UTF8.GetBytes(content);
            WritePersistentFile(filePath, bytes, append);
        }

        public void WritePersistentFile(string filePath, byte[] content, bool append = false)
        {
            // Builds each parent folder from the '/'-separated segments, leaving out the last one
            // as the file name: 'a/b/c.txt' creates 'a' and then 'a/b'. Empty segments from
            // doubled or leading slashes are skipped.
            if (filePath.Contains("/"))
            {
                var dirsList = filePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                var dirPath = Application.persistentDataPath;

                for (var i = 0; i < dirsList.Length - 1; i++)
                {
                    dirPath = Path.Combine(dirPath, dirsList[i]);
                    if (!Directory.Exists(dirPath))
                    {
                        Directory.CreateDirectory(dirPath);
                    }
                }
            }

            var fileMode = FileMode.Create;
            // Append mode is used only when appending to a file that already exists; otherwise
            // Create makes a new file or truncates an existing one.
            if (append && PersistentFileExists(filePath))
            {
                fileMode = FileMode.Append;
            }

            using (var stream = new FileStream(GetPersistentPath(filePath), fileMode, FileAccess.Write))
            {
                if (!append)
                {
                    // Sets the final length up front for a full rewrite; skipped whenever append
                    // is requested, so existing bytes are kept.
                    stream.SetLength(content.Length);
                }

                stream.Write(content, 0, content.Length);
                stream.Close();
            }
        }

        public void WritePersistentJson(string filePath, object content)
        {
            var json = JsonUtility.ToJson(content);
            WritePersistentFile(filePath, json, false);
        }

        public byte[] ReadPersistentFile(string filePath)
        {
            if (!PersistentFileExists(filePath))
            {
                // A missing file throws ArgumentException rather than returning null or an empty
                // array.
                throw new ArgumentException($"filePath does not exist: {filePath}");
            }

            return File.ReadAllBytes(GetPersistentPath(filePath));
        }

        public T ReadPersistentJson<T>(string filePath) where T : class
        {
            var bytesData = ReadPersistentFile(filePath);
            var stringData = Encoding.UTF8.GetString(bytesData);
            // Bytes are decoded as UTF-8, matching the encoding that the string overload of
            // WritePersistentFile uses.
            var data = JsonConvert.DeserializeObject<T>(stringData);
            return data;
        }

        public long GetPersistentFileSize(string filePath)
        {
            if (!PersistentFileExists(filePath))
            {
                throw new ArgumentException($"File does not exist: {filePath}");
            }

            var info = new FileInfo(GetPersistentPath(filePath));
            return info.Length;
        }
    }
}
