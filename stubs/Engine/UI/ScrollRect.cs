// Stand-in for UnityEngine.UI.ScrollRect and GridLayoutGroup (Unity UI module). Each frame the scroll
// moves its content by velocity (nobody drags here). The scrollable range on an axis is one cell of a
// GridLayoutGroup in the content (or under the scroll), else content size minus viewport size; the
// normalized position is 0 with the content at its origin and 1 once it has moved down (or left) by that
// range. Unless Unrestricted, velocity decays to zero and the content is held within the range
// (Clamped at once, Elastic by easing back); with no known range it is not held.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }

        private const float DecelerationRate = 0.135f;
        private const float Elasticity = 0.1f;

        private RectTransform _content;
        private RectTransform _viewport;
        private MovementType _movementType = MovementType.Elastic;
        [NonSerialized] private Vector2 _velocity;
        [NonSerialized] private Vector2 _returnVelocity;

        public RectTransform content { get { return _content; } set { _content = value; } }
        public RectTransform viewport { get { return _viewport; } set { _viewport = value; } }
        public MovementType movementType { get { return _movementType; } set { _movementType = value; } }
        public Vector2 velocity { get { return _velocity; } set { _velocity = value; } }

        public float horizontalNormalizedPosition { get { return Normalized(0); } }
        public float verticalNormalizedPosition { get { return Normalized(1); } }

        private float Normalized(int axis)
        {
            float range = Range(axis);
            if (_content == null || range <= 0f) return 0f;
            return -(axis == 0 ? _content.localPosition.x : _content.localPosition.y) / range;
        }

        private float Range(int axis)
        {
            if (_content == null) return 0f;
            GridLayoutGroup grid = FindGrid();
            if (grid != null) return axis == 0 ? grid.cellSize.x : grid.cellSize.y;
            RectTransform view = _viewport != null ? _viewport : transform as RectTransform;
            if (view == null) return 0f;
            return axis == 0 ? _content.rect.width - view.rect.width : _content.rect.height - view.rect.height;
        }

        private GridLayoutGroup FindGrid()
        {
            GridLayoutGroup[] grids = _content.GetComponentsInChildren<GridLayoutGroup>(true);
            if (grids.Length == 0) grids = GetComponentsInChildren<GridLayoutGroup>(true);
            return grids.Length > 0 ? grids[0] : null;
        }

        private void LateUpdate()
        {
            float dt = Time.unscaledDeltaTime;
            if (_content == null || dt <= 0f) return;
            Vector3 position = _content.localPosition;
            position.x = Move(position.x, ref _velocity.x, ref _returnVelocity.x, Range(0), dt);
            position.y = Move(position.y, ref _velocity.y, ref _returnVelocity.y, Range(1), dt);
            _content.localPosition = position;
        }

        private float Move(float p, ref float velocity, ref float returnVelocity, float range, float dt)
        {
            float v = velocity;
            // A velocity still equal to the elastic return set last frame is not inertia: only ease.
            bool returning = _movementType == MovementType.Elastic && v != 0f && v == returnVelocity;
            returnVelocity = 0f;
            float start = p;
            if (!returning)
            {
                p += v * dt;
                if (_movementType == MovementType.Unrestricted) return p;
                v *= Mathf.Pow(DecelerationRate, dt);
                if (Mathf.Abs(v) < 1f) v = 0f;
            }
            else
            {
                v = 0f;
            }
            // The content's origin is the upper bound, origin minus range the lower one.
            float bound = range > 0f ? Mathf.Clamp(p, -range, 0f) : p;
            if (p != bound && _movementType == MovementType.Clamped)
            {
                p = bound;
                v = 0f;
            }
            else if (p != bound)
            {
                // Elastic: ease back to the bound; the velocity is that motion until it settles.
                p = bound + (p - bound) * Mathf.Exp(-dt / Elasticity);
                if (Mathf.Abs(p - bound) < 0.5f) p = bound;
                v = p == bound ? 0f : (p - start) / dt;
                returnVelocity = v;
            }
            velocity = v;
            return p;
        }
    }

    public class GridLayoutGroup : UIBehaviour
    {
        private Vector2 _cellSize = new Vector2(100f, 100f);
        private Vector2 _spacing;

        public Vector2 cellSize { get { return _cellSize; } set { _cellSize = value; } }
        public Vector2 spacing { get { return _spacing; } set { _spacing = value; } }
    }
}
