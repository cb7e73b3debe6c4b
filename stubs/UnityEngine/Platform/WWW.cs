// Stand-in for UnityEngine's WWW: a real HTTP GET in the background, yieldable until done; texture decodes 8-bit PNGs.
using System;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        volatile bool done;
        byte[] data = new byte[0];
        Texture2D decoded;

        public WWW(string url)
        {
            Task.Run(async () =>
            {
                try
                {
                    using var response = await client.GetAsync(url, cancel.Token);
                    data = await response.Content.ReadAsByteArrayAsync(cancel.Token);
                }
                catch (Exception)
                {
                }
                done = true;
            });
        }

        public override bool keepWaiting
        {
            get { return !done; }
        }

        public string text
        {
            get { return done ? Encoding.UTF8.GetString(data) : ""; }
        }

        public Texture2D texture
        {
            get
            {
                if (decoded == null && done)
                {
                    decoded = DecodePng(data) ?? new Texture2D(8, 8, TextureFormat.ARGB32, false);
                }
                return decoded;
            }
        }

        public void Dispose()
        {
            cancel.Cancel();
        }

        static int BigEndian(byte[] b, int i)
        {
            return b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3];
        }

        static Texture2D DecodePng(byte[] b)
        {
            if (b.Length < 33 || BigEndian(b, 0) != unchecked((int)0x89504E47) || BigEndian(b, 12) != 0x49484452)
            {
                return null;
            }
            int w = BigEndian(b, 16), h = BigEndian(b, 20), type = b[25];
            int channels = type switch { 0 => 1, 2 => 3, 3 => 1, 4 => 2, 6 => 4, _ => 0 };
            var tex = new Texture2D(w, h, TextureFormat.ARGB32, false);
            if (b[24] != 8 || b[28] != 0 || channels == 0)
            {
                return tex;
            }
            var idat = new MemoryStream();
            byte[] palette = null, alpha = null;
            for (int i = 8; i + 8 <= b.Length;)
            {
                int len = BigEndian(b, i);
                string kind = Encoding.ASCII.GetString(b, i + 4, 4);
                if (kind == "IDAT")
                {
                    idat.Write(b, i + 8, len);
                }
                else if (kind == "PLTE")
                {
                    palette = b.AsSpan(i + 8, len).ToArray();
                }
                else if (kind == "tRNS")
                {
                    alpha = b.AsSpan(i + 8, len).ToArray();
                }
                i += len + 12;
            }
            idat.Position = 0;
            var raw = new MemoryStream();
            using (var z = new ZLibStream(idat, CompressionMode.Decompress))
            {
                z.CopyTo(raw);
            }
            byte[] px = raw.ToArray();
            int stride = w * channels;
            var prev = new byte[stride];
            var row = new byte[stride];
            for (int y = 0; y < h; y++)
            {
                int start = y * (stride + 1);
                int filter = px[start];
                for (int x = 0; x < stride; x++)
                {
                    int a = x >= channels ? row[x - channels] : 0, up = prev[x], c = x >= channels ? prev[x - channels] : 0;
                    int p = a + up - c, pa = Math.Abs(p - a), pb = Math.Abs(p - up), pc = Math.Abs(p - c);
                    int pred = filter switch
                    {
                        1 => a,
                        2 => up,
                        3 => (a + up) / 2,
                        4 => pa <= pb && pa <= pc ? a : pb <= pc ? up : c,
                        _ => 0
                    };
                    row[x] = (byte)(px[start + 1 + x] + pred);
                }
                for (int x = 0; x < w; x++)
                {
                    int o = x * channels;
                    Color32 c;
                    if (type == 3)
                    {
                        int k = row[o];
                        c = new Color32(palette[k * 3], palette[k * 3 + 1], palette[k * 3 + 2], alpha != null && k < alpha.Length ? alpha[k] : (byte)255);
                    }
                    else if (channels < 3)
                    {
                        c = new Color32(row[o], row[o], row[o], channels == 2 ? row[o + 1] : (byte)255);
                    }
                    else
                    {
                        c = new Color32(row[o], row[o + 1], row[o + 2], channels == 4 ? row[o + 3] : (byte)255);
                    }
                    tex.SetPixel(x, h - 1 - y, c);
                }
                (prev, row) = (row, prev);
            }
            tex.Apply();
            return tex;
        }
    }
}
