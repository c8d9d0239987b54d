/*
 * At Start, loads a particle or combined effect prefab by Name and instantiates it under this
 * object. OnAfterAnim later places it at an offset from a supplied root. If the prefab is not
 * found, m_Effect stays null and OnAfterAnim moves nothing.
 */
using UnityEngine;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Resource;

public class LinkedEffect : MonoBehaviour
{
    public enum LinkedEffectType
    {
        Particle,
        Combine
    }

    public LinkedEffectType Type;
    public string Name;
    public string BoneName;
    public Vector3 BindPosOffset;
    public Vector3 BindRotation;
    private GameObject m_Effect;

    // Use this for initialization
    private void Awake()
    {
    }

    private void Start()
    {
        GameObject effobj = null;
        if (LinkedEffectType.Particle == Type)
        {
            // Name serves as both folder and asset, e.g. "Fire" gives "Effect/Particle/Fire/Fire".
            effobj = IResourceManager.GetInstance().GetGameObj("Effect/Particle/" + Name + "/" + Name);
        }
        else
        {
            effobj = IResourceManager.GetInstance().GetGameObj("Effect/Combine/" + Name + "/" + Name);
        }

        if (null == effobj)
        {
            return;
        }

        m_Effect = (GameObject)CMiscHelp.Instantiate(effobj);
        m_Effect.transform.parent = transform;
        m_Effect.name = effobj.name;
    }

    public void OnAfterAnim(Transform linkedRoot)
    {
        if (null == linkedRoot) return;

        // The offset is turned by the root's rotation only, so it follows the root's facing
        // without its scale. The effect's own rotation is set to BindRotation in world space, not
        // combined with the root.
        Matrix4x4 rotmat = Matrix4x4.TRS(Vector3.zero, linkedRoot.rotation, Vector3.one);
        Vector3 rotpos = rotmat.MultiplyPoint3x4(BindPosOffset);

        if (null != m_Effect)
        {
            m_Effect.transform.position = (linkedRoot.position + rotpos);
            m_Effect.transform.rotation = Quaternion.Euler(BindRotation);
        }
    }

}
