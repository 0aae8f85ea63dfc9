using System;
using System.Collections.Generic;
using System.Globalization;

namespace Game.Config
{
    /// <summary>
    /// Rules over the tables of ConfigMgr. Lookups of an id that is not in a table give null, 0 or an
    /// empty string or list.
    /// </summary>
    public static class ConfigHelper
    {
        private static ConfigMgr Mgr { get { return ConfigMgr.Instance; } }

        /// <summary>
        /// "1#2#3" with '#' gives [1, 2, 3]; a null or empty string gives an empty list.
        /// </summary>
        public static List<int> SplitToIntList(string s, char sep)
        {
            var list = new List<int>();
            if (string.IsNullOrEmpty(s)) return list;
            foreach (var part in s.Split(new[] { sep }, StringSplitOptions.RemoveEmptyEntries))
            {
                list.Add(int.Parse(part.Trim(), CultureInfo.InvariantCulture));
            }
            return list;
        }

        public static List<float> SplitToFloatList(string s, char sep)
        {
            var list = new List<float>();
            if (string.IsNullOrEmpty(s)) return list;
            foreach (var part in s.Split(new[] { sep }, StringSplitOptions.RemoveEmptyEntries))
            {
                list.Add(float.Parse(part.Trim(), CultureInfo.InvariantCulture));
            }
            return list;
        }

        /// <summary>
        /// The RewardInfo rows that make up reward rewardId, in index order.
        /// </summary>
        public static List<RewardInfo> GetRewardList(int rewardId)
        {
            var list = new List<RewardInfo>();
            foreach (var info in Mgr.rewards.Values)
            {
                if (info.reward_id == rewardId) list.Add(info);
            }
            list.Sort((a, b) => a.index.CompareTo(b.index));
            return list;
        }

        /// <summary>
        /// How the unlock tips name a stage: its process_desc, e.g. "第二章 第一关".
        /// </summary>
        public static string GetLevelName(int stageId)
        {
            var info = Mgr.GetStageInfo(stageId);
            return info == null ? string.Empty : info.process_desc;
        }

        /// <summary>
        /// A skill's level is SkillInfo.grade within its group; this is the row of the lowest level,
        /// which the screens use for the group's name, rank and category.
        /// </summary>
        public static SkillInfo GetSkillGroupInfo(int gid)
        {
            SkillInfo first = null;
            foreach (var info in Mgr.skills.Values)
            {
                if (info.group == gid && (first == null || info.grade < first.grade)) first = info;
            }
            return first;
        }

        public static int GetSkillID(int gid, int level)
        {
            foreach (var info in Mgr.skills.Values)
            {
                if (info.group == gid && info.grade == level) return info.id;
            }
            return 0;
        }

        public static int GetHighestLvlInSkillGroup(int gid)
        {
            int max = 0;
            foreach (var info in Mgr.skills.Values)
            {
                if (info.group == gid && info.grade > max) max = info.grade;
            }
            return max;
        }

        /// <summary>
        /// The skill-tree node of a skill group, null when the group is not on the tree.
        /// </summary>
        public static SkillTreeInfo GetSkillTreeInfo(int skillGid)
        {
            foreach (var info in Mgr.GetSkillTreeInfos().Values)
            {
                if (info.skill_group == skillGid) return info;
            }
            return null;
        }

        /// <summary>
        /// The skill-tree floor of a skill group, 0 when it is not on the tree.
        /// </summary>
        public static int GetSkillFloor(int skillGid)
        {
            var info = GetSkillTreeInfo(skillGid);
            return info == null ? 0 : info.floor;
        }

        /// <summary>
        /// CourseInfo.reward lists the reward id per skill level ("601#602#603"); a level past the end
        /// takes the last one. Courses that are not skill courses are asked with level 1.
        /// </summary>
        public static int GetCourseReward(int courseId, int skillLevel)
        {
            var info = Mgr.GetCourseInfo(courseId);
            if (info == null) return 0;
            var ids = SplitToIntList(info.reward, '#');
            if (ids.Count == 0) return 0;
            return ids[Math.Min(Math.Max(skillLevel, 1), ids.Count) - 1];
        }

        /// <summary>
        /// The skill course (category CourseType.ProToSkill) that practises skill group skillGid.
        /// </summary>
        public static CourseInfo GetCourseByParam(int skillGid)
        {
            foreach (var info in Mgr.courses.Values)
            {
                if (info.category == (int)CourseType.ProToSkill && info.para == skillGid) return info;
            }
            return null;
        }

