/*
 * Builds a ribbon mesh that trails behind a watched transform. LateUpdate finds that transform
 * once through the scene manager: the object's own transform for a scene object, otherwise a child
 * bone at watchBonePath. It samples the position at most every 0.03 seconds into a list ordered
 * newest first and capped at fadeOutCount points (at least 2). Each point becomes two vertices
 * spread sideways in the XY plane by tailWidth, with U and colour running from startColor toward
 * endColor along the trail. The index buffer is rebuilt only when the point count changes.
 */
using UnityEngine;

//需要组件
[RequireComponent(typeof(MeshFilter))]
public class SkinedTrail : MonoBehaviour
{
    /// <summary>
    /// Maximum number of trail points. Values below 2 are raised to 2 so at least one segment
    /// exists.
    /// </summary>
    public int fadeOutCount = 9;
    public float tailWidth = 0.2f;
    public Color startColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    public Color endColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    /// <summary>
    /// Rotated by the watched transform's rotation before being added, so the offset follows the
    /// bone's orientation.
    /// </summary>
    public Vector3 offset = new Vector3(0, 0, 0);
    /// <summary>
    /// Bone path passed to GetChildBoneTrans when the found object is not a plain scene object.
    /// </summary>
    public string watchBonePath;

    //////////////
    // Member 成员变量表
    //////////////
    private class stTrailNode
    {
        public Vector3 _position;
    };

    BetterList<stTrailNode> _listTrailNode;
    Mesh m_Mesh;
    BetterList<Vector3> m_vertices;
    BetterList<Vector2> m_UVs;
    BetterList<Color> m_colors;
    int[] m_Indecies;

    /// <summary>
    /// Resolved lazily in UpdateTail and looked up again whenever it compares as null.
    /// </summary>
    Transform m_RootCache;

    /// <summary>
    /// Time of the last accepted sample, used to limit sampling to one every 0.03 seconds.
    /// </summary>
    float m_fLastTime;

    ////////////////////
    // Private 函数表
    ////////////////////
    void Awake()
    {
        m_RootCache = null;
        m_Mesh = new Mesh();
        m_vertices = new BetterList<Vector3>();
        m_UVs = new BetterList<Vector2>();
        m_colors = new BetterList<Color>();
        // Marked dynamic because its vertices are rewritten on almost every accepted sample.
        m_Mesh.MarkDynamic();
        MeshFilter filter = GetComponent(typeof(MeshFilter)) as MeshFilter;
        filter.mesh = m_Mesh;

        if (_listTrailNode == null)
        {
            _listTrailNode = new BetterList<stTrailNode>();
        }
    }

    // Use this for initialization
    void Start()
    {

    }

    void OnDestroy()
    {
        NGUITools.DestroyImmediate(m_Mesh);
    }

    // Update is called once per frame
    void LateUpdate()
    {
        UpdateTail();
    }

    public void ClearTail()
    {
        if (null != m_Mesh)
        {
            m_Mesh.Clear();
        }
    }

