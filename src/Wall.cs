using UnityEngine;

/// <summary>
/// The wall plane contains the segment and is vertical; the bisector is perpendicular to it through
/// the midpoint.
/// </summary>
public class Wall //Data structure for walls, reference for planes used for point projection to walls
{
    public Vector2 a, b;
    public float angle;
    public float extent;
    public float height;
    public Plane plane, bisector;
    public GameObject render_plane;

    //Constructor. a,b are independent endpoints, and height is a constant.
    public Wall(Vector2 a, Vector2 b, float height)
    {
        Vector2 mid = (a + b) / 2;
        Vector2 dif = a - b;
        // Atan2(x, y) measures the angle from +y, not +x, which is why the plane normals use -cos
        // and sin.
        float theta = Mathf.Atan2(dif.x, dif.y);

        plane = new Plane(new Vector3(-Mathf.Cos(theta), 0, Mathf.Sin(theta)), new Vector3(mid.x, 0, mid.y));
        bisector = new Plane(new Vector3(Mathf.Sin(theta), 0, -Mathf.Cos(theta)), new Vector3(mid.x, 0, mid.y));
        extent = dif.magnitude;
        // Example: a=(0,1), b=(0,0) gives theta 0 and angle -90.
        angle = theta * Mathf.Rad2Deg - 90;

        this.a = a;
        this.b = b;
        this.height = height;
    }
}
