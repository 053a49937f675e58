// Stand-in for ProtoTurtle BitmapDrawing: lines, rectangles and circles drawn into a Texture2D's pixels (pixels outside the texture are skipped).
using UnityEngine;

namespace ProtoTurtle.BitmapDrawing
{
    public static class BitmapDrawingExtensions
    {
        public static void DrawLine(this Texture2D texture, Vector2 start, Vector2 end, Color color)
        {
            DrawLine(texture, Mathf.RoundToInt(start.x), Mathf.RoundToInt(start.y), Mathf.RoundToInt(end.x), Mathf.RoundToInt(end.y), color);
        }

        // Bresenham's line.
        static void DrawLine(Texture2D texture, int x0, int y0, int x1, int y1, Color color)
        {
            int dx = System.Math.Abs(x1 - x0), sx = x0 < x1 ? 1 : -1;
            int dy = -System.Math.Abs(y1 - y0), sy = y0 < y1 ? 1 : -1;
            int err = dx + dy;
            while (true)
            {
                texture.SetPixel(x0, y0, color);
                if (x0 == x1 && y0 == y1)
                    break;
                int e2 = 2 * err;
                if (e2 >= dy) { err += dy; x0 += sx; }
                if (e2 <= dx) { err += dx; y0 += sy; }
            }
        }

        // The outline runs along the rectangle's first and last row and column of pixels.
        public static void DrawRectangle(this Texture2D texture, Rect rectangle, Color color)
        {
            int x0 = Mathf.RoundToInt(rectangle.x), y0 = Mathf.RoundToInt(rectangle.y);
            int x1 = x0 + Mathf.RoundToInt(rectangle.width) - 1, y1 = y0 + Mathf.RoundToInt(rectangle.height) - 1;
            if (x1 < x0 || y1 < y0)
                return;
            DrawLine(texture, x0, y0, x1, y0, color);
            DrawLine(texture, x0, y1, x1, y1, color);
            DrawLine(texture, x0, y0, x0, y1, color);
            DrawLine(texture, x1, y0, x1, y1, color);
        }

        public static void DrawFilledRectangle(this Texture2D texture, Rect rectangle, Color color)
        {
            int x0 = Mathf.RoundToInt(rectangle.x), y0 = Mathf.RoundToInt(rectangle.y);
            int x1 = x0 + Mathf.RoundToInt(rectangle.width), y1 = y0 + Mathf.RoundToInt(rectangle.height);
            for (int y = System.Math.Max(y0, 0); y < System.Math.Min(y1, texture.height); y++)
                for (int x = System.Math.Max(x0, 0); x < System.Math.Min(x1, texture.width); x++)
                    texture.SetPixel(x, y, color);
        }

        // Midpoint circle.
        public static void DrawCircle(this Texture2D texture, int x, int y, int radius, Color color)
        {
            if (radius < 0)
                return;
            int dx = radius, dy = 0, err = 1 - radius;
            while (dx >= dy)
            {
                texture.SetPixel(x + dx, y + dy, color);
                texture.SetPixel(x + dy, y + dx, color);
                texture.SetPixel(x - dy, y + dx, color);
                texture.SetPixel(x - dx, y + dy, color);
                texture.SetPixel(x - dx, y - dy, color);
                texture.SetPixel(x - dy, y - dx, color);
                texture.SetPixel(x + dy, y - dx, color);
                texture.SetPixel(x + dx, y - dy, color);
                dy++;
                if (err < 0)
                    err += 2 * dy + 1;
                else
                {
                    dx--;
                    err += 2 * (dy - dx) + 1;
                }
            }
        }

        public static void DrawFilledCircle(this Texture2D texture, int x, int y, int radius, Color color)
        {
            if (radius < 0)
                return;
            for (int dy = -radius; dy <= radius; dy++)
            {
                int py = y + dy;
                if (py < 0 || py >= texture.height)
                    continue;
                int span = (int)System.Math.Sqrt((double)radius * radius - (double)dy * dy);
                for (int px = System.Math.Max(x - span, 0); px <= System.Math.Min(x + span, texture.width - 1); px++)
                    texture.SetPixel(px, py, color);
            }
        }
    }
}
