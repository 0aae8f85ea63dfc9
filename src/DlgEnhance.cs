/*
 * Drives an equipment enhancement dialog: SetData looks up the item by its token, and ShowInfo
 * fills in the name, stars, stat rows, experience bar, cost and the list of material items.
 * Clicking a material toggles it in lstSelected and reruns EnhancePreview. That preview sums the
 * experience of the picked materials and redraws the level, bar and cost as if they were consumed.
 * Quick select drops any picks and walks the list in order until the next level's experience is
 * met or the cost would reach the player's money. The enhance button sends the picked tokens to
 * the server, and on success ShowInfo rebuilds everything.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using DraroTia.Business;
using DraroTia;
using Swift.Lib;
using Swift.Server;
using Game.Config;
using DG.Tweening;

public class DlgEnhance : MonoBehaviour
{
    private Text txtName;
    private Transform tsNowStars;
    private Transform tsNextStars;
    private Transform tsProp1;
    private Transform tsProp2;
    private Transform tsProp3;
    private Transform tsProp4;
    private Slider sdExp;
    private Text txtNowLevel;
    private Text txtNextlevel;
    private Transform tsMatList;
    private GameObject goMatItem;
    private Text txtMoney;
    private StuffItemCtrl icon;
    private Text txtProgress;
    private Button btnEnhance;
    private Button btnQuickSelect;
    private Button btnBack;

    private List<Transform> lstNowStar;
    private List<Transform> lstNextStar;
    private List<Transform> lstProp;

    /// <summary>
    /// Item being enhanced, set by SetData; nearly every method reads it, so SetData must run
    /// before any button or item click is handled.
    /// </summary>
    private Stuff st;
    /// <summary>
    /// Enhancement cap for this item's rank and level_id, refreshed in ShowInfo and used to tell
    /// SetProps whether the item is full.
    /// </summary>
    private int levellimit;
    private int respectlevel;

    /// <summary>
    /// The picked material controls, a subset of lstItems; their order is the order the tokens are
    /// sent in OnBtnEnhance.
    /// </summary>
    private List<StuffItemCtrl> lstSelected;
    /// <summary>
    /// Material controls in display order (stack materials first, then equipment), which is also
    /// the order quick select walks.
    /// </summary>
    private List<StuffItemCtrl> lstItems;

    /// <summary>
    /// Child controls are looked up by name through UICtrlPair. The lists are created here so
    /// ShowInfo and the click handlers never meet a null list.
    /// </summary>
    void Awake()
    {
        lstSelected = new List<StuffItemCtrl>();
        lstItems = new List<StuffItemCtrl>();
        UICtrlPair pair = GetComponent<UICtrlPair>();

        txtName = pair.GetCtrlComponent<Text>("name");
        tsNowStars = pair.GetCtrlComponent<Transform>("nowstar");
        tsNextStars = pair.GetCtrlComponent<Transform>("nextstar");
        tsProp1 = pair.GetCtrlComponent<Transform>("prop1");
        tsProp2 = pair.GetCtrlComponent<Transform>("prop2");
        tsProp3 = pair.GetCtrlComponent<Transform>("prop3");
        tsProp4 = pair.GetCtrlComponent<Transform>("prop4");
        sdExp = pair.GetCtrlComponent<Slider>("exp");
        txtNowLevel = pair.GetCtrlComponent<Text>("nowlevel");
        txtNextlevel = pair.GetCtrlComponent<Text>("nextlevel");
        tsMatList = pair.GetCtrlComponent<Transform>("matlist");
        goMatItem = pair.GetCtrl("matitem");
        txtMoney = pair.GetCtrlComponent<Text>("money");
        icon = pair.GetCtrlComponent<StuffItemCtrl>("icon");
        txtProgress = pair.GetCtrlComponent<Text>("progressTxt");

        btnEnhance = pair.GetCtrlComponent<Button>("btnenhance");
        btnQuickSelect = pair.GetCtrlComponent<Button>("btnquickselect");
        btnBack = pair.GetCtrlComponent<Button>("BackBtn");

        btnEnhance.onClick.AddListener(OnBtnEnhance);
        btnQuickSelect.onClick.AddListener(OnBtnQuickSelect);
        btnBack.onClick.AddListener(OnBtnBack);

        // Row order here decides which stat lands in which row: SetProps fills prop1 first.
        lstProp = new List<Transform>();
        lstProp.Add(tsProp1);
        lstProp.Add(tsProp2);
        lstProp.Add(tsProp3);
        lstProp.Add(tsProp4);
    }

    // Use this for initialization
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// 设置待强化的装备，stuff的token
    /// </summary>
    public void SetData(string token)
    {
        st = PlayerMgr.Instance.Player.StuffMgr.Query(token);
        ShowInfo();
    }

    /// <summary>
    /// 显示信息
    /// </summary>
    private void ShowInfo()
    {
        // The material list is rebuilt below, so earlier picks would point at controls that are no
        // longer listed.
        lstSelected.Clear();

        RankInfo rankInfo = ConfigMgr.Instance.GetRankInfo(st.stInfo.rank);
        
        txtName.text = string.Format("<color=#{0}>{1}</color>", rankInfo.color, st.stInfo.name);
        icon.SetData_Ins(st.Token, null, false, true);
        levellimit = ConfigHelper.GetEquipEnhanceLimit(st.stInfo.rank, st.stInfo.level_id);
        SetStars(st.Level, levellimit);
        // The full flag is true only when the level equals the cap exactly, which hides the
        // upgrade preview in every stat row.
        SetProps(st.stInfo.relation, st.Level, levellimit == st.Level);
        // An added experience of zero shows the item's current state and a cost of zero until
        // materials are picked.
        SetEnhanceInfo(st.Exp, 0);
        SetMaterialList();

        // The quick-select red point stays until OnBtnQuickSelect marks "enhanceQ" as known.
        if (!RedPointHelper.Instance.CheckKnown("enhanceQ"))
        {
            RedPointHelper.Instance.ShowRedPoint(btnQuickSelect.transform);
        } 
    }

    /// <summary>
    /// Below the cap, the current side shows the bare level and the next side shows "next/total"
    /// with the arrow; at or above the cap, the current side shows "now/total" and the next side
    /// and arrow are hidden. For example, 3 of 5 gives "3" and "4/5", while 5 of 5 gives "5/5"
    /// alone.
    /// </summary>
    private void SetStars(int now, int total)
    {
        if (now < total)
        {
            tsNowStars.Find("num").GetComponent<Text>().text = now.ToString();
            tsNextStars.gameObject.SetActive(true);
            tsNextStars.Find("num").GetComponent<Text>().text = string.Format("{0}/{1}", now+1, total);
            tsNextStars.parent.Find("Arrow").gameObject.SetActive(true);
        }
        else
        {
            tsNowStars.Find("num").GetComponent<Text>().text = string.Format("{0}/{1}", now, total);
            tsNextStars.gameObject.SetActive(false);
            tsNextStars.parent.Find("Arrow").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Positive bonuses from the config entry are gathered in a fixed order: hp, attack, defend,
    /// agi, str, then mag. They are dealt into the four rows front first, and rows left without a
    /// stat are hidden.
    /// </summary>
    private void SetProps(int epropid, int star, bool full)
    {
        List<KeyValuePair<string, int>> propcounts = new List<KeyValuePair<string, int>>();

        EquipPropInfo proinfo = ConfigMgr.Instance.GetEquipPropInfo(epropid);
        if (proinfo.add_hp > 0)
        {
            propcounts.Add(new KeyValuePair<string, int>("气血", proinfo.add_hp));
        }
        if (proinfo.add_attack > 0)
        {
            propcounts.Add(new KeyValuePair<string, int>("攻击", proinfo.add_attack));
        }
        if (proinfo.add_defend > 0)
        {
            propcounts.Add(new KeyValuePair<string, int>("防御", proinfo.add_defend));
        }
        if (proinfo.add_agi > 0)
        {
            propcounts.Add(new KeyValuePair<string, int>("兵器", proinfo.add_agi));
        }
        if (proinfo.add_str > 0)
        {
            propcounts.Add(new KeyValuePair<string, int>("外功", proinfo.add_str));
        }
        if (proinfo.add_mag > 0)
        {
            propcounts.Add(new KeyValuePair<string, int>("内功", proinfo.add_mag));
        }

        // Each pass takes the head of propcounts and removes it, so row i gets the i-th positive
        // bonus.
        for (int i = 0; i < lstProp.Count; i++)
        {
            if (propcounts.Count > 0)
            {
                SetProp(lstProp[i], propcounts[0].Key, propcounts[0].Value, star, full);
                propcounts.RemoveAt(0);
                lstProp[i].gameObject.SetActive(true);
            }
            else
            {
                lstProp[i].gameObject.SetActive(false);
            }
        }
    }

  
    /// <summary>
    /// Each enhancement level adds ratio percent to the base value. For example, a value of 200 at
    /// star 3 with ratio 5 gives 200*115/100 = 230 now and 240 at the next star. Math.Round uses
    /// round-half-to-even by default, so 22.5 shows as 22.
    /// </summary>
    private void SetProp(Transform ts, string title, int val, int star, bool full)
    {
        float ratio = ConfigHelper.GetEquipEnhanceRatio(st.id);
        ts.Find("Txt").GetComponent<Text>().text = title;
        ts.Find("Now").GetComponent<Text>().text = System.Math.Round(1.0f * val * (100 + star * ratio) / 100).ToString();
        ts.Find("Upgrade").gameObject.SetActive(!full);
        ts.Find("Arrow").gameObject.SetActive(!full);
        if (!full)
        {            
            ts.Find("Upgrade").GetComponent<Text>().text = System.Math.Round(1.0f * val * (100 + (star + 1) * ratio) / 100).ToString();
        }
    }

    /// <summary>
    /// 设置当前强化经验，与预计提升经验
    /// </summary>
    private void SetEnhanceInfo(int curexp, int exp_add)
    {
        // Total experience, counting the previewed materials; the level shown below is derived
        // from this, not from st.Level.
        int exp = curexp + exp_add;
        int leftover = 0;
        // This level comes from the previewed total experience, not from st.Level. leftover is
        // the experience left over inside that level, and it drives the bar.
        int star = bnCommonHelper.EquipLevelCalc(st.stInfo.rank, st.stInfo.level_id,exp,out leftover);
        txtNowLevel.text = string.Format("强化等级：{0}",star);

        int limit = ConfigHelper.GetEquipEnhanceLimit(st.stInfo.rank, st.stInfo.level_id);

        int levelnext=0;
        int expnext = 0;
        // At the cap the bar is pinned full and both progress numbers show that level's
        // requirement.
        if (limit == star)
        {
            levelnext = limit;
            expnext = ConfigHelper.GetEquipEnhanceExp(st.stInfo.rank, st.stInfo.level_id, levelnext);
            sdExp.value =  1f;
            txtProgress.text = string.Format("{0} / {1}", expnext, expnext);
            txtNextlevel.text = string.Format("强化等级：{0}(MAX)", levelnext);
        }
        else
        {
            levelnext = star + 1;
            expnext = ConfigHelper.GetEquipEnhanceExp(st.stInfo.rank, st.stInfo.level_id, levelnext);
            // The bar is the share of the next level's requirement already held. For example, 30
            // leftover of 120 needed sets the bar to 0.25 and shows "30 / 120".
            sdExp.value = 1f * leftover / expnext;
            txtProgress.text = string.Format("{0} / {1}", leftover, expnext);
            txtNextlevel.text = string.Format("强化等级：{0}", levelnext);
        }

        

        // Cost depends only on the experience being added, so it is zero with nothing picked. It
        // turns red when it is above the player's money.
        int money = bnCommonHelper.CalcMoneyOnEnhance(exp_add);
        if (PlayerMgr.Instance.Player.Profile.Money < money)
        {
            txtMoney.text = string.Format("<color=red>{0}</color>/{1}",money, PlayerMgr.Instance.Player.Profile.Money);
        }
        else
        {
            txtMoney.text = string.Format("{0}/{1}", money, PlayerMgr.Instance.Player.Profile.Money);
        }
    }

    /// <summary>
    /// Stack materials of the two listed ids are sorted by rank. Then the player's equipment, minus
    /// the item being enhanced so it cannot be fed to itself, is sorted by rank and then level. The
    /// old controls and lstItems are cleared, and materials are added before equipment.
    /// </summary>
    private void SetMaterialList()
    {
        List<Stuff> stuffs = PlayerMgr.Instance.Player.StuffMgr.GetStuffs(new int[] { 7, 8 });
        // List.Sort is not stable, so materials of equal rank may appear in any order.
        stuffs.Sort((Stuff a, Stuff b)=> {
            return a.stInfo.rank.CompareTo(b.stInfo.rank);
        });
        List<Stuff> lstequips = PlayerMgr.Instance.Player.StuffMgr.GetEquips(true);

        if (lstequips.Contains(st))
        {
            lstequips.Remove(st);
        }
        lstequips.Sort(Sort);
        
        
        GameObjectUtil.ClearChildren(tsMatList);
        lstItems.Clear();

        for (int i = 0; i < stuffs.Count; i++)
        {
            AddListItem(stuffs[i]);
        }
        for (int i = 0; i < lstequips.Count; i++)
        {
            AddListItem(lstequips[i]);
        }
    }



    /// <summary>
    /// Orders by rank ascending, then level ascending. For example, rank 2 level 5 comes before
    /// rank 2 level 7, which comes before rank 3 level 1.
    /// </summary>
    private int Sort(Stuff a, Stuff b)
    {
        int s = a.stInfo.rank.CompareTo(b.stInfo.rank);
        if (s == 0)
        {
            s = a.Level.CompareTo(b.Level);
        }

        return s;
    }

    /// <summary>
    /// The parameter hides the field st, so the token used is the listed item's, not the item being
    /// enhanced. Only controls that carry a StuffItemCtrl are tracked in lstItems and can be
    /// picked.
    /// </summary>
    private void AddListItem(Stuff st)
    {
        GameObject go = DlgMgr.Instance.LoadDlg("Ctrl/StuffItem", tsMatList);
        StuffItemCtrl ctrl = go.GetComponent<StuffItemCtrl>();
        if (ctrl != null)
        {
            ctrl.SetData_Ins(st.Token, OnItemClick, true, true);
            lstItems.Add(ctrl);
        }
    }


    /// <summary>
    /// 强化材料item 点击方法
    /// </summary>
    private void OnItemClick(StuffItemCtrl ctrl)
    {
        // Unpicking is always allowed, but picking is refused once the item is at its cap.
        if (ctrl.IsSelected)
        {
            lstSelected.Remove(ctrl);
            ctrl.SetSelect(false);
        }
        else
        {
            if (IsFullLevel())
            {
                MsgBoxMgr.Instance.ShowTipMessage("已强化至最高级");
                return;
            }
            lstSelected.Add(ctrl);
            ctrl.SetSelect(true);
        }

        EnhancePreview();
    }

    /// <summary>
    /// 强化预览
    /// </summary>
    private void EnhancePreview()
    {
        int exp_add = ExpCalc();
        SetEnhanceInfo(st.Exp, exp_add);  
    }

    /// <summary>
    /// Stack items with id 7 add Count*10 and those with id 8 add Count*1000, so the whole stack
    /// counts; other items add GetEnhanceValue. For example, three of id 7 plus a stack of two of
    /// id 8 gives 30+2000 = 2030.
    /// </summary>
    private int ExpCalc()
    {
        if (lstSelected.Count == 0)
        {
            return 0;
        }

        Stuff matStuff ;

        int exp_add = 0;
       
        for (int i = 0; i < lstSelected.Count; i++)
        {
            matStuff = PlayerMgr.Instance.Player.StuffMgr.Query(lstSelected[i].stuffToken);
            if (matStuff.id == 7)
            {
                exp_add += matStuff.Count * 10;
            }
            else if (matStuff.id == 8)
            {
                exp_add += matStuff.Count * 1000;
            }
            else
            {
                exp_add += matStuff.GetEnhanceValue();
            }
        }

        return exp_add;
    }

    /// <summary>
    /// Tokens are joined with "&amp;" and no trailing separator, for example "a&amp;b&amp;c", and
    /// sent with the item's token under request id 3200. The UI changes only when the callback
    /// runs.
    /// </summary>
    private void OnBtnEnhance()
    {
        if (lstSelected.Count == 0)
        {
            MsgBoxMgr.Instance.ShowTipMessage("请选择强化材料！");
            return;
        }
        StringBuilder sbmat = new StringBuilder();
        for (int i = 0; i < lstSelected.Count; i++)
        {
            sbmat.Append(lstSelected[i].stuffToken);
            if (i != lstSelected.Count - 1)
            {
                sbmat.Append("&");
            }
                
        }

        Dbase para = new Dbase();
        para.Add("etoken", st.Token);
        para.Add("mat", sbmat.ToString());
        GameSession.Instance.SendAsyn(3200, para, Enchance_Callback);
    }

    /// <summary>
    /// On success ShowInfo redraws from st and clears the picks. On failure the server's
    /// description is shown and the picks stay as they were.
    /// </summary>
    void Enchance_Callback(Dbase args)
    {
        if (RpcResponseUtil.IsSuccessAll(args))
        {
            ShowInfo();
        }
        else
        {
            MsgBoxMgr.Instance.ShowOKMessage(string.Empty, RpcResponseUtil.Desc(args), null);
        }
    }

    /// <summary>
    /// The first press marks "enhanceQ" as known and removes the red point that ShowInfo added.
    /// </summary>
    private void OnBtnQuickSelect()
    {
        if (!RedPointHelper.Instance.CheckKnown("enhanceQ"))
        {
            RedPointHelper.Instance.SetKnown("enhanceQ");
            RedPointHelper.Instance.HideRedPoint(btnQuickSelect.transform);
        }


        if (IsFullLevel())
        {
            MsgBoxMgr.Instance.ShowTipMessage("已强化至最高级");
            return;
        }
        StuffItemCtrl ctrl;
        // Experience still needed for the next level: for example, a cumulative 500 for level+1
        // minus a current 320 gives 180.
        int needExp = ConfigHelper.GetEquipEnhanceExp_Total(st.stInfo.rank, st.stInfo.level_id, st.Level + 1) - st.Exp;
        int cur = 0;
        Stuff matStuff = null;
        int money = PlayerMgr.Instance.Player.Profile.Money;
        // Every earlier pick, by hand or by a last quick select, is cleared before the scan.
        for (int i = 0; i < lstSelected.Count; i++)
        {
            lstSelected[i].SetSelect(false);
        }
        lstSelected.Clear();
        // Values are summed in list order. The loop stops without picking an item once the running
        // cost would reach or pass the player's money, and it stops after picking an item once the
        // sum covers needExp. For example, with needExp 180 and items worth 100 and 100, both are
        // picked and the sum is 200.
        for (int i = 0; i < lstItems.Count; i++)
        {
            ctrl = lstItems[i];
            if (ctrl == null)
            {
                continue;
            }
            matStuff = PlayerMgr.Instance.Player.StuffMgr.Query(lstItems[i].stuffToken);
            if (matStuff.id == 7)
            {
                cur += matStuff.Count * 10;
            }
            else if (matStuff.id == 8)
            {
                cur += matStuff.Count * 1000;
            }
            else
            {
                cur += matStuff.GetEnhanceValue();
            }
            // The comparison uses <=, so an item is refused even when the cost would exactly equal
            // the player's money.
            if(money <= bnCommonHelper.CalcMoneyOnEnhance(cur))
            {
                break;
            }

            ctrl.SetSelect(true);
            lstSelected.Add(ctrl);
            if(needExp <= cur)
            {
                break;
            }            
        }

        // The preview recomputes from lstSelected through ExpCalc, so the refused item counted in
        // cur plays no part.
        EnhancePreview();
    }

    /// <summary>
    /// Uses &gt;=, so a level above the cap also counts as full.
    /// </summary>
    private bool IsFullLevel()
    {
        int limit = ConfigHelper.GetEquipEnhanceLimit(st.stInfo.rank, st.stInfo.level_id);
        return st.Level >= limit;
    }

    /// <summary>
    /// The dialog is only hidden, so its fields remain; the next SetData redraws them.
    /// </summary>
    private void OnBtnBack()
    {
        gameObject.SetActive(false);
    }
}
