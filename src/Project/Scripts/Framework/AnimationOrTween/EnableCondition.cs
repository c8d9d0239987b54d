namespace AnimationOrTween
{
    /// <summary>
    /// Condition to check for before enabling the animation.
    /// </summary>

    public enum EnableCondition
    {
        /// <summary>
        /// DoNothing is 0, the value of an unset field.
        /// </summary>
        DoNothing = 0,
        EnableThenPlay = 1,
    }
}
