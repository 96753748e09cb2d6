// Stand-in for the game engine's UI (UnityEngine.UI) and events (UnityEngine.Events): graphics
// that hold what they would show, and controls whose events fire when their value changes. Events
// keep runtime listeners and the persistent ones that the scene wires, which copies keep.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        private List<KeyValuePair<Object, string>> _persistent = new List<KeyValuePair<Object, string>>();

        /// <summary>A listener as the scene editor wires it: a public method of a target, called by name.</summary>
        public void AddPersistentListener(Object target, string methodName)
        {
            _persistent.Add(new KeyValuePair<Object, string>(target, methodName));
        }

        protected void InvokePersistent(object[] args)
        {
            foreach (var call in _persistent.ToList())
            {
                var method = call.Key.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                    .Where(m => m.Name == call.Value)
                    .OrderByDescending(m => m.GetParameters().Length == args.Length)
                    .First();
                try
                {
                    method.Invoke(call.Key, method.GetParameters().Length == args.Length ? args : new object[0]);
                }
                catch (TargetInvocationException e)
                {
                    Player.Report(e.InnerException);
                }
            }
        }

        internal UnityEventBase CopyPersistent(Func<Object, Object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            copy._persistent = _persistent.Select(p => new KeyValuePair<Object, string>(map(p.Key), p.Value)).ToList();
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            _listeners.Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            _listeners.Remove(call);
        }

        public void RemoveAllListeners()
        {
            _listeners.Clear();
        }

        public void Invoke()
        {
            InvokePersistent(new object[0]);
            foreach (var listener in _listeners.ToList())
            {
                listener();
            }
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            _listeners.Add(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            _listeners.Remove(call);
        }

        public void RemoveAllListeners()
        {
            _listeners.Clear();
        }

        public void Invoke(T0 arg0)
        {
            InvokePersistent(new object[] { arg0 });
            foreach (var listener in _listeners.ToList())
            {
                listener(arg0);
            }
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public abstract class Graphic : MonoBehaviour
    {
        public Color color = Color.white;

        public RectTransform rectTransform
        {
            get { return transform as RectTransform ?? gameObject.AddComponent<RectTransform>(); }
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        public string text = string.Empty;
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;

        /// <summary>Usable unless it or a canvas group above it is switched off.</summary>
        public bool IsInteractable()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group != null && !group.interactable)
                {
                    return false;
                }
            }
            return interactable;
        }

        /// <summary>Nothing is drawn, so the highlight is not kept.</summary>
        public void Select()
        {
        }
    }

    public class Button : Selectable
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public class ButtonClickedEvent : UnityEvent
        {
        }
    }

    public class Toggle : Selectable
    {
        [SerializeField]
        private bool _isOn;

        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get { return _isOn; }
            set
            {
                if (_isOn == value)
                {
                    return;
                }
                _isOn = value;
                onValueChanged.Invoke(value);
            }
        }

        public class ToggleEvent : UnityEvent<bool>
        {
        }
    }

    public class Slider : Selectable
    {
        [SerializeField]
        private float _value;

        public float minValue;
        public float maxValue = 1;
        public bool wholeNumbers;
        public SliderEvent onValueChanged = new SliderEvent();

        public float value
        {
            get { return _value; }
            set
            {
                var clamped = Mathf.Clamp(wholeNumbers ? (float)Math.Round(value) : value, minValue, maxValue);
                if (_value == clamped)
                {
                    return;
                }
                _value = clamped;
                onValueChanged.Invoke(clamped);
            }
        }

        public class SliderEvent : UnityEvent<float>
        {
        }
    }

    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content;
        /// <summary>
        /// A plain field in this stub, so setting it moves nothing, whereas setting
        /// normalizedPosition on Unity's ScrollRect scrolls the content.
        /// </summary>
        public Vector2 normalizedPosition;
    }

    public abstract class LayoutGroup : MonoBehaviour
    {
    }

    /// <summary>
    /// This stub only holds the settings and never arranges children, whereas Unity's
    /// GridLayoutGroup places each child in a cell of cellSize with spacing between cells.
    /// </summary>
    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize = new Vector2(100, 100);
        public Vector2 spacing;
        public int constraintCount = 2;
    }
}
