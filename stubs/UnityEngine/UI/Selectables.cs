// Stand-in for UnityEngine.UI controls (Unity engine, not available here): Selectable, Button, Slider, Toggle, ScrollRect, Navigation, ColorBlock.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [System.Serializable]
    public struct ColorBlock
    {
        public Color highlightedColor;
    }

    [System.Serializable]
    public struct Navigation
    {
        public enum Mode
        {
            None = 0,
            Automatic = 3,
            Explicit = 4
        }

        public Mode mode;
        public Selectable selectOnUp;
        public Selectable selectOnDown;
    }

    public class Selectable : UIBehaviour
    {
        private bool isInteractable = true;
        private Navigation nav = new Navigation { mode = Navigation.Mode.Automatic };
        private ColorBlock colorBlock = new ColorBlock { highlightedColor = new Color(0.9607843f, 0.9607843f, 0.9607843f, 1f) };

        public bool interactable
        {
            get { return isInteractable; }
            set { isInteractable = value; }
        }

        public Navigation navigation
        {
            get { return nav; }
            set { nav = value; }
        }

        public ColorBlock colors
        {
            get { return colorBlock; }
            set { colorBlock = value; }
        }

        // Interactable unless switched off here or by a CanvasGroup above.
        public bool IsInteractable()
        {
            if (!isInteractable)
                return false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && !group.interactable)
                    return false;
            }
            return true;
        }

        public Selectable FindSelectableOnUp()
        {
            return nav.mode == Navigation.Mode.Explicit ? nav.selectOnUp : FindSelectable(Vector3.up);
        }

        public Selectable FindSelectableOnDown()
        {
            return nav.mode == Navigation.Mode.Explicit ? nav.selectOnDown : FindSelectable(Vector3.down);
        }

        public Selectable FindSelectableOnLeft()
        {
            return nav.mode == Navigation.Mode.Explicit ? null : FindSelectable(Vector3.left);
        }

        public Selectable FindSelectableOnRight()
        {
            return nav.mode == Navigation.Mode.Explicit ? null : FindSelectable(Vector3.right);
        }

        // Automatic navigation: the live selectable lying most nearly that way, the closer the better.
        private Selectable FindSelectable(Vector3 direction)
        {
            if (nav.mode == Navigation.Mode.None)
                return null;
            direction = transform.rotation * direction;
            Selectable best = null;
            float bestScore = 0f;
            foreach (Selectable s in Object.FindObjectsOfType<Selectable>())
            {
                if (s == this || !s.IsActive() || !s.IsInteractable() || s.nav.mode == Navigation.Mode.None)
                    continue;
                Vector3 offset = s.transform.position - transform.position;
                float along = Vector3.Dot(direction, offset);
                if (along <= 0f)
                    continue;
                float score = along / offset.sqrMagnitude;
                if (score > bestScore)
                {
                    bestScore = score;
                    best = s;
                }
            }
            return best;
        }
    }

    public class Button : Selectable
    {
        [System.Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        private ButtonClickedEvent clicked = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return clicked; }
            set { clicked = value; }
        }

        // Host-facing: what a mouse click or a submit does.
        public void Press()
        {
            if (IsActive() && IsInteractable())
                try { clicked.Invoke(); }
                catch (System.Exception e) { Engine.LogException(e); }
        }
    }

    public class Slider : Selectable
    {
        [System.Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        private float minValue = 0f;
        private float maxValue = 1f;
        private float sliderValue;
        private SliderEvent changed = new SliderEvent();

        public float value
        {
            get { return sliderValue; }
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (v == sliderValue)
                    return;
                sliderValue = v;
                changed.Invoke(v);
            }
        }

        public SliderEvent onValueChanged
        {
            get { return changed; }
            set { changed = value; }
        }
    }

    public class Toggle : Selectable
    {
        [System.Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        public ToggleEvent onValueChanged = new ToggleEvent();
        private bool on;

        public bool isOn
        {
            get { return on; }
            set
            {
                if (value == on)
                    return;
                on = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    // No pointer reaches this stand-in, so nothing is ever dragged or scrolled.
    public class ScrollRect : UIBehaviour
    {
        public virtual void OnBeginDrag(PointerEventData eventData)
        {
        }

        public virtual void OnScroll(PointerEventData eventData)
        {
        }
    }
}
