/*
 * Stand-in for Unity's UI components (UnityEngine.UI and Canvas): Graphic, Image, Text, Button
 * with onClick, Slider, Toggle, InputField, GridLayoutGroup and CanvasScaler. They hold their
 * values; nothing is drawn.
 */
using System;
using UnityEngine.Events;

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;

        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
        public Font font;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;

        /// <summary>
        /// Looks up an Image on the same object; Unity casts the target graphic instead.
        /// </summary>
        public Image image { get { return GetComponent<Image>(); } }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Slider : Selectable
    {
        public float minValue;
        public float maxValue = 1;
        float current;

        /// <summary>
        /// Only clamps; Unity's Slider also raises onValueChanged.
        /// </summary>
        public float value
        {
            get { return current; }
            set { current = Mathf.Clamp(value, minValue, maxValue); }
        }
    }

    public class Toggle : Selectable
    {
        public bool isOn;
    }

    public class InputField : Selectable
    {
        public Text textComponent;
        [SerializeField] string value = string.Empty;

        /// <summary>The typed text; textComponent shows it.</summary>
        public string text
        {
            get { return value; }
            set
            {
                this.value = value ?? string.Empty;
                if (textComponent != null)
                {
                    textComponent.text = this.value;
                }
            }
        }
    }

    [Serializable]
    public class RectOffset
    {
        public int left;
        public int right;
        public int top;
        public int bottom;
    }

    public class GridLayoutGroup : Behaviour
    {
        public RectOffset padding = new RectOffset();
        public Vector2 spacing;
        public Vector2 cellSize = new Vector2(100, 100);
    }

    public class CanvasScaler : Behaviour
    {
        public float matchWidthOrHeight;
    }
}
