using System.Collections.Generic;
using Swift.Lib;

namespace DraroTia
{
    /// <summary>
    /// The player's growth record: statistics ("stt", by statistic id), skill-tree floors ("skf", by
    /// floor), expectations ("exp", by expectation id: {s: state, t: start time}) and the answers of
    /// the opening questions ("choice": the next question, -1 when all are answered; "answers").
    /// </summary>
    public class GrowProfile : IDirtyObject
    {
        public Dbase StatisticData { get { return Data.QueryDbase("stt") ?? new Dbase(); } }

        public Dbase ExpectList { get { return Data.QueryDbase("exp") ?? new Dbase(); } }

        public int GetStatisticData(string key)
        {
            return StatisticData.QueryInt(key);
        }

        public int GetSkillFloor(int floor)
        {
            var floors = Data.QueryDbase("skf");
            return floors == null ? 0 : floors.QueryInt(floor.ToString());
        }

        public int GetChoicePro()
        {
            return Data.ContainsKey("choice") ? Data.QueryInt("choice") : -1;
        }

        public int GetChoiceAnswer(int index)
        {
            List<int> answers = Data.QueryList<int>("answers");
            return answers != null && index < answers.Count ? answers[index] : 0;
        }
    }
}
