// Stand-in for the Unity UI module's drawing side: UnityEngine.UI.Graphic, Text, Image, RawImage and
// UnityEngine.Canvas, CanvasGroup. They keep their state (text, colour, sprite, fill, texture, camera,
// alpha); nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        private Color _color = Color.white;
        private bool _raycastTarget = true;
        private Material _material;

        public virtual Color color { get { return _color; } set { _color = value; } }
        public virtual bool raycastTarget { get { return _raycastTarget; } set { _raycastTarget = value; } }
        /// <summary>
        /// This stays null until set here, whereas Unity UI's Graphic returns its default material
        /// when none is set.
        /// </summary>
        public virtual Material material { get { return _material; } set { _material = value; } }
        public RectTransform rectTransform { get { return GetComponent<RectTransform>(); } }
    }

    public class Text : Graphic
    {
        private string _text = "";

        public virtual string text { get { return _text; } set { _text = value ?? ""; } }
    }

    public class Image : Graphic
    {
        private Sprite _sprite;
        private float _fillAmount = 1f;
        private bool _preserveAspect;

        public Sprite sprite { get { return _sprite; } set { _sprite = value; } }
        public float fillAmount { get { return _fillAmount; } set { _fillAmount = Mathf.Clamp01(value); } }
        public bool preserveAspect { get { return _preserveAspect; } set { _preserveAspect = value; } }
    }

    public class RawImage : Graphic
    {
        private Texture _texture;

        public Texture texture { get { return _texture; } set { _texture = value; } }
    }
}

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        private Camera _worldCamera;

        public Camera worldCamera { get { return _worldCamera; } set { _worldCamera = value; } }
    }

    public sealed class CanvasGroup : Behaviour
    {
        private float _alpha = 1f;
        private bool _interactable = true;
        private bool _blocksRaycasts = true;

        public float alpha { get { return _alpha; } set { _alpha = Mathf.Clamp01(value); } }
        public bool interactable { get { return _interactable; } set { _interactable = value; } }
        public bool blocksRaycasts { get { return _blocksRaycasts; } set { _blocksRaycasts = value; } }
    }
}
