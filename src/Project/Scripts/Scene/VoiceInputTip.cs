/// <summary>
/// Voice input tip kinds 0 to 2; enumVoiceInputTip_Count equals 3.
/// </summary>
public enum enumVoiceInputTip
{
    enumVoiceInputTip_Start,        //开始输入
    enumVoiceInputTip_Stop,         //停止输入
    enumVoiceInputTip_NotEnoughTime, //输入时间少于1秒
    enumVoiceInputTip_Count
}
