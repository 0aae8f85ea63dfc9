using System;
using System.Collections.Generic;
using System.Text;
using DraroTia.Battle;
using Game.Config;
using Swift.Lib;

namespace DraroTia.Business
{
    /// <summary>
    /// The game's rules that both the screens and the server apply.
    /// </summary>
    public static class bnCommonHelper
    {
        /// <summary>
        /// Enhancing costs one coin of money per point of experience added.
        /// </summary>
        private const int MoneyPerEnhanceExp = 1;

        /// <summary>
        /// A refresh of the money market costs this much more for each one already made today.
        /// </summary>
        private const int ShopRefreshPriceStep = 100;

        public static int ForceScoreCalc_Equip(int id)
        {
            var item = ConfigMgr.Instance.GetItemInfo(id);
            var prop = item == null ? null : ConfigMgr.Instance.GetEquipPropInfo(item.relation);
            return prop == null ? 0 : prop.score;
        }

        /// <summary>
        /// The loot types of the idle income, in the order CalcAfkIncome gives them: 银两, 元宝, 名帖, 心法点.
        /// </summary>
        public static readonly int[] AfkIncomeTypes = { BonusType.Money, BonusType.Gem, BonusType.DisbandCoin, BonusType.GongfaPoint };

        /// <summary>
        /// The idle income since "afkTime": whole minutes (at most GlobalConst.AfkMaxTime) at the per-minute
        /// income of each line DlgBishi shows, from the last stage passed on it (the first one before any): the
        /// main line's money and gems, the tower's 名帖 once main stage 261 is passed, the trial's 心法点 once
        /// tower stage 10020 is. Returns the rates per minute; income holds the amounts, both in AfkIncomeTypes' order.
        /// </summary>
        public static float[] CalcAfkIncome(PlayerProfile pr, long now, out long mins, out int[] income)
        {
            mins = Math.Min((now - pr.AFKLastGetTime) / ProjectS.Lib.TimeUtil.SECOND_MILLISECONDS, GlobalConst.AfkMaxTime) / 60;
            StageInfo main = ConfigMgr.Instance.GetStageInfo(pr.MainStage == 0 ? ConfigMgr.Instance.GetMainNextStage(0) : pr.MainStage);
            StageInfo tower = pr.MainStage < GlobalConst.ForceShowUnlock ? null : ConfigMgr.Instance.GetStageInfo(pr.TowerStage == 0 ? ConfigMgr.Instance.GetTowerNextStage(0) : pr.TowerStage);
            TrialInfo trial = pr.TowerStage < 10020 ? null : ConfigMgr.Instance.GetTrialInfo(pr.Trial == 0 ? 1 : pr.Trial);
            float[] rates = { main.product_money, main.product_glod, tower == null ? 0 : tower.product_card, trial == null ? 0 : trial.product_gongfapoint };
            income = new int[rates.Length];
            for (int i = 0; i < rates.Length; i++)
                income[i] = (int)(mins * (decimal)rates[i]);
            return rates;
        }

        public static int CalcMoneyOnEnhance(int exp)
        {
            return exp * MoneyPerEnhanceExp;
        }

        public static int GetStuffCount(PlayerData p, int itemId)
        {
            return p.StuffMgr.GetStuffTotalCount(itemId);
        }

        /// <summary>
        /// The reward a course gives now: a skill course pays by the level of the skill it practises.
        /// </summary>
        public static int GetCourseReward(PlayerData p, CourseInfo course)
        {
            int level = 1;
            if (course.category == (int)CourseType.ProToSkill)
            {
                Skill skill = p.SkillMgr.GetSkill_gid(course.para);
                if (skill != null)
                    level = skill.level;
            }
            return ConfigHelper.GetCourseReward(course.id, level);
        }

        /// <summary>
        /// The enhance level a total experience reaches, capped at the equipment's limit, and the
        /// experience left over inside that level.
        /// </summary>
        public static int EquipLevelCalc(int rank, int levelId, int exp, out int leftover)
        {
            int limit = ConfigHelper.GetEquipEnhanceLimit(rank, levelId);
            int level = 0;
            while (level < limit && ConfigHelper.GetEquipEnhanceExp_Total(rank, levelId, level + 1) <= exp)
                level++;
            leftover = exp - ConfigHelper.GetEquipEnhanceExp_Total(rank, levelId, level);
            return level;
        }

