// Replacement for the Steamworks image type (Steamworks.Data.Image): RGBA bytes, top row first.
namespace Steamworks.Data
{
    public struct Color
    {
        public byte r, g, b, a;
    }

    public struct Image
    {
        public uint Width;
        public uint Height;
        public byte[] Data;

        public Color GetPixel(int x, int y)
        {
            int i = (y * (int)Width + x) * 4;
            return new Color { r = Data[i], g = Data[i + 1], b = Data[i + 2], a = Data[i + 3] };
        }
    }
}
