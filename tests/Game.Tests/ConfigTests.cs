/*
 * Checks the shipped configuration tables through the ConfigMgr singleton and the ConfigHelper
 * rules built on them, so every expected number here is tied to the current data rows. Changing a
 * row can break these tests. Each test reads the same loaded instance, and none of them change it.
 * The tests cover lookups by id, which give null for unknown ids, and the main and tower stage
 * chains. They also cover age titles, neili progress, equipment enhancement, rewards, conditions
 * and courses, list splitting, and skill lookups.
 */
using System.Linq;
using Game.Config;
using Xunit;

/// <summary>
/// The tables as shipped in Resources/Configs and the rules the screens read from them.
/// </summary>
public class ConfigTests
{
    /// <summary>
    /// Every lookup goes through the shared ConfigMgr.Instance, so all tests see the same tables.
    /// </summary>
    private static ConfigMgr Mgr { get { return ConfigMgr.Instance; } }

    [Fact]
    public void EveryTableLoadsAndAMissingIdGivesNull()
    {
        // Holds one known id from each table, typed as object so that a single Assert.All checks
        // every getter found its row.
        object[] present =
        {
            Mgr.GetPhaseInfo(1), Mgr.GetStageInfo(261), Mgr.GetStageInfo(10020), Mgr.GetRankInfo(5), Mgr.GetNeiliInfo(1),
            Mgr.GetSkillInfo(100101), Mgr.GetItemInfo(1001), Mgr.GetTaskInfo(0), Mgr.GetTrialInfo(1), Mgr.GetCourseInfo(1),
            Mgr.GetRedPointInfo(3071), Mgr.GetLootTypeInfo(8), Mgr.GetExpectInfo(1), Mgr.GetHeroInfo(1111),
            Mgr.GetRouteTypeInfo(1), Mgr.GetSkillTreeFloorInfo(1), Mgr.GetNpcInfo(2001), Mgr.GetFightInfo(2001),
            Mgr.GetEquipPropInfo(1), Mgr.GetSignInfo(7),
        };
        Assert.All(present, Assert.NotNull);
        // Id 99 has no row in any of these tables, and each getter answers it with null rather
        // than throwing.
        object[] absent =
        {
            Mgr.GetPhaseInfo(99), Mgr.GetStageInfo(99), Mgr.GetRankInfo(99), Mgr.GetNeiliInfo(99), Mgr.GetSkillInfo(99),
            Mgr.GetItemInfo(99), Mgr.GetTaskInfo(99), Mgr.GetTrialInfo(99), Mgr.GetCourseInfo(99), Mgr.GetRedPointInfo(99),
            Mgr.GetLootTypeInfo(99), Mgr.GetExpectInfo(99), Mgr.GetHeroInfo(99), Mgr.GetRouteTypeInfo(99),
            Mgr.GetSkillTreeFloorInfo(99), Mgr.GetNpcInfo(99), Mgr.GetFightInfo(99), Mgr.GetEquipPropInfo(99), Mgr.GetSignInfo(99),
        };
        Assert.All(absent, Assert.Null);
        Assert.NotEmpty(Mgr.GetStageInfos());
        // The skill tree floor table holds exactly three rows.
        Assert.Equal(3, Mgr.GetSkillTreeFloorInfos().Count);
        Assert.NotEmpty(Mgr.GetSkillTreeInfos());
        // Rows with an Init() come filled in.
        Assert.Equal(new[] { 1211 }, Mgr.GetStageInfo(261).Npcs);
        Assert.Equal(6, Mgr.GetPhaseInfo(4).convertrates.Count);
        // Categories is an int list filled from the row; trial 2 lists categories 1 and 2 in that
        // order.
        Assert.Equal(new[] { 1, 2 }, Mgr.GetTrialInfo(2).Categories);
    }

    /// <summary>
    /// A type of 1 uses the main line getters, and any other value uses the tower ones. Stage 0
    /// stands for having cleared nothing, and a next of 0 means there is no following stage.
    /// </summary>
    [Theory]
    [InlineData(1, 0, 256)]       // main line from 0: its first stage
    [InlineData(1, 260, 261)]     // end of chapter one to chapter two
    [InlineData(1, 265, 0)]       // last main stage
    [InlineData(2, 0, 10017)]
    [InlineData(2, 10019, 10020)]
    [InlineData(2, 10021, 0)]
    public void StageNavigation(int type, int stage, int next)
    {
        // Trace of (1, 260, 261): GetMainNextStage(260) gives 261, crossing from chapter one into
        // chapter two.
        Assert.Equal(next, type == 1 ? Mgr.GetMainNextStage(stage) : Mgr.GetTowerNextStage(stage));
        // A next of 0 has no stage to look back from, so the reverse lookup is checked only when a
        // next stage exists.
        if (next != 0)
        {
            Assert.Equal(stage, type == 1 ? Mgr.GetMainPreStage(next) : Mgr.GetTowerPreStage(next));
        }
        // IsLastStage is true only for a real stage with no successor. So (1, 265, 0) expects
        // true, and (1, 0, 256) expects false because 0 is no stage.
        Assert.Equal(stage != 0 && next == 0, ConfigHelper.IsLastStage(stage));
    }

