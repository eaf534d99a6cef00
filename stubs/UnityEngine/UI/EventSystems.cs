// Stand-in for UnityEngine.EventSystems (Unity engine, not available here): the selection, OnSelect/OnDeselect, and Return submitting the selected Button.
using System.Collections.Generic;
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
            if (selecting || selected == this.selected)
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
            if (current != this || selected == null || !Input.GetKeyDown(KeyCode.Return))
                return;
            Button button = selected.GetComponent<Button>();
            if (button != null)
                button.Press();
        }
    }
}
