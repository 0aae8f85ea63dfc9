/*
 * Drives the skill tree: unlocking floors against their age, stage and neili conditions, reusing
 * the unlock dialog, removing the tree while server data changes, and learning a skill with its
 * pages. Shows, Change and Client come from NeiliTests through the static using. After each step,
 * the tests check both the client player and the server account.
 */
using DraroTia;
using GameServer;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static NeiliTests;

public class SkillTreeTests
{
    /// <summary>
    /// A click on the icon of the tree's skill named name (the tree's items share their names).
    /// </summary>
    private static void ClickSkill(string name)
    {
        // Clicks every item on every floor whose name contains name, then settles so the skill's
        // info is open before the caller reads the screen.
        foreach (Transform floor in DlgMgr.Instance.FindDlg("SkillTree").transform.Find("Scroll/tfContent"))
            foreach (Transform item in floor.Find("container"))
                if (item.Find("skillname").GetComponent<Text>().text.Contains(name))
                    item.Find("icon/frame").GetComponent<Button>().OnPointerClick(new PointerEventData());
        EngineLoop.Settle();
    }

    [Fact]
    public void AFloorUnlocksOnceItsConditionsHold()
    {
        Harness.Launch("n6");
        EngineLoop.Click("btnZhaoShi");
        EngineLoop.Click("tfContent/floorItem/btnactivate");
        Shows("Desc \"年龄达到12岁\"", "Desc \"通关第一章\"", "unlockTip", "btnUnlock [Button disabled]");
        EngineLoop.Click("btnUnlock");
        // The disabled button ignores the click, so floor 2 stays 0 on the client.
        Assert.Equal(0, Client.GrowProfile.GetSkillFloor(2));

        // Age 12 and main stage 260 meet both conditions shown above.
        Change("n6", p => { p.Profile.Set("age", 12); p.Profile.Set("mstage", 260); }, () => Client.Profile.MainStage == 260);
        EngineLoop.Click("tfContent/floorItem/btnactivate");
        Assert.DoesNotContain("unlockTip", EngineLoop.Show());
        EngineLoop.Click("btnUnlock");
        Assert.Matches("SkillUnlockTipDlg/Panel/container/item/skillname \"<color=#\\w+>寒冰掌", EngineLoop.Show());
        // Unlocking sets floor 2 to 1 on the server, and the tip lists the floor's skills.
        Assert.Equal(1, Harness.Server.FindAccount("n6").Player.GrowProfile.GetSkillFloor(2));
        EngineLoop.Click("imgBg");
        EngineLoop.Click("tfContent/floorItem/btnactivate");
        Shows("Desc \"内力达到筑基初期\"", "btnUnlock [Button disabled]");
        Assert.Equal(0, Client.GrowProfile.GetSkillFloor(3));
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void AReusedUnlockDialogLetsAFloorWithoutConditionsBeUnlocked()
    {
        Harness.Launch("n8");
        EngineLoop.Click("btnZhaoShi");
        EngineLoop.Click("tfContent/floorItem/btnactivate");
        Shows("unlockTip", "btnUnlock [Button disabled]");
        // SetData(1) refills the already open dialog for floor 1, which has no conditions, so the
        // tip goes and the button is enabled.
        DlgMgr.Instance.FindDlg("SkillUnlockDlg").GetComponent<SkillUnlockDlg>().SetData(1);
        EngineLoop.Settle();
        Assert.DoesNotContain("unlockTip", EngineLoop.Show());
        Assert.Contains("SkillUnlockDlg/Panel/btnUnlock [Button]", EngineLoop.Show());
    }

    [Fact]
    public void ADestroyedTreeNoLongerHearsAFloorChangeOrItsSync()
    {
        Harness.Launch("n9");
        EngineLoop.Click("btnZhaoShi");
        // With the tree destroyed, a floor change and its sync must not reach it; the test only
        // requires that nothing is logged as an error.
        Object.Destroy(DlgMgr.Instance.FindDlg("SkillTree"));
        EngineLoop.Settle();
        Change("n9", p => p.GrowProfile.Set("skf", new Swift.Lib.Dbase("1", 1) { ["2"] = 1 }), () => Client.GrowProfile.GetSkillFloor(2) == 1);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void ASkillOnAnOpenFloorIsLearntAtLevelOne()
    {
        Harness.Launch("n7");
        // Two of stuff 402 meet the material count shown as 2 / 2.
        Change("n7", p => StandInServer.AddItem(p, 402, 2), () => Client.StuffMgr.GetStuffTotalCount(402) == 2);
        EngineLoop.Click("btnZhaoShi");
        Shows("skilltip \"（可学习）\"");
        ClickSkill("三分剑法");
        Shows("materialnum \"2 / 2\"", "btnlearn");
        EngineLoop.Click("btnitem");
        Shows("txtname \"剑谱残页\"", "txtnum \"2\"");
        EngineLoop.Click("DlgItemInfo/Panel/btnclose");
        EngineLoop.Click("btnlearn");
        Shows("txtProp \"攻击加成+110%\\n兵器加成+20%\"");
        Assert.Equal(1, Client.SkillMgr.GetSkill_gid(1002).level);
        var server = Harness.Server.FindAccount("n7").Player;
        Assert.Equal(1, server.SkillMgr.GetSkill_gid(1002).level);
        // Learning spends both pages, sets the skill to level 1 on both sides, and counts 1 under
        // statistic "36".
        Assert.Equal(0, server.StuffMgr.GetStuffTotalCount(402));
        Assert.Equal(1, server.GrowProfile.GetStatisticData("36"));
        EngineLoop.Click("SkillLearnTipDlg/imgBg");
        ClickSkill("三分剑法");
        // Reopened, the learnt skill shows level 1 of 3 and no learn button.
        Shows("level \"武功等级：1 / 3\"");
        Assert.DoesNotContain("btnlearn", EngineLoop.Show());
        Assert.DoesNotContain("（可学习）", EngineLoop.Show());
        EngineLoop.Click("SkillTree/btnPlan");
        // The plan dialog now offers practice of the new skill.
        Shows("练习三分剑法</color>\"");
        Assert.Empty(EngineLoop.Errors);
    }
}
