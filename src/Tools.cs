using System.Collections.Generic;
using UnityEngine;
using CreativeSpore.SuperTilemapEditor;

/// <summary>
/// Shared helpers: 2D vector math, bounds, camera and tile checks, debug drawing, sprite loading
/// and the time scale. Angles are in degrees, counter-clockwise from the x axis.
/// </summary>
public static class Tools
{
    public enum CollisionStates { Free, Full, Partial }

    /// <summary>
    /// While set, SetTimeScale only takes effect when told to ignore the lock.
    /// </summary>
    public static bool lockTimeScale = false;

    public static void SetTimeScale(float scale, bool ignoreLock = false)
    {
        if (lockTimeScale && !ignoreLock)
        {
            return;
        }
        Time.timeScale = scale;
    }

    #region Math

    public static int BoolToInt(bool value) { return value ? 1 : 0; }

    public static bool Even(int value) { return value % 2 == 0; }

    public static float Sign(float value) { return value > 0f ? 1f : (value < 0f ? -1f : 0f); }

    public static Vector3 Sign(Vector3 v) { return new Vector3(Sign(v.x), Sign(v.y), Sign(v.z)); }

    public static float LerpClampless(float a, float b, float t) { return a + (b - a) * t; }

    public static float QuickDist(Vector2 a, Vector2 b) { return (b - a).magnitude; }

    public static Vector2 QuickDir(Vector2 from, Vector2 to) { return (to - from).normalized; }

    /// <summary>
    /// Signed angle of a measured from b, in (-180, 180].
    /// </summary>
    public static float Angle(Vector2 a, Vector2 b) { return Mathf.DeltaAngle(DirToDeg(b), DirToDeg(a)); }

    public static Vector2 DegToDir(float degrees)
    {
        float r = degrees * Mathf.Deg2Rad;
        return new Vector2(Mathf.Cos(r), Mathf.Sin(r));
    }

    static float DirToDeg(Vector2 dir) { return Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg; }

    public static Vector2 RotateBy(this Vector2 v, float degrees)
    {
        float r = degrees * Mathf.Deg2Rad, c = Mathf.Cos(r), s = Mathf.Sin(r);
        return new Vector2(v.x * c - v.y * s, v.x * s + v.y * c);
    }

    /// <summary>
    /// Turns the direction to the nearest angle within [min, max], keeping its length.
    /// </summary>
    public static Vector2 ClampAngle(Vector2 dir, float minDegrees, float maxDegrees)
    {
        float mid = (minDegrees + maxDegrees) / 2f, half = Mathf.Abs(maxDegrees - minDegrees) / 2f;
        float offset = Mathf.Clamp(Mathf.DeltaAngle(mid, DirToDeg(dir)), -half, half);
        return DegToDir(mid + offset) * dir.magnitude;
    }

    /// <summary>
    /// Clamps each component between the two limits, whichever of them is lower.
    /// </summary>
    public static Vector2 Clamp(Vector2 v, Vector2 a, Vector2 b)
    {
        return new Vector2(Mathf.Clamp(v.x, Mathf.Min(a.x, b.x), Mathf.Max(a.x, b.x)), Mathf.Clamp(v.y, Mathf.Min(a.y, b.y), Mathf.Max(a.y, b.y)));
    }

    /// <summary>
    /// Projection of v onto the line along dir.
    /// </summary>
    public static Vector2 Proj(Vector2 v, Vector2 dir)
    {
        float sqr = dir.sqrMagnitude;
        return sqr == 0f ? Vector2.zero : dir * (Vector2.Dot(v, dir) / sqr);
    }

    /// <summary>
    /// v turned a quarter clockwise, so a vector pointing left gives one pointing up.
    /// </summary>
    public static Vector2 Perp(Vector2 v) { return new Vector2(v.y, -v.x); }

    public static Vector3 FlatZ(Vector3 v) { return new Vector3(v.x, v.y, 0f); }

