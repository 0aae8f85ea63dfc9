/*
 * Shows one chance value as an icon: Awake caches the Icon image, and SetData replaces its sprite
 * with the one IconMgr returns for that chance.
 */
using UnityEngine;
using UnityEngine.UI;
using Swift;
using Game.Config;

public class SkillArrowCtrl : MonoBehaviour {
    Image icon;

	
    private void Awake()
    {
        UICtrlPair uipair = GetComponent<UICtrlPair>();
        icon = uipair.GetCtrlComponent<Image>("Icon");
    }

    /// <summary>
    /// 设置数据
    /// </summary>
    /// <param name="chance"></param>
    public void SetData(int chance)
    {
        icon.sprite = IconMgr.GetProbability(chance);
    }
}
