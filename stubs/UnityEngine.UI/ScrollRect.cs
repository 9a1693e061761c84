// Stand-in for UnityEngine.UI.ScrollRect (Unity UI): holds its content, movement type and scroll position, and raises
// onValueChanged when the position changes; nothing is dragged or drawn.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class ScrollRect : MonoBehaviour
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        public RectTransform content;
        public MovementType movementType = MovementType.Elastic;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        Vector2 position = new Vector2(0f, 1f); // content at its left and top edges, as a new scroll view starts

        public Vector2 normalizedPosition
        {
            get { return position; }
            set
            {
                if (position == value) return;
                position = value;
                onValueChanged.Invoke(value);
            }
        }
        public float horizontalNormalizedPosition
        {
            get { return position.x; }
            set { normalizedPosition = new Vector2(value, position.y); }
        }
        public float verticalNormalizedPosition
        {
            get { return position.y; }
            set { normalizedPosition = new Vector2(position.x, value); }
        }
    }
}
