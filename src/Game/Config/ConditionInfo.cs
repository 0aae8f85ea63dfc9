namespace Game.Config
{
    /// <summary>
    /// One condition: rows that share group are met together (a skill-tree floor's condition group);
    /// expectations name single rows. type says what is compared with value: 1 age, 2 main stage
    /// cleared, 3 tower stage cleared, 4 neili id, 5 statistic param, 6 number of skills learned.
    /// </summary>
    public class ConditionInfo
    {
        public ConditionInfo() { }
        public int id { get; set; }
        public int group { get; set; }
        public int type { get; set; }
        public int param { get; set; }
        public int value { get; set; }
        public string desc { get; set; }
    }
}
