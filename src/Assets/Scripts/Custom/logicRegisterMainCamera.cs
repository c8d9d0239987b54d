/*
 * On Awake, applies the OS-level misc settings, makes this object's Camera the framework's active
 * camera, and only then applies the default quality.
 */
using ZaldaDor;
using UnityEngine;

// 摄像机（主摄像机）
public class logicRegisterMainCamera:MonoBehaviour
{
	void Awake()
	{
		ZaldaDor.Framework.Misc.CAppOSHelp.SetMiscSetting();

		ZaldaDor.CRoot.GetInstance().GetCamera().SetActiveCamera(gameObject.GetComponent<Camera>());

		ZaldaDor.Framework.Misc.CAppOSHelp.SetDefaultQuality();
	}

	void Start()
	{
	}
}
