/*
 * Shows background map images from a WMS service as the lowest layer of a DotSpatial map. The
 * plugin subscribes to view extent changes. Each change starts a background GetMap request through
 * GdalHelper.FetchWMS, and the result returns to the UI thread, where only the newest request's
 * image is shown. The proxy is static and shared by every plugin and every request. A map function
 * turns left clicks and dragged rectangles into selection callbacks, optionally additive with
 * Ctrl.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;
using DotSpatial.Controls;
using DotSpatial.Data;
using Evdania.Kostra.Common;
using NetTopologySuite.Geometries;
using Settings = Evdania.Kostra.AlvoRio.Properties.Settings;

namespace Evdania.Gis.WebMaps
{
    /// <summary>
    /// Die Hintergrundkarten des WMS-Dienstes (Ebenen des Dienstes TopPlusOpen)
    /// </summary>
    public enum EOnlinedienst
    {
        TopPlusOpen,
        TopPlusOpenGrau,
        OpenTopOpenMap_100m
    }

    public static class GdalConfig
    {
        /// <summary>
        /// Erlaubt TLS 1.2 für die HTTPS-Abrufe der Kartendienste.
        /// </summary>
        public static void ConfigureGdal()
        {
            // The OR keeps every protocol already enabled and adds TLS 1.2. The setting is
            // process-wide and applies to all later web requests.
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
        }
    }

    public static class GdalHelper
    {
        /// <summary>
        /// Der Name der WMS-Ebene eines Onlinedienstes
        /// </summary>
        public static string GetLayerName(EOnlinedienst dienst)
        {
            switch (dienst)
            {
                case EOnlinedienst.TopPlusOpenGrau:
                    return "web_grau";
                case EOnlinedienst.OpenTopOpenMap_100m:
                    return "web_scale";
                // Any value not listed above, including the first member, gets the base layer.
                default:
                    return "web";
            }
        }

        /// <summary>
        /// Holt den Kartenausschnitt (LAEA, EPSG:3035) in der gewünschten Pixelgröße mit einer WMS-GetMap-Anfrage
        /// vom Dienst der Einstellung WmsAdresse, über den Proxy der Einstellungen.
        /// </summary>
        public static Bitmap FetchWMS(EOnlinedienst dienst, Envelope envelope, Size size)
        {
            // Invariant culture keeps decimal points in BBOX. If the configured address already
            // contains '?', '&' is appended instead. The BBOX order is minX,minY,maxX,maxY in
            // EPSG:3035.
            var url = string.Format(CultureInfo.InvariantCulture,
                "{0}{1}SERVICE=WMS&VERSION=1.1.1&REQUEST=GetMap&LAYERS={2}&STYLES=&SRS=EPSG:3035&BBOX={3},{4},{5},{6}&WIDTH={7}&HEIGHT={8}&FORMAT=image/png",
                Settings.Default.WmsAdresse, Settings.Default.WmsAdresse.Contains("?") ? "&" : "?", GetLayerName(dienst),
                envelope.MinX, envelope.MinY, envelope.MaxX, envelope.MaxY, size.Width, size.Height);
            var request = (HttpWebRequest)WebRequest.Create(url);
            // The static proxy is read at request time, so SetProxy or ResetProxy affects only
            // requests started afterwards.
            request.Proxy = BaseMapPlugin.Proxy;
            request.UserAgent = "ALVORIO 2020";
            using (var response = request.GetResponse())
            using (var stream = response.GetResponseStream())
            {
                // The response is copied into memory because a Bitmap built from a stream needs
                // that stream for its whole lifetime. The response stream is closed when the using
                // block ends, and the MemoryStream stays with the bitmap.
                var memory = new MemoryStream();
                stream.CopyTo(memory);
                memory.Position = 0;
                return new Bitmap(memory);
            }
        }
    }

    /// <summary>
    /// Zeigt die Karte eines Onlinedienstes als unterste Ebene der Karte und holt sie nach jeder Änderung des
    /// Ausschnitts neu.
    /// </summary>
    public class BaseMapPlugin
    {
        private readonly Map _map;
        private readonly EOnlinedienst _dienst;
        private MapImageLayer _layer;
        /// <summary>
        /// Generation counter: each Fetch and each Deactivate increments it, and a finished request
        /// is displayed only if its captured number is still current.
        /// </summary>
        private int _abruf;

        public BaseMapPlugin(Map map, EOnlinedienst dienst)
        {
            _map = map;
            _dienst = dienst;
        }

        /// <summary>
        /// Der Proxy der Abrufe; null bedeutet direkte Verbindung.
        /// </summary>
        public static IWebProxy Proxy { get; private set; }

        /// <summary>
        /// Auflösung der Karte im Verhältnis zur Bildschirmauflösung
        /// </summary>
        public static double MapFetchQuality { get; set; } = 1;

        public event EventHandler FetchStarted;
        public event EventHandler FetchFinished;

        public static void ResetProxy() => Proxy = null;

        public static void SetProxy(string host, int port) => Proxy = new WebProxy(host, port);

        public void Activate(bool fetchNow)
        {
            _map.ViewExtentsChanged += Map_ViewExtentsChanged;
            if (fetchNow)
                Fetch();
        }

        public void Deactivate()
        {
            _map.ViewExtentsChanged -= Map_ViewExtentsChanged;
            // Bumping the counter makes any request still running drop its image, so no layer
            // reappears after deactivation.
            _abruf++;
            if (_layer != null)
                _map.Layers.Remove(_layer);
            _layer = null;
            _map.Invalidate();
        }

        private void Map_ViewExtentsChanged(object sender, ExtentArgs e) => Fetch();

        private void Fetch()
        {
            // The extent is copied because the map's view can change while the request runs. The
            // image is then placed exactly where it was requested.
            var extent = _map.ViewExtents.Copy();
            // Scaled by MapFetchQuality with a minimum of 1 pixel. Example: an 800x600 map at
            // quality 1.5 requests 1200x900, and quality 0 requests 1x1.
            var size = new Size(Math.Max(1, (int)(_map.Width * MapFetchQuality)), Math.Max(1, (int)(_map.Height * MapFetchQuality)));
            var abruf = ++_abruf;
            FetchStarted?.Invoke(this, EventArgs.Empty);
            // The continuation runs on the caller's synchronization context, so Fetch must be
            // called on the UI thread. Layers and events are then touched only there.
            // FetchFinished fires for every request, superseded or failed ones included, so
            // Started and Finished always pair up.
            Task.Run(() => GdalHelper.FetchWMS(_dienst, extent.ToEnvelope(), size)).ContinueWith(t =>
            {
                if (t.IsFaulted)
                    Logger.Log.Error("Abruf der Hintergrundkarte fehlgeschlagen: " + t.Exception.GetBaseException().Message);
                else if (abruf == _abruf)
                    ZeigeBild(t.Result, extent, size);
                FetchFinished?.Invoke(this, EventArgs.Empty);
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        private void ZeigeBild(Bitmap bild, Extent extent, Size size)
        {
            if (_layer != null)
                _map.Layers.Remove(_layer);
            // RasterBounds takes rows (height) before columns (width). The layer takes over the
            // map's projection.
            _layer = new MapImageLayer(new InRamImageData(bild) { Bounds = new RasterBounds(size.Height, size.Width, extent) }) { Projection = _map.Projection };
            // Index 0 puts the image under all other layers.
            _map.Layers.Insert(0, _layer);
            _map.Invalidate();
        }
    }

    /// <summary>
    /// Auswahl in der Karte: ein Klick wählt das Rasterfeld unter der Maus, mit gedrückter Strg-Taste kommt
    /// es hinzu; bei WindowSelect wählt ein aufgezogenes Rechteck alle Felder darin.
    /// </summary>
    public class EvdaniaSelectFunction : MapFunction
    {
        /// <summary>
        /// Null means no left-button press is in progress.
        /// </summary>
        private System.Drawing.Point? _start;
        private System.Drawing.Point _current;

        public EvdaniaSelectFunction(Map map) : base(map)
        {
        }

        public Action<bool> LeftMouseButtonAction { get; set; }

        public Action<Envelope, bool> MultiSelectAction { get; set; }

        public bool WindowSelect { get; set; }

        /// <summary>
        /// Reads the keyboard at mouse-up time, not at mouse-down.
        /// </summary>
        private static bool Additiv => (Control.ModifierKeys & Keys.Control) == Keys.Control;

        public override void OnMouseDown(GeoMouseArgs e)
        {
            if (e.Button == MouseButtons.Left)
                _start = _current = e.Location;
        }

        public override void OnMouseMove(GeoMouseArgs e)
        {
            if (_start == null || !WindowSelect)
                return;
            _current = e.Location;
            Map.Invalidate();
        }

        public override void OnMouseUp(GeoMouseArgs e)
        {
            if (_start == null || e.Button != MouseButtons.Left)
                return;
            var start = _start.Value;
            _start = null;
            // A move of more than 2 pixels on either axis counts as a rectangle. Example: 3 px
            // right is a rectangle, 2 px both ways is a click. Without WindowSelect every release
            // is a click.
            if (WindowSelect && (Math.Abs(start.X - e.X) > 2 || Math.Abs(start.Y - e.Y) > 2))
            {
                var von = Map.PixelToProj(start);
                var bis = e.GeographicLocation;
                Map.Invalidate();
                // The Envelope normalizes its two corners, so the drag direction does not matter.
                // The Invalidate above removes the dashed rectangle.
                MultiSelectAction?.Invoke(new Envelope(von, bis), Additiv);
            }
            else
                LeftMouseButtonAction?.Invoke(Additiv);
        }

        public override void OnDraw(Graphics graphics)
        {
            if (_start == null || !WindowSelect)
                return;
            var s = _start.Value;
            using (var pen = new Pen(Color.FromArgb(240, 49, 88, 146), 1) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dash })
                graphics.DrawRectangle(pen, Math.Min(s.X, _current.X), Math.Min(s.Y, _current.Y), Math.Abs(s.X - _current.X), Math.Abs(s.Y - _current.Y));
        }
    }
}
