/*
 * Stands in for Unity's UnityEngine.UI: the GraphicRaycaster, which finds nothing since the
 * stand-in has no canvas graphics.
 */
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class GraphicRaycaster : BaseRaycaster
    {
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
        }
    }
}
