/*
 * Shows a level-up tip with the previous and new level names side by side and the growth text of
 * the new level. The caller passes the new level to SetData, which reads the config for that level
 * and for the level one below. Clicking the background image hides the tip.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Game.Config;
using Swift.Lib;
using Swift.Server;
using Swift;

public class NeiliLevelUpTip : MonoBehaviour
{
    private Transform tfLevel;
    private Transform tfHP;
    private Transform tfAttack;
    private Transform tfDefend;

    private Image imgBg;
    private Text txtGrow;

    // Use this for initialization
    void Awake()
    {
        UICtrlPair pair = base.GetComponent<UICtrlPair>();

        tfLevel = pair.GetCtrlComponent<Transform>("tfLevel");
        tfHP = pair.GetCtrlComponent<Transform>("tfHP");
        tfAttack = pair.GetCtrlComponent<Transform>("tfAttack");
        tfDefend = pair.GetCtrlComponent<Transform>("tfDefend");

        txtGrow = pair.GetCtrlComponent<Text>("txtGrow");
        imgBg = pair.GetCtrlComponent<Image>("imgBg");

        EventTriggerListener.Get(imgBg.gameObject).onPointerClick.AddListener((d) =>
        {
            this.gameObject.SetActive(false);
        });
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetData(int curNeili)
    {
        // Example: SetData(5) shows config 4 in the Now column, config 5 in the Next column, and
        // the growth text from config 5.
        int lastNeili = curNeili - 1;

        NeiliInfo curInfo = ConfigMgr.Instance.GetNeiliInfo(lastNeili);
        NeiliInfo nextInfo = ConfigMgr.Instance.GetNeiliInfo(curNeili);

        Text curTxt = GetNowText(tfLevel);
        Text nextTxt = GetNextText(tfLevel);

        // In both columns a sub-level name of "0" means the tier has no sub-level, so only the
        // level name is shown; likewise a progress name of "0" drops the "·progress" suffix.
        if (curInfo.sub_level_name.Equals("0"))
        {
            curTxt.text = curInfo.level_name;
        }
        else if (curInfo.sub_level_progress_name.Equals("0"))
        {
            curTxt.text = string.Format("{0}{1}", curInfo.level_name, curInfo.sub_level_name);
        }
        else
        {
            curTxt.text = string.Format("{0}{1}·{2}", curInfo.level_name, curInfo.sub_level_name, curInfo.sub_level_progress_name);
        }
            
        if (nextInfo.sub_level_name.Equals("0"))
        {
            nextTxt.text = nextInfo.level_name;
        }
        else if (nextInfo.sub_level_progress_name.Equals("0"))
        {
            nextTxt.text = string.Format("{0}{1}", nextInfo.level_name, nextInfo.sub_level_name);
        }
        else 
        {
            nextTxt.text = string.Format("{0}{1}·{2}", nextInfo.level_name, nextInfo.sub_level_name, nextInfo.sub_level_progress_name);
        }

        // The config text stores each line break as a backslash followed by n. These are turned
        // into real newlines for display.
        this.txtGrow.text = nextInfo.add_prop_desc.Replace("\\n", "\n");
    }

    /// <summary>
    /// Both helpers expect a child named Now or Next with a Text component under the given
    /// transform. Only tfLevel is passed in here.
    /// </summary>
    private Text GetNowText(Transform tf)
    {
        return tf.Find("Now").GetComponent<Text>();
    }

    private Text GetNextText(Transform tf)
    {
        return tf.Find("Next").GetComponent<Text>();
    }
}
