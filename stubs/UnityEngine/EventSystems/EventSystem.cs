// Part of the plain Unity engine stand-in: UIBehaviour, EventSystem and the event data the UI handlers take.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }

        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }

    public class EventSystem : UIBehaviour
    {
        // Enabled event systems in the order they were enabled; the first one is current, as in Unity.
        private static readonly System.Collections.Generic.List<EventSystem> s_Enabled = new System.Collections.Generic.List<EventSystem>();

        public static EventSystem current
        {
            get
            {
                s_Enabled.RemoveAll(x => x == null);
                return s_Enabled.Count > 0 ? s_Enabled[0] : null;
            }
        }

        protected override void OnEnable()
        {
            s_Enabled.Add(this);
        }

        protected override void OnDisable()
        {
            s_Enabled.Remove(this);
        }

        internal static void ResetState()
        {
            s_Enabled.Clear();
        }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public class AxisEventData : BaseEventData
    {
        public AxisEventData(EventSystem eventSystem) : base(eventSystem) { }
    }
}
