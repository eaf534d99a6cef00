/*
 * A ScrollRect that clears its list's active row whenever a pointer drag starts or the wheel
 * scrolls.
 */
using UnityEngine.EventSystems;
public class OptionsScrollRect : UnityEngine.UI.ScrollRect {
    public ListView MyList;

    /// <summary>
    /// Takes the ListView from the same GameObject, replacing any value set in the inspector.
    /// </summary>
    protected override void Awake() {
        MyList = GetComponent<ListView>();
    }

    public override void OnBeginDrag(PointerEventData data) {
        MyList.ActiveRow = null;
        base.OnBeginDrag(data);
    }

    public override void OnScroll(PointerEventData data) {
        MyList.ActiveRow = null;
        base.OnScroll(data);
    }
}
