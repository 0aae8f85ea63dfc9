using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace Game.Config
{
    /// <summary>
    /// Holds the tables. Each table is the JSON array Resources/Configs/&lt;RowClass&gt;, loaded when
    /// Instance is first used and keyed by the row's id (RankInfo by rank, SkillTreeFloorInfo by floor,
    /// RouteTypeInfo by route_id, RewardInfo by index). Getters give null for an id not in the table.
    /// </summary>
    public class ConfigMgr
    {
        public static readonly ConfigMgr Instance = new ConfigMgr();

        private readonly Dictionary<int, PhaseInfo> phases = Load<PhaseInfo>(r => r.id);
        private readonly Dictionary<int, StageInfo> stages = Load<StageInfo>(r => r.id);
        private readonly Dictionary<int, RankInfo> ranks = Load<RankInfo>(r => r.rank);
        private readonly Dictionary<int, NeiliInfo> neilis = Load<NeiliInfo>(r => r.id);
        private readonly Dictionary<int, ItemInfo> items = Load<ItemInfo>(r => r.id);
        private readonly Dictionary<int, TaskInfo> tasks = Load<TaskInfo>(r => r.id);
        private readonly Dictionary<int, TrialInfo> trials = Load<TrialInfo>(r => r.id);
        private readonly Dictionary<int, RedPointInfo> redPoints = Load<RedPointInfo>(r => r.id);
        private readonly Dictionary<int, LootTypeInfo> lootTypes = Load<LootTypeInfo>(r => r.id);
        private readonly Dictionary<int, ExpectInfo> expects = Load<ExpectInfo>(r => r.id);
        private readonly Dictionary<int, HeroInfo> heroes = Load<HeroInfo>(r => r.id);
        private readonly Dictionary<int, RouteTypeInfo> routeTypes = Load<RouteTypeInfo>(r => r.route_id);
        private readonly Dictionary<int, SkillTreeFloorInfo> skillTreeFloors = Load<SkillTreeFloorInfo>(r => r.floor);
        private readonly Dictionary<int, SkillTreeInfo> skillTrees = Load<SkillTreeInfo>(r => r.id);
        private readonly Dictionary<int, NpcInfo> npcs = Load<NpcInfo>(r => r.id);
        private readonly Dictionary<int, FightInfo> fights = Load<FightInfo>(r => r.id);
        private readonly Dictionary<int, EquipPropInfo> equipProps = Load<EquipPropInfo>(r => r.id);
        private readonly Dictionary<int, SignInfo> signs = Load<SignInfo>(r => r.id);
        private readonly Dictionary<int, ShopInfo> shops = Load<ShopInfo>(r => r.id);
        private readonly Dictionary<int, LotteryInfo> lotteries = Load<LotteryInfo>(r => r.id);
        private readonly Dictionary<int, LotteryRewardsInfo> lotteryRewards = Load<LotteryRewardsInfo>(r => r.id);
        private readonly Dictionary<int, LootInfo> loots = Load<LootInfo>(r => r.index);
        private readonly Dictionary<int, GuideInfo> guides = Load<GuideInfo>(r => r.id);
        private readonly Dictionary<int, ItemRouteInfo> itemRoutes = Load<ItemRouteInfo>(r => r.index);
        private readonly Dictionary<int, GongfaInfo> gongfas = Load<GongfaInfo>(r => r.id);
        private readonly Dictionary<int, GongfaEffectInfo> gongfaEffects = Load<GongfaEffectInfo>(r => r.id);
        private readonly Dictionary<int, GongfaKeyPInfo> gongfaKeyPs = Load<GongfaKeyPInfo>(r => r.id);
        private readonly Dictionary<int, SkillComboInfo> skillCombos = Load<SkillComboInfo>(r => r.used * 100 + r.now);
        // Tables that only ConfigHelper reads.
        internal readonly Dictionary<int, SkillInfo> skills = Load<SkillInfo>(r => r.id);
        internal readonly Dictionary<int, CourseInfo> courses = Load<CourseInfo>(r => r.id);
        internal readonly Dictionary<int, RewardInfo> rewards = Load<RewardInfo>(r => r.index);
        internal readonly Dictionary<int, AgeTitleInfo> ageTitles = Load<AgeTitleInfo>(r => r.id);
        internal readonly Dictionary<int, ConditionInfo> conditions = Load<ConditionInfo>(r => r.id);

        /// <summary>
        /// Reads one table and runs the row's Init() where the row class has one.
        /// </summary>
        private static Dictionary<int, T> Load<T>(Func<T, int> key)
        {
            var text = Resources.Load<TextAsset>("Configs/" + typeof(T).Name).text;
            var init = typeof(T).GetMethod("Init", Type.EmptyTypes);
            var table = new Dictionary<int, T>();
            foreach (var row in JsonMapper.ToObject<List<T>>(text))
            {
                init?.Invoke(row, null);
                table[key(row)] = row;
            }
            return table;
        }

        private static T Get<T>(Dictionary<int, T> table, int id) where T : class
        {
            T row;
            return table.TryGetValue(id, out row) ? row : null;
        }

        public PhaseInfo GetPhaseInfo(int id) { return Get(phases, id); }
        public StageInfo GetStageInfo(int id) { return Get(stages, id); }
        public RankInfo GetRankInfo(int rank) { return Get(ranks, rank); }
        public NeiliInfo GetNeiliInfo(int id) { return Get(neilis, id); }
        public SkillInfo GetSkillInfo(int id) { return Get(skills, id); }
        public ItemInfo GetItemInfo(int id) { return Get(items, id); }
        public TaskInfo GetTaskInfo(int id) { return Get(tasks, id); }
        public TrialInfo GetTrialInfo(int id) { return Get(trials, id); }
        public CourseInfo GetCourseInfo(int id) { return Get(courses, id); }
        public RedPointInfo GetRedPointInfo(int id) { return Get(redPoints, id); }
        public LootTypeInfo GetLootTypeInfo(int id) { return Get(lootTypes, id); }
        public ExpectInfo GetExpectInfo(int id) { return Get(expects, id); }
        public HeroInfo GetHeroInfo(int id) { return Get(heroes, id); }
        public RouteTypeInfo GetRouteTypeInfo(int id) { return Get(routeTypes, id); }
        public SkillTreeFloorInfo GetSkillTreeFloorInfo(int floor) { return Get(skillTreeFloors, floor); }
        public NpcInfo GetNpcInfo(int id) { return Get(npcs, id); }
        public FightInfo GetFightInfo(int id) { return Get(fights, id); }
        public EquipPropInfo GetEquipPropInfo(int id) { return Get(equipProps, id); }
        public SignInfo GetSignInfo(int id) { return Get(signs, id); }
        public ConditionInfo GetConditionInfo(int id) { return Get(conditions, id); }
        public ShopInfo GetShopInfo(int id) { return Get(shops, id); }
        public Dictionary<int, ShopInfo> GetShopInfos() { return shops; }
        public LotteryRewardsInfo GetLotteryRewardsInfo(int id) { return Get(lotteryRewards, id); }
        public Dictionary<int, LotteryInfo> GetLotteryInfos() { return lotteries; }
        public Dictionary<int, LootInfo> GetLootInfos() { return loots; }
        /// <summary>
        /// The combo row of a skill of category used followed by one of category now.
        /// </summary>
        public SkillComboInfo GetSkillComboInfo(int used, int now) { return Get(skillCombos, used * 100 + now); }

        public Dictionary<int, StageInfo> GetStageInfos() { return stages; }
        public Dictionary<int, HeroInfo> GetHeroInfos() { return heroes; }
        public Dictionary<int, SkillTreeFloorInfo> GetSkillTreeFloorInfos() { return skillTreeFloors; }
        public Dictionary<int, SkillTreeInfo> GetSkillTreeInfos() { return skillTrees; }
        public Dictionary<int, RedPointInfo> GetRedPointInfos() { return redPoints; }
        public Dictionary<int, CourseInfo> GetCourseInfos() { return courses; }
        public Dictionary<int, ExpectInfo> GetExpectInfos() { return expects; }
        public Dictionary<int, GongfaInfo> GetGongfaInfos() { return gongfas; }
        public Dictionary<int, GongfaEffectInfo> GetGongfaEffectInfos() { return gongfaEffects; }
        public Dictionary<int, GongfaKeyPInfo> GetGongfaKeyPInfos() { return gongfaKeyPs; }

        /// <summary>
        /// The steps of guide group, in id order.
        /// </summary>
        public List<GuideInfo> GetGuideInfos(int group)
        {
            var steps = new List<GuideInfo>();
            foreach (var info in guides.Values)
            {
                if (info.group == group)
                {
                    steps.Add(info);
                }
            }
            steps.Sort((a, b) => a.id.CompareTo(b.id));
            return steps;
        }

        /// <summary>
        /// The routes (ItemRouteInfo) of an item's route_group, in index order.
        /// </summary>
        public List<ItemRouteInfo> GetItemRouteInfos(int group)
        {
            var routes = new List<ItemRouteInfo>();
            foreach (var info in itemRoutes.Values)
            {
                if (info.route_group == group)
                {
                    routes.Add(info);
                }
            }
            routes.Sort((a, b) => a.index.CompareTo(b.index));
            return routes;
        }

        /// <summary>
        /// Stage type 1 is the main line and 2 the tower; the stages of one type are chained through
        /// pre_id, the first one having pre_id 0. The next stage of id is the one whose pre_id is id, so
        /// the next of 0 is the first stage and the next of the last stage is 0.
        /// </summary>
        private int NextStage(int type, int id)
        {
            foreach (var info in stages.Values)
            {
                if (info.type == type && info.pre_id == id)
                {
                    return info.id;
                }
            }
            return 0;
        }

        /// <summary>
        /// The stage before id, 0 for the first stage or an id that is not a stage of that type.
        /// </summary>
        private int PreStage(int type, int id)
        {
            var info = GetStageInfo(id);
            return info != null && info.type == type ? info.pre_id : 0;
        }

        public int GetMainNextStage(int id) { return NextStage(1, id); }
        public int GetMainPreStage(int id) { return PreStage(1, id); }
        public int GetTowerNextStage(int id) { return NextStage(2, id); }
        public int GetTowerPreStage(int id) { return PreStage(2, id); }

        /// <summary>
        /// The neili level at which the shop of type shopType (ShopInfo.page) first offers goods that
        /// are not on sale at neiliId: the lowest ShopInfo.lower above neiliId; null when there is none.
        /// </summary>
        public NeiliInfo GetShopNextStage(int neiliId, int shopType)
        {
            int next = 0;
            foreach (var info in shops.Values)
            {
                if (info.page == shopType && info.lower > neiliId && (next == 0 || info.lower < next))
                {
                    next = info.lower;
                }
            }
            return GetNeiliInfo(next);
        }
    }
}
