using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// Pooled popup showing text, a graphic or both. Every setup schedules its own return to the pool.
/// </summary>
public class Popup : MonoBehaviour
{
    private UnityEngine.UI.Text text;
    private Shadow shadow;
    private Image graphic;
    private Animation myAnim;

    private void Awake()
    {
        text = GetComponentInChildren<UnityEngine.UI.Text>();
        shadow = GetComponentInChildren<Shadow>();
        graphic = GetComponentInChildren<Image>();
        myAnim = GetComponent<Animation>();
    }

    /// <summary>
    /// Setup a popup with text, scales, duration and colour. This popup will autoremove itself.
    /// </summary>
    /// <param name="text"></param>
    /// <param name="scale"></param>
    /// <param name="duration"></param>
    /// <param name="colour"></param>
    public void Setup(RectTransform parentCanvas, string text, Vector3 scale, float duration, Color textColour, Color outlineColour, Font font, int fontSize, PopupAnimation animation = PopupAnimation.None)
    {
        // Text-only popup: the graphic colour Color.clear hides the graphic.
        Setup(parentCanvas, scale, Vector3.one, duration, textColour, outlineColour, Color.clear, font, fontSize, animation);
        this.text.text = text;
    }

    /// <summary>
    /// Setup a popup with anmitate graphic, scales, duration and colour. This popup will autoremove itself.
    /// </summary>
    /// <param name="text"></param>
    /// <param name="scale"></param>
    /// <param name="duration"></param>
    /// <param name="colour"></param>
    public void Setup(RectTransform parentCanvas, Sprite graphic, Vector3 scale, float duration, Color colour)
    {
        // Graphic-only popup: the clear text colour hides the text, and no font is passed.
        Setup(parentCanvas, Vector3.one, scale, duration, Color.clear, Color.clear, colour);
        this.graphic.sprite = graphic;
    }

    /// <summary>
    /// Setup a popup with a text and graphic, scales, duration and colour. This popup will autoremove itself.
    /// </summary>
    /// <param name="text"></param>
    /// <param name="scale"></param>
    /// <param name="duration"></param>
    /// <param name="colour"></param>
    public void Setup(RectTransform parentCanvas, string text, Sprite graphic, Vector3 textScale, Vector3 graphicScale, float duration, Color textColour, Color outlineColour, Color graphicColour, Font font)
    {
        Setup(parentCanvas, textScale, graphicScale, duration, textColour, outlineColour, graphicColour, font);
        this.text.text = text;
        this.graphic.sprite = graphic;
    }

    /// <summary>
    /// Each part is shown only when its colour isn't Color.clear. Scales and colours are set on
    /// every call because pooled instances are reused.
    /// </summary>
    private void Setup(RectTransform parentCanvas, Vector3 textScale, Vector3 graphicScale, float duration, Color textColour, Color outlineColour, Color graphicColour, Font font = null, int fontSize = 16, PopupAnimation animation = PopupAnimation.None)
    {
        transform.localScale = Vector3.one;

        // setup the text
        text.gameObject.SetActive(textColour != Color.clear);
        text.transform.localScale = textScale;
        text.color = textColour;
        text.fontSize = fontSize;

        // Without a font, the text keeps its current font and the shadow keeps its current colour
        // and offset.
        if (font != null)
        {
            text.font = font;
            shadow.effectColor = outlineColour;
            // The shadow offset grows with font size, e.g. size 16 gives (0.8, -0.8).
            shadow.effectDistance = new Vector2(fontSize / 20.0f, -fontSize / 20.0f);
        }

        // setup the graphics
        graphic.gameObject.SetActive(graphicColour != Color.clear);
        graphic.transform.localScale = graphicScale;
        graphic.color = graphicColour;

        // When an animation is given, the clip named after the enum value ends the popup and
        // duration is ignored.
        if (animation != PopupAnimation.None)
        {
            // The coroutines run on PopupManager, so despawning does not depend on this object's
            // own coroutines.
            Singleton<PopupManager>.Instance.StartCoroutine(myAnim.Play(animation.ToString(), false, Despawn));
        }
        else
        {
            Singleton<PopupManager>.Instance.StartCoroutine(Despawn(duration));
        }
    }

    public void Despawn()
    {
        Singleton<PoolManager>.Instance.Despawn(gameObject);
    }

    private IEnumerator Despawn(float delay)
    {
        yield return new WaitForSeconds(delay);
        Singleton<PoolManager>.Instance.Despawn(gameObject);
    }
}
