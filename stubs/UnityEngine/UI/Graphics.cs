// Stand-in for UnityEngine.UI graphics and layout (Unity engine, not available here): Graphic, Image, RawImage, Text, Shadow, layout groups keep their values (a horizontal one also places its children in a row) and draw nothing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        private Color graphicColor = Color.white;

        public Color color
        {
            get { return graphicColor; }
            set { graphicColor = value; }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        // Fades only the tint the renderer draws with (color itself is unchanged), so nothing is kept.
        public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        private Sprite imageSprite;
        private float imageFillAmount = 1f;

        public Sprite sprite
        {
            get { return imageSprite; }
            set { imageSprite = value; }
        }

        public float fillAmount
        {
            get { return imageFillAmount; }
            set { imageFillAmount = Mathf.Clamp01(value); }
        }
    }

    public class RawImage : MaskableGraphic
    {
        private Texture rawTexture;

        public Texture texture
        {
            get { return rawTexture; }
            set { rawTexture = value; }
        }
    }

    public class Text : MaskableGraphic
    {
        private string textString = "";
        private Font textFont;
        private int textFontSize = 14;
        private bool bestFit;

        public string text
        {
            get { return textString; }
            set { textString = value ?? ""; }
        }

        public Font font
        {
            get { return textFont; }
            set { textFont = value; }
        }

        public int fontSize
        {
            get { return textFontSize; }
            set { textFontSize = value; }
        }

        public bool resizeTextForBestFit
        {
            get { return bestFit; }
            set { bestFit = value; }
        }
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
    }

    public class Shadow : BaseMeshEffect
    {
        private Color shadowColor = new Color(0f, 0f, 0f, 0.5f);
        private Vector2 shadowDistance = new Vector2(1f, -1f);

        public Color effectColor
        {
            get { return shadowColor; }
            set { shadowColor = value; }
        }

        public Vector2 effectDistance
        {
            get { return shadowDistance; }
            set { shadowDistance = value; }
        }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        private RectOffset groupPadding = new RectOffset();

        public RectOffset padding
        {
            get { return groupPadding; }
            set { groupPadding = value; }
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        private float groupSpacing;

        public float spacing
        {
            get { return groupSpacing; }
            set { groupSpacing = value; }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        // The layout pass: the active children side by side, left to right, each its width apart plus spacing.
        private void LateUpdate()
        {
            float x = 0f;
            for (int i = 0; i < transform.childCount; i++)
            {
                Transform child = transform.GetChild(i);
                if (!child.gameObject.activeSelf)
                    continue;
                float width = child is RectTransform ? ((RectTransform)child).sizeDelta.x : 0f;
                child.localPosition = new Vector3(x + width / 2f, child.localPosition.y, child.localPosition.z);
                x += width + spacing;
            }
        }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        // The layout pass: the active children one under another from the top, each as tall as its LayoutElement's min height or its own height.
        private void LateUpdate()
        {
            float y = -padding.top;
            for (int i = 0; i < transform.childCount; i++)
            {
                RectTransform child = transform.GetChild(i) as RectTransform;
                if (child == null || !child.gameObject.activeSelf)
                    continue;
                LayoutElement element = child.GetComponent<LayoutElement>();
                child.anchoredPosition = new Vector2(child.anchoredPosition.x, y);
                y -= (element != null && element.minHeight >= 0f ? element.minHeight : child.sizeDelta.y) + spacing;
            }
        }
    }

    public class LayoutElement : UIBehaviour
    {
        private float elementMinHeight = -1f;

        public float minHeight
        {
            get { return elementMinHeight; }
            set { elementMinHeight = value; }
        }
    }
}
