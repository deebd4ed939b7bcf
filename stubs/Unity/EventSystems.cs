// Stand-in for the engine's UI event system (UnityEngine.EventSystems): the current EventSystem and its selected GameObject.
namespace UnityEngine.EventSystems
{
    public class PointerEventData { }

    public class EventSystem : MonoBehaviour
    {
        static EventSystem active;

        // A scene's UI carries an EventSystem; one is made on first use when none is enabled.
        public static EventSystem current
        {
            get => active != null ? active : active = new GameObject("EventSystem").AddComponent<EventSystem>();
            set => active = value;
        }

        public GameObject currentSelectedGameObject { get; private set; }
        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
        void OnEnable() => active = this;
    }
}
