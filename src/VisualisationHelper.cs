/*
 * Supplies gradients for gizmo colouring. Each property builds a new Gradient on every read, so a
 * caller can change its copy without touching others.
 */
using UnityEngine;

namespace Base.Nav
{
    public static class VisualisationHelper
    {
        /// <summary>
        /// Starts and ends on red, so 0 and 1 give the same colour and the hue wraps smoothly.
        /// </summary>
        public static Gradient GradientFull => new Gradient
        {
            colorKeys = new[]
            {
                new GradientColorKey(Color.red, 0f),
                new GradientColorKey(Color.yellow, 1f / 6),
                new GradientColorKey(Color.green, 2f / 6),
                new GradientColorKey(Color.cyan, 3f / 6),
                new GradientColorKey(Color.blue, 4f / 6),
                new GradientColorKey(Color.magenta, 5f / 6),
                new GradientColorKey(Color.red, 1f)
            }
        };

        /// <summary>
        /// Default for border-distance colouring, where low values come out red and high ones
        /// green.
        /// </summary>
        public static Gradient GradientRYG => new Gradient
        {
            colorKeys = new[]
            {
                new GradientColorKey(Color.red, 0f),
                new GradientColorKey(Color.yellow, 0.5f),
                new GradientColorKey(Color.green, 1f)
            }
        };
    }
}
