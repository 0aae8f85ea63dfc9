/*
 * Shows the player's hero: nickname, a portrait picked by player age, eight stat rows, and
 * equipment and skill panels handed the same hero. SetData stores the hero token and calls
 * ShowInfo, which looks the hero up, rewrites the labels and passes the hero to the equipment and
 * skill panels. After a successful equip or unequip the equipment panel calls OnEquipChange. That
 * reruns ShowInfo so each stat's change against the number already on screen pops up as a colored
 * tip. A sync routine registered in Awake and removed in OnDestroy redraws the panel when an item
 * the hero wears changes. The remaining buttons open rule or detail dialogs, or prompt for a code
 * sent to the server.
 */
using Game;
using DraroTia;
using ProjectS.Game;
using Swift;
using Swift.Lib;
using Swift.Server;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 英雄
/// </summary>
public class DlgHeroInfo : MonoBehaviour
{
    #region varable

    private Text txtname;
    private Transform tsProp;

    private Button btnInfo;
    private Button btnSign;
    private Button btnCDKey;
    private Button btnTest;
    private Image imgDrawing;
    private Button btnSkillInfo;

    private DlgHeroInfo_Equip dlgEquip;
    private DlgHeroInfo_Skill dlgSkill;

    /// <summary>
    /// Hero token kept from SetData; every refresh path looks the hero up by it, and ShowInfo
    /// throws if no hero matches, so SetData must run before OnEquipChange or a sync can redraw.
    /// </summary>
    private string token;

    /// <summary>
    /// Reused across refreshes: ShowProp clears it and then writes one colored line per stat whose
    /// value changed.
    /// </summary>
    private StringBuilder sbPropChange;

    /// <summary>
    /// 点击下一个英雄
    /// </summary>
    public System.Action<string> OnNextEvent = null;

    /// <summary>
    /// 点击上一个英雄
    /// </summary>
    public System.Action<string> OnPreEvent = null;

    /// <summary>
    /// 是生息中
    /// </summary>
    private bool Growing = false;

    #endregion

    #region common function

    // Use this for initialization
    void Awake()
    {
        UICtrlPair icp = this.GetComponent<UICtrlPair>();
        this.txtname = icp.GetCtrlComponent<Text>("name");
        this.tsProp = icp.GetCtrlComponent<Transform>("heroprop");

        this.dlgEquip = icp.GetCtrlComponent<DlgHeroInfo_Equip>("heroequip");
        this.dlgSkill = icp.GetCtrlComponent<DlgHeroInfo_Skill>("heroskill");
        this.btnInfo = icp.GetCtrlComponent<Button>("btnInfo");
        this.btnCDKey = icp.GetCtrlComponent<Button>("btnCDKey");
        this.btnTest = icp.GetCtrlComponent<Button>("btnTest");
        this.imgDrawing = icp.GetCtrlComponent<Image>("Drawing");
        this.btnSkillInfo = icp.GetCtrlComponent<Button>("btnSkillInfo");
        btnSkillInfo.onClick.AddListener(this.OnBtnSkillInfo);

        //点击查看属性说明
        btnInfo.onClick.AddListener(this.OnBtnInfo);

        //点击密令
        btnCDKey.onClick.AddListener(this.OnBtnCDKey);

        //点击测试
        btnTest.onClick.AddListener(this.OnBtnTest);

        // The key is this component's instance ID, so each panel instance has its own entry;
        // OnDestroy unregisters with the same key and type.
        IDirtyObject.RegisterSyncRoutine((int)ECComType.ST_ALL, base.GetInstanceID().ToString(), OnSyncPlayerData);

        this.sbPropChange = new StringBuilder();

        // Registers the red point path that ShowInfo triggers with Perform on each refresh.
        RedPointMgr.Instance.Register("Hero/DlgHeroInfo", transform);
    }

