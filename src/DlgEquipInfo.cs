/*
 * Displays one piece of equipment from the player's StuffMgr, found by its token. It shows the
 * name coloured by rank, the slot type, the enhance level against the cap for its rank and level
 * id, the force score and the enhanced value of each stat. Take-off and replace hide the dialog
 * and pass the stored slot to whatever callback is set. Enhance hides it and opens DlgEnhance with
 * the same token.
 */
using System;
using System.Text;
using DraroTia;
using DraroTia.Business;
using Game.Config;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 装备详情：名字、部位、强化等级、强化后的属性、战斗力；穿在英雄身上的标"已装备"，
/// 从英雄的栏位打开时（hasFunc）可卸下、替换；都可去强化。
/// </summary>
public class DlgEquipInfo : MonoBehaviour
{
    /// <summary>
    /// The index of each name matches the index of the value array built in SetData.
    /// </summary>
    private static readonly string[] PropNames = { "气血", "攻击", "防御", "兵器", "外功", "内功" };

    private StuffItemCtrl icon;
    private Text txtName;
    private Text txtType;
    private Text txtLevel;
    private Text txtProp;
    private Text txtScore;
    private GameObject goWear;
    private Button btnTakeOff;
    private Button btnReplace;

    private string token;
    /// <summary>
    /// This is the slot passed back to the take-off and replace callbacks.
    /// </summary>
    private int index;

    /// <summary>
    /// 卸下、替换：参数是英雄的栏位。
    /// </summary>
    public Action<int> OnTakeOffEvent;
    public Action<int> OnReplaceEvent;

    void Awake()
    {
        UICtrlPair pair = GetComponent<UICtrlPair>();
        icon = pair.GetCtrlComponent<StuffItemCtrl>("icon");
        txtName = pair.GetCtrlComponent<Text>("txtname");
        txtType = pair.GetCtrlComponent<Text>("txttype");
        txtLevel = pair.GetCtrlComponent<Text>("txtlevel");
        txtProp = pair.GetCtrlComponent<Text>("txtprop");
        txtScore = pair.GetCtrlComponent<Text>("txtscore");
        goWear = pair.GetCtrl("wear");
        btnTakeOff = pair.GetCtrlComponent<Button>("btntakeoff");
        btnReplace = pair.GetCtrlComponent<Button>("btnreplace");
        btnTakeOff.onClick.AddListener(OnBtnTakeOff);
        btnReplace.onClick.AddListener(OnBtnReplace);
        pair.GetCtrlComponent<Button>("btnenhance").onClick.AddListener(OnBtnEnhance);
        pair.GetCtrlComponent<Button>("btnclose").onClick.AddListener(() => gameObject.SetActive(false));
    }

    /// <summary>
    /// 调用方在这之后设置卸下、替换的回调。
    /// </summary>
    public void SetData(string equipToken, int slot = 0, bool isWear = false, bool hasFunc = false)
    {
        token = equipToken;
        index = slot;
        // Clearing the callbacks means that, when the dialog is reused, a button fires only the
        // callbacks set by the latest opener.
        OnTakeOffEvent = null;
        OnReplaceEvent = null;

        Stuff st = (Stuff)PlayerMgr.Instance.Player.StuffMgr.Query(token);
        ItemInfo info = st.stInfo;
        RankInfo rank = ConfigMgr.Instance.GetRankInfo(info.rank);
        icon.SetData_Ins(token, null, false, true);
        // rank.color is put after # as the rich-text colour of the name.
        txtName.text = string.Format("<color=#{0}>{1}</color>", rank.color, info.name);
        txtType.text = ItemSubTypeDefine.GetName(info.sub_type);
        txtLevel.text = string.Format("强化等级：{0}/{1}", st.Level, ConfigHelper.GetEquipEnhanceLimit(info.rank, info.level_id));
        txtScore.text = string.Format("战斗力：{0}", bnCommonHelper.ForceScoreCalc_Equip(st.id));

        // 每级强化加 ratio% 的基础值，与强化界面的算法一致
        EquipPropInfo prop = ConfigMgr.Instance.GetEquipPropInfo(info.relation);
        int[] vals = { prop.add_hp, prop.add_attack, prop.add_defend, prop.add_agi, prop.add_str, prop.add_mag };
        float ratio = ConfigHelper.GetEquipEnhanceRatio(st.id);
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < vals.Length; i++)
        {
            // Stats with a base of zero or less are left out of the list.
            if (vals[i] > 0)
            {
                // For example, a base of 100 at level 3 with a ratio of 5 gives 100 × (100 + 15) /
                // 100 = 115.
                sb.AppendFormat("{0}+{1}\n", PropNames[i], Math.Round(1.0f * vals[i] * (100 + st.Level * ratio) / 100));
            }
        }
        // Removes the trailing newline of the last stat; with no stats the text is empty.
        txtProp.text = sb.ToString().TrimEnd('\n');

        goWear.SetActive(isWear);
        // Take-off and replace are shown only when hasFunc is true; the enhance button is always
        // shown.
        btnTakeOff.gameObject.SetActive(hasFunc);
        btnReplace.gameObject.SetActive(hasFunc);
    }

    private void OnBtnTakeOff()
    {
        // The dialog is hidden before the callback runs; with no callback set, the button only
        // closes it.
        gameObject.SetActive(false);
        if (OnTakeOffEvent != null)
            OnTakeOffEvent(index);
    }

    private void OnBtnReplace()
    {
        gameObject.SetActive(false);
        if (OnReplaceEvent != null)
            OnReplaceEvent(index);
    }

    private void OnBtnEnhance()
    {
        gameObject.SetActive(false);
        GameObject go = DlgMgr.Instance.ShowDlg("Hero/DlgEnhance", DlgGroup.Middle);
        go.GetComponent<DlgEnhance>().SetData(token);
    }
}
