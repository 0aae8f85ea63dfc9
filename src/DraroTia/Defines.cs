namespace DraroTia
{
    /// <summary>
    /// Item ids the code names.
    /// </summary>
    public enum StuffId
    {
        EatDrug_MinorHeal = 201,
        EatDrug_MiddleHeal = 202,
    }

    /// <summary>
    /// Skill categories as SkillInfo.category holds them (SkillCategoryDefine numbering).
    /// </summary>
    public enum ESkillCategory
    {
        Native = 0,
        Light = 1,
        Heroized = 2,
        Chivalrous = 3,
    }

    /// <summary>
    /// Panels of RuleDlg; the practice screen's rules are the ones about starting anew.
    /// </summary>
    public enum RuleType
    {
        Practice = 4,
    }
}
