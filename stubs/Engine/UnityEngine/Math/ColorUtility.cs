// Stand-in for the Unity engine: ColorUtility, HTML colour strings (#RGB, #RGBA, #RRGGBB, #RRGGBBAA, colour names) to and from Color.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public static class ColorUtility
    {
        static readonly Dictionary<string, Color32> Named = new Dictionary<string, Color32>(StringComparer.OrdinalIgnoreCase)
        {
            { "red", new Color32(255, 0, 0, 255) },
            { "cyan", new Color32(0, 255, 255, 255) },
            { "blue", new Color32(0, 0, 255, 255) },
            { "darkblue", new Color32(0, 0, 160, 255) },
            { "lightblue", new Color32(173, 216, 230, 255) },
            { "purple", new Color32(128, 0, 128, 255) },
            { "yellow", new Color32(255, 255, 0, 255) },
            { "lime", new Color32(0, 255, 0, 255) },
            { "fuchsia", new Color32(255, 0, 255, 255) },
            { "white", new Color32(255, 255, 255, 255) },
            { "silver", new Color32(192, 192, 192, 255) },
            { "grey", new Color32(128, 128, 128, 255) },
            { "gray", new Color32(128, 128, 128, 255) },
            { "black", new Color32(0, 0, 0, 255) },
            { "orange", new Color32(255, 165, 0, 255) },
            { "brown", new Color32(165, 42, 42, 255) },
            { "maroon", new Color32(128, 0, 0, 255) },
            { "green", new Color32(0, 128, 0, 255) },
            { "olive", new Color32(128, 128, 0, 255) },
            { "navy", new Color32(0, 0, 128, 255) },
            { "teal", new Color32(0, 128, 128, 255) },
            { "aqua", new Color32(0, 255, 255, 255) },
            { "magenta", new Color32(255, 0, 255, 255) },
        };

        // On failure color is the default colour (clear black).
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = new Color();
            if (string.IsNullOrEmpty(htmlString)) return false;
            if (htmlString[0] != '#')
            {
                Color32 named;
                if (!Named.TryGetValue(htmlString, out named)) return false;
                color = named;
                return true;
            }
            string hex = htmlString.Substring(1);
            foreach (char ch in hex)
                if (!Uri.IsHexDigit(ch)) return false;
            byte r, g, b, a = 255;
            switch (hex.Length)
            {
                case 3:
                case 4:
                    r = Nibble(hex[0]);
                    g = Nibble(hex[1]);
                    b = Nibble(hex[2]);
                    if (hex.Length == 4) a = Nibble(hex[3]);
                    break;
                case 6:
                case 8:
                    r = Byte(hex, 0);
                    g = Byte(hex, 2);
                    b = Byte(hex, 4);
                    if (hex.Length == 8) a = Byte(hex, 6);
                    break;
                default:
                    return false;
            }
            color = new Color32(r, g, b, a);
            return true;
        }

        static byte Nibble(char c)
        {
            int v = Convert.ToInt32(c.ToString(), 16);
            return (byte)(v * 17);
        }

        static byte Byte(string s, int start)
        {
            return byte.Parse(s.Substring(start, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        }

        public static string ToHtmlStringRGB(Color color)
        {
            Color32 c = color;
            return c.r.ToString("X2", CultureInfo.InvariantCulture) + c.g.ToString("X2", CultureInfo.InvariantCulture) + c.b.ToString("X2", CultureInfo.InvariantCulture);
        }

    }
}
