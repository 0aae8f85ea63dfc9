using System;
using System.Collections.Generic;
using DraroTia;
using DraroTia.Battle;
using Game.Config;
using Swift;
using Swift.Lib;
using Xunit;

/// <summary>
/// The battle engine: a whole fight and its report, the skills SkillFactory makes, and the rules
/// in BattleSkill and the SkillGp classes.
/// </summary>
public class BattleTests
{
    [Fact]
    public void TheHeroFightsAStagesNpcsToAWinnerAndTheReportHoldsEveryAction()
    {
        RandomUtil.Instance = new RandomUtil(7);
        var player = new PlayerData();
        player.HeroMgr.Apply(new Dbase("token", "h1") { ["id"] = 1111, ["lv"] = 3 });
        player.SkillMgr.Apply(new Dbase("token", "s1") { ["gid"] = 1001, ["lv"] = 1 });
        var npcs = ConfigMgr.Instance.GetStageInfo(257).Npcs.ConvertAll(i => i.ToString());

        Battle battle = BattleMgr.NewBattle(player, new List<string> { "h1" }, npcs, true, true);
        battle.RunBattle();
        Dbase report = battle.report.GetData();

        var fighters = report.QueryDbaseList("fighters");
        Assert.Equal(new[] { 0, 1, 1 }, fighters.ConvertAll(f => f.QueryInt("side")));
        Assert.Equal(new[] { "林青云", "山贼喽啰", "山贼头目" }, fighters.ConvertAll(f => f.QueryString("name")));
        Assert.Equal(new[] { 100101 }, fighters[0].QueryList<int>("skills"));
        Assert.Equal(new[] { 100102, 100201 }, fighters[2].QueryList<int>("skills"));
        // Played back, the actions bring every fighter to the hp the fight left it with.
        var hp = fighters.ConvertAll(f => f.QueryInt("hp"));
        foreach (var a in report.QueryDbaseList("actions"))
        {
            int actor = a.QueryInt("actor"), target = a.QueryInt("target");
            Assert.True(hp[actor] > 0 && hp[target] > 0);
            Assert.NotEqual(fighters[actor].QueryInt("side"), fighters[target].QueryInt("side"));
            Assert.Contains(a.QueryInt("skill"), fighters[actor].QueryList<int>("skills"));
            hp[target] = Math.Max(0, hp[target] - a.QueryInt("damage"));
            hp[actor] += a.QueryInt("heal");
        }
        var all = new List<BattleHeroData>(battle.left);
        all.AddRange(battle.right);
        Assert.Equal(all.ConvertAll(h => h.hp), hp);
        int winner = report.QueryInt("winner");
        Assert.DoesNotContain(all, h => h.side != winner && h.alive);
        Assert.Contains(all, h => h.side == winner && h.alive);
    }

    [Fact]
    public void SkillFactoryMakesTheSkillGpClassOrAPlainSkill()
    {
        Assert.IsType<SkillGp1001>(SkillFactory.Instance.CreateSkill(1001, 100101));
        Assert.IsType<BattleSkill>(SkillFactory.Instance.CreateSkill(0, 200101));
        Assert.IsType<SkillGp1043>(SkillFactory.Instance.Create<BattleSkill>(1043, 104301));
        Assert.Throws<Exception>(() => SkillFactory.Instance.Create<BattleSkill>(2001, 200101));
    }

    [Fact]
    public void ComboChanceFollowsTheCategoriesOfTheTwoSkillsTimesTheRate()
    {
        Assert.Equal(4000, BattleCalc.CalcSkillProb_Gid(1001, 1002, 1.0f));
        Assert.Equal(1600, BattleCalc.CalcSkillProb_Gid(1001, 1043, 0.8f));
        Assert.Equal(0, BattleCalc.CalcSkillProb_Gid(0, 1001, 1.0f));
    }

    private static BattleHeroData Fighter(int hp, int attack, int defence)
    {
        var h = new BattleHeroData { hp = hp, maxHp = 1000, attack = attack, defence = defence, str = 50, surgery_resistance = 2000, weapon_resistance = 1000, magic_resistance = 3000 };
        h.skills.Add(new BattleSkill(100101));
        return h;
    }

    private static SkillInfo Row(int effectType, int damageType, int ignoreDefense, int attackRatio, int addDamage, int strRatioType = 3)
    {
        return new SkillInfo { effect_type = effectType, damage_type = damageType, ignore_defense = ignoreDefense, attack_ratio = attackRatio, add_damage = addDamage, str_ratio = 1000, str_ratio_type = strRatioType, grade = 1 };
    }

