/*
 * Looks up the item, shows its name, and rebuilds one route row for each route in its route group,
 * handing each row only the route id.
 */
using Game.Config;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 获取途径：物品的 route_group 在 ItemRouteInfo 里的每条途径一行（RouteItem），点前往跳到那个界面。
/// </summary>
public class HowToGetDlg : MonoBehaviour
{
    private Text txtName;
    private Transform tfContainer;
    private GameObject goItem;

    void Awake()
    {
        UICtrlPair pair = GetComponent<UICtrlPair>();
        txtName = pair.GetCtrlComponent<Text>("name");
        tfContainer = pair.GetCtrlComponent<Transform>("container");
        goItem = pair.GetCtrl("item");
        pair.GetCtrlComponent<Button>("btnclose").onClick.AddListener(() => gameObject.SetActive(false));
    }

    public void SetData(int itemId)
    {
        ItemInfo info = ConfigMgr.Instance.GetItemInfo(itemId);
        txtName.text = info.name;
        // Rows of an earlier item are removed before the new ones are made.
        GameObjectUtil.ClearChildren(tfContainer);
        foreach (ItemRouteInfo route in ConfigMgr.Instance.GetItemRouteInfos(info.route_group))
        {
            // The item template must carry a RouteItem component.
            GameObjectUtil.CreateItem(goItem, tfContainer).GetComponent<RouteItem>().SetData(route.route_id);
        }
    }
}