    [Fact]
    public void PreStageOfTheFirstOrOfAnotherLineIsZero()
    {
        // Stage 256 opens the main line, so it has no predecessor. Stage 10018 belongs to the
        // tower, so the main line lookup gives 0 instead of crossing lines.
        Assert.Equal(0, Mgr.GetMainPreStage(256));
        Assert.Equal(0, Mgr.GetMainPreStage(10018));
        // Stage 262 is a main stage, so the tower chain does not know it.
        Assert.Equal(0, Mgr.GetTowerPreStage(262));
        Assert.Equal("第二章 第一关", ConfigHelper.GetLevelName(261));
    }

    /// <summary>
    /// Ages 9 and 10 get different titles, so a boundary lies between them. Age 200 checks that a
    /// large age still finds a row.
    /// </summary>
    [Theory]
    [InlineData(0, "婴儿")]
    [InlineData(9, "黄口")]
    [InlineData(10, "总角")]
    [InlineData(200, "宗祖")]
    public void TitleOfAge(int age, string title)
    {
        Assert.Equal(title, ConfigHelper.GetTitleOfAge(age));
        // GetTitleOfAge must agree with the title field of the row returned by GetAgeInfo.
        Assert.Equal(title, ConfigHelper.GetAgeInfo(age).title);
    }

    [Fact]
    public void NeiliProgressAndLevels()
    {
        Assert.Equal(0.5f, ConfigHelper.GetNeiliExpProgress(2, 150));   // 150 of 300
        // Progress stops at 1: an exp of 900 is three times the 300 needed, and it still gives 1.
        Assert.Equal(1f, ConfigHelper.GetNeiliExpProgress(2, 900));
        // An unknown neili id gives a progress of 0 instead of failing.
        Assert.Equal(0f, ConfigHelper.GetNeiliExpProgress(99, 10));
        Assert.Equal("3", ConfigHelper.GetHighestProgressName(2));      // 练气 初期 of 3
        Assert.Equal(3, ConfigHelper.GetNextNeili(4).level_id);         // 练气后期 -> 筑基
        // Neili 8 has no row after it, so the next lookup gives null.
        Assert.Null(ConfigHelper.GetNextNeili(8));
        Assert.Equal(3, Mgr.GetShopNextStage(2, 1).id);                // money shop offers 洗髓丹 from neili 3
        Assert.Equal("筑基", Mgr.GetShopNextStage(4, 1).level_name);   // and more from neili 5
        // Shop 1 has no stage beyond neili 8.
        Assert.Null(Mgr.GetShopNextStage(8, 1));
    }

    [Fact]
    public void EquipmentEnhanceRules()
    {
        var sword = Mgr.GetItemInfo(1002);                              // 上品 weapon, level_id 2
        // A rank and level_id pair fixes the enhance limit, which is 8 for this weapon.
        Assert.Equal(8, ConfigHelper.GetEquipEnhanceLimit(sword.rank, sword.level_id));
        Assert.Equal(600, ConfigHelper.GetEquipEnhanceExp(sword.rank, sword.level_id, 3));
        // Level 9 lies past the limit of 8, so the step cost is 0.
        Assert.Equal(0, ConfigHelper.GetEquipEnhanceExp(sword.rank, sword.level_id, 9));
        // The total through level 3 is 1200, against 600 for the single step to level 3.
        Assert.Equal(1200, ConfigHelper.GetEquipEnhanceExp_Total(sword.rank, sword.level_id, 3));
        // The enhance ratio is set per item: 8 for item 1002 and 5 for item 1001.
        Assert.Equal(8f, ConfigHelper.GetEquipEnhanceRatio(1002));
        Assert.Equal(5f, ConfigHelper.GetEquipEnhanceRatio(1001));
    }