    /// <summary>
    /// Attack 100 against defence 50: (base + add_damage) * 0.8 - defence * 0.7, less the
    /// resistance of the damage type (surgery 20%, weapon 10%, magic 30%).
    /// </summary>
    [Theory]
    [InlineData(1, 0, 1000, 3, 49)]  // (120 * 0.8 - 35) * 0.8
    [InlineData(2, 0, 1000, 3, 55)]  // * 0.9
    [InlineData(3, 0, 1000, 3, 43)]  // * 0.7
    [InlineData(1, 1, 1000, 3, 77)]  // defence ignored: 96 * 0.8
    [InlineData(4, 0, 1000, 3, 1)]   // an unknown damage type: 0, raised to the minimum of 1
    [InlineData(1, 0, 100, 3, 1)]    // below defence: the minimum of 1
    [InlineData(1, 0, 0, 3, 0)]      // no base at all: 0
    [InlineData(1, 0, 1000, 0, 81)]  // + own str 50: (170 * 0.8 - 35) * 0.8
    [InlineData(1, 0, 1000, 2, 30)]  // + own str less the target's (50 - 80): (90 * 0.8 - 35) * 0.8
    public void DamageFollowsTheTypeDefenceAndMinimum(int damageType, int ignoreDefense, int attackRatio, int strRatioType, int damage)
    {
        var me = Fighter(1000, 100, 0);
        var enemy = Fighter(1000, 0, 50);
        enemy.str = 80;
        var skill = new BattleSkill(100101) { info = Row(1, damageType, ignoreDefense, attackRatio, 20, strRatioType) };
        skill.Fire(me, enemy, new Battle(null, null));
        Assert.Equal(1000 - damage, enemy.hp);
    }

    [Theory]
    [InlineData(500, 20, 596)]   // (100 + 20) * 0.8
    [InlineData(500, -200, 500)] // never below 0
    [InlineData(990, 20, 1000)]  // not above max hp
    public void HealIsBasePlusAddDamageNeverBelowZero(int hp, int addDamage, int healed)
    {
        var me = Fighter(hp, 100, 50);
        var skill = new BattleSkill(200101) { info = Row(2, 0, 0, 1000, addDamage) };
        skill.Fire(me, Fighter(1000, 0, 0), new Battle(null, null));
        Assert.Equal(healed, me.hp);
    }

    [Fact]
    public void SkillGpClassesUseBuffsAndEnergy()
    {
        var battle = new Battle(null, null);
        // 寒冰掌 puts 寒毒 (1011) on the enemy first, so it hits double; 寒毒 stacks and slows.
        var me = Fighter(1000, 100, 0);
        var enemy = Fighter(1000, 0, 50);
        enemy.agi = 100;
        var skill = SkillFactory.Instance.CreateSkill(1033, 103301);
        skill.info = Row(1, 1, 1, 1000, 0);
        skill.info.enemy_buff = "1011";
        skill.Fire(me, enemy, battle);
        Assert.Equal(1000 - 128, enemy.hp); // 200 * 0.8 * 0.8
        skill.Fire(me, enemy, battle);
        Assert.Equal(2, battle.GetBuffList(enemy)[0].multiple);
        Assert.Equal(80, enemy.GetAttrib(battle, "agi"));
        Assert.Equal(100, enemy.GetAttrib(null, "agi"));

        // 损伤增幅 grade 5: +48% for each stack of any buff on the enemy (3 here).
        enemy.hp = 1000;
        battle.AddBuff(enemy, 1035);
        skill = SkillFactory.Instance.CreateSkill(1124, 103301);
        skill.info = Row(1, 1, 1, 1000, 0);
        skill.info.grade = 5;
        skill.Fire(me, enemy, battle);
        Assert.Equal(1000 - 156, enemy.hp); // 244 * 0.8 * 0.8

        // 火箭发射炮 grade 1 drains half the energy of an enemy whose first skill costs 300 or less.
        skill = SkillFactory.Instance.CreateSkill(1047, 103301);
        skill.info = Row(1, 1, 1, 1000, 0);
        enemy.energy = 80;
        skill.Fire(me, enemy, battle);
        Assert.Equal(new[] { 40, 40 }, new[] { me.energy, enemy.energy });
        enemy.skills[0] = new BattleSkill(103301); // costs 350
        skill.Fire(me, enemy, battle);
        Assert.Equal(new[] { 40, 40 }, new[] { me.energy, enemy.energy });

        // 化血掌 heals the caster by the damage it worked out.
        me.hp = 500;
        enemy.hp = 1000;
        skill = SkillFactory.Instance.CreateSkill(1043, 104301);
        skill.info = Row(1, 1, 1, 1000, 0);
        skill.Fire(me, enemy, battle);
        Assert.Equal(new[] { 564, 936 }, new[] { me.hp, enemy.hp });
    }
}
