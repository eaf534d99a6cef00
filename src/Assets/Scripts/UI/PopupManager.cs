using UnityEngine;

/// <summary>
/// Spawns text popups from the "Popup" pool onto the popup canvas.
/// </summary>
public class PopupManager : Singleton<PopupManager>
{
    [SerializeField]
    private RectTransform popupCanvas;
    [SerializeField]
    private Font popupFont;

    public static void CreateTextPopup(string text, Vector3 position, Vector3 scale, float duration, Color textColour, Color outlineColour, int fontSize, PopupAnimation animation)
    {
        Popup popup = Singleton<PoolManager>.Instance.Spawn("Popup", position).GetComponent<Popup>();
        popup.transform.SetParent(Instance.popupCanvas, true);
        popup.Setup(Instance.popupCanvas, text, scale, duration, textColour, outlineColour, Instance.popupFont, fontSize, animation);
    }
}
