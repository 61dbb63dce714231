// The screen: finds objects by their path and prints what the active UI shows.
using System;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player
{
    public static class Display
    {
        /// <summary>The active object at a path of names from a scene root, such as "UiRoot/Screen Canvas/HudDefault";
        /// "Name#2" is the second active child of that name, as the screen lists it.</summary>
        public static GameObject Find(string path)
        {
            var names = path.Split('/', 2);
            foreach (var root in Roots().Where(r => r.name == names[0] && r.activeInHierarchy))
            {
                var found = root.transform;
                foreach (var name in names.Length == 1 ? new string[0] : names[1].Split('/'))
                {
                    var hash = name.LastIndexOf('#');
                    var nth = 1;
                    var indexed = hash > 0 && int.TryParse(name.Substring(hash + 1), out nth);
                    var bare = indexed ? name.Substring(0, hash) : name;
                    found = ActiveChildren(found).Where(child => child.name == bare).Skip(nth - 1).FirstOrDefault();
                    if (found == null) break;
                }
                if (found != null) return found.gameObject;
            }
            throw new ArgumentException("nothing active at " + path);
        }

        private static System.Collections.Generic.IEnumerable<Transform> ActiveChildren(Transform node) =>
            Enumerable.Range(0, node.childCount).Select(node.GetChild).Where(child => child.gameObject.activeInHierarchy);

        public static bool TryFind(string path, out GameObject found)
        {
            try
            {
                found = Find(path);
                return true;
            }
            catch (ArgumentException)
            {
                found = null;
                return false;
            }
        }

        /// <summary>Types text into the input field at the path, then ends the edit as the keyboard's done key does.</summary>
        public static void Type(string pathAndText)
        {
            var split = pathAndText.Split(' ');
            // "type PATH" alone clears the field.
            for (var i = split.Length; i > 0; i--)
            {
                var path = string.Join(" ", split, 0, i);
                var text = string.Join(" ", split, i, split.Length - i);
                GameObject target;
                try
                {
                    target = Find(path);
                }
                catch (ArgumentException)
                {
                    continue;
                }
                var input = Get<InputField>(target.transform);
                if (input != null)
                {
                    input.text = text;
                    input.onValueChanged.Invoke(text);
                    input.onEndEdit.Invoke(text);
                    return;
                }
                var tmpInput = Get<TMP_InputField>(target.transform);
                if (tmpInput != null)
                {
                    tmpInput.text = text;
                    tmpInput.onEndEdit.Invoke(text);
                    return;
                }
            }
            throw new ArgumentException("no input field at " + pathAndText);
        }

        /// <summary>Every active object under a canvas that shows text, an image or takes a touch, and every
        /// object on the map that takes a touch, by path.</summary>
        public static string Describe()
        {
            var output = new StringBuilder();
            foreach (var root in Roots().Where(r => r.activeInHierarchy))
            {
                Describe(root.transform, root.name, Has<Canvas>(root.transform), output);
            }
            return output.ToString();
        }

        private static void Describe(Transform node, string path, bool underCanvas, StringBuilder output)
        {
            if (!node.gameObject.activeInHierarchy) return;
            underCanvas |= Has<Canvas>(node);
            if (underCanvas)
            {
                var shown = new StringBuilder();
                var text = Get<Text>(node);
                if (text != null && !string.IsNullOrEmpty(text.text)) shown.Append(" text=\"").Append(text.text).Append('"');
                var tmp = Get<TMP_Text>(node);
                if (tmp != null && !string.IsNullOrEmpty(tmp.text)) shown.Append(" text=\"").Append(tmp.text).Append('"');
                var image = Get<Image>(node);
                if (image != null && image.sprite != null && !string.IsNullOrEmpty(image.sprite.name)) shown.Append(" image=").Append(image.sprite.name);
                var button = Get<Button>(node);
                if (button != null) shown.Append(button.interactable ? " [button]" : " [button, disabled]");
                if (Has<InputField>(node) || Has<TMP_InputField>(node)) shown.Append(" [input]");
                var toggle = Get<Toggle>(node);
                if (toggle != null) shown.Append(toggle.isOn ? " [toggle, on]" : " [toggle, off]");
                var slider = Get<Slider>(node);
                if (slider != null) shown.Append(" [slider ").Append(slider.value.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)).Append(']');
                var dropdown = Get<TMP_Dropdown>(node);
                if (dropdown != null && dropdown.Options.Count > 0) shown.Append(" [dropdown ").Append(dropdown.Options[dropdown.value]).Append(']');
                if (shown.Length > 0) output.Append(path).Append(shown).Append('\n');
            }
            // On the map, what takes a touch: the characters, the furniture, the map itself.
            else if (node.GetComponents<Component>().Any(c => (c is UnityEngine.EventSystems.IPointerDownHandler || c is UnityEngine.EventSystems.IPointerClickHandler) && !(c is Selectable)))
            {
                output.Append(path).Append(" [touch]\n");
            }
            var seen = new System.Collections.Generic.Dictionary<string, int>();
            foreach (var child in ActiveChildren(node).ToList())
            {
                seen[child.name] = seen.TryGetValue(child.name, out var count) ? count + 1 : 1;
                Describe(child, path + "/" + child.name + (seen[child.name] > 1 ? "#" + seen[child.name] : ""), underCanvas, output);
            }
        }

        // GetComponent on a blank placeholder adds the component, so the screen only looks at what is there.
        private static T Get<T>(Transform node) where T : Component => node.GetComponents<T>().FirstOrDefault();

        private static bool Has<T>(Transform node) where T : Component => Get<T>(node) != null;

        private static GameObject[] Roots()
        {
            return Enumerable.Range(0, SceneManager.sceneCount)
                .SelectMany(i => SceneManager.GetSceneAt(i).GetRootGameObjects())
                .ToArray();
        }
    }
}
