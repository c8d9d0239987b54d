/*
 * Keeps a list of named animation sequences, each with its own time range, elapsed clock and
 * optional listener, and drives them through Update, OnAfterUpdate and OnPaint, all of which do
 * nothing while paused. Sequences come from an XML document whose root children each become one
 * sequence. With the package system on, LoadFromXml only records the path and requests the
 * resource; the first IsReady call with an empty list then parses it and enables the music section
 * and beat-key sequences for the current dance play mode, key mode and level. Once a sequence's
 * clock runs more than ten seconds past its end it is skipped, and outside edit mode with
 * auto-stop on it is removed and its listener gets an end event. InvokDownLoadTask separately
 * scans the same kind of XML to start downloads for camera and role animation nodes.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using UnityEngine;

namespace ZaldaDor.Framework.Movie
{
	public class CAnimSystem
	{
		///动作播放控制数据
		protected class CSequenceData
		{
			public CAnimSequence m_pSequence;
			public IAnimListener m_pCallback;
			public float m_fStart;
			public float m_fEnd;
			public float m_fCurrent;
			
			public CSequenceData()
			{
				m_pSequence = null;
				m_pCallback = null;
				m_fStart = 0.0f;
				m_fEnd = 0.0f;
				m_fCurrent = 0.0f;
			}
			
			/// <summary>
			/// Only m_fEnd bounds playback: with m_fEnd 30 the sequence stays valid until
			/// m_fCurrent passes 40.
			/// </summary>
			public bool IsValid()
			{
				//允许10秒的误差
				return m_fCurrent <= m_fEnd + 10 ? true : false;
			}
		}
		
		private bool m_bPaused;
		private bool m_bEditMode;
		private bool m_bIntroduceMode;
		/// <summary>
		/// Insertion order is kept; lookups by name scan it linearly and take the first match.
		/// </summary>
		private List<CSequenceData> m_SequenceAll;

		/// <summary>
		/// Global clock returned by Tell(); advanced by Update, overwritten by Seek and zeroed by
		/// Reset, but it never drives any sequence.
		/// </summary>
		private float m_curTime;
		private bool m_bOverTimeAutoStop = true;
		/// <summary>
		/// Level last passed to ChooseBeatKeyData; defaults to 1 and is re-applied when IsReady
		/// performs a deferred load.
		/// </summary>
		private int m_musicLevel;
		/// <summary>
		/// Path of a config requested through the package system but not yet parsed; set by
		/// LoadFromXml and cleared by IsReady, Reset and DelSequenceAll.
		/// </summary>
		private string m_musicCfgPath;
		/// <summary>
		/// Names of sequences found expired during one Update pass, cleared at the start of each
		/// pass.
		/// </summary>
		private BetterList<string> m_vStopList;
		
		public CAnimSystem()
		{
			m_bOverTimeAutoStop = true;
			m_musicLevel = 1;
			m_SequenceAll = new List<CSequenceData>();
			m_curTime = 0.0f;
			m_musicCfgPath = string.Empty;
			m_vStopList = new BetterList<string>();
		}
		
		/// 设置序列到时间后是否自动销毁
		public void SetOverTimeAutoStop(bool bAutoStop)
		{
			m_bOverTimeAutoStop = bAutoStop;
		}
		
		/// 获取序列个数
		public int GetSequenceCount()
		{
			return m_SequenceAll.Count;
		}
		
		/// 获取序列名称
		public string GetSequenceName(int nIndex)
		{
			if (0 > nIndex || GetSequenceCount() <= nIndex)
				return string.Empty;
			
			return m_SequenceAll[nIndex].m_pSequence.Name;
		}

		public bool IfCfgNotExist()
		{
			// True only when the resource manager reports the pending config path as not existing.
			if (Resource.IResourceManager.GetInstance().GetResState(this.m_musicCfgPath) == Resource.enumResState.enumResState_NotExist)
			{
				return true;
			}

			return false;
		}
		
		/// 资源是否加载完成
		public bool IsReady()
		{
			// Without the package system LoadFromXml parses synchronously, so there is never
			// anything to wait for.
			if(!Resource.CResourceAdapter.GetInstance().IfUsePkgSystem())
			{
				return true;
			}
			
			//如果名单为空，需要预先加载取得
			if (0 == m_SequenceAll.Count)
			{
				//1、判断m_musicCfgPath
				if(string.IsNullOrEmpty(m_musicCfgPath))
				{
					return false;
				}

				// The deferred load requested by LoadFromXml happens here: the config is fetched,
				// parsed into sequences, and section and beat-key selection is applied with the
				// stored level, since those choices need the sequences to exist. LoadXml throws on
				// malformed text and nothing here catches it.
				UnityEngine.TextAsset textAsset = (TextAsset)Resource.IResourceManager.GetInstance().CreateResource(m_musicCfgPath, true);
				if(null == textAsset)
				{
					return false;
				}

				XmlDocument doc = new XmlDocument();
				doc.LoadXml(textAsset.text);
				LoadFromXml(doc);
				ChooseMusicSection();
				ChooseBeatKeyData(m_musicLevel);
				doc = null;
				textAsset = null;
				Resource.IResourceManager.GetInstance().ClearCache(m_musicCfgPath);
				m_musicCfgPath = string.Empty;
			}
			//2、判断序列中的元素
			for (int i = 0; i < m_SequenceAll.Count; i++)
			{
				// Ready only when every node of every sequence reports ready; the first node that
				// is not ready ends the check with false.
				CSequenceData data = m_SequenceAll[i];
				if (null != data.m_pSequence)
				{
					int numNode = data.m_pSequence.GetNodeCount();
					for (int j = 0; j < numNode; j++)
					{
						if (false == data.m_pSequence.GetNode(j).IsReady())
							return false;
					}
				}
			}
			
			return true;
		}
		
		//计算结果
		public void OnAfterUpdate()
		{
			// Unlike Update, no time is advanced here and expired sequences are skipped but never
			// removed.
			if(this.m_bPaused)
				return;
			
			for (int i = 0; i < m_SequenceAll.Count; i++)
			{
				CSequenceData data = m_SequenceAll[i];
				if (data.IsValid())
					data.m_pSequence.OnAfterUpdate();
			}
		}

		/// 帧刷新
		public void Update(float fTimeDelta)
		{
			if (this.m_bPaused)
				return;
			
			// The global clock advances even when no sequence exists; each sequence keeps its own
			// clock below.
			m_curTime += fTimeDelta;
			stAnimParam param;
			param = new stAnimParam();
			param.m_fTimeDelta = fTimeDelta;
			// One param object serves every sequence in this frame; only m_fTimeElapsed changes
			// per sequence.
			param.m_fFps = CRoot.GetInstance().GetTimerCtrl().Fps();

			//1、首先更新到当前需要停止播放的序列
			if (m_bOverTimeAutoStop)
			{
				m_vStopList.Clear();
				for (int i = 0; i < m_SequenceAll.Count; i++)
				{
					CSequenceData data = m_SequenceAll[i];
					// The clock is advanced before the validity test, so a sequence is treated as
					// expired on the very frame its time passes m_fEnd plus 10.
					data.m_fCurrent += fTimeDelta;
					// m_bOverTimeAutoStop在编辑器为false，在程序运行时为ture，
					// 为了解决一个UI界面中包含多个Sequence的问题，
					// 在此处为false，可以不需要移除，达到一致的编辑器效果
					if (false == data.IsValid())
					{
						// 在这里进入的就是播放结束的Sequence
						// 使用临时数据来保存关闭的Sequence，防止迭代器自动增加
						if(!IsEditMode())
						{
							m_vStopList.Add(data.m_pSequence.Name);
						}
						// In edit mode an expired sequence stays in the list and is just skipped
						// each frame.
						continue;
					}

					param.m_fTimeElapsed = data.m_fCurrent;
					data.m_pSequence.OnUpdate(param);
				}

				for (int i = 0; i < m_vStopList.size; i++)
				{
					// Each StopSequence call removes the entry and fires its listener's end event.
					this.StopSequence(m_vStopList[i]);
				}
			}
			else
			{
				// Without auto-stop nothing is removed; expired sequences keep accumulating time
				// and are skipped.
				for (int i = 0; i < m_SequenceAll.Count; i++)
				{
					CSequenceData data = m_SequenceAll[i];
					data.m_fCurrent += fTimeDelta;
					if (false == data.IsValid())
						continue;

					param.m_fTimeElapsed = data.m_fCurrent;
					data.m_pSequence.OnUpdate(param);
				}
			}
		}

		/// 定位进度
		public void Seek(float fTime)
		{
			// Every sequence's clock jumps to the same absolute time, disabled ones included, but
			// only enabled sequences have their nodes repositioned.
			m_curTime = fTime;
			for (int i = 0; i < m_SequenceAll.Count; i++)
			{
				CSequenceData data = m_SequenceAll[i];
				data.m_fCurrent = fTime;
				
				//2.2、调整动作线
				if (data.m_pSequence != null && data.m_pSequence.IsEnable())
				{
					for (int j = 0; j < data.m_pSequence.GetNodeCount(); j++)
					{
						CAnimNode node = data.m_pSequence.GetNode(j);
						node.Seek(fTime);
					}
				}
			}
		}
		
		public void SortByTime()
		{
			// Expects every entry to hold a sequence, since it is dereferenced without a check.
			for (int i = 0; i < m_SequenceAll.Count; i++)
			{
				m_SequenceAll[i].m_pSequence.SortByTime();
			}
		}
		
		/// 获取状态
		public bool IsPlaying()
		{
			// Reflects only the pause flag, so it is true even when no sequence is loaded.
			return !m_bPaused;
		}

		public void OnPaint()
		{
			if (m_bPaused)
				return;
			
			for (int i = 0; i < m_SequenceAll.Count; i++)
			{
				CSequenceData data = m_SequenceAll[i];
				if (data.IsValid())
					data.m_pSequence.OnPaint();
			}
		}
		
		public CAnimSequence GetBeatKeySequenceByLevel(int level)
		{
			// QTE mode picks a name by level (0 easy, 1 the plain beatKey, 2 hard), while classic
			// mode ignores level and picks by whether the play mode is normal. A level outside 0
			// to 2, or another key mode, leaves the name at its initial value for the search.
			string name = string.Empty;
			
			if(DanceMode.CDanceModeManager.KeyMode == DanceMode.ENUM_KEY_MODE.KEY_MODE_QTE)
			{
				if (level == 0)
				{
					name = "beatKeyEasy";
				}
				else if (level == 1)
				{
					name = "beatKey";
				}
				else if (level == 2)
				{
					name = "beatKeyHard";
				}
			}
			else if(DanceMode.CDanceModeManager.KeyMode == DanceMode.ENUM_KEY_MODE.KEY_MODE_CLASSICS)
			{
				name = DanceMode.CDanceModeManager.PlayMode == DanceMode.ENUM_PLAY_MODE.PLAY_MODE_NORMAL?"classicalKeyNormal":"classicalKeyNormalScore";
			}
			
			for (int i = 0; i < m_SequenceAll.Count; i++)
			{
				if (null != m_SequenceAll[i].m_pSequence)
				{
					if (m_SequenceAll[i].m_pSequence.Name.CompareTo(name) == 0)
					{
						return m_SequenceAll[i].m_pSequence;
					}
				}
			}

			return null;
		}
		
		///选择音乐段的逻辑
		public void ChooseMusicSection()
		{
			// Only musicSection and musicSectionClassical are touched. QTE keys enable
			// musicSection and disable the classical one in both play modes; classic keys disable
			// both in score mode but enable only musicSectionClassical otherwise.
			for (int i = 0; i < m_SequenceAll.Count; i++)
			{
				CAnimSequence seq = m_SequenceAll[i].m_pSequence;
				if(seq == null)
					continue;
				if (DanceMode.CDanceModeManager.PlayMode == DanceMode.ENUM_PLAY_MODE.PLAY_MODE_SCORE)
				{
					if (DanceMode.CDanceModeManager.KeyMode == DanceMode.ENUM_KEY_MODE.KEY_MODE_QTE)
					{
						if (seq.Name.CompareTo("musicSection") == 0)
						{
							seq.SetEnable(true);
						}
						else if (seq.Name.CompareTo("musicSectionClassical") == 0)
						{
							seq.SetEnable(false);
						}
					}
					else if (DanceMode.CDanceModeManager.KeyMode == DanceMode.ENUM_KEY_MODE.KEY_MODE_CLASSICS)
					{
						if (seq.Name.CompareTo("musicSection") == 0 || seq.Name.CompareTo("musicSectionClassical") == 0)
						{
							seq.SetEnable(false);
						}
					}
				}
				else 
				{
					if (DanceMode.CDanceModeManager.KeyMode == DanceMode.ENUM_KEY_MODE.KEY_MODE_QTE)
					{
						if (seq.Name.CompareTo("musicSection") == 0)
						{
							seq.SetEnable(true);
						}
						else if (seq.Name.CompareTo("musicSectionClassical") == 0)
						{
							seq.SetEnable(false);
						}
					}
					else if (DanceMode.CDanceModeManager.KeyMode == DanceMode.ENUM_KEY_MODE.KEY_MODE_CLASSICS)
					{
						if (seq.Name.CompareTo("musicSection") == 0)
						{
							seq.SetEnable(false);
						}
						else if (seq.Name.CompareTo("musicSectionClassical") == 0)
						{
							seq.SetEnable(true);
						}
					}
				}
			}
		}
		
		public void ChooseBeatKeyData(int level)
		{

			// Stored so a deferred load in IsReady re-applies the same level.
			this.m_musicLevel = level;
			for (int i = 0; i < m_SequenceAll.Count; i++)
			{
				CAnimSequence seq = m_SequenceAll[i].m_pSequence;
				if(seq == null)
					continue;
				string name = seq.Name;
				
				// In score mode the key mode is not checked: beatKey sequences follow the level
				// and in the classicalKey family only classicalKeyNormalScore is enabled. Example:
				// level 2 enables beatKeyHard and disables beatKeyEasy and beatKey.
				if (DanceMode.CDanceModeManager.PlayMode == DanceMode.ENUM_PLAY_MODE.PLAY_MODE_SCORE)
				{
					if(name.StartsWith("beatKey"))
					{
						if (name.CompareTo("beatKeyEasy") == 0)
						{
							seq.SetEnable(0 == level);
						}
						else if (name.CompareTo("beatKey") == 0)
						{
							seq.SetEnable(1 == level);
						}
						else if (name.CompareTo("beatKeyHard") == 0)
						{
							seq.SetEnable(2 == level);
						}
						else if(name.StartsWith("classicalKey"))
						{
							seq.SetEnable(false);
						}
					}
					else
					{
						if(name.StartsWith("classicalKey"))
						{
							seq.SetEnable(0 == name.CompareTo("classicalKeyNormalScore"));
						}
					}
				}
				else
				{
					// Outside score mode each key mode enables only its own family: QTE enables
					// the beatKey name matching the level and disables every classicalKey
					// sequence, classic enables exactly classicalKeyNormal and disables every
					// beatKey sequence. Names matching none of these tests keep their current
					// enable state.
					if (DanceMode.CDanceModeManager.KeyMode == DanceMode.ENUM_KEY_MODE.KEY_MODE_QTE)
					{
						if (name.CompareTo("beatKeyEasy") == 0)
						{
							seq.SetEnable(0 == level);
						}
						else if (name.CompareTo("beatKey") == 0)
						{
							seq.SetEnable(1 == level);
						}
						else if (name.CompareTo("beatKeyHard") == 0)
						{
							seq.SetEnable(2 == level);
						}
						else if(name.StartsWith("classicalKey"))
						{
							seq.SetEnable(false);
						}
					}
					else if (DanceMode.CDanceModeManager.KeyMode == DanceMode.ENUM_KEY_MODE.KEY_MODE_CLASSICS)
					{
						if (name.StartsWith("classicalKeyNormal"))
						{
							seq.SetEnable(0 == name.CompareTo("classicalKeyNormal"));
						}
						else if(name.StartsWith("beatKey"))
						{
							seq.SetEnable(false);
						}
					}
				}
			}
		}
		
		/// 复位
		public void Reset()
		{
			// Rewinds clocks and nodes but keeps every sequence, listener and time range. Clearing
			// the pending path means that, while the list is empty, IsReady returns false until
			// LoadFromXml is called again.
			for (int i = 0; i < m_SequenceAll.Count; i++)
			{
				CSequenceData data = m_SequenceAll[i];
				
				if (null != data)
				{
					data.m_fCurrent = 0.0f;
					if(data.m_pSequence != null)
					{
						int numNode = data.m_pSequence.GetNodeCount();
						for (int j = 0; j < numNode; j++)
						{
							data.m_pSequence.GetNode(j).Reset();
						}
					}
				}
			}
			
			m_curTime = 0.0f;
			m_musicCfgPath = string.Empty;
		}

		/// 暂停
		public void Pause()
		{
			m_bPaused = true;
		}
		
		/// 播放
		public void Resume()
		{
			m_bPaused = false;
		}

		/// 获取序列
		public CAnimSequence GetSequence(string name)
		{
			CSequenceData data = FindSequence(name);
			if (data != null)
				return data.m_pSequence;
			
			return null;
		}
		
		public CAnimSequence GetSequence(int index)
		{
			if (0 > index || GetSequenceCount() <= index)
				return null;
			
			return m_SequenceAll[index].m_pSequence;
		}
		
		//未找到则创建
		public CAnimSequence CreateSequence(string name)
		{
			//若已存在则直接返回
			CSequenceData data = FindSequence(name);
			// An existing name returns the same sequence, so names stay unique through this
			// method.
			if (data != null && data.m_pSequence != null)
				return data.m_pSequence;
			
			data = new CSequenceData();
			data.m_pSequence = new CAnimSequence();
			data.m_pSequence.Name = name;
			
			m_SequenceAll.Add(data);
			
			return data.m_pSequence;
		}

		/// 序列是否存在
		public bool IsSequenceExist(string name)
		{
			int index = FindSequenceIndex(name);

			return (Common.INVALID_ID != index)?true:false;
		}
		
		/// 当前播放进度
		public float Tell()
		{
			return m_curTime;
		}
		
		/// 序列播放进度
		public float Tell(string name)
		{
			// Returns the sequence's own clock, not the global one; unknown names give 0.
			CSequenceData data = FindSequence(name);
			if (data != null && data.m_pSequence != null)
				return data.m_fCurrent;
			
			return 0.0f;
		}
		
		/// 停止指定序列
		public bool StopSequence(string name)
		{
			// The entry is removed before the listener is called, so during its end event the
			// sequence is no longer found by name. Returns false for an unknown name.
			int index = FindSequenceIndex(name);
			if (Common.INVALID_ID == index)
				return false;
			
			CSequenceData data = m_SequenceAll[index];
			
			IAnimListener pCallback = data.m_pCallback;
			CAnimSequence pSequence = data.m_pSequence;
			m_SequenceAll.RemoveAt(index);
			
			if (pCallback != null)
			{
				pCallback.OnAnimEvent(enumAnimEventType.ANIM_EVENT_END, pSequence);
			}
			return true;
		}
		
		/// 删除指定序列
		public void DelSequence(string seqName)
		{
			// Unlike StopSequence, the listener gets no end event.
			int index = FindSequenceIndex(seqName);
			if (0 <= index)
				m_SequenceAll.RemoveAt(index);
		}
		
		/// 删除所有序列
		public void DelSequenceAll()
		{
			// Also drops the pending config path and, under the package system, the role cache;
			// LoadFromXml(XmlDocument) calls this first, so loading replaces the whole set.
			m_SequenceAll.Clear();
			m_musicCfgPath = string.Empty;
			if(Resource.CResourceAdapter.GetInstance().IfUsePkgSystem())
			{
				CAnimRoleCacheManager.GetInstance().Clear();
			}
		}
		
		/// 设置序列的回调函数
		public bool SetSequenceListener(string name, IAnimListener listener)
		{
			CSequenceData data = FindSequence(name);
			if (data == null || data.m_pSequence == null)
				return false;
			
			// A null listener is accepted and just stops end events for that sequence.
			data.m_pCallback = listener;
			return true;
		}
		
		/// 设置时间范围
		public bool SetSequenceTimeRange(string name, float fStart, float fEnd)
		{
			CSequenceData data = FindSequence(name);
			if (data == null)
				return false;
			
			// Of these two values, IsValid reads only m_fEnd.
			data.m_fStart = fStart;
			data.m_fEnd = fEnd;
			return true;
		}
		
		/// 获取时间范围
		public bool GetSequenceTimeRange(string name, ref float fStart, ref float fEnd)
		{
			CSequenceData data = FindSequence(name);
			if (data == null)
				return false;
			
			fStart = data.m_fStart;
			fEnd = data.m_fEnd;
			return true;
		}

		//进入游戏时get下载计划
		public static bool InvokDownLoadTask(string strDocumentPath)
		{
			// Static and independent of any instance; without the package system there is nothing
			// to download and it returns true at once.
			if(Resource.CResourceAdapter.GetInstance().IfUsePkgSystem())
			{
				TextAsset textAsset = (TextAsset)Resource.IResourceManager.GetInstance().CreateResource(strDocumentPath, true);
				if(null == textAsset)
				{
					return false;
				}

				XmlDocument doc = new XmlDocument();
				// Malformed XML yields false before any download is started.
				try
				{
					doc.LoadXml(textAsset.text);
				}
				catch
				{
					doc = null;
					textAsset = null;
					return false;
				}

				XmlNode element = doc?.DocumentElement;
				XmlNodeList xmlNodeList = element?.ChildNodes;
				
				if (null == xmlNodeList)
				{
					return false;
				}

				List<string> listStream = new List<string>();
				for (int i = 0; i < xmlNodeList.Count; ++i)
				{
					XmlElement sequence = (XmlElement)xmlNodeList.Item(i);
					string seqName = sequence.GetAttribute("name");
					if(string.IsNullOrEmpty(seqName))
						continue;

					// Only root children named camera or roleAnim are scanned; within them, each
					// child's uniqueName selects which node class extracts its download entry, and
					// other names are ignored.
					if (String.Compare ("camera", seqName) == 0 || String.Compare ("roleAnim", seqName) == 0) {
						for (int j = 0; j < sequence.ChildNodes.Count; j++) {
							XmlElement conditionEle = (XmlElement)sequence.ChildNodes.Item (j);
							string cname = conditionEle.GetAttribute ("uniqueName");
							if(!string.IsNullOrEmpty(cname))
							{
								string downloadIssue = string.Empty;
								if(cname.CompareTo("CameraUnityAnim") == 0)
								{
									downloadIssue = CCameraUnityAnim.DeserialDownLoadIssue(conditionEle);
									// Duplicate entries are dropped so each is requested once.
									if(!listStream.Contains(downloadIssue))
									{
										listStream.Add(downloadIssue);
									}
								}
								else if(cname.CompareTo("CAnimNodeRole") == 0)
								{
									downloadIssue = CAnimNodeRole.DeserialDownLoadIssue(conditionEle);
									if(!listStream.Contains(downloadIssue))
									{
										listStream.Add(downloadIssue);
									}
								}
							}
						}
					}
				}

				// The cast requires the manager instance to be a CPkgResService; the collected
				// list, possibly empty, is handed over in one call.
				Resource.CPkgResService rs = (Resource.CPkgResService)Resource.IResourceManager.GetInstance();
				rs.StartDownLoadTask(listStream);

				doc = null;
				textAsset = null;
				
				return true;
			}
			return true;
		}

		//拉取数据
		public bool LoadFromXmlByMusicID(int musicID)
		{
			return LoadFromXmlByMusicID(musicID, null, 0);
		}

		public bool LoadFromXmlByMusicID(int musicID, Resource.OnResourceResult resReadyCallback, int userData)
		{
			// Example: music ID 1024 maps to the path SoundInfo/1024.
			return LoadFromXml(string.Format("SoundInfo/{0:D}", musicID), resReadyCallback, userData);
		}

		//从文件中加载动画系统
		public bool LoadFromXml(string strDocumentPath)
		{
			return LoadFromXml(strDocumentPath, null, 0);
		}

		//从文件中加载动画系统
		public bool LoadFromXml(string strDocumentPath, Resource.OnResourceResult resReadyCallback, int userData)
		{
			// With the package system, true only means the request was issued; parsing waits for
			// IsReady, and the callback goes to the resource manager. Without it loading is
			// synchronous and the callback and userData are not used.
			if (Resource.CResourceAdapter.GetInstance().IfUsePkgSystem())
			{
				m_musicCfgPath = strDocumentPath;
				Resource.IResourceManager.GetInstance().CreateResource(strDocumentPath, true, resReadyCallback, userData);
				return true;
			}
			else
			{
				XmlDocument doc = GetMovieConfig(strDocumentPath);
				bool result = LoadFromXml(doc);
				return result;
			}
		}
		
		private bool LoadFromXml(XmlDocument element)
		{
			// Clearing happens before the document is checked, so a null document or one without a
			// root leaves the system empty and returns false.
			this.DelSequenceAll();
			
			XmlNode rootElement = element?.DocumentElement;
			XmlNodeList xmlNode = rootElement?.ChildNodes;
			if (null == xmlNode)
				return false;
			
			for (int i = 0; i < xmlNode.Count; ++i)
			{
				XmlElement sequence = (XmlElement)xmlNode.Item(i);
				string name = sequence.GetAttribute("name");
				if (string.IsNullOrEmpty(name))
					continue;
				
				// A root child named description carries no sequence and is skipped.
				if (String.Compare("description", name) == 0)
					continue;
				
				// A repeated name yields the existing sequence, so a later element with that name
				// is deserialized into it and overwrites its times.
				CreateSequence(name);
				CSequenceData data = FindSequence(name);
				data.m_pSequence.Name = name;
				// Missing startTime or endTime reads as 0; with endTime 0 the sequence counts as
				// expired once its clock passes 10.
				data.m_fStart = Misc.CMiscHelp.GetXmlElemFloat(sequence, "startTime", 0f);
				data.m_fEnd = Misc.CMiscHelp.GetXmlElemFloat(sequence, "endTime", 0f);
				data.m_pSequence.DeserialFromXml(sequence);
			}
			
			return true;
		}

		public bool IsEditMode()
		{
			return m_bEditMode;
		}
		
		public void SetEditMode(bool bEditorMode)
		{
			m_bEditMode = bEditorMode;
		}

		public bool IsIntroduceMode()
		{
			return m_bIntroduceMode;
		}
		
		public void SetIntroduceMode(bool bIntroMode)
		{
			m_bIntroduceMode = bIntroMode;
		}

		//------------------------------------------
		// 功能函数
		//------------------------------------------

		private static XmlDocument GetMovieConfig(string documentPath)
		{
			// Loads synchronously and clears the resource cache on success and failure alike; any
			// exception, an XML parse error included, is logged and turned into null.
			if (string.IsNullOrEmpty(documentPath))
				return null;
			
			XmlDocument doc = null;
			try
			{
				UnityEngine.TextAsset instance = (TextAsset)Resource.IResourceManager.GetInstance().CreateResource(documentPath, false);
				if (null == instance)
					return null;
				
				doc = new XmlDocument();
				doc.LoadXml(instance.text);
				Resource.IResourceManager.GetInstance().ClearCache(documentPath);
				return doc;
			}
			catch (System.Exception except)
			{
				IHelp.GetLogManager().LogFile(except.ToString());
				Resource.IResourceManager.GetInstance().ClearCache(documentPath);
				return null;
			}
		}
		
		protected int FindSequenceIndex(string name)
		{
			// A null name is never matched.
			if (null == name)
				return Common.INVALID_ID;
			
			for (int i = 0; i < m_SequenceAll.Count; i++)
			{
				CSequenceData data = m_SequenceAll[i];
				// String.Compare here is culture-sensitive; the first matching entry wins.
				if (String.Compare(name, data.m_pSequence.Name) == 0)
					return i;
			}
			
			return Common.INVALID_ID;
		}
		
		protected CSequenceData FindSequence(string name)
		{
			int index = FindSequenceIndex(name);
			if (Common.INVALID_ID == index)
				return null;
			
			return m_SequenceAll[index];
		}
	}
}
