/*
 * Links a route group to one route id, one row per index.
 */
namespace Game.Config
{
    public class ItemRouteInfo
    {
        public ItemRouteInfo() { }
        public int index { get; set; }
        public int route_group { get; set; }
        public int route_id { get; set; }
    }
}
