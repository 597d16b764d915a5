// Stand-in for the Unity UI module's controls: UnityEngine.UI.Selectable, Button, Toggle, ToggleGroup
// and InputField. A pointer click (or submit) on an active, interactable Button invokes onClick and on a
// Toggle flips isOn; isOn and InputField.text raise onValueChanged when they change; a ToggleGroup keeps
// at most one toggle on, and at least one unless allowSwitchOff.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        private bool _interactable = true;
        [NonSerialized] private bool _pointerInside;
        [NonSerialized] private bool _pointerDown;

        public bool interactable { get { return _interactable; } set { _interactable = value; } }

        // Interactable, and no enabled CanvasGroup on this object or a parent forbids interaction.
        public virtual bool IsInteractable()
        {
            if (!_interactable) return false;
            // Every CanvasGroup up to the root is checked here, whereas Unity UI's Selectable
            // stops climbing after a group whose ignoreParentGroups is set.
            for (Transform t = transform; t != null; t = t.parent)
            {
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                {
                    if (g.enabled && !g.interactable) return false;
                }
            }
            return true;
        }

        protected bool isPointerInside { get { return _pointerInside; } }
        protected bool isPointerDown { get { return _pointerDown; } }

        /// <summary>
        /// These accept any pointer button, whereas Unity UI's Selectable reacts only to the left
        /// button and on pointer down may also select the object.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData) { _pointerDown = true; }
        public virtual void OnPointerUp(PointerEventData eventData) { _pointerDown = false; }
        public virtual void OnPointerEnter(PointerEventData eventData) { _pointerInside = true; }
        public virtual void OnPointerExit(PointerEventData eventData) { _pointerInside = false; }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        private ButtonClickedEvent _onClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return _onClick ?? (_onClick = new ButtonClickedEvent()); }
            set { _onClick = value; }
        }

        private void Press()
        {
            if (IsActive() && IsInteractable()) onClick.Invoke();
        }

        /// <summary>
        /// Any pointer button presses the button here, whereas Unity UI's Button ignores clicks
        /// that are not the left button.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) { Press(); }
        public virtual void OnSubmit(BaseEventData eventData) { Press(); }
    }

    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        private bool _isOn;
        private ToggleGroup _group;
        private ToggleEvent _onValueChanged = new ToggleEvent();

        public ToggleEvent onValueChanged
        {
            get { return _onValueChanged ?? (_onValueChanged = new ToggleEvent()); }
            set { _onValueChanged = value; }
        }

        public bool isOn { get { return _isOn; } set { Set(value); } }

        public ToggleGroup group
        {
            get { return _group; }
            set
            {
                if (_group != null) _group.Unregister(this);
                _group = value;
                if (_group == null) return;
                _group.Register(this);
                if (_isOn && GroupRules()) _group.TurnOthersOff(this);
            }
        }

        private bool GroupRules() { return _group != null && _group.isActiveAndEnabled && IsActive(); }

        private void Set(bool value)
        {
            if (!value && GroupRules() && !_group.allowSwitchOff && !_group.AnyOtherOn(this)) value = true;
            if (_isOn == value) return;
            _isOn = value;
            if (value && GroupRules()) _group.TurnOthersOff(this);
            onValueChanged.Invoke(value);
        }

        protected virtual void OnEnable()
        {
            if (_group != null) _group.Register(this);
        }

        protected virtual void OnDisable()
        {
            if (_group != null) _group.Unregister(this);
        }

        private void Flip()
        {
            if (IsActive() && IsInteractable()) isOn = !isOn;
        }

        /// <summary>
        /// As with Button, any pointer button flips the toggle here, whereas Unity UI's Toggle
        /// answers only the left button.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) { Flip(); }
        public virtual void OnSubmit(BaseEventData eventData) { Flip(); }
    }

    public class ToggleGroup : UIBehaviour
    {
        private bool _allowSwitchOff;
        [NonSerialized] private List<Toggle> _toggles;

        public bool allowSwitchOff { get { return _allowSwitchOff; } set { _allowSwitchOff = value; } }

        private List<Toggle> Toggles { get { return _toggles ?? (_toggles = new List<Toggle>()); } }

        internal void Register(Toggle toggle)
        {
            if (!Toggles.Contains(toggle)) Toggles.Add(toggle);
        }

        internal void Unregister(Toggle toggle) { Toggles.Remove(toggle); }

        internal bool AnyOtherOn(Toggle toggle)
        {
            foreach (Toggle t in Toggles)
            {
                if (t != toggle && t.isOn) return true;
            }
            return false;
        }

        internal void TurnOthersOff(Toggle toggle)
        {
            foreach (Toggle t in Toggles.ToArray())
            {
                if (t != toggle && t.isOn) t.isOn = false;
            }
        }
    }

    public class InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        private string _text = "";
        private Text _textComponent;
        private Graphic _placeholder;
        private OnChangeEvent _onValueChanged = new OnChangeEvent();

        public OnChangeEvent onValueChanged
        {
            get { return _onValueChanged ?? (_onValueChanged = new OnChangeEvent()); }
            set { _onValueChanged = value; }
        }

        public Text textComponent { get { return _textComponent; } set { _textComponent = value; ShowText(); } }
        public Graphic placeholder { get { return _placeholder; } set { _placeholder = value; ShowText(); } }

        // The label shows the text; the placeholder is shown while the text is empty.
        public string text
        {
            get { return _text; }
            set
            {
                value = value ?? "";
                if (_text == value) return;
                _text = value;
                ShowText();
                onValueChanged.Invoke(value);
            }
        }

        private void ShowText()
        {
            if (_textComponent != null) _textComponent.text = _text;
            if (_placeholder != null) _placeholder.enabled = _text.Length == 0;
        }

        private void OnEnable() { ShowText(); }
    }
}
