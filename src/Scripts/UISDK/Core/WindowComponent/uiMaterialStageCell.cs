/*
 * Shows one stage where a material can be obtained and jumps to it on click. SetData turns the
 * stage id into main and sub level numbers, keeps them for the click and formats them into the
 * label. It enables the button only when the stage is already unlocked.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Network;
using ZaldaDor.Framework.Misc;

/// <summary>
/// 合成材料获取子关卡组件
/// </summary>
public class uiMaterialStageCell : MonoBehaviour 
{
	public UILabel m_SectionStageName;
	public UIButton m_BtnGoTo;

	private int m_MainLevel;
	private int m_SubLevel;

	#region 设置数据外部调用
	/// <summary>
	/// 设置数据
	/// </summary>
	/// <param name="stageID"></param>
	public void SetData(int stageID)
	{
		// StageIDToLevel returns the main level and writes the sub level through the ref argument.
		this.m_MainLevel = CPveManager.StageIDToLevel (stageID, ref m_SubLevel);
		m_SectionStageName.text = 
			string.Format(CTextHelp.GetInstance ().GetText ("workshop_material_stage_desc"),
			              this.m_MainLevel, this.m_SubLevel);


		// 如果关卡解锁，则按钮可用，否则不可用
		m_BtnGoTo.isEnabled = CPveManager.GetInstance().IsUnlockedAlready(stageID);
	}
    #endregion

	#region 事件分发
	/// <summary>
	/// 所有的按钮点击，都经由此处分发
	/// </summary>
	/// <param name="destObj"></param>
	private void OnButtonClickProc(GameObject destObj)
	{
		if (null == destObj)
			return;
		
		switch (destObj.name)
		{
			// 前往获取 跳转到指定所选关卡 未解锁禁止点击
			case "btnGetMore":
				{
					// The jump uses the levels stored by the last SetData call.
					CPveManager.GetInstance ().SwitchToSpecifiedStage (m_MainLevel, m_SubLevel);
				}
				break;

			default:
				break;
		}
	}
	#endregion
}
