/*
 * An EventSystem raycaster that reports hits on 2D colliders. For each pointer event it casts a
 * ray from the event camera through the pointer's screen position using Physics2D.RaycastAll,
 * limited to the clip range and the raycaster's event mask. It appends one RaycastResult per hit
 * collider.
 */
using System.Collections.Generic;

#pragma warning disable CS0436
namespace UnityEngine.EventSystems
{
    [RequireComponent(typeof(Camera))]
    public class CustomRaycaster : PhysicsRaycaster
    {
        protected CustomRaycaster()
        {
        }

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            // Without an event camera, no results are added.
            if (this.eventCamera == null)
            {
                return;
            }
            var ray = eventCamera.ScreenPointToRay(eventData.position);
            // The ray length is the far clip distance minus the near clip distance.
            float dist = eventCamera.farClipPlane - eventCamera.nearClipPlane;
            
            // Draws the ray in the Scene view for debugging.
            Debug.DrawRay(ray.origin, ray.direction* dist);

            // The origin and direction are passed as Vector2 values, so their z components are
            // dropped.
            var bodies = Physics2D.RaycastAll(ray.origin, ray.direction, dist, finalEventMask);
            if (bodies.Length != 0)
            {
                for (int i = 0, length = bodies.Length; i < length; i++)
                {
                    // The distance is measured from the camera to the hit object's transform
                    // rather than to the hit point. The index continues from results already in
                    // the list, and sorting layer and order are 0 for every hit.
                    RaycastResult result = new RaycastResult
                    {
                        gameObject = bodies[i].collider.gameObject,
                        module = this,
                        distance = Vector3.Distance(eventCamera.transform.position, bodies[i].transform.position),
                        worldPosition = bodies[i].point,
                        worldNormal = bodies[i].normal,
                        screenPosition = eventData.position,
                        index = resultAppendList.Count,
                        sortingLayer = 0,
                        sortingOrder = 0
                    };
                    resultAppendList.Add(result);
                }
            }
        }
    }
}
#pragma warning restore CS0436
