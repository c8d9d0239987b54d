/*
 * Pools the child widgets that draw text and images each frame. LateUpdate rewinds the text cursor
 * and clears every image entry's used flag, then calls Paint. Afterwards it hides text widgets
 * past the cursor and image widgets that were not claimed again, so only what was pushed since the
 * rewind stays visible. Widgets are created on demand and kept for reuse.
 */
using UnityEngine;

public class DMUIContainer : MonoBehaviour 
{
	/// <summary>
	/// Links an image widget to the texture it was created for; m_bUsed marks it as claimed in the
	/// current frame.
	/// </summary>
	class stWidgetData
	{
		public bool				m_bUsed;
		public DMUIWidget		m_widget;
		public Texture2D		m_tex2D;
	}

	private int						m_indexText;
	private BetterList<stWidgetData>	m_listWidgets = new BetterList<stWidgetData>();
	private BetterList<DMUIWidget>	m_listWidgetsText = new BetterList<DMUIWidget>();
	void OnDestroy()
	{
		m_listWidgets.Clear();
		m_listWidgetsText.Clear();
	}

	void LateUpdate()
	{
		m_indexText = 0;
		for (int i = 0; i < m_listWidgets.size;i++)
		{
			m_listWidgets[i].m_bUsed = false;
		}

		ZaldaDor.CRoot.GetInstance().Paint();

		for (int i = m_indexText; i < m_listWidgetsText.size;i++)
		{
			m_listWidgetsText[i].Hide();
		}

		for (int i = 0; i < m_listWidgets.size;i++)
		{
			if (!m_listWidgets[i].m_bUsed)
			{
				if (null != m_listWidgets[i].m_widget)
					m_listWidgets[i].m_widget.Hide();
			}
		}
	}

	public void PushText(Material mat,BetterList<Vector3> vertices,BetterList<Vector2> uvs,BetterList<Color32> colors,BetterList<int> indices)
	{
		DMUIWidget mW = null;
		if (m_indexText < m_listWidgetsText.size)
		{
			// Reuses the widget at the cursor. For example, with three pooled widgets and five
			// pushes, the last two pushes create subWidgetText3 and subWidgetText4.
			mW = m_listWidgetsText[m_indexText];
		}
		else
		{
			GameObject	go = new GameObject();
			go.SetActive(true);
			// The pooled object is hidden in the hierarchy, cannot be edited, and is not saved
			// with the scene.
			go.hideFlags = HideFlags.HideInHierarchy | 
						   HideFlags.NotEditable | 
						   HideFlags.DontSave;
			go.layer = LayerMask.NameToLayer("ui");
				
			go.transform.parent = transform;
			go.name = "subWidgetText" + m_listWidgetsText.size;
			go.transform.localPosition = new Vector3(0, 0, 0);
			go.transform.localScale = Vector3.one;
			go.transform.localRotation = Quaternion.identity;

			mW = go.AddComponent<DMUIWidget>();
			m_listWidgetsText.Add(mW);
		}

		mW.Set(mat,vertices,uvs,colors,indices);
		m_indexText++;
	}

	public DMUIWidget GetImagePtr(
		Texture2D			texture, 
		ref BetterList<Vector3> vertices,
		ref BetterList<Vector2> uvs,
		ref BetterList<Color> colors,
		ref BetterList<int> indices)
	{
		DMUIWidget	mW = null;
		for (int i = 0; i < m_listWidgets.size;i++)
		{
			// Takes the first unclaimed widget made for the same texture, so two draws of one
			// texture in a frame use two widgets.
			if (m_listWidgets[i].m_tex2D == texture && !m_listWidgets[i].m_bUsed)
			{
				m_listWidgets[i].m_bUsed = true;
				mW = m_listWidgets[i].m_widget;
				break;
			}
		}

		if (null == mW)
		{
			GameObject	go = new GameObject();
			go.SetActive(true);
			go.hideFlags = HideFlags.HideInHierarchy | 
				HideFlags.NotEditable | 
				HideFlags.DontSave;
			go.layer = LayerMask.NameToLayer("ui");
			
			go.transform.parent = transform;
			go.name = "subWidget" + m_listWidgets.size;
			go.transform.localPosition = new Vector3(0, 0, 0);
			go.transform.localScale = Vector3.one;
			go.transform.localRotation = Quaternion.identity;

			mW = go.AddComponent<DMUIWidget>();

			mW.ShaderName("ZaldaDor/UI/uiDrawTextureEx");

			stWidgetData	d = new stWidgetData();
			d.m_bUsed = true;
			d.m_tex2D = texture;
			d.m_widget = mW;

			m_listWidgets.Add(d);
		}

		// Hands the widget's own cleared buffers back through the ref lists. The caller fills them
		// and passes them to PushImage, which uploads them into that same widget.
		mW.GetMeshVertices(ref vertices,ref uvs,ref colors,ref indices);
		return mW;
	}

	public void PushImage(
		DMUIWidget			target, 
		Texture2D			texture, 
		BetterList<Vector3> vertices,
		BetterList<Vector2> uvs,
		BetterList<Color> colors,
		BetterList<int> indices)
	{
		target.Set(texture,vertices,uvs,colors,indices);
	}
}
