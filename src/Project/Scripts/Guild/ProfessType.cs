/// <summary>
/// Identifier strings: three are button-style names, and the rest are numeric text in a 1001 to
/// 1004 group and a 2001 to 2002 group. They must be matched as text, not as parsed numbers.
/// </summary>
public static class ProfessType
{
	public const string ProfessType_Close = "btn_close";
	public const string ProfessType_Mg = "1001";					//名誉范围
	public const string ProfessType_Bh = "1002";					//舞会举办地点
	public const string ProfessType_Xs = "1003";					//戏剧上演时间
	public const string ProfessType_Sj = "1004";					//舞会举办时间
	public const string ProfessType_Accept = "Btn_Accept";			//接受舞会邀请确认按钮
	public const string ProfessType_Refuse = "Btn_Refuse";			//拒绝舞会邀请确认按钮
	public const string ProfessType_OtherAccept = "2001";			//面谈确认接受
	public const string ProfessType_OtherRefuse = "2002";			//面谈拒绝确认接受
}
