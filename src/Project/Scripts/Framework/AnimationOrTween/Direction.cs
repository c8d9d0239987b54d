namespace AnimationOrTween
{
    /// <summary>
    /// Direction tells the animation which way to move.
    /// </summary>

    public enum Direction
    {
        /// <summary>
        /// Reverse and Forward are -1 and 1, with Toggle at 0 between them.
        /// </summary>
        Reverse = -1,
        Toggle = 0,
        Forward = 1,
    }
}
