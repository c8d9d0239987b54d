/*
 * Pops up a fashion-star gain: the size of the increase is drawn as digit sprites, and two combo
 * labels are filled with the best score ratios for the new star count. Init resets the popup and
 * shows it only when the star count rose. Update then counts time and, after 2 seconds, starts a
 * fade-out. The static OnFadeOutEnd callback reaches the component through s_instance, hides both
 * roots, and destroys the FashionEffects object under the UI camera.
 * FashionStarsManager.IsShowingEffect is cleared on fade end, on OnShowNext and on destroy.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;
using ZaldaDor.DanceMode;

public class uiFashionStar : MonoBehaviour
{
    public Transform _fashion_star_root;    
    public Transform _more_fashion_stars;

    public UISprite[] _up_star_number;
    
    public UILabel _combo_label_paopao;
    public UILabel _combo_label_classical;

    private static uiFashionStar s_instance = null;
    private float _delta_show_time = 0;
    private bool _is_ready = false;
    private string _orignal_combo_text_paopao;
    private string _orignal_combo_text_classical;

    void Awake()
    {
        InitEffects();

        // The authored label texts are kept as format templates, so repeated Init calls always
        // format from the template and not from text that was already filled in.
        _orignal_combo_text_paopao = _combo_label_paopao.text;
        _orignal_combo_text_classical = _combo_label_classical.text;
    }
	
	void Start()
    {
        // Until Start runs this stays null, and OnFadeOutEnd then returns without hiding anything.
        s_instance = this;
	}

	void Update ()
    {
        if (!_is_ready)
        {
            return;
        }

        _delta_show_time += Time.deltaTime;
        // After more than 2 seconds, EndShowAnimation clears _is_ready, so the fade starts only
        // once per Init.
        if (_delta_show_time > 2.0f)
        {
            EndShowAnimation();
        }
	}

    void OnDestroy()
    {
        s_instance = null;
        FashionStarsManager.GetInstance().IsShowingEffect = false;
    }

    void OnShowNext()
    {
        FashionStarsManager.GetInstance().IsShowingEffect = false;
        InitEffects();
    }

    public void Init(int old_stars,int new_stars)
    {
        InitEffects();
        // An equal or lower star count leaves everything hidden and _is_ready false, so no fade
        // runs.
        if (new_stars <= old_stars)
        {
            return;
        }

        _more_fashion_stars.gameObject.SetActive(true);
        CheckMultipleCombo(new_stars);
        SetFashionEffects(new_stars - old_stars);
        _fashion_star_root.gameObject.SetActive(true);

        _is_ready = true;
    }

    void CheckMultipleCombo(int new_stars)
    {
        // The ratio is divided by 10 before formatting, so a returned 15 shows as 1.5.
        float ratio_paopao = CDanceScoreRatio.GetInstance().GetMaxScoreRatio(ENUM_KEY_MODE.KEY_MODE_PAOPAO, new_stars) / 10.0f;
        _combo_label_paopao.text = string.Format(_orignal_combo_text_paopao, ratio_paopao);

        float ratio_classical = CDanceScoreRatio.GetInstance().GetMaxScoreRatio(ENUM_KEY_MODE.KEY_MODE_CLASSICS, new_stars) / 10.0f;
        _combo_label_classical.text = string.Format(_orignal_combo_text_classical, ratio_classical);
    }

    void SetFashionEffects(int delta_stars)
    {
        for(int i = 0, len = _up_star_number.Length;i < len;i++)
        {
            _up_star_number[i].gameObject.SetActive(false);
        }

        string str = delta_stars.ToString();
        // One sprite per decimal digit, capped at the array size. A gain of 12 with three sprites
        // sets "up1" and "up2" and leaves the third hidden.
        int len1 = (_up_star_number.Length > str.Length ? str.Length : _up_star_number.Length);
        for (int i = 0; i < len1; i++)
        {
            _up_star_number[i].spriteName = "up" + str[i];
            _up_star_number[i].gameObject.SetActive(true);
        }
    }

    void InitEffects()
    {
        _more_fashion_stars.gameObject.SetActive(false);
        _fashion_star_root.gameObject.SetActive(false);
        
        _delta_show_time = 0;
        _is_ready = false;

        for (int i = 0; i < _up_star_number.Length; i++)
        {
            _up_star_number[i].gameObject.SetActive(false);
        }
    }

    void EndShowAnimation()
    {        
        _delta_show_time = 0;
        _is_ready = false;

        CMiscHelp.PlayUIFadeOutAnim(_more_fashion_stars.gameObject, OnFadeOutEnd);
    }

    /// <summary>
    /// Static so it can be passed as the fade callback. It acts on whichever instance s_instance
    /// holds.
    /// </summary>
    static void OnFadeOutEnd(bool first_call, float time_delta, int user_data)
    {
        if (s_instance == null)
        {
            return;
        }
        s_instance._more_fashion_stars.gameObject.SetActive(false);
        s_instance._fashion_star_root.gameObject.SetActive(false);

        //用CRoot找到所有的UI物体，然后找到特效的物体,删掉
        Camera ui_camera = CRoot.GetInstance().GetCamera().GetUICamera();
        if (ui_camera == null)
        {
            return;
        }
        Transform root_trans = ui_camera.transform;
        // Transform.Find searches the camera's children, so only an object named FashionEffects
        // that sits under the UI camera is removed.
        Transform effect = root_trans.Find("FashionEffects");
        if (effect != null)
        {
            Destroy(effect.gameObject);
        }
        // Reached only when the UI camera exists; the early returns above leave the flag
        // unchanged.
        FashionStarsManager.GetInstance().IsShowingEffect = false;
    }
}
