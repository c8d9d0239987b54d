/*
 * Editor-side resource manager that loads assets from Resources and caches them by lowercased
 * path, with a state for each path. Synchronous requests load at once. Asynchronous ones are
 * registered as WaitToLoad entries that a driver must take with PopAsyncTask and then pass to
 * DoResourceCoroutine. That second call loads the asset, stores it, fires the queued callbacks and
 * frees the single loading slot guarded by m_bInLoad.
 */
using System.Collections.Generic;
using UnityEngine;
using ZaldaDor.Framework.Misc;

namespace ZaldaDor.Framework.Resource
{
	public class CEditorResService : IResourceManager
	{
		/// <summary>
		/// Keys are lowercased paths; missing assets are cached as NotExist, so they are not
		/// retried until the cache is cleared.
		/// </summary>
		private Dictionary<string, ResData> m_SourceAll;
		// 是否在加载
		private bool m_bInLoad;

		public CEditorResService()
		{
			m_bInLoad = false;
			m_SourceAll = new Dictionary<string, ResData>();
		}
		
		/// <summary>
		/// Intentionally empty here: no entries are removed.
		/// </summary>
		public override void ClearSpecialCache(System.Predicate<string> func)
		{
			
		}
		
		/// <summary>
		/// Dropping every entry also discards pending async requests, whose callbacks then never
		/// fire.
		/// </summary>
		public override void ClearCache()
		{
			m_bInLoad = false ;
			m_SourceAll.Clear() ;
			Resources.UnloadUnusedAssets();
		}
		
		/// <summary>
		/// Returns true only when the lowercased path was cached.
		/// </summary>
		public override bool ClearCache(string path)
		{
			bool ret = false;
			path = path.ToLower();
			ResData data;
			if (m_SourceAll.TryGetValue(path, out data))
			{
				ret = true;
				Resources.UnloadAsset(data.m_ptrObj);
				m_SourceAll.Remove(path);
			}
			return ret;
		}
		
		public override Texture2D GetTexture(string texPath)
		{
			// A cached asset of another type yields null but stays cached.
			return (Object)CreateResource(texPath, false) as Texture2D;
		}
		
		public override AudioClip GetAudioClip(string soundPath)
		{
			return (Object)CreateResource(soundPath, false) as AudioClip;
		}
		
		/// <summary>
		/// Loads the prefab at the path and returns its Animation's default clip, or null when the
		/// prefab or component is missing.
		/// </summary>
		public override AnimationClip GetAnimationClip(string animPath)
		{
			GameObject go = GetGameObj(animPath);
			if (null == go || null == go.GetComponent<Animation>())
			{
				return null;
			}
			return go.GetComponent<Animation>().clip;
		}
		
		public override GameObject GetGameObj(string prefabPath)
		{
			return (Object)CreateResource(prefabPath, false) as GameObject;
		}
		
		/// <summary>
		/// UnKnow covers both an empty path and a path never requested.
		/// </summary>
		public override enumResState GetResState(string sourcePath)
		{
			if (string.IsNullOrEmpty(sourcePath))
			{
				return enumResState.enumResState_UnKnow;
			}
			sourcePath = sourcePath.ToLower();
			
			enumResState state = enumResState.enumResState_UnKnow;
			ResData data = null;
			bool find = m_SourceAll.TryGetValue(sourcePath, out data);
			if (find)
			{
				state = data.m_State;
			}
			return state;
		}
		
		/// <summary>
		/// Nothing is preloaded; the callback fires at once with a null object.
		/// </summary>
		public override void PrepareResource(string sourcePath, OnResourceResult callBack, int userData)
		{
			if (callBack != null)
				callBack(sourcePath, null, userData);
		}
		
