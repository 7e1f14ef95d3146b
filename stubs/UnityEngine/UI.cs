// Stand-in for UnityEngine.UI: Text, Image, Button and the other components the game's scripts
// use, holding their state (text, colour, alpha, sprite) so a host can show the screen as text.
// Nothing is drawn.
using UnityEngine;

namespace UnityEngine.UI
{
    public abstract class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => (RectTransform)transform;
        public CanvasRenderer canvasRenderer => gameObject.GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>();

        /// <summary>Tweens the canvas renderer's alpha to the target over the duration.</summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            var cr = canvasRenderer;
            float from = cr.GetAlpha(), t = 0;
            if (duration <= 0) { cr.SetAlpha(alpha); return; }
            EngineLoop.AddTween(() =>
            {
                t += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                cr.SetAlpha(from + (alpha - from) * Mathf.Clamp01(t / duration));
                return t < duration && !cr.destroyed;
            });
        }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        /// <summary>
        /// These sizes are rough estimates from counts, longest line × fontSize × 0.5 and lines ×
        /// fontSize × 1.2, unlike Unity's Text, which measures them with the font's glyphs.
        /// </summary>
        public float preferredWidth => LongestLine() * fontSize * 0.5f;
        public float preferredHeight => (text ?? "").Split('\n').Length * fontSize * 1.2f;
        int LongestLine()
        {
            int n = 0;
            foreach (var l in (text ?? "").Split('\n')) n = System.Math.Max(n, l.Length);
            return n;
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1f;
    }

    public class Selectable : Behaviour
    {
        public bool interactable { get; set; } = true;
    }
    public class Button : Selectable { }
    public class Toggle : Selectable { }


    public class GraphicRaycaster : Behaviour { }

    public class GridLayoutGroup : Behaviour
    {
        public Vector2 cellSize { get; set; } = new Vector2(100, 100);
        public Vector2 spacing { get; set; }
    }

    public class VerticalLayoutGroup : Behaviour { }

    public class ScrollRect : Behaviour
    {
        public RectTransform content;
        public RectTransform viewport;
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public float horizontalNormalizedPosition { get; set; }
        public float verticalNormalizedPosition { get; set; } = 1f;
    }
}
