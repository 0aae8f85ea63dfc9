/*
 * Login screen. Start reads the saved name from PlayerPrefs. A returning player gets the name
 * locked and login starts at once, while a first-time player gets a random name from
 * Configs/name.txt. BtnLoginClick starts an AsynLoginRequest. On success its callback stores the
 * credentials in LoginData, creates a GameSession, sends the name if this is the first login,
 * hides the screen, initializes the managers and opens MainDlg. OnTest runs a local battle and
 * shows its report in BattleDlg.
 */
using UnityEngine;
using UnityEngine.UI;
using ProjectS.Game;
using Swift;
using MileTro;
using System.Collections.Generic;
using System;
using Game.Statistics;

public class DlgLogin : MonoBehaviour {
    //登陆按钮
    public Button btnLogin;
    //填写我的id
    public InputField ipfMyID;
    //填写测试ID
    public InputField ipfTempID;

    public Button btnTest;
    private BattleDlg battleDlg;

    public Button btnGiveName;
    public InputField ipfMyName;

    /// <summary>
    /// Holds only the latest request, so late callbacks from older ones can be recognised.
    /// </summary>
    private AsynLoginRequest loginReq;

    void Start() {
        btnLogin.onClick.AddListener(BtnLoginClick);
        btnGiveName.onClick.AddListener(this.OnBtnGiveNameClick);
        btnTest.onClick.AddListener(this.OnTest);

        string myname = PlayerPrefs.GetString(namekey);
        // firstLogin is true when the key is missing or the stored name is empty.
        firstLogin = !PlayerPrefs.HasKey(namekey);
        if(!firstLogin) {
            firstLogin = string.IsNullOrEmpty(myname);
        }
        btnGiveName.gameObject.SetActive(firstLogin);
        if(!firstLogin) {
            ipfMyName.text = myname;
            ipfMyName.enabled = false;//禁用输入框
            // Returning players log in with no click.
            this.BtnLoginClick();
        }else {
            //如果是第一次登陆，给个名字
            OnBtnGiveNameClick();
        }
    }

    public void OnBtnGiveNameClick() {
        //从txt里读取数据
        byte[] bys = MileTro.ResourceMgr.Instance.ReadBytes("Configs/name.txt");
        if(bys == null) return;
        string infoStr = System.Text.Encoding.UTF8.GetString(bys);
        // Splitting on both CR and LF with RemoveEmptyEntries keeps CRLF files from giving blank
        // names. For example, "A\r\nB" gives ["A","B"].
        string[] allNames = infoStr.Split(new char[] {'\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
        int total = allNames.Length;
        // The integer Random.Range excludes its max, so rd falls in 0..total-1.
        int rd = UnityEngine.Random.Range(0, total);
        this.ipfMyName.text = allNames[rd];
    }

    private const string namekey = "username";
    //是否是第一次登陆
    private bool firstLogin = true;
    #region 登录按钮处理
    /// <summary>
    /// Login is refused while the name field is empty.
    /// </summary>
    private void BtnLoginClick() {
        if(string.IsNullOrEmpty(this.ipfMyName.text)) {
            SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage("先取个名字吧");
            return;
        }
        // A filled temp ID field replaces the player ID before the request is built.
        if(!string.IsNullOrEmpty(ipfTempID.text)) {
            Player.Instance.PlayerID = ipfTempID.text;
        }
        loginReq = new AsynLoginRequest(Player.Instance.PlayerID, Global.LoginIp, Global.LoginPort, (AsynLoginRequest req) => {
            this.OnEndAsynLoginRequest(req);
        });
        loginReq.Start();
    }
    private void OnEndAsynLoginRequest(AsynLoginRequest req) {
        // A reply from a request that a newer click has replaced is dropped.
        if(loginReq != req) return;//不是正在查询的loginRequest

        int loginResult = loginReq.LoginResult;
        if(loginResult == AsynLoginRequest.FAILED) {
            // On failure loginReq is cleared and the request's error text is shown.
            loginReq = null;
            SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(req.CurErrDesc);
            return;
        }else {
            // Account, ticket, guid and the lsIp/lsPort values from the reply are kept in
            // LoginData.
            Lib.Dbase loginInfoDB = PlayerMgr.Instance.LoginData;
            loginInfoDB.Set("account", loginReq.Account);
            loginInfoDB.Set("ticket", loginReq.Ticket);
            loginInfoDB.Set("guid", loginReq.Guid);
            loginInfoDB.Set("lsIp", loginReq.LSIp);
            loginInfoDB.Set("lsPort", loginReq.LSPort);

            //初始化一些东西
            GameSession gamesession = new GameSession(req.CurClient);
            //如果是第一次登陆
            this.DealNameAfterLogin();
            //成功，进入主界面
            this.gameObject.SetActive(false);
            //TalkingData登陆
            SingleInstance<TalkingDataHelper>.Instance.UserLogin(Player.Instance.PlayerID, PlayerMgr.Instance.Player.Profile.NickName, 0);

            //功能开启初始化
            FuncActivateMgr.Instance.Init();

            //红点初始化
            RedPointMgr.Instance.Init();

            DlgMgr.Instance.ShowDlg("MainDlg", DlgGroup.Normal);
            // InitialDlg is stacked on top of MainDlg whenever GetChoicePro returns anything but
            // -1.
            if(PlayerMgr.Instance.Player.GrowProfile.GetChoicePro() != -1) {
                DlgMgr.Instance.ShowDlg("InitialDlg", DlgGroup.Top);
            }

            //初始化聊天
            ChatMgr.Instance.Init();

        }
    }
    #endregion
    #region 以下是登陆之后的处理
    /// <summary>
    /// The name is saved to PlayerPrefs only after a successful login. A failed first login
    /// therefore still counts as first on the next start.
    /// </summary>
    private void DealNameAfterLogin() {
        //如果是第一次登陆，取名字
        if(firstLogin) {
            Lib.Dbase db = new Lib.Dbase();
            db.Add("name", ipfMyName.text);
            // Message 1008 is sent with no reply handler.
            GameSession.Instance.SendAsyn(1008, db, null);
            PlayerPrefs.SetString(namekey, ipfMyName.text);
        }
    }
    #endregion

    #region 测试
    /// <summary>
    /// Builds two three-member teams from fixed ids and runs the battle on the client. The report
    /// data goes both into ipfMyID as text and into BattleDlg.
    /// </summary>
    private void OnTest() {
        List<string> myTeam = new List<string>();
        myTeam.Add("1111");
        myTeam.Add("1411");
        myTeam.Add("1711");

        List<string> enemyTeams = new List<string>();
        enemyTeams.Add("1211");
        enemyTeams.Add("1511");
        enemyTeams.Add("1811");

        var battle = DraroTia.Battle.BattleMgr.NewBattle(PlayerMgr.Instance.Player, enemyTeams, myTeam, true, true);
        battle.RunBattle();
        Lib.Dbase dbRet = battle.report.GetData();
        this.ipfMyID.text = dbRet.ToString();
        this.battleDlg = DlgMgr.Instance.ShowDlg("BattleDlg", DlgGroup.Middle).GetComponent<BattleDlg>();
        this.battleDlg.gameObject.SetActive(true);
        this.battleDlg.SetData(dbRet);
    }
    #endregion
}
