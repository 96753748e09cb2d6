// The start's view of the screens: objects are found by the end of their path among the shown
// ones, and the screen is listed as a player would read it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Assets.scripts;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static class Screens
    {
        /// <summary>The shown object whose path is the given one or ends with it.</summary>
        public static GameObject Find(string path)
        {
            // Matches the whole path or its tail after a slash, so PlayButton finds
            // Canvas/ViewLayer/StartView/PlayButton but not Canvas/XPlayButton; when several
            // match, the first one Shown yields wins.
            var found = Shown().FirstOrDefault(go => Path(go) == path || Path(go).EndsWith("/" + path));
            if (found == null)
            {
                // Commands.Run turns this into the line error: name is not shown.
                throw new ArgumentException(path + " is not shown");
            }
            return found;
        }

        public static T Get<T>(string path) where T : Component
        {
            // Null when the object lacks a T, and the command then fails with an error line.
            return Find(path).GetComponent<T>();
        }

        /// <summary>The scene, the view and the open dialogs and panels.</summary>
        public static string Showing()
        {
            // Keeps shown views, dialogs, the loading indicator and canvases nested under another
            // object; the parent check leaves out top-level canvases. A result reads like Main:
            // MainView, SetupDialog.
            var parts = Shown().Where(go => go.GetComponent<StatusType>() != null || go.GetComponent<ModalDialog>() != null
                                            || go.GetComponent<LoadingIndicator>() != null
                                            || (go.GetComponent<Canvas>() != null && go.transform.parent != null))
                .Select(go => go.name);
            return Player.CurrentScene + ": " + string.Join(", ", parts);
        }

        /// <summary>Every shown text, button, toggle, slider and picture, with its path.</summary>
        public static string Describe()
        {
            var lines = new List<string>();
            // Only objects whose root has a Canvas are listed, so cameras, the model and the
            // puzzle stay out.
            foreach (var go in Shown().Where(go => go.transform.root.GetComponent<Canvas>() != null))
            {
                var path = Path(go);
                var text = go.GetComponent<Text>();
                var button = go.GetComponent<Button>();
                var toggle = go.GetComponent<Toggle>();
                var slider = go.GetComponent<Slider>();
                var raw = go.GetComponent<RawImage>();
                var image = go.GetComponent<Image>();
                if (text != null)
                {
                    lines.Add(path + ": \"" + text.text.Replace("\n", " ") + "\"");
                }
                if (button != null)
                {
                    // A button counts as off when it is disabled or not interactable.
                    lines.Add("[" + path + "]" + (button.enabled && button.IsInteractable() ? string.Empty : " (off)"));
                }
                if (toggle != null)
                {
                    lines.Add(path + (toggle.isOn ? " [on]" : " [off]"));
                }
                if (slider != null)
                {
                    lines.Add(path + " = " + slider.value.ToString(CultureInfo.InvariantCulture));
                }
                // Images appear only when partly transparent.
                if (image != null && image.color.a < 1)
                {
                    lines.Add(path + " <alpha " + image.color.a.ToString(CultureInfo.InvariantCulture) + ">");
                }
                if (raw != null)
                {
                    lines.Add(path + (raw.texture == null ? " <no picture>" : " <picture " + raw.texture.width + "x" + raw.texture.height + ">"));
                }
            }
            return string.Join(Environment.NewLine, lines);
        }

        public static IEnumerable<GameObject> Shown()
        {
            // FindObjectsOfType skips inactive objects, which makes these the shown ones.
            return UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject);
        }

        public static string Path(GameObject go)
        {
            var path = go.name;
            // Prefixes each ancestor's name up to the root, giving for example
            // Canvas/ViewLayer/MainView/PlayButton.
            for (var t = go.transform.parent; t != null; t = t.parent)
            {
                path = t.name + "/" + path;
            }
            return path;
        }
    }
}