		public override Object CreateResource(string sourcePath, bool bAsync, OnResourceResult callBack, int userData)
		{
			if (string.IsNullOrEmpty(sourcePath))
			{
				return null;
			}
			sourcePath = sourcePath.ToLower();
			
			// 判断是否已经加载
			Object res = null;
			ResData data = null;
			bool find = false;
			find = m_SourceAll.TryGetValue(sourcePath, out data);
			if (find && data.m_State == enumResState.enumResState_InMemory)
			{
				res = data.m_ptrObj;
			}
			// 已加载过资源,直接返回
			if (find)
			{
				if (data.m_State == enumResState.enumResState_InMemory
				    || data.m_State == enumResState.enumResState_NotExist)
				{
					if (callBack != null)
					{
						callBack(sourcePath, res, userData);
					}
					return res;
				}
				if (callBack != null)
				{
					data.m_ptrCallBack += (resName, resObj, resUser) => callBack(resName, resObj, userData);
				}
				return null;
			}
			
			// 其他按同步加载
			if (false == bAsync)
			{
				// Loaded GameObjects are bound by BindPageVariable before caching; a failed load
				// is cached as NotExist.
				res = Resources.Load(sourcePath);	
				GameObject go = res as GameObject;
				if (null != go)
				{
					CMiscHelp.BindPageVariable(go.transform);
					go = null;
				}
				ResData newData = new ResData();
				newData.m_ptrObj = res;
				newData.m_State = res != null ? enumResState.enumResState_InMemory : enumResState.enumResState_NotExist;
				m_SourceAll.Add(sourcePath, newData);
				if (callBack != null)
				{
					callBack(sourcePath, res, userData);
				}
				return res;
			}
			
			// 否则按异步加载
			LoadAsyncResource(sourcePath, callBack, userData);
			return null;
		}
		
		/// <summary>
		/// Returns null while a load is in flight or nothing is pending; otherwise claims the first
		/// WaitToLoad entry in dictionary order and marks the slot busy.
		/// </summary>
		public override string PopAsyncTask()
		{
			if (m_bInLoad)
			{
				return null;
			}
			
			string resourceName = null;
			foreach (KeyValuePair<string, ResData> pair in m_SourceAll)
			{
				if (pair.Value.m_State == enumResState.enumResState_WaitToLoad)
				{
					resourceName = pair.Key;
					// 加载中
					m_bInLoad = true;
					break;
				}
			}
			return resourceName;
		}
		
		/// <summary>
		/// Loads synchronously despite the name, then clears the busy flag so the next PopAsyncTask
		/// can proceed.
		/// </summary>
		public override void DoResourceCoroutine(string resName)
		{
			Object res = Resources.Load(resName);
			PushAsyncResult(resName, res);
			m_bInLoad = false;
		}
		
		/// <summary>
		/// Updates the entry and fires its chained callbacks with the stored userData; if the entry
		/// was removed meanwhile, it is recreated without callbacks.
		/// </summary>
		void PushAsyncResult(string name, Object result)
		{
			ResData data = null;
			if (m_SourceAll.TryGetValue(name, out data))
			{
				data.m_State = result != null ? enumResState.enumResState_InMemory : enumResState.enumResState_NotExist;
				data.m_ptrObj = result;
				if (data.m_ptrCallBack != null)
				{
					data.m_ptrCallBack(name, result, data.m_userData);
				}
			}
			else
			{
				data = new ResData();
				data.m_State = result != null ? enumResState.enumResState_InMemory : enumResState.enumResState_NotExist;
				data.m_ptrObj = result;
				m_SourceAll[name] = data;
			}
		}
		
		/// <summary>
		/// Registers only absent paths; the first requester's callback and userData become the
		/// entry's own.
		/// </summary>
		void LoadAsyncResource(string sourcePath, OnResourceResult callBack, int userData)
		{
			if (false == m_SourceAll.ContainsKey(sourcePath))
			{
				ResData data = new ResData();
				data.m_ptrObj = null;
				data.m_State = enumResState.enumResState_WaitToLoad;
				data.m_ptrCallBack = callBack;
				data.m_userData = userData;
				m_SourceAll.Add(sourcePath, data);
			}
		}


		private class ResData
		{
			public Object m_ptrObj;
			public enumResState m_State;
			// 异步加载完成后的回调
			public OnResourceResult m_ptrCallBack;
			public int m_userData;			
			
			public ResData()
			{
				m_State = enumResState.enumResState_UnKnow;
				m_ptrObj = null;
				m_ptrCallBack = null;
				m_userData = 0;
			}
		}
	}
}
