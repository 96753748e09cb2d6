// The example's part of the engine: what the scene files would hold. Objects are placed by name,
// the scripts' plain UI fields get a child of the field's name, and buttons get the listeners that
// the scene editor would wire.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static class SceneParts
    {
        public static GameObject Node(string name, Transform parent = null, bool active = true)
        {
            var node = new GameObject(name);
            node.AddComponent<RectTransform>();
            if (parent != null)
            {
                node.transform.SetParent(parent, false);
            }
            node.SetActive(active);
            return node;
        }

        public static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component
        {
            return Node(name, parent, active).AddComponent<T>();
        }

        /// <summary>Gives each empty UI field of the script a child of the field's name.</summary>
        public static T Fill<T>(T owner, params string[] inactive) where T : Component
        {
            foreach (var field in owner.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public)
                         .Where(f => f.GetValue(owner) == null && IsPlain(f.FieldType)))
            {
                var node = Node(field.Name, owner.transform, !inactive.Contains(field.Name));
                object value = field.FieldType == typeof(GameObject) ? (object)node
                    : field.FieldType == typeof(RectTransform) ? node.transform
                    : node.AddComponent(field.FieldType);
                field.SetValue(owner, value);
            }
            return owner;
        }

        private static bool IsPlain(Type type)
        {
            return type.Namespace == "UnityEngine.UI" || type == typeof(GameObject) || type == typeof(RectTransform)
                   || type == typeof(Canvas) || type == typeof(Assets.scripts.HintPanel);
        }

        /// <summary>A listener as the scene editor wires it.</summary>
        public static void Wire(Button button, UnityEngine.Object target, string method)
        {
            button.onClick.AddPersistentListener(target, method);
        }

        public static Button Button(string name, Transform parent, UnityEngine.Object target = null, string method = null)
        {
            var button = Add<Button>(name, parent);
            if (target != null)
            {
                Wire(button, target, method);
            }
            return button;
        }

        public static Text Text(string name, Transform parent, string text = "")
        {
            var label = Add<Text>(name, parent);
            label.text = text;
            return label;
        }

        /// <summary>A blank picture of the size, standing for missing art.</summary>
        public static Texture2D Blank(int width = 4, int height = 4)
        {
            return new Texture2D(width, height);
        }

        public static AudioClip Silence(string name, float seconds)
        {
            return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
        }
    }

    /// <summary>
    /// An opening animation: it sends its event to the object a moment after the object is shown.
    /// </summary>
    public class AnimationEvent : MonoBehaviour
    {
        public string Message;
        public float Seconds = 0.25f;

        private void OnEnable()
        {
            StartCoroutine(Play());
        }

        private System.Collections.IEnumerator Play()
        {
            yield return new WaitForSeconds(Seconds);
            gameObject.SendMessage(Message);
        }
    }
}
