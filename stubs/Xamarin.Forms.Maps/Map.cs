// Stand-in for Xamarin.Forms.Maps Map, Pin and map elements (no map renderer here): the map keeps
// its pins, elements and region. VisibleRegion is what was last moved to, starting from the region
// given to the constructor, or for Map() a 0.01 degree span at (0,0) like the app's XAML maps.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Xamarin.Forms.Maps
{
    public enum MapType
    {
        Street,
        Hybrid
    }

    public enum PinType
    {
        Place,
        SearchResult
    }

    public class Pin
    {
        public string Label { get; set; }
        public string Address { get; set; }
        public PinType Type { get; set; }
        public Position Position { get; set; }
    }

    public abstract class MapElement
    {
        public Color StrokeColor { get; set; }
        public float StrokeWidth { get; set; }
    }

    public class Circle : MapElement
    {
        public Position Center { get; set; }
        public Distance Radius { get; set; }
        public Color FillColor { get; set; }
    }

    public class Polyline : MapElement
    {
        public IList<Position> Geopath { get; } = new List<Position>();
    }

    public class Map : View
    {
        public Map() : this(new MapSpan(new Position(0, 0), 0.01, 0.01))
        {
        }

        public Map([Parameter("Region")] MapSpan region)
        {
            VisibleRegion = region;
        }

        public MapType MapType { get; set; }

        public IList<Pin> Pins { get; } = new ObservableCollection<Pin>();

        public IList<MapElement> MapElements { get; } = new ObservableCollection<MapElement>();

        public MapSpan VisibleRegion { get; private set; }

        public void MoveToRegion(MapSpan mapSpan)
        {
            VisibleRegion = mapSpan;
            OnPropertyChanged(nameof(VisibleRegion));
        }
    }
}
