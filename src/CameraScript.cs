/*
 * Builds a 1024 by 1024 texture and stamps each listed cutout onto it as a filled rectangle or
 * circle of fully transparent white. The result goes onto the shared material of the test object.
 * AddCircle and AddRectangle only append cutouts with their default shape values, and
 * CreateNewCutout does the drawing in list order. The finished texture sits in a static field, so
 * SaveTextureAsPNG writes whatever the latest CreateNewCutout on any instance produced, and it has
 * nothing to save before one has run.
 */
using System.Collections.Generic;
using System.IO;
using ProtoTurtle.BitmapDrawing;
using UnityEngine;

public class TextureCreator : MonoBehaviour
{
    public GameObject test;

    public static Texture2D cutoutTex;

    public Texture2D cutoutTexVIS;

    public Texture2D textureOnObject;

    public List<Cutout> cutouts = new List<Cutout>();

    public void AddCircle()
    {
        Cutout newCutout = new Cutout();
        // A new circle starts from the Circle defaults: centre (100, 100), radius 200.
        newCutout.cutoutSetting.type = CutoutType.circle;
        cutouts.Add(newCutout);
    }

    public void AddRectangle()
    {
        Cutout newCutout = new Cutout();
        newCutout.cutoutSetting.type = CutoutType.square;
        cutouts.Add(newCutout);
    }

    public static void SaveTextureAsPNG()
    {
        string path = Path.Combine(Application.persistentDataPath, "cutout.png");
        var bytes = cutoutTex.EncodeToPNG();
        File.WriteAllBytes(path, bytes);
        Debug.Log(bytes.Length / 1024 + "Kb was saved as: " + path);
    }

    public void CreateNewCutout()
    {
        cutoutTex = CreateTexture();
        // This is the same texture object, not a copy, so both fields point at what is drawn next.
        cutoutTexVIS = cutoutTex;
        foreach (var cutout in cutouts)
            CreateCutout(cutout, cutoutTex);

        // Writing to sharedMaterial changes the material for every renderer that uses it, not only
        // this one.
        test.GetComponent<Renderer>().sharedMaterial.SetTexture("_MainTex", cutoutTex);
    }

    public void GetTextureFromObject()
    {
        textureOnObject = (Texture2D)test.GetComponent<Renderer>().sharedMaterial.mainTexture;
    }

    public Texture2D CreateTexture()
    {
        // The texture has mipmaps on and uses linear color space. The point filtering set below
        // keeps cutout edges hard instead of blending them with neighbouring pixels.
        Texture2D cutoutImage = new Texture2D(1024, 1024, TextureFormat.RGBAHalf, true, true);
        cutoutImage.filterMode = FilterMode.Point;
        cutoutImage.wrapMode = TextureWrapMode.Repeat;
        return cutoutImage;
    }

    public void CreateCutout(Cutout cutout, Texture2D texture)
    {
        switch (cutout.cutoutSetting.type)
        {
            case CutoutType.square:
                CreateRectangleOnTexture(texture, cutout);
                break;
            case CutoutType.circle:
                CreateCircleOnTexture(texture, cutout);
                break;

            default:
                break;
        }
    }

    public void CreateRectangleOnTexture(Texture2D texture, Cutout settings)
    {
        Color fillColor = new Color(1f, 1f, 1f, 0f);
        texture.DrawFilledRectangle(new Rect(
            x: settings.cutoutSetting.square.x,
            y: settings.cutoutSetting.square.y,
            width: settings.cutoutSetting.square.width,
            height: settings.cutoutSetting.square.height),
            fillColor);
        // Apply uploads the texture after every shape, so n cutouts upload it n times.
        texture.Apply();
    }

    public void CreateCircleOnTexture(Texture2D texture, Cutout settings)
    {
        Color fillColor = new Color(1f, 1f, 1f, 0f);
        texture.DrawFilledCircle(
            settings.cutoutSetting.circle.x,
            settings.cutoutSetting.circle.y,
            settings.cutoutSetting.circle.radius,
            fillColor);
        texture.Apply();
    }
}

[System.Serializable]
public class Cutout
{
    public Setting cutoutSetting = new Setting();
}

[System.Serializable]
public class Setting
{
    public CutoutType type;

    public Square square = new Square();

    public Circle circle = new Circle();
}

[System.Serializable]
public class Square
{
    [Header("Position")]
    [Range(0, 1024)]
    public int x = 50;

    [Range(0, 1024)]
    public int y = 50;

    [Header("Size")]
    [Range(0, 1024)]
    public int width = 100;

    [Range(0, 1024)]
    public int height = 100;
}

[System.Serializable]
public class Circle
{
    [Header("Position")]
    [Range(0, 1024)]
    public int x = 100;

    [Range(0, 1024)]
    public int y = 100;

    /// <summary>
    /// Range only limits the inspector slider; values set from code are not clamped.
    /// </summary>
    [Header("Size")]
    [Range(50, 500)]
    public int radius = 200;
}
