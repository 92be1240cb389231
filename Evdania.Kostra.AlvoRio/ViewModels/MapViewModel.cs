/*
 * Holds the bindable state of a DotSpatial map view and passes requests and selections between the
 * map and the rest of the UI. Requests enter through AddAction, which queues a MapControlAction
 * only once IsMapReady is true. The consumer takes them out again with GetRemoveAction. Layer
 * toggles, the visible extent and the fetching flag are properties whose setters raise
 * PropertyChanged. ViewExtentsChanged and the BaseMapPlugin handlers write map events back into
 * those properties. Selections made with the mouse or a drawn window go out through
 * RasterfeldSelectedWithMouse and RasterfelderSelectedWithWindow.
 */
using DotSpatial.Data;
using Evdania.Gis.WebMaps;
using Evdania.Kostra.AlvoRio;
using Evdania.Libs.KOSTRA2020.Core;
using AlvoRio.Data;
using NetTopologySuite.Geometries;
using NetTopologySuite.Index.Quadtree;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Evdania.Kostra.AlvoRio.Map;
using DotSpatial.Controls;
using DotSpatial.Projections;
using Evdania.Kostra.AlvoRio.Properties;
using Envelope = NetTopologySuite.Geometries.Envelope;

namespace Evdania.Kostra.AlvoRio.ViewModels
{
    public class MapViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing list of locations, created in the constructor and refilled only by FinishAdd; it
        /// is never reassigned, so collection observers keep the same instance.
        /// </summary>
        private ObservableCollection<OrtLocation> m_Orte;

        /// <summary>
        /// Set without change notification, as is MouseCoordinate below, so a binding does not pick
        /// up a new value on its own.
        /// </summary>
        public KostraRaster KostraRaster { get; set; }

        public Coordinate MouseCoordinate { get; set; }

        /// <summary>
        /// Raised through RaiseRasterfeldSelectedWithMouse with this view model as sender; the bool
        /// tells handlers whether the pick adds to the existing selection instead of replacing it.
        /// </summary>
        public event EventHandler<bool> RasterfeldSelectedWithMouse;

        /// <summary>
        /// RaiseRasterfeldSelectedWithMouse method
        /// </summary>
        public void RaiseRasterfeldSelectedWithMouse(bool additiveSelection)
        {
            // The null-conditional call makes raising without subscribers a no-op.
            RasterfeldSelectedWithMouse?.Invoke(this, additiveSelection);
        }

        /// <summary>
        /// A public delegate field rather than an event, so assigning it replaces every earlier
        /// handler and outside code can invoke it directly; the envelope bounds the drawn selection
        /// window.
        /// </summary>
        public Action<Envelope, bool> RasterfelderSelectedWithWindow;

        public void RaiseRasterfelderSelectedWithWindow(Envelope env, bool additiveSelection)
        {
            RasterfelderSelectedWithWindow?.Invoke(env, additiveSelection);
        }

