// Stand-in for the Unity engine's event system: the pointer handlers and the raycast that finds
// what lies under the pointer.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IPointerMoveHandler
    {
        void OnPointerMove(PointerEventData eventData);
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem)
        {
        }

        public List<GameObject> hovered { get; } = new List<GameObject>();
        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; private set; }

        /// <summary>
        /// What lies under the pointer, in place of the graphics that a renderer would hit.
        /// </summary>
        public List<GameObject> underPointer { get; } = new List<GameObject>();

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            foreach (var gameObject in underPointer)
            {
                if (gameObject.activeInHierarchy)
                {
                    raycastResults.Add(new RaycastResult { gameObject = gameObject });
                }
            }
        }

        private void OnEnable()
        {
            current = this;
        }
    }
}