        /// <summary>
        /// The age-title row in force at age: the one with the highest start age not above it.
        /// </summary>
        public static AgeTitleInfo GetAgeInfo(int age)
        {
            AgeTitleInfo found = null;
            foreach (var info in Mgr.ageTitles.Values)
            {
                if (info.age <= age && (found == null || info.age > found.age)) found = info;
            }
            return found;
        }

        public static string GetTitleOfAge(int age)
        {
            var info = GetAgeInfo(age);
            return info == null ? string.Empty : info.title;
        }

        /// <summary>
        /// The enhance cap of an equipment is RankInfo.grade_limit of its rank.
        /// </summary>
        public static int GetEquipEnhanceLimit(int rank, int levelId)
        {
            var info = Mgr.GetRankInfo(rank);
            return info == null ? 0 : info.grade_limit;
        }

        /// <summary>
        /// Experience that enhance level `level` costs, from level - 1: 100 x level x the equipment's
        /// level_id; 0 outside 1..the cap.
        /// </summary>
        public static int GetEquipEnhanceExp(int rank, int levelId, int level)
        {
            if (level < 1 || level > GetEquipEnhanceLimit(rank, levelId)) return 0;
            return 100 * level * levelId;
        }

        /// <summary>
        /// Experience from level 0 up to `level` (capped at the limit), e.g. 600 for level 3 at level_id 1.
        /// </summary>
        public static int GetEquipEnhanceExp_Total(int rank, int levelId, int level)
        {
            int total = 0;
            for (int i = 1; i <= level; i++)
            {
                total += GetEquipEnhanceExp(rank, levelId, i);
            }
            return total;
        }

        /// <summary>
        /// Percent of the base values that each enhance level adds: RankInfo.star_value of the item's rank.
        /// </summary>
        public static float GetEquipEnhanceRatio(int itemId)
        {
            var item = Mgr.GetItemInfo(itemId);
            var rank = item == null ? null : Mgr.GetRankInfo(item.rank);
            return rank == null ? 0f : rank.star_value;
        }

        /// <summary>
        /// True for the last stage of its line (main line or tower): no stage follows it.
        /// </summary>
        public static bool IsLastStage(int stageId)
        {
            var info = Mgr.GetStageInfo(stageId);
            if (info == null) return false;
            return (info.type == 2 ? Mgr.GetTowerNextStage(stageId) : Mgr.GetMainNextStage(stageId)) == 0;
        }

        public static int GetConditionType(int condId)
        {
            ConditionInfo info;
            return Mgr.conditions.TryGetValue(condId, out info) ? info.type : 0;
        }

        /// <summary>
        /// The conditions of group condGroup, in id order.
        /// </summary>
        public static List<ConditionInfo> GetConditionsInGp(int condGroup)
        {
            var list = new List<ConditionInfo>();
            foreach (var info in Mgr.conditions.Values)
            {
                if (info.group == condGroup) list.Add(info);
            }
            list.Sort((a, b) => a.id.CompareTo(b.id));
            return list;
        }

        /// <summary>
        /// Share of the level's exp that exp makes, in 0..1 (0 for an unknown level).
        /// </summary>
        public static float GetNeiliExpProgress(int neiliId, int exp)
        {
            var info = Mgr.GetNeiliInfo(neiliId);
            if (info == null || info.exp <= 0) return 0f;
            return Math.Min(1f, Math.Max(0f, exp * 1f / info.exp));
        }

        /// <summary>
        /// sub_level_progress_name of the last row of the same level_id, the "3" of "1/3".
        /// </summary>
        public static string GetHighestProgressName(int neiliId)
        {
            var cur = Mgr.GetNeiliInfo(neiliId);
            if (cur == null) return string.Empty;
            var last = cur;
            for (var next = GetNextNeili(last.id); next != null && next.level_id == cur.level_id; next = GetNextNeili(next.id))
            {
                last = next;
            }
            return last.sub_level_progress_name;
        }

        /// <summary>
        /// Neili ids are consecutive, so the next row is id + 1; null at the top.
        /// </summary>
        public static NeiliInfo GetNextNeili(int neiliId)
        {
            return Mgr.GetNeiliInfo(neiliId + 1);
        }

        public static string GetHeroName(int id, bool isNpc)
        {
            if (isNpc)
            {
                var npc = Mgr.GetNpcInfo(id);
                return npc == null ? string.Empty : npc.name;
            }
            var hero = Mgr.GetHeroInfo(id);
            return hero == null ? string.Empty : hero.name;
        }
    }
}
