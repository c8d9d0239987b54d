namespace AnimationOrTween
{
    /// <summary>
    /// DisableCondition tells the tween what to do at the end of the animation.
    /// </summary>

    public enum DisableCondition
    {
        /// <summary>
        /// Values follow Direction: -1 reverse, 0 none, 1 forward.
        /// </summary>
        DisableAfterReverse = -1,
        DoNotDisable = 0,
        DisableAfterForward = 1,
    }
}
