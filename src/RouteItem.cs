/*
 * Shows one route entry, with its destination and description from the route config, and jumps to
 * that route's dialog when its button is pressed. SetData stores the route id, and OnJumpBtn looks
 * that id up again at click time.
 */
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine;
using Game;
using Game.Config;
using ProjectS.Game;

public class RouteItem : MonoBehaviour
{
    private Text destination;
    private Text desc;
    private Button btnJump;
    private int routeid;
    private void Awake()
    {
        UICtrlPair ctrlPair = base.GetComponent<UICtrlPair>();
        destination = ctrlPair.GetCtrlComponent<Text>("way");
        desc = ctrlPair.GetCtrlComponent<Text>("desc");
        btnJump = ctrlPair.GetCtrlComponent<Button>("btnJump");
        // The button is optional; without it, the item only displays text.
        if(btnJump!=null)
        {
            btnJump.onClick.AddListener(OnJumpBtn);
        }
    }

    public void SetData(int routeID)
    {
        routeid = routeID;
        RouteTypeInfo rInfo = Game.Config.ConfigMgr.Instance.GetRouteTypeInfo(routeID);
        // An id that is missing from the config leaves the previous text in place.
        if(rInfo!=null)
        {
            destination.text = rInfo.destination;
            desc.text = rInfo.desc;
        }
    }
    private void OnJumpBtn()
    {
        RouteTypeInfo rInfo = Game.Config.ConfigMgr.Instance.GetRouteTypeInfo(routeid);
        if(rInfo!=null)
        {
            JumpMgr.Instance.JumpTo(rInfo.route_dlg);
        }
    }
}
