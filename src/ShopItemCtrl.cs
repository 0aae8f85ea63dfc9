using DraroTia;
using Game;
using Game.Config;
using Swift.Lib;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One good of the shop: the item's icon and name, and its price in the shop's currency; clicking it
/// shows the item with its buy button.
/// </summary>
public class ShopItemCtrl : MonoBehaviour
{
    private Image imgIcon;
    private Text txtName;
    private Text txtPrice;

    private ShopData data;

    void Awake()
    {
        UICtrlPair pair = GetComponent<UICtrlPair>();
        imgIcon = pair.GetCtrlComponent<Image>("Icon");
        txtName = pair.GetCtrlComponent<Text>("Name");
        txtPrice = pair.GetCtrlComponent<Text>("Price");
        GetComponent<Button>().onClick.AddListener(OnClick);
    }

    public void SetData(ShopData data)
    {
        this.data = data;
        ShopInfo info = data.Info;
        ItemInfo item = ConfigMgr.Instance.GetItemInfo(info.goods);
        imgIcon.sprite = IconMgr.GetItem(item.icon.ToString());
        txtName.text = item.name;
        txtPrice.text = string.Format("{0}{1}", info.cost_num, BonusType.GetBonusName(info.cost_type));
    }

    /// <summary>
    /// Shows the good's item with the buy button; a good is one of the item.
    /// </summary>
    private void OnClick()
    {
        GameObject go = DlgMgr.Instance.ShowDlg("CommonInfo/DlgItemInfo", DlgGroup.Middle);
        go.GetComponent<DlgItemInfo>().SetData_Buy(data.Info.goods, data.Token, 1, OnBuy);
    }

    /// <summary>
    /// The shop's list and currencies redraw from the changes in the reply; a refusal shows its reason
    /// and leaves the item shown.
    /// </summary>
    private void OnBuy(int id, string token)
    {
        Dbase reqD = new Dbase();
        reqD.Add("token", token);
        reqD.Add("type", data.Data.QueryInt("type"));
        GameSession.Instance.SendAsyn_Lock(3501, reqD, (res) =>
        {
            if (!Swift.Server.RpcResponseUtil.IsSuccessAll(res))
            {
                MsgBoxMgr.Instance.ShowTipMessage(Swift.Server.RpcResponseUtil.Desc(res));
                return;
            }
            DlgMgr.Instance.HideDlg("CommonInfo/DlgItemInfo");
        });
    }
}