    public static Vector2 Vec4XY(Vector4 v) { return new Vector2(v.x, v.y); }

    public static Vector2 Vec4ZW(Vector4 v) { return new Vector2(v.z, v.w); }

    /// <summary>
    /// Lerps hue, saturation and value instead of red, green and blue.
    /// </summary>
    public static Color HSVLerp(Color a, Color b, float t)
    {
        float h1, s1, v1, h2, s2, v2;
        Color.RGBToHSV(a, out h1, out s1, out v1);
        Color.RGBToHSV(b, out h2, out s2, out v2);
        t = Mathf.Clamp01(t);
        Color c = Color.HSVToRGB(Mathf.Lerp(h1, h2, t), Mathf.Lerp(s1, s2, t), Mathf.Lerp(v1, v2, t));
        c.a = Mathf.Lerp(a.a, b.a, t);
        return c;
    }

    #endregion

    #region Bounds and collision

    /// <summary>
    /// The collider's bounds including a box collider's rounded edge.
    /// </summary>
    public static Bounds EdgedBounds(Collider2D col)
    {
        Bounds bounds = col.bounds;
        BoxCollider2D box = col as BoxCollider2D;
        if (box != null)
        {
            bounds.Expand(box.edgeRadius * 2f);
        }
        return bounds;
    }

    /// <summary>
    /// Overlap of two boxes on x and y (negative when apart); z is the depth of the overlap (the
    /// smaller of the two) or 0 when they do not intersect.
    /// </summary>
    public static Vector3 Intersects(Bounds a, Bounds b)
    {
        float x = Mathf.Min(a.max.x, b.max.x) - Mathf.Max(a.min.x, b.min.x);
        float y = Mathf.Min(a.max.y, b.max.y) - Mathf.Max(a.min.y, b.min.y);
        return new Vector3(x, y, (x > 0f && y > 0f) ? Mathf.Min(x, y) : 0f);
    }

    /// <summary>
    /// Gap between two boxes on x and y, 0 where they overlap.
    /// </summary>
    public static Vector2 DistBetweenBounds(Bounds a, Bounds b)
    {
        Vector3 overlap = Intersects(a, b);
        return new Vector2(Mathf.Max(0f, -overlap.x), Mathf.Max(0f, -overlap.y));
    }

    /// <summary>
    /// Whether a surface blocks movement in dir: any surface does except one tagged "OneWay",
    /// which blocks only movement against its up side, and not at all when platforms are ignored.
    /// </summary>
    public static bool CheckOneWay(GameObject surface, Vector2 dir, bool ignorePlats = false)
    {
        if (surface.tag != "OneWay")
        {
            return true;
        }
        return !ignorePlats && Vector2.Dot(dir, surface.transform.up) < 0f;
    }

    /// <summary>
    /// The tile of the tilemap owning that object at a world position, or null.
    /// </summary>
    public static Tile GetTileFromPosition(GameObject tilemapObject, Vector2 position)
    {
        STETilemap tilemap = tilemapObject.GetComponentInParent<STETilemap>();
        if (tilemap == null)
        {
            return null;
        }
        Vector2 local = tilemap.transform.InverseTransformPoint(position);
        return tilemap.GetTile(TilemapUtils.GetGridX(tilemap, local), TilemapUtils.GetGridY(tilemap, local));
    }

    public static CollisionStates GetTileMapCollision(GameObject tilemapObject, Vector2 position)
    {
        Tile tile = GetTileFromPosition(tilemapObject, position);
        if (tile == null || tile.collData.type == eTileCollider.None)
        {
            return CollisionStates.Free;
        }
        return tile.collData.type == eTileCollider.Full ? CollisionStates.Full : CollisionStates.Partial;
    }

    #endregion

    #region Camera