    [Fact]
    public void RewardsConditionsAndCourses()
    {
        // The day-7 reward_id expands to three rewards in table order. The second reward points at
        // result id 8.
        var day7 = ConfigHelper.GetRewardList(Mgr.GetSignInfo(7).reward_id);
        Assert.Equal(new[] { 3, 22, 1 }, day7.Select(r => r.reward_type));
        Assert.Equal(8, day7[1].reward_result_id);
        // Reward id 0 gives an empty list, not null.
        Assert.Empty(ConfigHelper.GetRewardList(0));
        Assert.Equal(new[] { 1, 2 }, ConfigHelper.GetConditionsInGp(1).Select(c => c.id));
        // Expect row 1's conditionfinish resolves to condition type 5.
        Assert.Equal(5, ConfigHelper.GetConditionType(Mgr.GetExpectInfo(1).conditionfinish));
        // Course 21 is the course whose param is 1001. No course takes 2001, so that lookup gives
        // null.
        var course = ConfigHelper.GetCourseByParam(1001);
        Assert.Equal(21, course.id);
        Assert.Equal(6012, ConfigHelper.GetCourseReward(course.id, 2));
        Assert.Equal(6015, ConfigHelper.GetCourseReward(course.id, 9));
        Assert.Equal(501, ConfigHelper.GetCourseReward(1, 1));
        Assert.Null(ConfigHelper.GetCourseByParam(2001));
        // GetName returns only the word after the prefix, so the test joins the prefix itself
        // before comparing.
        Assert.Equal("增加气血", "增加" + CourseCataDefine.GetName(Mgr.GetCourseInfo(1).category));
    }

    [Fact]
    public void TheMarketRouteTheBreakthroughTipsAndTheSourcesOfNeededItems()
    {
        // The expected string uses the int value of JumpShopMoney, so the table row has to change
        // whenever JumpType is renumbered.
        Assert.Equal("0&2&" + (int)Game.JumpType.JumpShopMoney, Mgr.GetRouteTypeInfo(3).route_dlg);
        // The loop walks neili ids from 1 up to the first missing id, so a gap in the ids would
        // leave the later rows unchecked.
        for (int id = 1; Mgr.GetNeiliInfo(id) != null; id++)
        {
            NeiliInfo row = Mgr.GetNeiliInfo(id);
            // The description shows the gain over the row before. For example, if row 1 adds 100
            // and row 2 adds 250, row 2 must read 内力+150; row 1 shows its whole add_prop.
            Assert.Equal("内力+" + (row.add_prop - (id > 1 ? Mgr.GetNeiliInfo(id - 1).add_prop : 0)), row.add_prop_desc);
            // an item a breakthrough takes is sold while the player stands on the row before
            if (row.item_id > 0)
                Assert.Contains(Mgr.GetShopInfos().Values, s => s.goods == row.item_id && s.lower <= id - 1 && id - 1 <= s.upper);
        }
        Assert.Equal("调息符", Mgr.GetItemInfo(99999).name);
        // Item 99999 must also be sold by at least one shop row.
        Assert.Contains(Mgr.GetShopInfos().Values, s => s.goods == 99999);
    }

    [Fact]
    public void SplitLists()
    {
        Assert.Equal(new[] { 1, 2, 3 }, ConfigHelper.SplitToIntList("1&2&3", '&'));
        // A string without the separator yields its single number.
        Assert.Equal(new[] { 7 }, ConfigHelper.SplitToIntList("7", '#'));
        // Both empty and null input give an empty list rather than null or an exception.
        Assert.Empty(ConfigHelper.SplitToIntList("", ','));
        Assert.Empty(ConfigHelper.SplitToIntList(null, '#'));
        Assert.Equal(new[] { 0.5f, 1f }, ConfigHelper.SplitToFloatList("0.5&1", '&'));
    }

    [Fact]
    public void SkillGroupAndFloorLookups()
    {
        // The skill id is built from the group and level, so group 1001 at level 3 is 100103.
        // Level 6 is past the group's highest level of 5, so it gives 0.
        Assert.Equal(100103, ConfigHelper.GetSkillID(1001, 3));
        Assert.Equal(0, ConfigHelper.GetSkillID(1001, 6));
        Assert.Equal(5, ConfigHelper.GetHighestLvlInSkillGroup(1001));
        Assert.Equal(1, ConfigHelper.GetSkillGroupInfo(1033).grade);
        Assert.Null(ConfigHelper.GetSkillGroupInfo(99));
        Assert.Equal(2, ConfigHelper.GetSkillFloor(1038));
        // An unknown skill has floor 0 rather than null.
        Assert.Equal(0, ConfigHelper.GetSkillFloor(99));
        Assert.Equal(402, ConfigHelper.GetSkillTreeInfo(1002).item_id);
        Assert.Equal("沈飞霜", ConfigHelper.GetHeroName(1211, false));
        Assert.Equal("山贼头目", ConfigHelper.GetHeroName(2002, true));
    }
}
