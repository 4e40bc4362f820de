using System;
using Microsoft.Xna.Framework;

namespace MathTools
{
    public static class VectorTools
    {
        /// <summary>
        /// Nothing is precomputed; kept for the start-up call.
        /// </summary>
        public static void Initialize()
        {
        }

        /// <summary>
        /// The angle of v from +X towards +Y, in radians, as sprite rotations use it.
        /// </summary>
        public static float GetAngleFromVector(Vector2 v)
        {
            return (float)Math.Atan2(v.Y, v.X);
        }
    }
}
