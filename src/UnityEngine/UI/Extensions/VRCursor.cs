/*
 * Moves this object after the mouse, scaled by xSens and ySens, and gives its position to
 * VRInputModule every frame. Trigger callbacks forward enter and exit to VRInputModule, and a left
 * click submits on the collider last entered.
 */
namespace UnityEngine.UI.Extensions
{
    [AddComponentMenu("UI/Extensions/VR Cursor")]
    public class VRCursor : MonoBehaviour
    {
        public float xSens;
        public float ySens;

        void Update()
        {
            Vector3 cursorPosition;
            cursorPosition.x = Input.mousePosition.x * xSens;
            // The vertical value is shifted down one unit after scaling, while z is left
            // unchanged.
            cursorPosition.y = Input.mousePosition.y * ySens - 1;
            cursorPosition.z = this.transform.position.z;
            this.transform.position = cursorPosition;

            VRInputModule.cursorPosition = transform.position;

            if (Input.GetMouseButtonDown(0) && currentCollider)
                VRInputModule.PointerSubmit(currentCollider.gameObject);
        }

        /// <summary>
        /// Set on trigger enter and cleared on any trigger exit, so only the latest overlap is
        /// held.
        /// </summary>
        private Collider currentCollider;

        void OnTriggerEnter(Collider other)
        {
            VRInputModule.PointerEnter(other.gameObject);
            currentCollider = other;
        }


        void OnTriggerExit(Collider other)
        {
            VRInputModule.PointerExit(other.gameObject);
            currentCollider = null;
        }
    }
}
