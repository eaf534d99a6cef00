/*
 * Menu element that keeps UIElement's select handling and, on each select, tells the nearest
 * CenterToTargetTransform on this object or its parents to center on this element's RectTransform.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MainMenuElement : UIElement, ISelectHandler, IEventSystemHandler, IDeselectHandler
{
    public override void OnSelect(BaseEventData eventData)
    {
        base.OnSelect(eventData);
        base.GetComponentInParent<CenterToTargetTransform>().TransformToCenter = base.transform as RectTransform;
    }

    public override void OnDeselect(BaseEventData eventData)
    {
        base.OnDeselect(eventData);
    }
}
