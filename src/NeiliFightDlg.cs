/*
 * Plays a timed contest between one left hero and a group of right heroes, each bar starting at
 * its side's total nl. SetData resets the poses, fills both sides, computes a per-tick drain and
 * starts a delayed entry. Update then drains the bars every 0.1 seconds until one reports empty.
 * The dialog then plays the exit, hides itself and invokes the stored callback. Skip jumps
 * straight to the hide-and-callback step.
 */
using Swift.Lib;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Game.Config;
using Game;

/// <summary>
/// 内力对比距离
/// </summary>
public class NeiliFightDlg : MonoBehaviour
{
    private HpCtrl HP_L;
    private HpCtrl HP_R;
    private GameObject Hero_L;
    private GameObject Hero_R;
    private Transform tfRHeroList;
    private Action DoneEvent;
    private Button btnSkip;

    private int curHP_L;
    private int curHP_R;

    private bool fighting;
    /// <summary>
    /// timer accumulates frame time. Subtracting 0.1 instead of zeroing carries the leftover into
    /// the next tick.
    /// </summary>
    private float timer;
    private int delta;

    private Vector3 InitPos_L;
    private Vector3 InitPos_R;
    /// <summary>
    /// Ratio sets delta as a fraction of the smaller side's starting total.
    /// </summary>
    private float Ratio = 0.03f;

    private void Awake()
    {
        var ctrlPair = GetComponent<UICtrlPair>();
        HP_L = ctrlPair.GetCtrlComponent<HpCtrl>("HP_L");
        HP_R = ctrlPair.GetCtrlComponent<HpCtrl>("HP_R");
        Hero_L = ctrlPair.GetCtrl("Hero_L");
        Hero_R = ctrlPair.GetCtrl("Hero_R");
        tfRHeroList = ctrlPair.GetCtrlComponent<Transform>("tfRHeroList");

        btnSkip = ctrlPair.GetCtrlComponent<Button>("btnSkip");
        btnSkip.onClick.AddListener(OnBtnSkipClick);
        // Start positions are captured once, so Silence can put both sides back for each new
        // fight.
        InitPos_L = Hero_L.transform.localPosition;
        InitPos_R = tfRHeroList.localPosition;
    }

    private void Start()
    {
    }

    private void Update()
    {
        if (fighting)
        {
            timer += Time.deltaTime;
            if (timer >= 0.1f)
            {
                timer -= 0.1f;
                if (delta == 0)
                {
                    // Done
                    EndFight();
                }
                else
                {
                    // The left bar is drained first. If it reports true, the right bar still takes
                    // the same tick's amount before the fight ends. Otherwise the right bar is
                    // drained and may end the fight.
                    bool LDie = HP_L.ChangeHp(delta * -1);
                    if (LDie)
                    {
                        HP_R.ChangeHp(delta * -1);
                        EndFight();
                    }
                    else
                    {
                        bool RDie = HP_R.ChangeHp(delta * -1);
                        if (RDie)
                        {
                            // Done
                            EndFight();
                        }
                    }

                }
            }
        }
    }

    public void SetData(List<Dbase> LHero, List<Dbase> RHero, Action OnDone)
    {
        Silence();
        fighting = false;
        DoneEvent = OnDone;

        GameObjectUtil.ClearChildren(tfRHeroList);
        Dbase heroData = null;
        // Only the first left entry is used, so LHero must not be empty. The right side sums nl
        // across all entries and gets one cloned Hero_R per entry.
        heroData = LHero[0];
        int id = heroData.QueryInt("id");
        int lvl = heroData.QueryInt("lvl");
        int nl = heroData.QueryInt("nl");
        curHP_L = nl;
        HP_L.SetData(nl, nl);
        SetHeroData(id, lvl, false, Hero_L);
        int rightNeili = 0;
        for (int i = 0; i < RHero.Count; i++)
        {
            heroData = RHero[i];
            id = heroData.QueryInt("id");
            lvl = heroData.QueryInt("lvl");
            nl = heroData.QueryInt("nl");
            rightNeili += nl;

            var rItemHero = GameObjectUtil.CreateItem(Hero_R, tfRHeroList);
            SetHeroData(id, lvl, true, rItemHero);
        }
        curHP_R = rightNeili;
        HP_R.SetData(rightNeili, rightNeili);
        BeginFight();
    }

