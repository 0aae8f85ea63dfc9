namespace Game.Config
{
    /// <summary>
    /// One practice course. category is a CourseCataDefine value; skill courses (CourseType.ProToSkill)
    /// practise skill group para. The course is offered for ages age_appear up to, not including,
    /// age_disappear. reward is a '#'-separated list of reward ids, one per skill level.
    /// </summary>
    public class CourseInfo
    {
        public CourseInfo() { }
        public int id { get; set; }
        public string name { get; set; }
        public int category { get; set; }
        public int para { get; set; }
        public int group { get; set; }
        public int sort { get; set; }
        public int add_fatigue { get; set; }
        public int age_appear { get; set; }
        public int age_disappear { get; set; }
        public string reward { get; set; }
    }

    public enum CourseType
    {
        ProToSkill = 7,
    }

    /// <summary>
    /// Course categories 1 to 6 raise the six attributes; 7 practises a skill.
    /// </summary>
    public static class CourseCataDefine
    {
        /// <summary>
        /// Unknown values return an empty string.
        /// </summary>
        public static string GetName(int category)
        {
            switch (category)
            {
                case 1:
                    return "气血";
                case 2:
                    return "攻击";
                case 3:
                    return "防御";
                case 4:
                    return "兵器";
                case 5:
                    return "外功";
                case 6:
                    return "内功";
                case 7:
                    return "武功";
                default:
                    return string.Empty;
            }
        }
    }
}
