/*
 * Holds a colour as three int channels and converts it to and from System.Drawing.Color and a
 * "#RRGGBB" hex string.
 */
using System;
using System.Drawing;

namespace IxdaFen.BasicStructure.Entities
{
    public class RgbColorModel
    {
        public RgbColorModel()
        {
        }

        public RgbColorModel(int red, int green, int blue)
        {
            Red = red;
            Green = green;
            Blue = blue;
        }

        public RgbColorModel(Color color)
        {
            Red = color.R;
            Green = color.G;
            Blue = color.B;
        }

        public int Red { get; set; }
        public int Green { get; set; }
        public int Blue { get; set; }

        public Color ToColor()
        {
            // Color.FromArgb throws ArgumentException when any channel is outside 0 to 255, so
            // ints set directly must stay in byte range.
            return Color.FromArgb(Red, Green, Blue);
        }

        public string ToHex()
        {
            // Each channel becomes two uppercase hex digits; for example, 255, 16, 0 gives
            // "#FF1000".
            return "#" + Red.ToString("X2") + Green.ToString("X2") + Blue.ToString("X2");
        }

        public static RgbColorModel FromHex(string hex)
        {
            // Every '#' is removed and the rest is read as base 16. For example, "#FF1000" gives
            // 0xFF1000, which is red 255, green 16, blue 0. A three-digit "F00" is read as
            // 0x000F00, so green is 15 and red is 0.
            hex = hex.Replace("#", "");
            // Text that is not hex throws FormatException. Only the low 24 bits feed the channels,
            // so any digits beyond six are dropped.
            var value = Convert.ToInt32(hex, 16);
            var red = (byte)((value >> 16) & 0xFF);
            var green = (byte)((value >> 8) & 0xFF);
            var blue = (byte)(value & 0xFF);
            return new RgbColorModel(red, green, blue);
        }
    }
}
