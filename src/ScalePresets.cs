/*
 * Provides shared uniform scale vectors, each applying one factor equally to x, y and z, so
 * callers can reuse a preset instead of building a new Vector3.
 */
using UnityEngine;

public class ScalePresets
{
    /// <summary>
    /// Vector3 is a struct, so reading a preset yields a copy, and changing that copy leaves the
    /// shared value intact.
    /// </summary>
    public static readonly Vector3 NORMAL = new Vector3(1f, 1f, 1f);
    public static readonly Vector3 ZERO = new Vector3(0f, 0f, 0f);
    public static readonly Vector3 ZOOM_1_2 = new Vector3(1.2f, 1.2f, 1.2f);
    public static readonly Vector3 ZOOM_2 = new Vector3(2f, 2f, 2f);
    public static readonly Vector3 ZOOM_1_95 = new Vector3(1.95f, 1.95f, 1.95f);
    public static readonly Vector3 ZOOM_1_5 = new Vector3(1.5f, 1.5f, 1.5f);
    public static readonly Vector3 ZOOM_0_7 = new Vector3(0.7f, 0.7f, 0.7f);
    public static readonly Vector3 ZOOM_0_6 = new Vector3(0.6f, 0.6f, 0.6f);
    public static readonly Vector3 ZOOM_0_5 = new Vector3(0.5f, 0.5f, 0.5f);
    public static readonly Vector3 ZOOM_0_3 = new Vector3(0.3f, 0.3f, 0.3f);
    public static readonly Vector3 ZOOM_0_1 = new Vector3(0.1f, 0.1f, 0.1f);
}
