/*
 * Holds one route type row: a route id with destination, description and route_dlg text.
 */
namespace Game.Config
{
    public class RouteTypeInfo
    {
        public RouteTypeInfo() { }
        public int route_id { get; set; }
        public string destination { get; set; }
        public string desc { get; set; }
        public string route_dlg { get; set; }
    }

}