    void UpdateTail()
    {
        if (null == m_Mesh)
        {
            return;
        }

        if (_listTrailNode == null)
        {
            _listTrailNode = new BetterList<stTrailNode>();
        }

        if (null == m_RootCache)
        {
            Transform root = ZaldaDor.Framework.Scene.CSceneService.GetRoleRoot(transform);
            if (null == root)
            {
                return;
            }
            ZaldaDor.Framework.Scene.ISceneBaseObj obj = ZaldaDor.IHelp.GetSceneManager().FindGameObj(root.gameObject);
            if (obj == null)
            {
                return;
            }
            if (obj.GetObjType() == ZaldaDor.Framework.Scene.enumSceneObjType.SCENE_OBJ_SCENE)
            {
                m_RootCache = obj.GetTransform();
            }
            else
            {
                Vector3 pos = new Vector3();
                Quaternion rot = new Quaternion();    
                m_RootCache = obj.GetChildBoneTrans(watchBonePath, ref pos, ref rot);
            }
        
        }
        if (null == m_RootCache)
        {     
            return;
        }
        //初始不能小于2，不然就折线了;
        int fadeOutCountInMax = Mathf.Max(2, fadeOutCount);
        // The first sample is stored without the offset and builds no mesh, since a single point
        // cannot form a segment.
        if (0 >= _listTrailNode.size)
        {
            //填充所有list. 第一个.
            stTrailNode node = new stTrailNode();
            node._position = new Vector3(m_RootCache.position.x, m_RootCache.position.y, m_RootCache.position.z);
            m_fLastTime = Time.timeSinceLevelLoad;
            _listTrailNode.Add(node);
            return;
        }

        // At about 60 frames per second (roughly 0.017 seconds a frame), this skips about every
        // other frame.
        if (0.03f > (Time.timeSinceLevelLoad - m_fLastTime))
        {
            //刷新有点频繁. 抛弃这次的处理.
            return;
        }
        m_fLastTime = Time.timeSinceLevelLoad;

        stTrailNode node2 = new stTrailNode();
        node2._position = new Vector3(m_RootCache.position.x, m_RootCache.position.y, m_RootCache.position.z);

        Matrix4x4 mm = Matrix4x4.TRS(Vector3.zero, m_RootCache.rotation, Vector3.one);
        node2._position += mm.MultiplyPoint3x4(offset);
        
        // Taken before the new point goes in, so point 0's direction is measured against the
        // previous newest point.
        Vector3 firstPos = _listTrailNode[0]._position;
        ///1.判断是否更新还是插入
        if (fadeOutCountInMax > _listTrailNode.size)
        {  
            _listTrailNode.Insert(0, node2);
        }
        else
        {
            if (fadeOutCountInMax < _listTrailNode.size)
            {
                _listTrailNode.RemoveRange(fadeOutCountInMax, _listTrailNode.size - fadeOutCountInMax);
            }
            //预留第一个。
            for (int i = _listTrailNode.size - 1; i > 0; i--)
            {
                _listTrailNode[i] = _listTrailNode[i - 1];
            }
            _listTrailNode[0] = node2;
        }

        //更新mesh...
        int indexCntMax = (_listTrailNode.size - 1) * 6;
        m_vertices.Clear();
        m_UVs.Clear();
        m_colors.Clear();

        if ((null == m_Indecies) || (indexCntMax != m_Indecies.Length))
        {
            //长度有变化，开辟新内存.
            m_Indecies = null;
            m_Indecies = new int[indexCntMax];

            int nSlicCnt = indexCntMax / 6;
            for (int i = 0; i < nSlicCnt; i++)
            {
                // Vertices 2i and 2i+1 are the two sides of point i, so each quad joins point i to
                // point i+1.
                m_Indecies[i * 6 + 0] = i * 2 + 0;
                m_Indecies[i * 6 + 1] = i * 2 + 1;
                m_Indecies[i * 6 + 2] = i * 2 + 2;
                m_Indecies[i * 6 + 3] = i * 2 + 2;
                m_Indecies[i * 6 + 4] = i * 2 + 1;
                m_Indecies[i * 6 + 5] = i * 2 + 3;
            }

            // Clears the old triangles so that assigning a different vertex count below does not
            // conflict with the previous index buffer.
            m_Mesh.Clear();
        }

        Matrix4x4 worldtol = this.transform.worldToLocalMatrix;
        int index = 0;
        for (int i = 0; i < _listTrailNode.size; i++)
        {
            // Direction toward the newer neighbour, taken from the previous loop point or, for
            // point 0, the pre-insert newest point, and flattened to XY. A near-zero length falls
            // back to straight up.
            Vector3 tempDir = firstPos - _listTrailNode[i]._position;
            Vector2 v2Len = new Vector2(tempDir.x, tempDir.y);
            if (0.0001f >= v2Len.magnitude)
            {
                tempDir.x = 0;
                tempDir.y = 1;
                tempDir.z = 0;
            }
            else
            {
                v2Len = tempDir.normalized;
                tempDir.x = v2Len.x;
                tempDir.y = v2Len.y;
                tempDir.z = 0;
                //旋转90度
                Quaternion qt = Quaternion.Euler(new Vector3(0, 0, 90));
                Matrix4x4 m = Matrix4x4.TRS(Vector3.zero, qt, Vector3.one);
                // Turned 90 degrees about Z so the width runs across the trail rather than along
                // it.
                tempDir = m.MultiplyPoint3x4(tempDir);
            }
            

            // Divided by the cap, not the current size, so a growing trail still starts at U=0 and
            // startColor. With a cap of 9, point 3 gets 3/9 ≈ 0.33, and the last point gets 8/9,
            // so it never fully reaches endColor.
            float posRatio = (float)i / (float)fadeOutCountInMax;

            // Points are kept in world space and converted to this object's local space, because
            // the mesh is drawn through this transform.
            m_vertices.Add(worldtol.MultiplyPoint(_listTrailNode[i]._position - tempDir * 0.5f * tailWidth));
            m_vertices.Add(worldtol.MultiplyPoint(_listTrailNode[i]._position + tempDir * 0.5f * tailWidth));
            
            firstPos = _listTrailNode[i]._position;

            float uvOffset = posRatio;
            
            m_UVs.Add(new Vector2(uvOffset, 1.0f));
            m_UVs.Add(new Vector2(uvOffset, 0.0f));

            Color tempColor = Color.Lerp(startColor, endColor, posRatio);

            m_colors.Add(tempColor);
            m_colors.Add(tempColor);

            index++;
        }

        // 计算顶点，UV，颜色
        m_Mesh.vertices = m_vertices.ToArray();
        m_Mesh.colors = m_colors.ToArray();
        m_Mesh.uv = m_UVs.ToArray();

        //填充.
        m_Mesh.triangles = m_Indecies;
    }

}
