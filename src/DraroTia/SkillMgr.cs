using Game.Config;
using Swift.Lib;

namespace DraroTia
{
    public class SkillMgr : Container<Skill>
    {
        public Skill GetSkill_gid(int gid)
        {
            foreach (var sk in Values)
                if (sk.gid == gid)
                    return sk;
            return null;
        }
    }

    /// <summary>
    /// A learnt skill: its group ("gid"), level and exp, whether it is in use, and "priv" for skills
    /// of the player's own that are not shown as new.
    /// </summary>
    public class Skill : Entity
    {
        public int gid { get { return Data.QueryInt("gid"); } }
        public int level { get { return Data.QueryInt("lv"); } }
        public int Exp { get { return Data.QueryInt("exp"); } }
        public bool priv { get { return Data.QueryBoolean("priv"); } }
        public bool Used { get { return Data.QueryBoolean("used"); } }

        /// <summary>
        /// Seen by the player; kept on this client only.
        /// </summary>
        public bool IsCheck { get; set; }

        /// <summary>
        /// The skill row i levels above the current one (0: the current level).
        /// </summary>
        public int GetSkillID(int i)
        {
            return ConfigHelper.GetSkillID(gid, level + i);
        }

        public SkillInfo Info { get { return ConfigMgr.Instance.GetSkillInfo(GetSkillID(0)); } }

        public bool isFullLevel { get { return level >= ConfigHelper.GetHighestLvlInSkillGroup(gid); } }
    }
}
