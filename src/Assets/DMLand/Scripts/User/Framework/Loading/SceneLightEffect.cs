/*
 * Drives a beat-synced light loop over child meshes named object01 to object24, all of which share
 * one material. Start gathers the children that exist and registers two callbacks with the scene
 * effect manager. The default-time callback sets the cycle length from the BPM and restarts the
 * loop. The show-time callback hides every mesh and stops Update until the default callback runs
 * again.
 */
using ZaldaDor.Framework;
using ZaldaDor.Framework.Misc;
using System.Collections.Generic;
using UnityEngine;

public class SceneLightEffect : MonoBehaviour
{
	private List<GameObject> m_list;
	private float m_timeLabor;
	private bool m_bShowTime;

	/// <summary>
	/// Length in seconds of one blue-green-red cycle. It is 1 until OnDefaultEffect sets it from
	/// the BPM.
	/// </summary>
	private float m_fCircle;

	private Material m_sharedMat;
	
	void Start()
	{
		this.m_fCircle = 1f;
		this.m_bShowTime = false;
		this.m_timeLabor = 0f;
		this.m_sharedMat = new Material(Shader.Find("ZaldaDor/Base/NoLightColor(One Texture)"));

		this.m_list = new List<GameObject>();
		for (int i = 1; i <= 24; ++i)
		{
			string key = string.Format("{0:D2}", i);
			Transform trans = this.transform.Find("object" + key);
			if (null != trans)
				this.m_list.Add(trans.gameObject);
		}

		// Texture and _Scale come from the first child found, so at least one object child must
		// exist.
		MeshRenderer mesh = this.m_list[0].GetComponent<MeshRenderer>();
		this.m_sharedMat.mainTexture = mesh.sharedMaterial.mainTexture;
		this.m_sharedMat.SetFloat("_Scale", mesh.material.GetFloat("_Scale"));

		for (int i = 0; i < this.m_list.Count; ++i)
		{
			MeshRenderer meshRen = this.m_list[i].GetComponent<MeshRenderer>();
			// Because every mesh uses the one shared material, each SetColor and SetFloat in
			// Update reaches all meshes at once.
			meshRen.sharedMaterial = this.m_sharedMat;
		}

		CSceneEffectManager.GetInstance().RegisterDefaultTimeCallback(this.OnDefaultEffect);
		CSceneEffectManager.GetInstance().RegisterShowTimeCallback(this.OnShowTime);
	}

	void Update()
	{
		if (this.m_bShowTime)
			return;

		this.m_timeLabor += Time.deltaTime;
		float fOri = this.m_timeLabor / this.m_fCircle;
		// Keeps only the fractional part, which is the phase within the current cycle, in [0, 1).
		fOri -= Mathf.Floor(fOri);
		float fPerOne = 1f;
		Color color = Color.blue;
		int iObjFlag = 0;
		if (0.3333f > fOri)
		{
			iObjFlag = 2;
			fPerOne = fOri / 0.3333f;
			color = Color.Lerp(Color.blue, Color.green, fPerOne);
		}
		else
			if (0.6666667f > fOri)
			{
				iObjFlag = 1;
				fPerOne = fOri / 0.3333f - 1f;
				color = Color.Lerp(Color.green, Color.red, fPerOne);
			}
			else
			{
				iObjFlag = 0;
				fPerOne = fOri / 0.3333f - 2f;
				color = Color.Lerp(Color.red, Color.blue, fPerOne);
			}

		for (int i = 0; i < this.m_list.Count; ++i)
		{
			// Shows every third object and shifts the set by one for each third of a cycle: flag 2
			// shows indices 1, 4, 7…, flag 1 shows 2, 5, 8…, and flag 0 shows 0, 3, 6….
			bool bShow = ((iObjFlag + i) % 3 == 0) ? true : false;
			m_list[i].SetActive(bShow);
		}

		m_sharedMat.SetColor("_Color", color);

		m_sharedMat.SetFloat("_Scale", CMathHelp.GetPingPong(0.3f, 1, fPerOne));
	}

	void OnDefaultEffect(float fTimeDuration)
	{
		m_bShowTime = false;
		this.m_timeLabor = 0f;
		for (int i = 0; i < this.m_list.Count; ++i)
			this.m_list[i].SetActive(true);

		int iBeat = (ZaldaDor.IHelp.GetBeatKeyManager() != null) ? ZaldaDor.IHelp.GetBeatKeyManager().GetBpm() : 120;
		// At 120 BPM a cycle lasts 1.5 s, so each third lasts 0.5 s, which is one beat.
		this.m_fCircle = 180f / iBeat;
		this.m_sharedMat.SetColor("_Color", Color.blue);
	}

	void OnShowTime(float fTimeDuration)
	{
		this.m_bShowTime = true;
		for (int i = 0; i < this.m_list.Count; ++i)
			this.m_list[i].SetActive(false);
	}
}