    void OnDestroy()
    {
        IDirtyObject.UnregisterSyncRoutine((int)ECComType.ST_ALL, base.GetInstanceID().ToString());
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    #endregion

    #region custom function

    /// <summary>
    /// 设置数据
    /// </summary>
    /// <param name="htoken"></param>
    public void SetData(string htoken, bool canUplevel = true, bool canSwitch = true)
    {
        this.token = htoken;

        // Passing false means opening a hero never pops a tip. The diffs are still computed
        // against whatever the labels held before.
        ShowInfo(false);
    }

    void ShowInfo(bool showPropChange = false)
    {
        Hero hero = PlayerMgr.Instance.Player.HeroMgr.Query(token);
        if (hero == null)
        {
            // The message includes the token so the failing lookup can be identified.
            throw new System.Exception(string.Format("找不到英雄数据{0}", token));
        }

	//15\10. 区服合并，历史上所有改名的地方均不允许 name=PlayerMgr.Instance.Player.Profile.Name → 改为 name=PlayerMgr.Instance.Player.Profile.NickName
	this.txtname.text = ProjectS.Game.Player.Instance.NickName;

        //更新人物图
        Game.Config.AgeTitleInfo info = Game.Config.ConfigHelper.GetAgeInfo(PlayerMgr.Instance.Player.Profile.Age);
        // The portrait depends on the player's age, not on the hero.
        imgDrawing.sprite = IconMgr.GetDrawing(info.drawing.ToString());

        // Must run before the tip check below, because it is what fills sbPropChange.
        ShowProp(hero);

        // OnEquipChange is the callback the equipment panel invokes after a successful equip or
        // take-off request.
        dlgEquip.SetData(hero, OnEquipChange);
        dlgSkill.SetData(hero, null, true);

        // The tip appears only when the caller asked for it, the panel is active, and at least one
        // stat changed.
        if (showPropChange && gameObject.activeSelf && sbPropChange.Length > 0)
        {
            SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(sbPropChange.ToString());
        }

        RedPointMgr.Instance.Perform("Hero/DlgHeroInfo");
    }

    /// <summary>
    /// Uses the text already in each label as the old value, writes the new value, and records the
    /// difference. Example: the label reads "120" and HP is now 135, so diff is 15 and a green
    /// "气血+15" line is added. If HP is 110, diff is -10, and the red line gets its minus sign from
    /// integer formatting, so no sign is written. When the label is not an integer, such as empty
    /// on first display, TryParse fails, diff stays 0 and nothing is recorded.
    /// </summary>
    void ShowProp(Hero h)
    {
        int old = 0;
        int diff = 0;
        Text txtVal = null;

        sbPropChange.Clear();


        // Each row is found by the child path "<row>/val" under the stat container on every call.
        txtVal = tsProp.Find("hp/val").GetComponent<Text>();
        if (int.TryParse(txtVal.text, out old))
        {
            diff = h.HP - old;
        }

        txtVal.text = h.HP.ToString();
        if (diff != 0)
        {
            if (diff > 0)
            {
                sbPropChange.Append(string.Format("<color=green>气血+{0}</color>", diff));
            }
            else
            {
                sbPropChange.Append(string.Format("<color=red>气血{0}</color>", diff));
            }
            sbPropChange.AppendLine();
        }

        txtVal = tsProp.Find("attack/val").GetComponent<Text>();
        // Reset before parsing so a failed parse does not reuse the previous stat's difference.
        diff = 0;
        if (int.TryParse(txtVal.text, out old))
        {
            diff = h.Attack - old;
        }

        txtVal.text = h.Attack.ToString();
        if (diff != 0)
        {
            if (diff > 0)
            {
                sbPropChange.Append(string.Format("<color=green>攻击+{0}</color>", diff));
            }
            else
            {
                sbPropChange.Append(string.Format("<color=red>攻击{0}</color>", diff));
            }
            sbPropChange.AppendLine();
        }

        txtVal = tsProp.Find("defend/val").GetComponent<Text>();
        diff = 0;
        if (int.TryParse(txtVal.text, out old))
        {
            diff = h.Defend - old;
        }

        txtVal.text = h.Defend.ToString();
        if (diff != 0)
        {
            if (diff > 0)
            {
                sbPropChange.Append(string.Format("<color=green>防御+{0}</color>", diff));
            }
            else
            {
                sbPropChange.Append(string.Format("<color=red>防御{0}</color>", diff));
            }
            sbPropChange.AppendLine();
        }

        txtVal = tsProp.Find("quick/val").GetComponent<Text>();
        diff = 0;
        if (int.TryParse(txtVal.text, out old))
        {
            diff = h.Quick - old;
        }

        txtVal.text = h.Quick.ToString();
        if (diff != 0)
        {
            if (diff > 0)
            {
                sbPropChange.Append(string.Format("<color=green>先攻+{0}</color>", diff));
            }
            else
            {
                sbPropChange.Append(string.Format("<color=red>先攻{0}</color>", diff));
            }
            sbPropChange.AppendLine();
        }

        txtVal = tsProp.Find("neili/val").GetComponent<Text>();
        diff = 0;
        if (int.TryParse(txtVal.text, out old))
        {
            diff = h.Neili - old;
        }

        txtVal.text = h.Neili.ToString();
        if (diff != 0)
        {
            if (diff > 0)
            {
                sbPropChange.Append(string.Format("<color=green>内力+{0}</color>", diff));
            }
            else
            {
                sbPropChange.Append(string.Format("<color=red>内力{0}</color>", diff));
            }
            sbPropChange.AppendLine();
        }

        txtVal = tsProp.Find("bingqi/val").GetComponent<Text>();
        diff = 0;
        if (int.TryParse(txtVal.text, out old))
        {
            diff = h.Agi - old;
        }

        txtVal.text = h.Agi.ToString();
        if (diff != 0)
        {
            if (diff > 0)
            {
                sbPropChange.Append(string.Format("<color=green>兵器+{0}</color>", diff));
            }
            else
            {
                sbPropChange.Append(string.Format("<color=red>兵器{0}</color>", diff));
            }
            sbPropChange.AppendLine();
        }

        txtVal = tsProp.Find("waigong/val").GetComponent<Text>();
        diff = 0;
        if (int.TryParse(txtVal.text, out old))
        {
            diff = h.Str - old;
        }

        txtVal.text = h.Str.ToString();
        if (diff != 0)
        {
            if (diff > 0)
            {
                sbPropChange.Append(string.Format("<color=green>外功+{0}</color>", diff));
            }
            else
            {
                sbPropChange.Append(string.Format("<color=red>外功{0}</color>", diff));
            }
            sbPropChange.AppendLine();
        }

        txtVal = tsProp.Find("neigong/val").GetComponent<Text>();
        diff = 0;
        if (int.TryParse(txtVal.text, out old))
        {
            diff = h.Mag - old;
        }

        txtVal.text = h.Mag.ToString();
        if (diff != 0)
        {
            if (diff > 0)
            {
                sbPropChange.Append(string.Format("<color=green>内功+{0}</color>", diff));
            }
            else
            {
                sbPropChange.Append(string.Format("<color=red>内功{0}</color>", diff));
            }
            sbPropChange.AppendLine();
        }

        // Drops the last character of the line break after the final changed stat, so the tip does
        // not end with a blank line; where Environment.NewLine is two characters, only its second
        // one is removed.
        if(sbPropChange.Length > 0)
        {
            sbPropChange.Remove(sbPropChange.Length - 1, 1);
        }
    }

    #region event

    /// <summary>
    /// 装备改变响应
    /// </summary>
    void OnEquipChange()
    {
        // True so that equipment changes show their stat deltas as a tip.
        ShowInfo(true);
    }

    void OnSyncPlayerData(IDirtyObject d, Dbase db, Dbase dirtyFields)
    {
        // A hidden panel ignores data syncs.
        if (false == gameObject.activeSelf)
            return;

        //很难做到，只是针对装备，如果背包里的装备数据发生改变就刷新界面。
        if (!(d is Stuff))
            return;

        // Redraws only when the changed item's index is one the current hero has equipped; the
        // default argument means no tip is shown.
        if (dlgEquip.HasEquip(((DataObject)d).Index) == true)
        {
            ShowInfo();
        }
    }

    #endregion

    /// <summary>
    /// 设置属性规则感叹号显隐
    /// </summary>
    /// <param name="active"></param>
    void SetRuleRedPoint(bool active)
    {
        // Looks for a child named "red" under the info button and returns quietly if there is
        // none.
        var ts = btnInfo.transform.Find("red");
        if (ts == null)
        {
            return;
        }

        ts.gameObject.SetActive(active);
    }

    /// <summary>
    /// 设置培养红点
    /// </summary>
    /// <param name="active"></param>
    void SetUpLevelRedPoint(bool active)
    {

    }

    void OnBtnInfo()
    {
        var go = DlgMgr.Instance.ShowDlg("AttributeDetails", DlgGroup.Middle);
        AttributeDetails dlg = go.GetComponent<AttributeDetails>();
        dlg.SetData();
    }

    void OnBtnSign()
    {
        var go = DlgMgr.Instance.ShowDlg("SignDlg", DlgGroup.Middle);
        SignDlg dlg = go.GetComponent<SignDlg>();
        dlg.SetData();
    }

    void OnBtnCDKey()
    {
        //弹出编辑框
        //输入邀请码 
        //调用3000 传个邀请码 
        //获取返回值 
        SingleInstance<MsgBoxMgr>.Instance.ShowInputMessage("密令", this.OnConfirmEvt);
    }

    void OnBtnTest()
    {
        var go = DlgMgr.Instance.ShowDlg("RuleDlg", DlgGroup.Middle);
        RuleDlg dlg = go.GetComponent<RuleDlg>();
        dlg.SetData(9);
    }

    void OnConfirmEvt(string key)
    {
        Swift.Lib.Dbase args = new Swift.Lib.Dbase();
        args.Add("key", key);

        // On failure the reply's description is shown as a tip. On success a bonus dialog opens
        // only if the reply carries a non-empty "bonusLst".
        GameSession.Instance.SendAsyn((ushort)CMD.CdKey, args, new RpcRequestCallback((Dbase res) =>
        {
            if (!res.IsSuccessAll())
            {
                SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(res.Desc());
                return;
            }

            var bonusLst = res.QueryList<Dbase>("bonusLst");
            if (bonusLst != null && bonusLst.Count > 0)
            {
                var go = DlgMgr.Instance.ShowDlg("BonusDlg", DlgGroup.Middle);
                BonusDlg dlg = go.GetComponent<BonusDlg>();
                dlg.SetData(bonusLst, string.Empty);
            }

        }), true, 4000, false);
    }

    void OnBtnSkillInfo()
    {
        // Marks "SkillRuleKnown" as seen before opening the rule dialog, which gets id 7 here and
        // 9 in OnBtnTest.
        RedPointHelper.Instance.SetKnown("SkillRuleKnown");
        var go = DlgMgr.Instance.ShowDlg("RuleDlg", DlgGroup.Middle);
        RuleDlg dlg = go.GetComponent<RuleDlg>();
        dlg.SetData(7);
    }

    #endregion
}
