namespace ZaldaDor.Logic
{
    // Types of the PVE stage pass factors (IBeatKeyFactor.GetFactorType)
    public enum enumBeatKeyFactorType
    {
        TYPE_RESULT = 0,
        TYPE_WIN_POINT = 1,
        TYPE_SCORE = 2,
        TYPE_COMBO = 3,
    }
}
