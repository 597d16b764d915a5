// Stand-in for UI Extensions' VRInputModule (UnityEngine.UI.Extensions): the cursor position VRCursor
// reports, and pointer enter, exit and submit delivered to the object the cursor touches.
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
    public class VRInputModule : BaseInputModule
    {
        public static Vector3 cursorPosition;

        public static void PointerEnter(GameObject obj)
        {
            ExecuteEvents.Execute(obj, NewData(obj), ExecuteEvents.pointerEnterHandler);
        }

        public static void PointerExit(GameObject obj)
        {
            ExecuteEvents.Execute(obj, NewData(obj), ExecuteEvents.pointerExitHandler);
        }

        public static void PointerSubmit(GameObject obj)
        {
            ExecuteEvents.Execute(obj, NewData(obj), ExecuteEvents.submitHandler);
        }

        private static PointerEventData NewData(GameObject obj)
        {
            return new PointerEventData(EventSystem.current)
            {
                position = new Vector2(cursorPosition.x, cursorPosition.y),
                pointerEnter = obj,
            };
        }
    }
}
