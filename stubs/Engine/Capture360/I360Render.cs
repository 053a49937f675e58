// Stand-in for 360 Screenshot Capture: nothing is rendered, so a capture is a blank (black) equirectangular image of the asked width and half that height, encoded as JPEG or PNG.
using System.IO;
using StbImageWriteSharp;

public static class I360Render
{
    public static byte[] Capture(int width = 1024, bool encodeAsJPEG = true)
    {
        if (width <= 0)
            return null;
        int height = System.Math.Max(width / 2, 1);
        var pixels = new byte[width * height * 3];
        using (var stream = new MemoryStream())
        {
            var writer = new ImageWriter();
            if (encodeAsJPEG)
                writer.WriteJpg(pixels, width, height, ColorComponents.RedGreenBlue, stream, 90);
            else
                writer.WritePng(pixels, width, height, ColorComponents.RedGreenBlue, stream);
            return stream.ToArray();
        }
    }
}