        public MapViewModel()
        {
            // Both collections exist from construction, so AddAction and FinishAdd can use them
            // before any other setup.
            ActionsProperty = new ObservableCollection<MapControlAction>();
            m_Orte = new ObservableCollection<OrtLocation>();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The name must match the property name exactly for WPF bindings to refresh, so renaming a
        /// property means updating its string literal too.
        /// </summary>
        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        #region Actions

        public enum MapControlActionType
        {
            ZoomIn,
            ZoomOut,
            ZoomFit,
            ZoomFitBULA,
            ToggleKartenthema,
            ToggleKOSTRARaster,
            ToggleKOSTRAFarbkarten,
            ToggleLaengenbreitenGrad,
            ToggleShowOrte,
            ToggleShowOrtslagen,
            ChangeShowOrte,
            NewLocation,
            Fokus,
            Pan,
            ToggleOnlinemode,
            DisableOnlinemode,
            WindowSelect
        }

        /// <summary>
        /// Immutable pairing of a request kind with a payload that may be null; ActionData is an
        /// untyped object, so the consumer has to cast it according to MapControlActionType.
        /// </summary>
        public class MapControlAction
        {
            public MapControlActionType MapControlActionType { get; }

            public object ActionData { get; }

            public MapControlAction(MapControlActionType actionType, object actionData)
            {
                MapControlActionType = actionType;
                ActionData = actionData;
            }
        }

        public class MapControlActionFarbkartenThema
        {
            public Boolean Active { get; set; }

            public Dauer Dauer { get; set; }

            public Wiederkehrzeit Wiederkehrzeit { get; set; }
        }

        /// <summary>
        /// Works as a one-slot request queue: AddAction appends and raises a change,
        /// GetRemoveAction empties it. The setter is public, so replacing the collection also
        /// replaces what AddAction writes to.
        /// </summary>
        public ObservableCollection<MapControlAction> ActionsProperty { get; set; }

        public void AddAction(MapControlAction action)
        {
            // Requests made before the map is marked ready are dropped, not deferred; IsMapReady
            // starts false.
            if (IsMapReady)
            {
                ActionsProperty.Add(action);

                // Raised in addition to the collection's own CollectionChanged, so a listener
                // bound to the property hears about every added request.
                this.NotifyPropertyChanged("ActionsProperty");
            }
        }

        /// <summary>
        /// Returns the oldest queued action and discards any others by clearing the collection. For
        /// example, with ZoomIn then Pan queued, ZoomIn is returned and Pan is lost. With an empty
        /// collection the indexer throws ArgumentOutOfRangeException, so it should be called only
        /// after an add.
        /// </summary>
        public MapControlAction GetRemoveAction()
        {
            MapControlAction action = ActionsProperty[0];
            ActionsProperty.Clear();
            return action;
        }

        #endregion Actions

        /// <summary>
        /// Replaces the location list with the given items in their order; null just empties it.
        /// Either branch raises PropertyChanged with the name Orte, even when the contents are
        /// unchanged.
        /// </summary>
        public void FinishAdd(List<OrtLocation> orte)
        {
            if (orte != null)
            {
                m_Orte.Clear();
                foreach (OrtLocation ort in orte)
                {
                    m_Orte.Add(ort);
                }
 
                this.NotifyPropertyChanged("Orte");
            }
            else
            {
                m_Orte.Clear();
                this.NotifyPropertyChanged("Orte");
            }
        }

        #region Fetching

        private bool _isFetching;

        /// <summary>
        /// The setter notifies on every assignment, even when the value does not change.
        /// </summary>
        public bool IsFetching
        {
            get { return _isFetching; }
            set
            {
                _isFetching = value;
                NotifyPropertyChanged("IsFetching");
            }
        }

        // BaseMapPlugin_FetchFinished method
        public void BaseMapPlugin_FetchFinished(object sender, EventArgs e)
        {
            // The flag is a single bool, not a counter: if two fetches start and one finishes,
            // IsFetching is already false while the other still runs.
            IsFetching = false;
        }
        
        // BaseMapPlugin_FetchStarted method
        public void BaseMapPlugin_FetchStarted(object sender, EventArgs e)
        {
            IsFetching = true;
        }

#endregion

        #region Kartenthemen

        /// <summary>
        /// Every theme flag in this region follows one pattern: a backing field and a setter that
        /// always raises PropertyChanged with the property's name. Most start false; Landesgrenzen,
        /// StehendeGewaesser, Fliessgewaesser and Meere start true.
        /// </summary>
        private bool _kartenthemaGemeindegrenzenActive;
        public bool KartenthemaGemeindegrenzenActive
        {
            get => _kartenthemaGemeindegrenzenActive;
            set
            {
                _kartenthemaGemeindegrenzenActive = value;
                this.NotifyPropertyChanged("KartenthemaGemeindegrenzenActive");
            }
        }

        private bool _kartenthemaKOSTRARasterActive;

        public bool KartenthemaKOSTRARasterActive
        {
            get => _kartenthemaKOSTRARasterActive;
            set
            {
                _kartenthemaKOSTRARasterActive = value;
                this.NotifyPropertyChanged("KartenthemaKOSTRARasterActive");
            }
        }

        private bool _kartenthemaKOSTRAFarbkarteActive;

        public bool KartenthemaKOSTRAFarbkarteActive
        {
            get => _kartenthemaKOSTRAFarbkarteActive;
            set
            {
                _kartenthemaKOSTRAFarbkarteActive = value;
                this.NotifyPropertyChanged("KartenthemaKOSTRAFarbkarteActive");
            }
        }

        /// <summary>
        /// Nullable and null until set, so besides the EOnlinedienst members there is a state with
        /// no value at all.
        /// </summary>
        private EOnlinedienst? _kartenthemaOnlinedienst;

        public EOnlinedienst? KartenthemaOnlinedienst
        {
            get => _kartenthemaOnlinedienst;
            set
            {
                _kartenthemaOnlinedienst = value;
                this.NotifyPropertyChanged("KartenthemaOnlinedienst");
            }
        }

        private bool _kartenthemaKreisgrenzenActive;

        public bool KartenthemaKreisgrenzenActive
        {
            get => _kartenthemaKreisgrenzenActive;
            set
            {
                _kartenthemaKreisgrenzenActive = value;
                this.NotifyPropertyChanged("KartenthemaKreisgrenzenActive");
            }
        }

        private bool _kartenthemaPLZBezirkeActive;

        public bool KartenthemaPLZBezirkeActive
        {
            get => _kartenthemaPLZBezirkeActive;
            set
            {
                _kartenthemaPLZBezirkeActive = value;
                this.NotifyPropertyChanged("KartenthemaPLZBezirkeActive");
            }
        }
        private bool _kartenthemaSiedlungsflaechenActive;

        public bool KartenthemaSiedlungsflaechenActive
        {
            get => _kartenthemaSiedlungsflaechenActive;
            set
            {
                _kartenthemaSiedlungsflaechenActive = value;
                this.NotifyPropertyChanged("KartenthemaSiedlungsflaechenActive");
            }
        }
        private bool _kartenthemaLandesgrenzenActive = true;

        public bool KartenthemaLandesgrenzenActive
        {
            get => _kartenthemaLandesgrenzenActive;
            set
            {
                _kartenthemaLandesgrenzenActive = value;
                this.NotifyPropertyChanged("KartenthemaLandesgrenzenActive");
            }
        }

        private bool _kartenthemaStehGewaesserActive = true;

        
        /// <summary>
        /// The backing field is named _kartenthemaStehGewaesserActive, but the notification must
        /// carry this property's full name for bindings to refresh.
        /// </summary>
        public bool KartenthemaStehendeGewaesserActive
        {
            get => _kartenthemaStehGewaesserActive;
            set
            {
                _kartenthemaStehGewaesserActive = value;
                this.NotifyPropertyChanged("KartenthemaStehendeGewaesserActive");
            }
        }

        private bool _kartenthemaFliessgewaesserActive = true;

        public bool KartenthemaFliessgewaesserActive
        {
            get => _kartenthemaFliessgewaesserActive;
            set
            {
                _kartenthemaFliessgewaesserActive = value;
                this.NotifyPropertyChanged("KartenthemaFliessgewaesserActive");
            }
        }

        private bool _kartenthemaMeereActive = true;

        public bool KartenthemaMeereActive
        {
            get => _kartenthemaMeereActive;
            set
            {
                _kartenthemaMeereActive = value;
                this.NotifyPropertyChanged("KartenthemaMeereActive");
            }
        }


        private bool _kartenthemaBABActive;

        public bool KartenthemaBABActive
        {
            get => _kartenthemaBABActive;
            set
            {
                _kartenthemaBABActive = value;
                this.NotifyPropertyChanged("KartenthemaBABActive");
            }
        }

        private bool _kartenthemaOrteActive;

        public bool KartenthemaOrteActive
        {
            get => _kartenthemaOrteActive;
            set
            {
                _kartenthemaOrteActive = value;
                this.NotifyPropertyChanged("KartenthemaOrteActive");
            }
        }

        private bool _kartenthemaOrtslagenActive;

        public bool KartenthemaOrtslagenActive
        {
            get => _kartenthemaOrtslagenActive;
            set
            {
                _kartenthemaOrtslagenActive = value;
                this.NotifyPropertyChanged("KartenthemaOrtslagenActive");
            }
        }

        #endregion Kartenthemen

        #region Extent

        private DotSpatial.Data.Extent _extent;

        public DotSpatial.Data.Extent Extent
        {
            get => _extent;
            set
            {
                _extent = value;
                this.NotifyPropertyChanged("Extent");
            }
        }

        /// <summary>
        /// Plain auto-property without notification; AddAction checks it, so it has to be set to
        /// true before any action can be queued.
        /// </summary>
        public bool IsMapReady { get; set; }

        /// <summary>
        /// Handler for the map's view-extent change; assigning through the Extent setter raises
        /// PropertyChanged for Extent.
        /// </summary>
        public void ViewExtentsChanged(object sender, ExtentArgs e)
        {
            Extent = e.Extent;
        }

        #endregion Extent
    }
}