    /// <summary>
    /// NPCs get their configured name. The player's side shows the player's nickname whatever the
    /// id.
    /// </summary>
    private void SetHeroData(int id, int level, bool isnpc, GameObject goHero)
    {
        var txtName = goHero.transform.Find("Name").GetComponent<Text>();
        if (isnpc)
        {
            goHero.transform.Find("HeroItem").GetComponent<HeroItemCtrl>().SetNpc_Tmp(id);
            txtName.text = ConfigHelper.GetHeroName(id, isnpc);
        }
        else
        {
            goHero.transform.Find("HeroItem").GetComponent<HeroItemCtrl>().SetHero_Tmp(id, level);
            txtName.text = ProjectS.Game.Player.Instance.NickName;
        }
    }

    private void Enter()
    {
        Hero_L.gameObject.SetActive(true);
        tfRHeroList.gameObject.SetActive(true);
        Hero_L.GetComponent<TweenPosition>().RePlay(true);
        tfRHeroList.GetComponent<TweenPosition>().RePlay(true);
    }

    private void Shake()
    {
        Hero_L.transform.Find("HeroItem").GetComponent<TweenRotation>().RePlay(true);
        for (int i = 0; i < tfRHeroList.childCount; i++)
        {
            tfRHeroList.GetChild(i).Find("HeroItem").GetComponent<TweenRotation>().RePlay(true);
        }
    }

    private void GetOut()
    {
        // Only a side whose bar reports isDie slides back out, by reversing its entry tween.
        if (HP_L.isDie)
        {
            Hero_L.GetComponent<TweenPosition>().PlayReverse();
        }
        if (HP_R.isDie)
        {
            tfRHeroList.GetComponent<TweenPosition>().PlayReverse();
        }
    }

    private void Silence()
    {
        Hero_L.transform.localPosition = InitPos_L;
        Hero_L.transform.Find("HeroItem").localRotation = Quaternion.Euler(0, 0, 0);
        Hero_L.transform.Find("HeroItem").GetComponent<TweenRotation>().enabled = false;
        tfRHeroList.localPosition = InitPos_R;
        for (int i = 0; i < tfRHeroList.childCount; i++)
        {
            tfRHeroList.GetChild(i).Find("HeroItem").localRotation = Quaternion.Euler(0, 0, 0);
            tfRHeroList.GetChild(i).Find("HeroItem").GetComponent<TweenRotation>().enabled = false;
        }
    }

    private void BeginFight()
    {
        // For example, totals 500 and 200 give delta (int)(200 * 0.03) = 6, so the weaker bar
        // needs 34 ticks, about 3.4 seconds. A smaller total under 34 rounds to 0 and is raised to
        // 1.
        if (curHP_L >= curHP_R)
        {
            delta = (int)(curHP_R * Ratio);
        }
        else
        {
            delta = (int)(curHP_L * Ratio);
        }
        if (delta < 1)
        {
            delta = 1;
        }
        timer = 0;
        // Both sides are hidden, so Enter can show them and replay their entry tweens from the
        // start.
        Hero_L.gameObject.SetActive(false);
        tfRHeroList.gameObject.SetActive(false);
        StartCoroutine(DelayBegin());
    }

    private void EndFight()
    {
        fighting = false;
        StartCoroutine(DelayEnd());
    }
    
    private IEnumerator DelayBegin()
    {
        // Entry starts after 0.1 seconds, and draining begins 1.2 seconds later, together with the
        // shake.
        yield return new WaitForSeconds(0.1f);
        Enter();
        yield return new WaitForSeconds(1.2f);
        Shake();
        fighting = true;
    }

    private IEnumerator DelayEnd()
    {
        yield return new WaitForSeconds(0.1f);
        // Poses are reset before the exit. The dialog hides and reports done 1.2 seconds later.
        Silence();
        GetOut();
        yield return new WaitForSeconds(1.2f);
        gameObject.SetActive(false);
        DoneEvent?.Invoke();
    }

    private void OnBtnSkipClick()
    {
        fighting = false;
        // Stopping the coroutines keeps a pending DelayEnd from invoking DoneEvent a second time.
        StopAllCoroutines();
        gameObject.SetActive(false);
        DoneEvent?.Invoke();
    }
}
