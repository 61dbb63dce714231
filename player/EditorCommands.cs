// The Unity editor's tools for the LocationEditor scene, which are not in the tree: typed commands that
// make the same calls on LocationEditorController, with the layouts and object definitions that the server
// stand-in serves for the editor, and saved layouts kept as files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using Map;
using Map.Objects.Static.Definitions;
using Newtonsoft.Json;
using UnityEngine;

namespace Player
{
    public static class EditorCommands
    {
        private const string EditorFiles = "http://static.local:8081/editor/";
        private static readonly HttpClient Http = new HttpClient();
        private static Dictionary<string, StaticObjectDefinition> _definitions;

        /// <summary>Runs an editor command while the LocationEditor scene runs; false for a command of another name.</summary>
        public static bool Run(string command, string rest)
        {
            if (!command.StartsWith("editor-")) return false;
            var editorObject = GameObject.Find("LocationEditorController");
            if (editorObject == null) throw new ArgumentException("the location editor is not running");
            var editor = editorObject.GetComponent<LocationEditorController>();
            var words = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            switch (command)
            {
                case "editor-load":
                    // A saved file, or else the layout of that location as the server stand-in serves it.
                    var layout = File.Exists(rest) ? File.ReadAllText(rest) : Http.GetStringAsync(EditorFiles + "layouts/" + rest + ".json").GetAwaiter().GetResult();
                    _definitions = JsonConvert.DeserializeObject<List<StaticObjectDefinition>>(Http.GetStringAsync(EditorFiles + "objects.json").GetAwaiter().GetResult())
                        .ToDictionary(definition => definition.Id);
                    editor.LoadObjects(JsonConvert.DeserializeObject<LocationEditorController.LocationDefinition>(layout), _definitions);
                    return true;
                case "editor-place":
                    editor.ObtainObject(Definition(words[0]), words.Length > 1 ? words[1] : "default");
                    return true;
                case "editor-floor":
                    // ITEM X Y WIDTH HEIGHT [PATTERN]
                    var pattern = words.Length > 5 ? words[5] : "default";
                    editor.ObtainFloor(new FloorObjectData
                    {
                        DefId = Definition(words[0]).Id, Pattern = pattern, Coordinates = new Vector2Int(int.Parse(words[1]), int.Parse(words[2])),
                        Width = int.Parse(words[3]), Height = int.Parse(words[4]),
                    }, pattern);
                    return true;
                case "editor-remove":
                    editor.RemoveObject(int.Parse(rest));
                    return true;
                case "editor-size":
                    editor.SetSize(int.Parse(words[0]), int.Parse(words[1]));
                    return true;
                case "editor-params":
                    Console.Out.WriteLine(string.Join("\n", editor.GetLocationParams()));
                    return true;
                case "editor-param":
                    editor.SetLocatoinParams(rest);
                    return true;
                case "editor-save":
                    File.WriteAllText(rest, JsonConvert.SerializeObject(editor.SaveObjects(), Formatting.Indented));
                    return true;
                default:
                    return false;
            }
        }

        private static StaticObjectDefinition Definition(string id)
        {
            if (_definitions == null) throw new ArgumentException("no layout loaded: editor-load first");
            return _definitions.TryGetValue(id, out var definition) ? definition : throw new ArgumentException("no such object: " + id);
        }
    }
}
