namespace Game.Config
{
    /// <summary>
    /// The title of an age stage, from age on up to the next row's age, with its portrait id.
    /// </summary>
    public class AgeTitleInfo
    {
        public AgeTitleInfo() { }
        public int id { get; set; }
        public int age { get; set; }
        public string title { get; set; }
        public int drawing { get; set; }
    }
}
