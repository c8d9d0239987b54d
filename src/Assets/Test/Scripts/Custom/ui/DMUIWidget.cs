/*
 * Draws one dynamically built mesh under a single material. Set fills the mesh from vertex, uv,
 * colour and index lists, creating the MeshFilter, MeshRenderer, material and mesh on first use.
 * Hide empties and disables the mesh, and GetMeshVertices lends out internal buffers for a caller
 * to fill before Set. One Set takes a texture and Color values under a material made from the
 * shader name; the other takes a ready material and Color32 values.
 */
using UnityEngine;

public class DMUIWidget : MonoBehaviour 
{
	private Material m_mat;
	private Mesh m_mesh;
	private MeshRenderer m_render;
	private MeshFilter mFilter;

	private string m_ShaderName;

	/// <summary>
	/// True while the mesh holds data from a Set, so Hide clears it only once.
	/// </summary>
	private bool m_bValid;

	private	BetterList<Vector3>	m_listVertices;
	private BetterList<Vector2>	m_listUvs;
	private BetterList<Color>	m_listColors;
	private BetterList<int>	m_listindices;
	private int[]			m_realIndices;

	void Awake()
	{
		m_ShaderName = string.Empty;
		m_bValid = false;
		m_listVertices = new BetterList<Vector3>();
		m_listUvs = new BetterList<Vector2>();
		m_listColors = new BetterList<Color>();
		m_listindices = new BetterList<int>();
		m_realIndices = null;
	}

	void OnDestroy()
	{
		// A mesh created with new Mesh() is not destroyed along with its GameObject, so it is
		// released here.
		NGUITools.DestroyImmediate(m_mesh);
	}

	public void Hide()
	{
		if (null != m_mesh)
		{
			if (m_bValid)
			{
				m_mesh.Clear();
				m_bValid = false;
			}
		}

		if (null != m_render)
		{
			m_render.enabled = false;
		}
	}

	public void ShaderName(string shaderName)
	{
		m_ShaderName = shaderName;
	}

	public void GetMeshVertices(
	    ref BetterList<Vector3> vertices,
	    ref BetterList<Vector2> uvs,
		ref BetterList<Color> colors,
		ref BetterList<int> indices)
	{
		m_listVertices.Clear();
		// The caller's references now point at these lists, so anything added to them writes
		// straight into this widget.
		vertices = m_listVertices;

		m_listUvs.Clear();
		uvs = m_listUvs;

		m_listColors.Clear();
		colors = m_listColors;

		m_listindices.Clear();
		indices = m_listindices;
	}

	public void Set(
	    Texture2D texture,
		BetterList<Vector3> vertices,
		BetterList<Vector2> uvs,
		BetterList<Color> colors,
		BetterList<int> indices)
	{
		if (null == mFilter)
		{
			mFilter = gameObject.GetComponent<MeshFilter>();
		}

		if (null == mFilter)
		{
			mFilter = gameObject.AddComponent<MeshFilter>();
		}

		if (null == m_render)
		{
			m_render = gameObject.GetComponent<MeshRenderer>();
		}

		if (null == m_render)
		{
			m_render = gameObject.AddComponent<MeshRenderer>();
			m_render.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			m_render.useLightProbes = false;
			m_render.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
			m_render.receiveShadows = false;
		}
		m_render.enabled = true;


		// The material is built only on the first Set, so ShaderName must be called before it;
		// later shader name changes have no effect.
		if (null == m_mat)
		{
			m_mat = new Material(Shader.Find(m_ShaderName));
			m_render.sharedMaterial = m_mat;
		}

		m_mat.mainTexture = texture;

		bool	bNeedClear = true;
		if (null == m_mesh)
		{
			m_mesh = new Mesh();
			m_mesh.hideFlags = HideFlags.DontSave;
			m_mesh.name = "Mesh for " + name;
			m_mesh.RecalculateBounds();
			m_mesh.MarkDynamic();
			mFilter.mesh = m_mesh;

			TryReBuildIndices(indices);

			bNeedClear = false;
		}
		else 
		{
			bNeedClear =TryReBuildIndices(indices);
		}

		// Unity rejects a vertex array smaller than what the mesh's existing triangles reference.
		// The mesh is therefore cleared whenever the indices changed; with unchanged indices, the
		// old triangles stay in place until they are overwritten.
		if (bNeedClear)
		{
			m_mesh.Clear();
		}
		m_mesh.vertices = vertices.ToArray();
		m_mesh.colors = colors.ToArray();
		m_mesh.uv = uvs.ToArray();
		m_mesh.triangles = m_realIndices;
		m_bValid = true;
	}

	public void Set(
	    Material mat,
		BetterList<Vector3> vertices,
		BetterList<Vector2> uvs,
		BetterList<Color32> colors,
		BetterList<int> indices)
	{
		if (null == mFilter)
		{
			mFilter = gameObject.GetComponent<MeshFilter>();
		}
		
		if (null == mFilter)
		{
			mFilter = gameObject.AddComponent<MeshFilter>();
		}
		
		if (null == m_render)
		{
			m_render = gameObject.GetComponent<MeshRenderer>();
		}
		
		if (null == m_render)
		{
			m_render = gameObject.AddComponent<MeshRenderer>();
			m_render.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			m_render.useLightProbes = false;
			m_render.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
			m_render.receiveShadows = false;
		}
		m_render.enabled = true;
		
		
		m_render.sharedMaterial = mat;

		bool	bNeedClear = true;

		if (null == m_mesh)
		{
			m_mesh = new Mesh();
			m_mesh.hideFlags = HideFlags.DontSave;
			m_mesh.name = "Mesh for " + name;
			m_mesh.MarkDynamic();
			mFilter.mesh = m_mesh;
		
			TryReBuildIndices(indices);
			bNeedClear = false;
		}
		else 
		{
			bNeedClear =TryReBuildIndices(indices);
		}

		if (bNeedClear)
		{
			m_mesh.Clear();
		}

		m_mesh.vertices = vertices.ToArray();
		m_mesh.colors32 = colors.ToArray();
		m_mesh.uv = uvs.ToArray();
		m_mesh.triangles = m_realIndices;
		m_bValid = true;
	}

	/// <summary>
	/// Returns true when the indices changed in length or content, copying them into m_realIndices,
	/// and false when they match; the local flag means "unchanged so far". For example, old
	/// [0,1,2,0,2,3] and new [0,1,2,0,2,4] differ at the last entry, which is copied, and true is
	/// returned.
	/// </summary>
	private bool TryReBuildIndices(BetterList<int> indices)
	{
		bool	bNeedClear = true;

		if (null == m_realIndices || m_realIndices.Length != indices.size)
		{
			bNeedClear = false;

			m_realIndices = new int[indices.size];
		}

		if (bNeedClear)
		{
			for (int ii = 0; ii < indices.size; ii++)
			{
				if (!bNeedClear)
				{
					m_realIndices[ii] = indices[ii];
				}
				else 
				{
					if (m_realIndices[ii] != indices[ii])
					{
						bNeedClear = false;
						m_realIndices[ii] = indices[ii];
					}
				}
			}
		}
		else 
		{
			for (int ii = 0; ii < indices.size; ii++)
			{
				m_realIndices[ii] = indices[ii];
			}
		}
		return !bNeedClear;
	}
}