    /// <summary>
    /// Whether a point lies in the main camera's view grown by margin world units on every side.
    /// </summary>
    public static bool OnCamera(Vector2 position, float margin = 0f)
    {
        Camera cam = Camera.main;
        if (cam == null)
        {
            return false;
        }
        Vector2 center = cam.transform.position;
        return Mathf.Abs(position.x - center.x) <= cam.orthographicSize * cam.aspect + margin
            && Mathf.Abs(position.y - center.y) <= cam.orthographicSize + margin;
    }

    /// <summary>
    /// The world point at a viewport position of the main camera, on the z = 0 plane.
    /// </summary>
    public static Vector3 FlatCam(float x, float y)
    {
        return FlatZ(Camera.main.ViewportToWorldPoint(new Vector3(x, y, 0f)));
    }

    #endregion

    /// <summary>
    /// Loads path + name from Resources, through the given cache when there is one.
    /// </summary>
    public static Sprite LoadSprite(string name, string path, Dictionary<string, Sprite> loaded = null)
    {
        Sprite sprite;
        if (loaded != null && loaded.TryGetValue(path + name, out sprite))
        {
            return sprite;
        }
        sprite = Resources.Load<Sprite>(path + name);
        if (loaded != null)
        {
            loaded[path + name] = sprite;
        }
        return sprite;
    }

    #region Debug drawing

    public static void DrawX(Vector3 position, float size, Color color, float duration = 0f)
    {
        float h = size / 2f;
        Debug.DrawLine(position + new Vector3(-h, -h), position + new Vector3(h, h), color, duration);
        Debug.DrawLine(position + new Vector3(-h, h), position + new Vector3(h, -h), color, duration);
    }

    public static void DrawCross(Vector3 position, float size, Color color)
    {
        float h = size / 2f;
        Debug.DrawLine(position + Vector3.left * h, position + Vector3.right * h, color);
        Debug.DrawLine(position + Vector3.down * h, position + Vector3.up * h, color);
    }

    public static void DrawCircle(Vector3 center, float radius, Color color, float duration = 0f)
    {
        DrawArc(center, 0f, 360f, radius, color, duration);
    }

    public static void DrawArc(Vector3 center, float startDegrees, float endDegrees, float radius, Color color, float duration = 0f)
    {
        int segments = Mathf.Max(1, Mathf.CeilToInt(Mathf.Abs(endDegrees - startDegrees) / 15f));
        Vector3 last = center + (Vector3)DegToDir(startDegrees) * radius;
        for (int i = 1; i <= segments; i++)
        {
            Vector3 next = center + (Vector3)DegToDir(Mathf.Lerp(startDegrees, endDegrees, (float)i / segments)) * radius;
            Debug.DrawLine(last, next, color, duration);
            last = next;
        }
    }

    public static void DrawBounds(Bounds bounds, Color color)
    {
        DrawBounds(bounds.center, bounds.size, color);
    }

    public static void DrawBounds(Vector3 center, Vector3 size, Color color)
    {
        Vector3 h = size / 2f;
        Vector3 a = center + new Vector3(-h.x, -h.y), b = center + new Vector3(h.x, -h.y);
        Vector3 c = center + new Vector3(h.x, h.y), d = center + new Vector3(-h.x, h.y);
        Debug.DrawLine(a, b, color);
        Debug.DrawLine(b, c, color);
        Debug.DrawLine(c, d, color);
        Debug.DrawLine(d, a, color);
    }

    public static void DrawArrowLine(Vector3 from, Vector3 to, float headSize, Color color, float duration = 0f)
    {
        DrawArrowRay(from, to - from, headSize, color, duration);
    }

    public static void DrawArrowRay(Vector3 position, Vector3 direction, float headSize, Color color, float duration = 0f)
    {
        Vector3 end = position + direction;
        Vector2 back = -(Vector2)direction.normalized * headSize;
        Debug.DrawLine(position, end, color, duration);
        Debug.DrawLine(end, end + (Vector3)RotateBy(back, 30f), color, duration);
        Debug.DrawLine(end, end + (Vector3)RotateBy(back, -30f), color, duration);
    }

    #endregion
}
