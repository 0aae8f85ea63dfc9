using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A fighter's hp bar: the Slider on its object shows hp / maxHp, the Text "Num" under it the
/// figures. hp stays within 0..maxHp.
/// </summary>
public class HpCtrl : MonoBehaviour
{
    private int hp, maxHp;

    public bool isDie { get { return hp <= 0; } }

    public void SetData(int hp, int maxHp)
    {
        this.maxHp = maxHp;
        this.hp = System.Math.Max(0, System.Math.Min(hp, maxHp));
        Show();
    }

    /// <summary>
    /// Returns whether the fighter is dead after the change.
    /// </summary>
    public bool ChangeHp(int delta)
    {
        SetData(hp + delta, maxHp);
        return isDie;
    }

    private void Show()
    {
        GetComponent<Slider>().value = maxHp > 0 ? (float)hp / maxHp : 0;
        transform.Find("Num").GetComponent<Text>().text = hp + "/" + maxHp;
    }
}
