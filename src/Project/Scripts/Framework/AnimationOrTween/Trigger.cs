namespace AnimationOrTween
{
    /// <summary>
    /// Trigger conditions that will cause the tween to play.
    /// </summary>

    public enum Trigger
    {
        /// <summary>
        /// Values run 0 to 13 in order; inserting a member renumbers every one after it.
        /// </summary>
        OnClick,
        OnHover,
        OnPress,
        OnHoverTrue,
        OnHoverFalse,
        OnPressTrue,
        OnPressFalse,
        OnActivate,
        OnActivateTrue,
        OnActivateFalse,
        OnDoubleClick,
        OnSelect,
        OnSelectTrue,
        OnSelectFalse,
    }
}
