namespace ZaldaDor.Framework
{
    // Difficulty of a song (beat key sequences beatKeyEasy, beatKey, beatKeyHard)
    public enum enumDifficutyLevel
    {
        Easy = 0,
        Normal = 1,
        Hard = 2,
        Max = 3,
    }

    // Area of a song (attribute "Area" of the music list)
    public enum enumMusicArea
    {
        enumMusicArea_Other = 0,
        enumMusicArea_CN = 1,
        enumMusicArea_EN = 2,
        enumMusicArea_JK = 3,
    }
}
