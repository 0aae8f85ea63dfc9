/*
 * Splits each of the hero's six attributes into three parts. The hero's own part comes from
 * config: the initial value plus the growth for each level above 1, with the growth cut to an int.
 * The trained part is read from Profile. The equipment part is whatever remains of the total.
 */
using DraroTia;
using Game.Config;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 属性详情：英雄的每项属性 = 侠客本身（初始值与等级成长）+ 修炼所得 + 装备加成。
/// </summary>
public class AttributeDetails : MonoBehaviour
{
    private Transform tfList;

    void Awake()
    {
        UICtrlPair pair = GetComponent<UICtrlPair>();
        tfList = pair.GetCtrlComponent<Transform>("list");
        pair.GetCtrlComponent<Button>("btnclose").onClick.AddListener(() => gameObject.SetActive(false));
    }

    public void SetData()
    {
        PlayerData p = PlayerMgr.Instance.Player;
        Hero h = (Hero)p.HeroMgr.Query(p.HeroMgr.GetHeroToken());
        HeroInfo info = ConfigMgr.Instance.GetHeroInfo(h.id);
        // A level 1 hero gets no growth. For example, hp_init 100, hp_grow 12.5 and level 5 give
        // 100 + (int)50 = 150.
        int lv = h.Level - 1;
        SetRow("hp", h.HP, info.hp_init + (int)(info.hp_grow * lv), p.Profile.QiXue);
        SetRow("attack", h.Attack, info.attack_init + (int)(info.attack_grow * lv), p.Profile.GongJi);
        SetRow("defend", h.Defend, info.defend_init + (int)(info.defend_grow * lv), p.Profile.FangYu);
        SetRow("bingqi", h.Agi, info.agi_init + (int)(info.agi_grow * lv), p.Profile.BingQi);
        SetRow("waigong", h.Str, info.str_init + (int)(info.str_grow * lv), p.Profile.WaiGong);
        SetRow("neigong", h.Mag, info.mag_init + (int)(info.mag_grow * lv), p.Profile.NeiGong);
    }

    private void SetRow(string name, int total, int hero, int trained)
    {
        Transform row = tfList.Find(name);
        row.Find("val").GetComponent<Text>().text = total.ToString();
        // Equipment is not read here; its share is the remainder. For example, a total of 300 with
        // a hero part of 150 and a trained part of 100 shows 装备50.
        row.Find("desc").GetComponent<Text>().text = string.Format("侠客{0} + 修炼{1} + 装备{2}", hero, trained, total - hero - trained);
    }
}
