// Stand-in for Unity's uGUI (Canvas, CanvasGroup, Graphic, Image, Selectable, Button, Slider).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public float scaleFactor { get; set; } = 1f;

        /// <summary>Null for a screen-space overlay canvas.</summary>
        public Camera worldCamera { get; set; }
    }

    public class CanvasGroup : Behaviour
    {
        private float _alpha = 1f;

        /// <summary>Clamped to 0..1.</summary>
        public float alpha
        {
            get { return _alpha; }
            set { _alpha = Mathf.Clamp01(value); }
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        private Color _color = Color.white;

        public virtual Color color
        {
            get { return _color; }
            set { _color = value; }
        }
    }

    public class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }

    public class Selectable : MonoBehaviour
    {
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled) onClick.Invoke();
        }
    }

    public class Slider : Selectable, IDragHandler, IPointerDownHandler
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        private float _minValue;
        private float _maxValue = 1f;
        private bool _wholeNumbers;
        private float _value;
        [NonSerialized]
        private float _dragValue;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public float minValue
        {
            get { return _minValue; }
            set { if (_minValue != value) { _minValue = value; Set(_value); } }
        }

        public float maxValue
        {
            get { return _maxValue; }
            set { if (_maxValue != value) { _maxValue = value; Set(_value); } }
        }

        public bool wholeNumbers
        {
            get { return _wholeNumbers; }
            set { if (_wholeNumbers != value) { _wholeNumbers = value; Set(_value); } }
        }

        /// <summary>Clamped to min..max and rounded when wholeNumbers; onValueChanged fires only on a change.</summary>
        public float value
        {
            get { return _value; }
            set { Set(value); }
        }

        private float Clamp(float v)
        {
            v = Mathf.Clamp(v, Mathf.Min(_minValue, _maxValue), Mathf.Max(_minValue, _maxValue));
            return _wholeNumbers ? (float)Math.Round(v) : v;
        }

        private void Set(float v)
        {
            v = Clamp(v);
            if (v == _value) return;
            _value = v;
            onValueChanged.Invoke(v);
        }

        private float Width()
        {
            RectTransform rt = GetComponent<RectTransform>();
            return rt != null && rt.rect.width > 0f ? rt.rect.width : 100f;
        }

        /// <summary>Starts a drag from the current value (the press is taken to be on the handle, so the value does not jump).</summary>
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            _dragValue = _value;
        }

        /// <summary>
        /// Moves the value by delta.x over the rect width (100 when the rect has none). The unrounded
        /// drag position is kept, so small moves add up with wholeNumbers.
        /// </summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!isActiveAndEnabled) return;
            if (Clamp(_dragValue) != _value) _dragValue = _value;
            float lo = Mathf.Min(_minValue, _maxValue), hi = Mathf.Max(_minValue, _maxValue);
            _dragValue = Mathf.Clamp(_dragValue + eventData.delta.x / Width() * (_maxValue - _minValue), lo, hi);
            Set(_dragValue);
        }
    }
}
