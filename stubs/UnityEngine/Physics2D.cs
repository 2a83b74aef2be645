// Stands in for Unity's 2D physics: box colliders and the ray that GameController casts.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Component
    {
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1, 1);

        // How far along the ray its box begins (0 where the box holds the origin), or null where the ray misses it.
        internal float? Entry(Vector2 origin, Vector2 direction)
        {
            Vector3 centre = transform.position, scale = transform.lossyScale;
            float[] from = { origin.x, origin.y }, step = { direction.x, direction.y };
            float[] low = { centre.x - size.x * scale.x / 2, centre.y - size.y * scale.y / 2 };
            float[] high = { centre.x + size.x * scale.x / 2, centre.y + size.y * scale.y / 2 };
            float enter = 0, leave = float.PositiveInfinity;
            for (int axis = 0; axis < 2; axis++)
            {
                if (step[axis] == 0)
                {
                    if (from[axis] < low[axis] || from[axis] > high[axis])
                    {
                        return null;
                    }
                    continue;
                }
                float a = (low[axis] - from[axis]) / step[axis], b = (high[axis] - from[axis]) / step[axis];
                enter = Math.Max(enter, Math.Min(a, b));
                leave = Math.Min(leave, Math.Max(a, b));
            }
            return enter <= leave ? enter : null;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
    }

    public static class Physics2D
    {
        // The first active collider along the ray; one that holds the origin comes first.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            var hits = from obj in GameObject.scene
                       where obj.activeInHierarchy
                       from box in obj.components.OfType<BoxCollider2D>()
                       let entry = box.Entry(origin, direction)
                       where entry != null
                       orderby entry
                       select box;
            return new RaycastHit2D { collider = hits.FirstOrDefault() };
        }
    }
}
