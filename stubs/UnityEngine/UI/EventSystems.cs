// Stand-in for UnityEngine.EventSystems (Unity engine, not available here): the selection, OnSelect/OnDeselect, the arrow keys (and the pads' DPad / left stick) moving it to the next Selectable that way, and Return (and the pads' Action1) submitting the selected Button.
using System.Collections.Generic;
using InControl;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface ISelectHandler : IEventSystemHandler
    {
        void OnSelect(BaseEventData eventData);
    }

    public interface IDeselectHandler : IEventSystemHandler
    {
        void OnDeselect(BaseEventData eventData);
    }

    public abstract class AbstractEventData
    {
    }

    public class BaseEventData : AbstractEventData
    {
        private EventSystem eventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            this.eventSystem = eventSystem;
        }

        public GameObject selectedObject
        {
            get { return eventSystem.currentSelectedGameObject; }
        }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }
    }

    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        internal bool IsActive()
        {
            return enabled && gameObject.activeInHierarchy;
        }
    }

    public class EventSystem : UIBehaviour
    {
        private static List<EventSystem> enabledSystems = new List<EventSystem>();
        private GameObject selected;
        private bool selecting;

        public static EventSystem current
        {
            get
            {
                enabledSystems.RemoveAll(e => e == null);
                return enabledSystems.Count > 0 ? enabledSystems[0] : null;
            }
        }

        public GameObject currentSelectedGameObject
        {
            get { return selected; }
        }

        public bool alreadySelecting
        {
            get { return selecting; }
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            if (selecting)
            {
                Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
                return;
            }
            if (selected == this.selected)
                return;
            selecting = true;
            try
            {
                BaseEventData data = new BaseEventData(this);
                foreach (Component c in Receivers(this.selected))
                    if (c is IDeselectHandler)
                        ((IDeselectHandler)c).OnDeselect(data);
                this.selected = selected;
                foreach (Component c in Receivers(selected))
                    if (c is ISelectHandler)
                        ((ISelectHandler)c).OnSelect(data);
            }
            finally
            {
                selecting = false;
            }
        }

        private static List<Component> Receivers(GameObject go)
        {
            List<Component> list = new List<Component>();
            if (go != null && go.activeInHierarchy)
                go.GetComponents<Component>(list);
            list.RemoveAll(c => c is Behaviour && !((Behaviour)c).enabled);
            return list;
        }

        private void OnEnable()
        {
            enabledSystems.Add(this);
        }

        private void OnDisable()
        {
            enabledSystems.Remove(this);
        }

        private void Update()
        {
            if (current != this || selected == null)
                return;
            bool up = Input.GetKeyDown(KeyCode.UpArrow), down = Input.GetKeyDown(KeyCode.DownArrow), left = Input.GetKeyDown(KeyCode.LeftArrow), right = Input.GetKeyDown(KeyCode.RightArrow), submit = Input.GetKeyDown(KeyCode.Return);
            // Unity's default axes and Submit take the joysticks too: the pads' DPad / left stick and Action1 (device 0 is the keyboard, read by its keys above).
            for (int i = 1; i < InputManager.Devices.Count; i++)
            {
                InputDevice pad = InputManager.Devices[i];
                up |= pad.Direction.Up.WasPressed;
                down |= pad.Direction.Down.WasPressed;
                left |= pad.Direction.Left.WasPressed;
                right |= pad.Direction.Right.WasPressed;
                submit |= pad.Action1.WasPressed;
            }
            Selectable from = selected.GetComponent<Selectable>(), to = null;
            if (from != null && up) to = from.FindSelectableOnUp();
            else if (from != null && down) to = from.FindSelectableOnDown();
            else if (from != null && left) to = from.FindSelectableOnLeft();
            else if (from != null && right) to = from.FindSelectableOnRight();
            if (to != null)
                SetSelectedGameObject(to.gameObject);
            if (!submit)
                return;
            Button button = selected.GetComponent<Button>();
            if (button != null)
                button.Press();
        }
    }
}
