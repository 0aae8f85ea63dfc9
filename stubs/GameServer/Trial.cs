// Stand-in of the game server: the trial (武动乾坤). Three skills passed in their slots, checked by the
// same rule the screen shows (bnCommonHelper.CheckTrial), pass the next trial for its reward; five
// passes a day.
using System.Collections.Generic;
using DraroTia;
using DraroTia.Business;
using Game.Config;
using Swift.Lib;

namespace GameServer
{
    public partial class StandInServer
    {
        private const int TrialsADay = 5;

        [Request(3503)]
        private Dbase PassTrial(Account a, Dbase args)
        {
            PlayerData p = a.Player;
            if (p.GrowProfile.GetStatisticData("31") >= TrialsADay)
                throw new Refusal("每日过关不能超过5次，上午8点刷新！");
            TrialInfo info = ConfigMgr.Instance.GetTrialInfo(p.Profile.Trial + 1);
            if (info == null)
                throw new Refusal("已全部通关");
            int[] skills = (args.QueryList<int>("skills") ?? new List<int>()).ToArray();
            foreach (int gid in skills)
            {
                Skill skill = gid == 0 ? null : p.SkillMgr.GetSkill_gid(gid);
                if (gid != 0 && (skill == null || skill.priv))
                    throw new Refusal("没有这门武功");
            }
            int rankNum, prob2, prob3;
            List<int> categories;
            if (skills.Length != 3 || !bnCommonHelper.CheckTrial(info, skills, out rankNum, out prob2, out prob3, out categories))
                throw new Refusal("未满足过关条件");
            p.Profile.Set("trial", info.id);
            AddStatistic(p, "31", 1);
            return new Dbase("bonusLst", GrantReward(p, info.reward_id));
        }
    }
}
