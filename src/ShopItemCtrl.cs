using DraroTia;
using Game.Config;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One good of the shop: the item's icon and name, and its price in the shop's currency.
/// </summary>
public class ShopItemCtrl : MonoBehaviour
{
    private Image imgIcon;
    private Text txtName;
    private Text txtPrice;

    void Awake()
    {
        UICtrlPair pair = GetComponent<UICtrlPair>();
        imgIcon = pair.GetCtrlComponent<Image>("Icon");
        txtName = pair.GetCtrlComponent<Text>("Name");
        txtPrice = pair.GetCtrlComponent<Text>("Price");
    }

    public void SetData(ShopData data)
    {
        ShopInfo info = data.Info;
        ItemInfo item = ConfigMgr.Instance.GetItemInfo(info.goods);
        imgIcon.sprite = IconMgr.GetItem(item.icon.ToString());
        txtName.text = item.name;
        txtPrice.text = string.Format("{0}{1}", info.cost_num, BonusType.GetBonusName(info.cost_type));
    }
}
