/*
 * Orders components by how far their transforms are from a fixed point. The default is nearest
 * first; otherwise the order comes from a function of the two distances, such as Descending.
 */
using UnityEngine;
using System.Collections.Generic;
namespace Jalledex {
    public class DistanceComparer<T> : IComparer<T> where T : Component
    {
        Vector3 position;
        System.Func<float, float, float> orderFunc;

        public DistanceComparer(Vector3 currentPosition)
        {
            position = currentPosition;
            orderFunc = Ascending;
        }

        public DistanceComparer(Vector3 currentPosition, System.Func<float, float, float> order)
        {
            position = currentPosition;
            orderFunc = order;
        }

        public int Compare(T x, T y)
        {
            float xD = Vector3.Distance(position, x.transform.position);
            float yD = Vector3.Distance(position, y.transform.position);
            float diff = orderFunc(xD, yD);
            // Only the sign of the function's result matters. With Ascending, distances 2 and 5
            // give -3, so x sorts before y.
            return diff > 0f ? 1 : (diff < 0f ? -1 : 0);
        }

        public static float Ascending(float x, float y)
        {
            return x - y;
        }

        public static float Descending(float x, float y)
        {
            return y - x;
        }

    }
}
