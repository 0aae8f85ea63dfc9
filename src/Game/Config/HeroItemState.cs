namespace Game.Config
{
    /// <summary>
    /// How a hero or reward icon stands out: not at all, highlighted (a rare draw), or as the chief of
    /// the enemies.
    /// </summary>
    public enum HeroItemState
    {
        Normal = 0,
        Highlight = 1,
        Chief = 2,
    }
}
