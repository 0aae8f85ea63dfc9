/*
 * Holds one red point row; position, sub_id and disposable are kept as raw strings, while dev_x
 * and dev_y are ints beside position.
 */
namespace Game.Config
{
    public class RedPointInfo
    {
        public RedPointInfo() { }
        public int id { get; set; }
        public string name { get; set; }
        public string prefabs { get; set; }
        public string position { get; set; }
        public int dev_x { get; set; }
        public int dev_y { get; set; }
        public string sub_id { get; set; }
        public string disposable { get; set; }
        public string desc { get; set; }

    }
}
