/// <summary>
/// Two emotion pages at 0 and 1; EmotionPage_Count equals 2.
/// </summary>
public enum EmotionPage
{
    EmotionPage_One,
    EmotionPage_Two,
    EmotionPage_Count
}
