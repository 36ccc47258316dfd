/*
 * Stands in for Unity's UnityEngine.EventSystems: the EventSystem with its input module, pointer
 * event data, raycast results and the handler interfaces. The stand-in has no pointer and no UI to
 * hit, so raycasts find nothing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    public class EventSystem : UIBehaviour
    {
        /// <summary>The EventSystem that was enabled last.</summary>
        public static EventSystem current { get; set; }

        public BaseInputModule currentInputModule { get; private set; }

        private void OnEnable()
        {
            current = this;
            // Unity picks this module in the EventSystem's Update and calls ActivateModule there;
            // this stub takes the first BaseInputModule at enable and never activates it.
            currentInputModule = GetComponent<BaseInputModule>();
        }

        /// <summary>
        /// This stub only clears the list, so nothing is ever hit; Unity's EventSystem fills it
        /// with the results of every active raycaster, sorted.
        /// </summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
        }
    }

    public class BaseInput : UIBehaviour
    {
        public Vector2 mousePosition
        {
            get { return Input.mousePosition; }
        }
    }

    public abstract class BaseInputModule : UIBehaviour
    {
        public BaseInput input
        {
            get { return GetComponent<BaseInput>() ?? gameObject.AddComponent<BaseInput>(); }
        }

        public virtual void ActivateModule()
        {
        }
    }

    public class StandaloneInputModule : BaseInputModule
    {
#pragma warning disable CS0169 // read by reflection, as Menu does
        private GameObject m_CurrentFocusedGameObject;
#pragma warning restore CS0169
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public abstract class AbstractEventData
    {
    }

    public class BaseEventData : AbstractEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public int pointerId { get; set; }
        public Vector2 position { get; set; }
        public GameObject pointerDrag { get; set; }
        public Camera pressEventCamera { get; set; }
    }
}
