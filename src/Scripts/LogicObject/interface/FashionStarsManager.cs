/*
 * Tracks the main role's Fashion property and plays an effect when it changes. The constructor
 * seeds CurrentFashionStar from the property. IsFashionStarChanged compares a new value with it
 * and, on a difference, sets IsShowingEffect, finds or creates the FashionEffects object under the
 * UI camera and initializes it with the old and new values, then stores the new value.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Resource;

public class FashionStarsManager
{
    #region Enum
    public enum StarType 
    	{
		STAR_TYPE_SLIVER = 0,
		STAR_TYPE_GOLD = 1,
		STAR_TYPE_COLOR = 2,
		STAR_TYPE_CROWN = 3,
		STAR_TYPE_MAX = 4
	};

    #endregion Enum

    #region Variable
    public const int MAX_STAR_LEVEL_COUNT = 6;

    /// <summary>
    /// 一个星的时装值
    /// </summary>
    public const int ONE_STAR_FASHION_VALUES = 50;

	#endregion
	#region Property
	public bool MainPageFashionChanged
	{
		get;
		set;
	}
	
	public int CurrentFashionStar
	{
		get;
		set;
	}
	
	public bool IsShowingEffect
	{
		get;
		set;
	}
	
	public bool IsInitialized
	{
		get;
		set;
	}
	
	#endregion Property
		
    #region Singleton Pattern
    FashionStarsManager()
    {
        CurrentFashionStar = IHelp.GetMainRole().GetNetProperty().GetInt("Fashion", 0);
		IsShowingEffect = false;
		IsInitialized = false;
    }

    private static FashionStarsManager s_instance = null;
    public static FashionStarsManager GetInstance()
    {        
        if (s_instance == null)
        {
            s_instance = new FashionStarsManager();
        }
        return s_instance;
    }
    #endregion Singleton Pattern

    #region Method
    public void SetFashionStar(long user_id,UILabel obj)
    {
        // The value shown is the main role's own Fashion property, written as plain text into the
        // label.
        int fashion_value = IHelp.GetMainRole().GetNetProperty().GetInt("Fashion", 0);
        SetFashionStar(fashion_value,obj);
    }
    
    public void SetFashionStar(int fashion_value, UILabel obj)
    {
        obj.text = fashion_value.ToString();
    }

    /// <summary>
    /// 判断时装值是否有变化
    /// </summary>
    /// <returns></returns>
    public bool IsFashionStarChanged(int new_fashion_value)
    {
		if (CurrentFashionStar == new_fashion_value)
		{
			return false;
		}
		GetInstance().IsShowingEffect = true;
		
		// The effect runs before CurrentFashionStar is updated, so it receives the old value:
		// going from 3 to 5 calls Init(3, 5).
		DoChangedFashionStarAnimation(new_fashion_value);
		
        CurrentFashionStar = new_fashion_value;
		
		return true;
    }

    /// <summary>
    /// 时装改变动画
    /// </summary>
    private void DoChangedFashionStarAnimation(int new_fashion_value)
    {
        Camera ui_camera = CRoot.GetInstance().GetCamera().GetUICamera();
        if (ui_camera == null)
        {
            // With no UI camera no effect is shown, yet the caller still sets IsShowingEffect and
            // stores the new value.
            return;
        }

        Transform trans = ui_camera.transform.Find("FashionEffects");
        if (trans == null)
        {
            GameObject temp_obj = IResourceManager.GetInstance().GetGameObj("ui/FashionEffects/FashionEffects");
            GameObject new_obj = (GameObject)CMiscHelp.Instantiate(temp_obj);
            new_obj.transform.parent = ui_camera.transform;
            // The instantiated effect is placed at the camera's local origin, 20 units toward it
            // on z, with unit scale and no rotation.
            new_obj.transform.localPosition = new Vector3(0f, 0f, -20f);
            new_obj.transform.localScale = Vector3.one;
            new_obj.transform.localRotation = Quaternion.identity;
            new_obj.name = "FashionEffects";
            trans = new_obj.transform;
        }

		// Set whenever the camera exists, even if the uiFashionStar component turns out to be
		// missing.
		MainPageFashionChanged = true;
        uiFashionStar effect_obj = trans.GetComponent<uiFashionStar>();
        if (effect_obj == null)
        {
            return;
        }
        effect_obj.Init(CurrentFashionStar, new_fashion_value);
    }

    #endregion Method
}
