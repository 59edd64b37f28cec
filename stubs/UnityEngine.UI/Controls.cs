// Stands in for Unity's UI controls (UnityEngine.UI): Selectable, Button, Toggle, ToggleGroup, Slider, Scrollbar,
// InputField, ScrollRect. No input is read; the start sets values and calls handlers, and the events run
// their listeners as Unity's do.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Base of the controls a user can interact with.
    /// </summary>
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    /// <summary>
    /// A button; onClick runs its listeners when invoked.
    /// </summary>
    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    /// <summary>
    /// An on/off switch. Setting isOn to a new value turns the other toggles of its group off and
    /// then invokes onValueChanged.
    /// </summary>
    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        private bool _isOn;
        private ToggleGroup _group;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        public ToggleGroup group
        {
            get => _group;
            set
            {
                if (_group != null)
                {
                    _group.UnregisterToggle(this);
                }

                _group = value;
                if (_group != null)
                {
                    _group.RegisterToggle(this);
                    if (_isOn)
                    {
                        _group.NotifyToggleOn(this);
                    }
                }
            }
        }

        public bool isOn
        {
            get => _isOn;
            set
            {
                if (_isOn == value)
                {
                    return;
                }

                _isOn = value;
                if (_group != null && (_isOn || (!_group.AnyTogglesOn() && !_group.allowSwitchOff)))
                {
                    _isOn = true;
                    _group.NotifyToggleOn(this);
                }

                onValueChanged.Invoke(_isOn);
            }
        }
    }

    /// <summary>
    /// Keeps at most one of its toggles on.
    /// </summary>
    public class ToggleGroup : UIBehaviour
    {
        private readonly List<Toggle> _toggles = new List<Toggle>();

        public bool allowSwitchOff { get; set; }

        public IEnumerable<Toggle> ActiveToggles()
        {
            return _toggles.Where(t => t.isOn);
        }

        public bool AnyTogglesOn()
        {
            return _toggles.Any(t => t.isOn);
        }

        /// <summary>
        /// Turns every other toggle of the group off.
        /// </summary>
        public void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle other in _toggles.ToArray())
            {
                if (other != toggle)
                {
                    other.isOn = false;
                }
            }
        }

        public void RegisterToggle(Toggle toggle)
        {
            if (!_toggles.Contains(toggle))
            {
                _toggles.Add(toggle);
            }
        }

        public void UnregisterToggle(Toggle toggle)
        {
            _toggles.Remove(toggle);
        }
    }

    /// <summary>
    /// A value in [minValue, maxValue]; a changed value invokes onValueChanged.
    /// </summary>
    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        private float _value;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public float minValue { get; set; }

        public float maxValue { get; set; } = 1;

        public float value
        {
            get => _value;
            set
            {
                float newValue = Mathf.Clamp(value, minValue, maxValue);
                if (newValue == _value)
                {
                    return;
                }

                _value = newValue;
                onValueChanged.Invoke(_value);
            }
        }
    }

    /// <summary>
    /// A scroll bar; only referenced by ScrollRect here.
    /// </summary>
    public class Scrollbar : Selectable
    {
    }

    /// <summary>
    /// A legacy text input; the start types into text.
    /// </summary>
    public class InputField : Selectable
    {
        public string text { get; set; } = "";
    }

    /// <summary>
    /// A scrolling view; its positions are kept in [0, 1] (no content is laid out).
    /// </summary>
    public class ScrollRect : UIBehaviour
    {
        private float _horizontalNormalizedPosition;
        private float _verticalNormalizedPosition = 1;

        public RectTransform content { get; set; }

        public Scrollbar verticalScrollbar { get; set; }

        public float horizontalNormalizedPosition
        {
            get => _horizontalNormalizedPosition;
            set => _horizontalNormalizedPosition = Mathf.Clamp01(value);
        }

        /// <summary>
        /// 1 is the top, 0 the bottom.
        /// </summary>
        public float verticalNormalizedPosition
        {
            get => _verticalNormalizedPosition;
            set => _verticalNormalizedPosition = Mathf.Clamp01(value);
        }

        /// <summary>
        /// Rebuilds the layout for the given stage; no layout is computed here.
        /// </summary>
        public void Rebuild(CanvasUpdate executing)
        {
        }
    }
}
