/*
 * Holds the shared resource-service state and exposes it through the manager base class. IResHelp
 * is a lazy singleton. It keeps a high-priority-mode flag and a set of protected resource names,
 * stored lowercased so lookups ignore case. It also provides static path predicates used to clear
 * avatar and item-icon caches selectively. IResourceManager.GetInstance creates either the package
 * service or the editor service, depending on CResourceAdapter's package flag. Its protected-set
 * and high-mode methods forward to IResHelp, so both implementations share one state.
 * ForceClearAll empties the protected set before calling ClearCache, which means the package
 * service's protected-name filter keeps nothing during that clear.
 */
using UnityEngine;
using System.Collections;
using ZaldaDor.Framework.Scene;

namespace ZaldaDor.Framework.Resource
{
/// <summary>
/// 单例，通过GetInstance访问
/// </summary>
public class IResHelp
{
    private static IResHelp s_Instance = null;
    /// <summary>
    /// Only key membership matters; the stored value 1 is never read.
    /// </summary>
    private Hashtable m_dicProtectedRes;              //永久不清除的系统资源装载容器
    private bool m_bHighMode;

    private IResHelp()
    {
        m_dicProtectedRes = new Hashtable();
        m_bHighMode = false;
    }

    public static IResHelp GetInstance()
    {
        if (null != s_Instance)
        {
            return s_Instance;
        }

        s_Instance = new IResHelp();

        return s_Instance;
    }

    public void BeginHighMode()
    {
        m_bHighMode = true;
    }

    public void EndHighMode()
    {
        m_bHighMode = false;
    }

    public bool IfHighMode()
    {
        return m_bHighMode;
    }

    // 将指定的资源装入受保护容器
    public void PushProtecedRes(string resName)
    {
        if (string.IsNullOrEmpty(resName))
        {
            return;
        }

        // Lowercasing makes "UI/Logo" and "ui/logo" the same key, and every method of this class
        // applies it.
        string resPath = resName.ToLower();
        // A repeated push is ignored and no count is kept, so one ClearProtectedRes call
        // unprotects a name however many times it was pushed.
        if (!m_dicProtectedRes.ContainsKey(resPath))
        {
            m_dicProtectedRes.Add(resPath, 1);
        }
    }

    //强力清理清理ALL资源...
    public void ClearAllProtectedRes()
    {
        m_dicProtectedRes.Clear();
  
    }

    public void ClearProtectedRes(string resName)
    {
        if (string.IsNullOrEmpty(resName))
        {
            return;
        }

        string resPath = resName.ToLower();
        if (m_dicProtectedRes.ContainsKey(resPath))
        {
            m_dicProtectedRes.Remove(resPath);
        }
    }

	// 判断指定资源是否受保护
    public bool IfProtectedRes(string resName)
    {
        if (string.IsNullOrEmpty(resName))
        {
            return false;
        }

        string resPath = resName.ToLower();
        bool found = m_dicProtectedRes.ContainsKey(resPath);
        return found;
    }
	
	public static bool _FunPathDanceAnim(string resName)
    {
		// This is a case-sensitive prefix test with no null check, so callers must pass a
		// non-null, already lowercased name.
		return resName.StartsWith("model/skeleton/dance/");
	}
	
	public static bool _FunPathDanceCamera(string resName)
    {
		return resName.StartsWith("camera/");
	}
	
	public static bool _FunPathAvatar(string resName)
	{
		// Any name that passes the "modelitems/" prefix test is at least 11 characters long
		// anyway. This guard therefore mainly screens out null and empty names.
		if (string.IsNullOrEmpty(resName) || 10 >= resName.Length)
        {
            return false;
        }
		
        // For example, "modelitems/1/02/00005" counts as avatar, while the same path ending in
        // "icon" does not. The icon predicate below takes exactly those names, so the two
        // predicates split the "modelitems/" names between them.
        if (resName.StartsWith("modelitems/") &&
            !resName.EndsWith("icon"))
        {
            return true;
        }

        return false;
	}

    public static bool _FunPathModelItemIcon(string resName)
    {
		if (string.IsNullOrEmpty(resName) || 10 >= resName.Length)
        {
            return false;
        }
		
        if (resName.StartsWith("modelitems/")&&
            resName.EndsWith("icon"))
        {
            return true;
        }

        return false;
    }
	
