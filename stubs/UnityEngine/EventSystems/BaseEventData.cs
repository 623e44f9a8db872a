// Stand-in for UnityEngine.EventSystems.BaseEventData (data passed with select, deselect and submit events).
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }
}
