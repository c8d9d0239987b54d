/// <summary>
/// 加载进度步骤
/// </summary>
public enum enumLoadingStep
{
    enumLoadingStep_WaitUnKnow = -1,    //未知
    enumLoadingStep_WaitServer = 0,     //等服务器准备好
    enumLoadingStep_WaitRoles = 1,      //等主角副角客户端加载完毕
    enumLoadingStep_WaitScene = 2,      //等场景加载完成
    enumLoadingStep_WaitMusic = 3,      //等音乐加载完成
    enumLoadingStep_WaitDanceConfig = 4,//等动作配置读取完毕
    enumLoadingStep_WaitGameConfig = 5, //等小游戏配置读取完毕
    /// <summary>
    /// AllDone is 10, not 6; code comparing steps by value must not assume the numbers run without
    /// gaps.
    /// </summary>
    enumLoadingStep_AllDone = 10,       //大家都准备好可以马上启动了
}