	// 清掉所有avatar相关的资源
	public static void ClearAllAvatarResource()
	{
		// Does nothing when the package system is off, because the editor service keeps no package
		// caches to clear.
		if (!CResourceAdapter.GetInstance().IfUsePkgSystem())
        {
            return;
        }
		
		//复位所有已初始化出来的的数据
		int _IndexSObj = 0;
		ISceneBaseObj _Obj = null;
		// Walks the role objects by increasing index until GetRoleObj returns null, and calls
		// HoldResources on each one before the cache is cleared.
		while ((_Obj = IHelp.GetSceneManager().GetRoleObj(_IndexSObj ++)) != null)
		{
			_Obj.HoldResources();
		}
		
		//清理资源
		IResourceManager.GetInstance().ClearSpecialCache(_FunPathAvatar);
		
		//清除强力桩
		IResourceManager.GetInstance().ClearAllProtectedRes();
	}

    /// <summary>清理itemicon缓存</summary>
    public static void ClearAllModelItemIcon()
    {
        if (!CResourceAdapter.GetInstance().IfUsePkgSystem())
        {
            return;
        }
        IResourceManager.GetInstance().ClearSpecialCache(_FunPathModelItemIcon);
    }
}

// 资源服务
public abstract class IResourceManager
{
    /// <summary>
    /// 此类的对象指针只能通过静态方法GetInstance获得
    /// </summary>
    protected IResourceManager()
    {

    }

    private static IResourceManager s_Instance = null;
    /// <summary>
    /// 获得资源管理器唯一指针
    /// </summary>
    public static IResourceManager GetInstance()
    {
        // The implementation is chosen only on the first call and is kept for the life of the
        // process.
        if (null != s_Instance)
        {
            return s_Instance;
        }

        if (CResourceAdapter.GetInstance().IfUsePkgSystem())
        {
            s_Instance = new CPkgResService();
        }
        else
        {
            s_Instance = new CEditorResService();
        }

        return s_Instance;
    }
	
	//清理特定的缓存，注意这里通常会在GC中执行大量的顺序比较，效率很低，慎用
	public abstract void ClearSpecialCache(System.Predicate<string> func);
	
    // 强制清除所有资源
    public abstract void ClearCache();

    // 强制清除指定资源
    public abstract bool ClearCache(string path);

    // 资源管理器同步创建资源
    public abstract Texture2D GetTexture(string texPath);

    // 资源管理器同步创建资源
    public abstract AudioClip GetAudioClip(string soundPath);

    // 资源管理器同步创建资源
    public abstract AnimationClip GetAnimationClip(string animPath);

    // 资源管理器同步创建资源
    public abstract GameObject GetGameObj(string prefabPath);

    // 获取资源当前状态
    public abstract enumResState GetResState(string sourcePath);

    // 创建资源(包括同步方式和异步方式)
    public Object CreateResource(string sourcePath, bool bAsync = false)
    {
        // Short form used for plain loads: no callback and a userData of 0.
        return CreateResource(sourcePath, bAsync, null, 0);
    }

    // 创建资源(包括同步方式和异步方式)
    public abstract Object CreateResource(string sourcePath, bool bAsync, OnResourceResult callBack, int userData);

    // 预下载资源
    public abstract void PrepareResource(string sourcePath, OnResourceResult callBack, int userData);

    // 弹出异步任务
    public abstract string PopAsyncTask();

    // 强制清理资源服务中的容器及其缓存资源
    public static void ForceClearAll()
    {
        // 强制删除固定资源
        GetInstance().ClearAllProtectedRes();
        // 强制清理其他缓存的资源
        GetInstance().ClearCache();
    }

    /// <summary>
    /// The package implementation passes this straight to its embedded editor service.
    /// </summary>
    public abstract void DoResourceCoroutine(string resName);

    // 开启高优先级处理
    public void BeginHighMode()
    {
        // Both implementations forward here, so the mode flag is the same whichever subclass
        // GetInstance created.
        IResHelp.GetInstance().BeginHighMode();
    }

    // 关闭高优先级模式
    public void EndHighMode()
    {
        IResHelp.GetInstance().EndHighMode();
    }

    public bool IfHighMode()
    {
        return IResHelp.GetInstance().IfHighMode();
    }

    // 将指定的资源装入受保护容器
    public void PushProtecedRes(string resName)
    {
        // Protection is stored centrally in IResHelp rather than per service, so the package
        // service's queue pruning and this API see the same set.
        IResHelp.GetInstance().PushProtecedRes(resName);
    }

    // 清理资源服务中受保护容器中的缓存
    public void ClearAllProtectedRes()
    {
        IResHelp.GetInstance().ClearAllProtectedRes();
    }

    public void ClearProtectedRes(string resName)
    {
        IResHelp.GetInstance().ClearProtectedRes(resName);
    }

	// 判断指定资源是否受保护
    public bool IfProtectedRes(string resName)
    {
        return IResHelp.GetInstance().IfProtectedRes(resName);
    }
}
}
