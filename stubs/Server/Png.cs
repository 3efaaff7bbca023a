// Stand-in for the DaiLi back end: the captcha picture and placeholder pictures, drawn with a 5x7 digit font into a PNG.
using System.IO.Compression;
using System.Text;

namespace DaiLi.Server;

public static class Png
{
    // 5x7 font: 7 rows per digit, 5 bits per row (MSB = left column).
    static readonly byte[][] Font =
    {
        new byte[] { 0x0E, 0x11, 0x13, 0x15, 0x19, 0x11, 0x0E }, // 0
        new byte[] { 0x04, 0x0C, 0x04, 0x04, 0x04, 0x04, 0x0E }, // 1
        new byte[] { 0x0E, 0x11, 0x01, 0x02, 0x04, 0x08, 0x1F }, // 2
        new byte[] { 0x1F, 0x02, 0x04, 0x02, 0x01, 0x11, 0x0E }, // 3
        new byte[] { 0x02, 0x06, 0x0A, 0x12, 0x1F, 0x02, 0x02 }, // 4
        new byte[] { 0x1F, 0x10, 0x1E, 0x01, 0x01, 0x11, 0x0E }, // 5
        new byte[] { 0x06, 0x08, 0x10, 0x1E, 0x11, 0x11, 0x0E }, // 6
        new byte[] { 0x1F, 0x01, 0x02, 0x04, 0x08, 0x08, 0x08 }, // 7
        new byte[] { 0x0E, 0x11, 0x11, 0x0E, 0x11, 0x11, 0x0E }, // 8
        new byte[] { 0x0E, 0x11, 0x11, 0x0F, 0x01, 0x02, 0x0C }, // 9
    };

    /// <summary>A captcha: the digits of <paramref name="code"/> in dark colours on a light ground, with some noise.</summary>
    public static byte[] Captcha(string code, int seed)
    {
        var rnd = new Random(seed);
        const int scale = 4, cell = 6 * scale;
        int w = code.Length * cell + 2 * scale + 8, h = 7 * scale + 12;
        var px = new byte[w * h * 3];
        Fill(px, w, h, 0xF0, 0xF0, 0xE8);
        for (int i = 0; i < w * h / 12; i++)
            Set(px, w, h, rnd.Next(w), rnd.Next(h), (byte)rnd.Next(150, 220), (byte)rnd.Next(150, 220), (byte)rnd.Next(150, 220));
        for (int i = 0; i < code.Length; i++)
        {
            byte r = (byte)rnd.Next(0, 120), g = (byte)rnd.Next(0, 120), b = (byte)rnd.Next(0, 120);
            DrawDigit(px, w, h, code[i], 4 + scale + i * cell, 6 + rnd.Next(-2, 3), scale, r, g, b);
        }
        return Encode(px, w, h);
    }

    /// <summary>A placeholder picture for a seeded image name: a colour from the name and the name's digits.</summary>
    public static byte[] Placeholder(string name)
    {
        int hash = 17;
        foreach (var c in name) hash = hash * 31 + c;
        byte r = (byte)(100 + (hash & 0x7F)), g = (byte)(100 + ((hash >> 7) & 0x7F)), b = (byte)(100 + ((hash >> 14) & 0x7F));
        const int w = 120, h = 120, scale = 3;
        var px = new byte[w * h * 3];
        Fill(px, w, h, r, g, b);
        var digits = new string(name.Where(char.IsDigit).Take(5).ToArray());
        for (int i = 0; i < digits.Length; i++)
            DrawDigit(px, w, h, digits[i], 8 + i * 6 * scale, 50, scale, 255, 255, 255);
        return Encode(px, w, h);
    }

    static void Fill(byte[] px, int w, int h, byte r, byte g, byte b)
    {
        for (int i = 0; i < w * h; i++) { px[i * 3] = r; px[i * 3 + 1] = g; px[i * 3 + 2] = b; }
    }

    static void Set(byte[] px, int w, int h, int x, int y, byte r, byte g, byte b)
    {
        if (x < 0 || y < 0 || x >= w || y >= h) return;
        int i = (y * w + x) * 3;
        px[i] = r; px[i + 1] = g; px[i + 2] = b;
    }

    static void DrawDigit(byte[] px, int w, int h, char c, int x0, int y0, int scale, byte r, byte g, byte b)
    {
        if (c < '0' || c > '9') return;
        var rows = Font[c - '0'];
        for (int row = 0; row < 7; row++)
            for (int col = 0; col < 5; col++)
                if ((rows[row] & (0x10 >> col)) != 0)
                    for (int dy = 0; dy < scale; dy++)
                        for (int dx = 0; dx < scale; dx++)
                            Set(px, w, h, x0 + col * scale + dx, y0 + row * scale + dy, r, g, b);
    }

    /// <summary>8-bit RGB PNG: signature, IHDR, one zlib IDAT (filter 0 on each row), IEND.</summary>
    public static byte[] Encode(byte[] rgb, int w, int h)
    {
        var raw = new byte[(w * 3 + 1) * h];
        for (int y = 0; y < h; y++) Buffer.BlockCopy(rgb, y * w * 3, raw, y * (w * 3 + 1) + 1, w * 3);
        byte[] idat;
        using (var ms = new MemoryStream())
        {
            using (var z = new ZLibStream(ms, CompressionLevel.Optimal, true)) z.Write(raw);
            idat = ms.ToArray();
        }
        var ihdr = new byte[13];
        WriteBE(ihdr, 0, (uint)w); WriteBE(ihdr, 4, (uint)h);
        ihdr[8] = 8; ihdr[9] = 2; // bit depth 8, colour type RGB
        using var png = new MemoryStream();
        png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
        Chunk(png, "IHDR", ihdr);
        Chunk(png, "IDAT", idat);
        Chunk(png, "IEND", Array.Empty<byte>());
        return png.ToArray();
    }

    static void Chunk(Stream s, string type, byte[] data)
    {
        var head = new byte[8];
        WriteBE(head, 0, (uint)data.Length);
        Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
        s.Write(head);
        s.Write(data);
        uint crc = Crc(Crc(0xFFFFFFFF, head, 4, 4), data, 0, data.Length) ^ 0xFFFFFFFF;
        var tail = new byte[4];
        WriteBE(tail, 0, crc);
        s.Write(tail);
    }

    static readonly uint[] CrcTable = Enumerable.Range(0, 256).Select(n =>
    {
        uint c = (uint)n;
        for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
        return c;
    }).ToArray();

    static uint Crc(uint crc, byte[] buf, int offset, int count)
    {
        for (int i = offset; i < offset + count; i++) crc = CrcTable[(crc ^ buf[i]) & 0xFF] ^ (crc >> 8);
        return crc;
    }

    static void WriteBE(byte[] b, int o, uint v)
    {
        b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v;
    }
}