        public static int CalcShopRefreshPrice(PlayerData p)
        {
            return ShopRefreshPriceStep * (p.GrowProfile.GetStatisticData("33") + 1);
        }

        /// <summary>
        /// Every condition of the group holds (a group with no conditions always does).
        /// </summary>
        public static bool IsCondGpActive(PlayerData p, int condGroup)
        {
            foreach (var cond in ConfigHelper.GetConditionsInGp(condGroup))
                if (p.GrowProfile.GetCondState(cond.id) != 1)
                    return false;
            return true;
        }

        /// <summary>
        /// A skill of the tree can be learnt when it is not learnt yet, its floor is open and the
        /// player holds the pages it takes.
        /// </summary>
        public static bool CanSkillLearned(PlayerData p, int gid)
        {
            SkillTreeInfo info = ConfigHelper.GetSkillTreeInfo(gid);
            return info != null && p.SkillMgr.GetSkill_gid(gid) == null
                && p.GrowProfile.GetSkillFloor(info.floor) == 1
                && GetStuffCount(p, info.item_id) >= info.item_num;
        }

        /// <summary>
        /// Whether three skill groups pass a trial: enough of them of the required rank, the chance
        /// of the second following the first (prob2) and of the third following the second (prob3)
        /// high enough, and the required number of skills of each required category. categories
        /// gets the category of each chosen skill.
        /// </summary>
        public static bool CheckTrial(TrialInfo info, int[] skillGids, out int rankNum, out int prob2, out int prob3, out List<int> categories)
        {
            rankNum = 0;
            categories = new List<int>();
            foreach (int gid in skillGids)
            {
                SkillInfo skill = ConfigHelper.GetSkillGroupInfo(gid);
                if (skill == null)
                    continue;
                if (skill.rank >= info.require_rank)
                    rankNum++;
                categories.Add(skill.category);
            }
            prob2 = BattleCalc.CalcSkillProb_Gid(skillGids[0], skillGids[1], 1.0f);
            prob3 = BattleCalc.CalcSkillProb_Gid(skillGids[1], skillGids[2], 0.8f);
            bool pass = rankNum >= info.require_rank_num && prob2 >= info.require_probability_2 && prob3 >= info.require_probability_3;
            List<int> counts = ConfigHelper.SplitToIntList(info.require_category_num, '#');
            for (int i = 0; i < info.Categories.Count; i++)
            {
                int need = i < counts.Count ? counts[i] : 1;
                if (categories.FindAll(c => c == info.Categories[i]).Count < need)
                    pass = false;
            }
            return pass;
        }

        public static string GetRewardStr(List<Dbase> bonusList)
        {
            var sb = new StringBuilder();
            foreach (var bonus in bonusList)
            {
                if (sb.Length > 0)
                    sb.Append("  ");
                sb.AppendFormat("{0}+{1}", GetBonusName(bonus.QueryInt("type"), bonus.QueryInt("para")), bonus.QueryInt("num"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// The name of one reward: an item or hero by its own name, anything else by its type.
        /// </summary>
        internal static string GetBonusName(int type, int para)
        {
            if (type == BonusType.Item)
            {
                var item = ConfigMgr.Instance.GetItemInfo(para);
                return item == null ? string.Empty : item.name;
            }
            if (type == BonusType.Hero)
                return ConfigHelper.GetHeroName(para, false);
            return BonusType.GetBonusName(type);
        }
    }

    public static class bnRewardHelper
    {
        public static string GetRewardDesc(int rewardId, string sep)
        {
            var parts = new List<string>();
            foreach (var r in ConfigHelper.GetRewardList(rewardId))
                parts.Add(string.Format("{0}+{1}", bnCommonHelper.GetBonusName(r.reward_type, r.reward_result_id), r.reward_count));
            return string.Join(sep, parts);
        }
    }
}
