// Stand-in for UnityEngine's WWW: a real HTTP GET in the background, yieldable until done; texture is a blank image.
using System;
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
            // Each read makes a new 8x8 texture and ignores the downloaded bytes, unlike Unity,
            // which decodes them as an image.
            get { return new Texture2D(8, 8, TextureFormat.ARGB32, false); }
        }

        public void Dispose()
        {
            cancel.Cancel();
        }
    }
}
