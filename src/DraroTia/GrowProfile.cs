using System.Collections.Generic;
using Game.Config;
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
        public PlayerData Player;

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

        /// <summary>
        /// The quantity a condition compares (ConditionInfo.type): 1 age, 2 main stage, 3 tower
        /// stage, 4 neili level, 5 a statistic (param), 6 skills learnt.
        /// </summary>
        public int GetPropValue(int condType, int condId)
        {
            var profile = Player.Profile;
            switch (condType)
            {
                case 1: return profile.Age;
                case 2: return profile.MainStage;
                case 3: return profile.TowerStage;
                case 4: return profile.NeiliID;
                case 5: return GetStatisticData(ConfigMgr.Instance.GetConditionInfo(condId).param.ToString());
                case 6: return new List<Skill>(Player.SkillMgr.Values).Count;
                default: return 0;
            }
        }

        /// <summary>
        /// 1 when the condition holds, else 0.
        /// </summary>
        public int GetCondState(int condId)
        {
            var cond = ConfigMgr.Instance.GetConditionInfo(condId);
            return cond != null && GetPropValue(cond.type, condId) >= cond.value ? 1 : 0;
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
