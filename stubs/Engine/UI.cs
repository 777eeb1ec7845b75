// Stand-in for Unity's UnityEngine.UI Graphic/Text/Image and UnityEngine.Canvas (headless: state only).
using System.Globalization;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = new Color(1, 1, 1, 1);
        public bool raycastTarget = true;
    }

    public class Text : Graphic
    {
        public string text = "";

        internal override string Describe() { return "text=\"" + text + "\""; }
    }

    public class Image : Graphic
    {
        public Sprite sprite;

        /// <summary>
        /// Describe has no counterpart in Unity's Image; only this stub uses it to report state.
        /// </summary>
        internal override string Describe()
        {
            if (!enabled) return "hidden";
            if (color.a < 1) return "alpha=" + color.a.ToString("0.##", CultureInfo.InvariantCulture);
            return null;
        }
    }
}

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public int sortingOrder;
    }
}
