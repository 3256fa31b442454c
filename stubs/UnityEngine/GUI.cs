// Stand-in for the Unity engine (not Unity's code): immediate-mode GUI with one input a frame. Each
// control of the frame is recorded with its text, style name and screen rect, for the player to print.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// One control drawn this frame; a texture gives its name as the text.
    /// </summary>
    public record Drawing(string Kind, string Text, string Style, Rect Rect)
    {
        public override string ToString() { return Kind + " '" + Text + "' " + Style + " " + Rect; }
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);

        internal static readonly List<Drawing> drawn = new List<Drawing>();
        /// <summary>
        /// The frame's tap in screen pixels, until a control takes it.
        /// </summary>
        internal static Vector2? tap;
        private static Vector2 origin;

        static Rect Draw(string kind, string text, GUIStyle style, Rect rect)
        {
            rect = new Rect(rect.x + origin.x, rect.y + origin.y, rect.width, rect.height);
            drawn.Add(new Drawing(kind, text, style == null ? "" : style.name, rect));
            return rect;
        }

        static bool Hit(Rect screenRect)
        {
            if (tap is Vector2 t && screenRect.Contains(t))
            {
                tap = null;
                return true;
            }
            return false;
        }

        /// <summary>
        /// The text is drawn through the style, so a null style is an error, as in the engine.
        /// </summary>
        public static void Label(Rect position, string text, GUIStyle style)
        {
            Draw("Label", text, style ?? throw new System.ArgumentNullException(nameof(style)), position);
        }

        public static void Box(Rect position, string text, GUIStyle style)
        {
            Draw("Box", text, style, position);
        }

        public static void Box(Rect position, GUIContent content, GUIStyle style)
        {
            Draw("Box", content.text, style, position);
        }

        public static bool Button(Rect position, string text, GUIStyle style)
        {
            // One tap inside the rect clicks at once, while Unity needs a press and a release over
            // the button.
            return Hit(Draw("Button", text, style, position));
        }

        /// <summary>
        /// The function draws with rects relative to the window.
        /// </summary>
        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style)
        {
            Draw("Window", text, style, clientRect);
            origin = new Vector2(clientRect.x, clientRect.y);
            // The function runs at once here, inside this call, while Unity runs window functions
            // apart from the rest of OnGUI and draws windows above other controls.
            func(id);
            origin = new Vector2();
            return clientRect;
        }

        /// <summary>
        /// A tap across the slider sets the value at that point.
        /// </summary>
        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue, GUIStyle slider, GUIStyle thumb)
        {
            Vector2? t = tap;
            Rect r = new Rect(position.x + origin.x, position.y + origin.y, position.width, position.height);
            if (Hit(r))
            {
                value = leftValue + (t.Value.x - r.x) / r.width * (rightValue - leftValue);
            }
            Draw("Slider", value.ToString("0.###"), slider, position);
            return value;
        }

        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode)
        {
            // The scale mode is ignored and the whole rect is recorded, while Unity's ScaleToFit
            // shrinks the image inside it to keep its aspect.
            Draw("Texture", image.name, null, position);
        }
    }

    public enum ScaleMode
    {
        ScaleToFit
    }

    public class RectOffset
    {
        public int left;
        public int right;
        public int top;
        public int bottom;

        public RectOffset()
        {
        }

        public RectOffset(int left, int right, int top, int bottom)
        {
            this.left = left;
            this.right = right;
            this.top = top;
            this.bottom = bottom;
        }
    }

    public class GUIStyleState
    {
        public Color textColor;
        public Texture2D background;
    }

    public class GUIContent
    {
        public string text;

        public GUIContent(string text)
        {
            this.text = text;
        }
    }

    public class GUIStyle
    {
        public static GUIStyle none { get { return new GUIStyle { name = "none" }; } }

        public string name = "";
        public int fontSize;
        public RectOffset margin = new RectOffset();
        public RectOffset padding = new RectOffset();
        public GUIStyleState normal = new GUIStyleState();

        public GUIStyle()
        {
        }

        public GUIStyle(GUIStyle other)
        {
            name = other.name;
            fontSize = other.fontSize;
            margin = new RectOffset(other.margin.left, other.margin.right, other.margin.top, other.margin.bottom);
            padding = new RectOffset(other.padding.left, other.padding.right, other.padding.top, other.padding.bottom);
            normal = new GUIStyleState { textColor = other.normal.textColor, background = other.normal.background };
        }

        /// <summary>
        /// Half a fontSize a character, one line high, plus padding.
        /// </summary>
        public Vector2 CalcSize(GUIContent content)
        {
            // A fontSize of 0 gives text of no size here, whereas in Unity 0 means the font's
            // default size.
            return new Vector2(content.text.Length * fontSize / 2f + padding.left + padding.right, fontSize + padding.top + padding.bottom);
        }

        public float CalcHeight(GUIContent content, float width)
        {
            float lines = (float)System.Math.Ceiling(content.text.Length * fontSize / 2f / (width - padding.left - padding.right));
            return System.Math.Max(lines, 1) * fontSize + padding.top + padding.bottom;
        }
    }

    public class GUISkin
    {
        public GUIStyle window;
        public GUIStyle button;
        public GUIStyle label;
        public GUIStyle box;
        public GUIStyle horizontalSlider;
        public GUIStyle horizontalSliderThumb;
        public GUIStyle[] customStyles;

        public GUIStyle GetStyle(string styleName)
        {
            return customStyles.First(s => s.name == styleName);
        }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        private readonly Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public void SetPixel(int x, int y, Color color)
        {
            pixels[Wrap(y, height) * width + Wrap(x, width)] = color;
        }

        /// <summary>
        /// Coordinates outside the texture repeat it.
        /// </summary>
        public Color GetPixel(int x, int y)
        {
            return pixels[Wrap(y, height) * width + Wrap(x, width)];
        }

        /// <summary>
        /// Empty here: Unity uploads the changed pixels to the GPU, but this texture is only read
        /// back through GetPixel.
        /// </summary>
        public void Apply()
        {
        }

        static int Wrap(int i, int size)
        {
            return (i % size + size) % size;
        }
    }
}
