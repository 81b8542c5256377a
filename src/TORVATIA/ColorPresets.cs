/*
 * Two shared colours: white fully transparent, and opaque white.
 */
using UnityEngine;

namespace TORVATIA
{
    public static class ColorPresets
    {
        public static readonly Color TRANSPARENT = new Color(1f, 1f, 1f, 0f);
        public static readonly Color NORMAL      = Color.white;
    }
}
