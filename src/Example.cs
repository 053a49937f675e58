/*
 * Creates a 512 by 512 texture, puts it on this object's material, draws shapes on it with the
 * BitmapDrawing extension methods and uploads it.
 */
using UnityEngine;
using ProtoTurtle.BitmapDrawing;

public class Example : MonoBehaviour
{
    void Start()
    {
        Material material = GetComponent<Renderer>().material;
        Texture2D texture = new Texture2D(512, 512, TextureFormat.RGB24, false);
        texture.wrapMode = TextureWrapMode.Clamp;
        material.mainTexture = texture;

        // Draw some shapes
        texture.DrawFilledRectangle(new Rect(0, 0, 120, 120), Color.green);
        texture.DrawRectangle(new Rect(0, 0, 120, 60), Color.red);

        texture.DrawCircle(256, 256, 100, Color.cyan);
        texture.DrawFilledCircle(256, 256, 50, Color.grey);
        // Centered on the corner with radius 512, only a quarter arc falls inside the texture.
        texture.DrawCircle(0, 0, 512, Color.red);
        texture.DrawLine(new Vector2(120, 60), new Vector2(256, 256), Color.black);

        texture.Apply();
    }
}
