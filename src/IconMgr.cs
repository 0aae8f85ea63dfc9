/*
 * Every getter is a thin path wrapper: the kind is fixed per method and the id, rank or number
 * becomes the file name, e.g. GetHeroFrame("3") loads "Icons/HeroFrame/3".
 */
using UnityEngine;

/// <summary>
/// 图标：Resources/Icons/&lt;种类&gt;/&lt;id&gt; 的图片。
/// </summary>
public class IconMgr
{
    private static Sprite Get(string kind, string id)
    {
        // Resources.Load returns null when no sprite is at that path, so a missing icon gives a
        // null sprite.
        return Resources.Load<Sprite>("Icons/" + kind + "/" + id);
    }

    public static Sprite GetItem(string id) { return Get("Item", id); }
    public static Sprite GetComFrame(string rank) { return Get("ComFrame", rank); }
    public static Sprite GetProbability(int p) { return Get("Probability", p.ToString()); }
    public static Sprite GetSkill(string id) { return Get("Skill", id); }
    public static Sprite GetHeroFrame(string rank) { return Get("HeroFrame", rank); }
    public static Sprite GetCamp(string category) { return Get("Camp", category); }
    public static Sprite GetDrawing(string id) { return Get("Drawing", id); }
    public static Sprite GetSkillTag(string tag) { return Get("SkillTag", tag); }
    public static Sprite GetRankIcon(string rank) { return Get("Rank", rank); }
    public static Sprite GetTrial(string category) { return Get("Trial", category); }
}
