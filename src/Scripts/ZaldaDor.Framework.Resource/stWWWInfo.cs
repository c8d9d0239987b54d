/*
 * Plain holder for one resource request, pairing its name, version and size with a completion
 * callback and that callback's user data.
 */
using UnityEngine;

namespace ZaldaDor.Framework.Resource
{
	public class stWWWInfo
	{
		public string m_resName;
		/// <summary>
		/// remote ver
		/// </summary>
		public int m_remoteVer;
		/// <summary>
		///  未经压缩的大小
		/// </summary>
		public int m_orgSize;
		public bool m_bOnlyDownload;
		public OnResourceResult m_PtrCallBack;
		public int m_UserDataCallBack;

		public stWWWInfo()
		{
			m_bOnlyDownload = false;
			m_PtrCallBack = null;
			m_UserDataCallBack = 0;
		}
	}
}
