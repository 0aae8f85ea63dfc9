using System.Collections.Generic;
using DraroTia;
using DraroTia.Battle;
using Game.Config;
using Swift;
using Swift.Lib;
using UnityEngine;

/// <summary>
/// The challenge screen's auto battle: fights the next main-line stage at once, without its view,
/// and plays it in BattleDlg as the stage view's battle button does.
/// </summary>
public class BattleAutoMgr
{
    public static BattleAutoMgr Instance = new BattleAutoMgr();

    public void Begin()
    {
        PlayerData player = PlayerMgr.Instance.Player;
        StageInfo stageInfo = ConfigMgr.Instance.GetStageInfo(ConfigMgr.Instance.GetMainNextStage(player.Profile.MainStage));
        if (stageInfo == null)
        {
            SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage("敬请期待后续章节");
            return;
        }
        List<string> npcs = stageInfo.Npcs.ConvertAll(id => id.ToString());
        Battle battle = BattleMgr.NewBattle(player, new List<string> { player.HeroMgr.GetHeroToken() }, npcs, true, true);
        battle.RunBattle();
        Dbase report = battle.report.GetData();
        report.Add("stageId", stageInfo.id);
        report.Add("stageType", stageInfo.type);
        DlgMgr.Instance.ShowDlg("BattleDlg", DlgGroup.Middle).GetComponent<BattleDlg>().SetData(report);
    }
}
