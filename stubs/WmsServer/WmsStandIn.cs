// Stand-in for the WMS map server behind the online base maps (TopPlusOpen), which cannot be reached here:
// a local HTTP server on 127.0.0.1 that answers GetMap with a PNG of the requested WIDTH and HEIGHT showing a
// 10 km grid of the requested BBOX. Point the setting WmsAdresse at the address that Start returns.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Web;

namespace WmsServer
{
    public sealed class WmsStandIn : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        /// <summary>
        /// Starts the server on a free port of 127.0.0.1 and returns its WMS address.
        /// </summary>
        public string Start()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var address = $"http://127.0.0.1:{port}/wms/";
            _listener.Prefixes.Add(address);
            _listener.Start();
            Task.Run(Serve);
            return address;
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }
                Answer(context);
            }
        }

        private static void Answer(HttpListenerContext context)
        {
            var query = HttpUtility.ParseQueryString(context.Request.Url.Query);
            using (var response = context.Response)
            {
                if (!string.Equals(query["REQUEST"], "GetMap", StringComparison.OrdinalIgnoreCase))
                {
                    response.StatusCode = 400;
                    return;
                }
                var width = int.Parse(query["WIDTH"], CultureInfo.InvariantCulture);
                var height = int.Parse(query["HEIGHT"], CultureInfo.InvariantCulture);
                var box = Array.ConvertAll(query["BBOX"].Split(','), v => double.Parse(v, CultureInfo.InvariantCulture));
                using (var image = new Bitmap(width, height))
                using (var g = Graphics.FromImage(image))
                {
                    g.Clear(Color.FromArgb(242, 239, 233));
                    const double raster = 10000;
                    for (var x = Math.Ceiling(box[0] / raster) * raster; x <= box[2]; x += raster)
                    {
                        var px = (float)((x - box[0]) / (box[2] - box[0]) * width);
                        g.DrawLine(Pens.LightGray, px, 0, px, height);
                    }
                    for (var y = Math.Ceiling(box[1] / raster) * raster; y <= box[3]; y += raster)
                    {
                        var py = (float)((box[3] - y) / (box[3] - box[1]) * height);
                        g.DrawLine(Pens.LightGray, 0, py, width, py);
                    }
                    response.ContentType = "image/png";
                    image.Save(response.OutputStream, ImageFormat.Png);
                }
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
