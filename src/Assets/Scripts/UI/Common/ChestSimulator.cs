/*
 * Adds a periodic sway to up to four chest bones found under a fixed spine path. Unity runs Update
 * before animation and LateUpdate after it. LateUpdate saves each bone's local pose with
 * SnapParams and then rotates the bones with Force. The next Update's FillParams puts the saved,
 * unrotated pose back, so the sway never builds up from frame to frame. Start must allocate the
 * arrays and find the bones before either update runs.
 */
using UnityEngine;

public class ChestSimulator : MonoBehaviour
{
    private Transform[] m_BoneChest;
    private float m_TimeLabor;
    private Vector3[] m_LastPos;
    private Quaternion[] m_LastRotate;
    private Vector3[] m_OriginalPos;

    public ChestSimulator()
    {
    }

    private void FillParams()
    {
        // The fixed count of 4 matches the arrays allocated in Start; missing bones stay null and
        // are skipped.
        for (int i = 0; i < 4; i++)
        {
            if (null == this.m_BoneChest[i]) continue;
            Vector3 vector = this.m_LastPos[i];
            Vector3 vector2 = new Vector3(vector.x, vector.y, vector.z);
            this.m_BoneChest[i].localPosition = vector2;
            Quaternion quaternion = this.m_LastRotate[i];
            Quaternion quaternion2 = new Quaternion(quaternion.x, quaternion.y, quaternion.z, quaternion.w);
            this.m_BoneChest[i].localRotation = quaternion2;
        }
    }

    private void Force(float updown, float leftright)
    {
        // Euler angles put leftright on the x axis and updown on the z axis.
        Quaternion quaternion = Quaternion.Euler(new Vector3(leftright, 0f, updown));
        for (int i = 0; i < 4; i++)
        {
            if (null == this.m_BoneChest[i]) continue;
            // Multiplying on the left applies the extra rotation in the parent's frame, on top of
            // the bone's current local rotation.
            this.m_BoneChest[i].localRotation = quaternion * this.m_BoneChest[i].localRotation;
        }
    }

    private void LateUpdate()
    {
        this.SnapParams();
        // The phase advances 2 per second and wraps into [0,1), so one rise-and-fall cycle takes
        // 0.5 s.
        this.m_TimeLabor += 2f * Time.deltaTime;
        this.m_TimeLabor -= Mathf.Floor(this.m_TimeLabor);
        // PingPong over 0.5 maps the phase to [0,0.5]. For example, phase 0.25 gives 0.25 and an
        // angle of -20+8 = -12; phase 0.5 gives 0.5 and -4; phase 0.75 gives 0.25 again. The angle
        // therefore swings between -20 and -4 degrees.
        float num = Mathf.PingPong(this.m_TimeLabor, 0.5f);
        this.Force(-20f + (num * 32f), 0f);
    }

    private void SnapParams()
    {
        for (int i = 0; i < 4; i++)
        {
            if (null != this.m_BoneChest[i])
            {
                this.m_LastPos[i].x = this.m_BoneChest[i].localPosition.x;
                this.m_LastPos[i].y = this.m_BoneChest[i].localPosition.y;
                this.m_LastPos[i].z = this.m_BoneChest[i].localPosition.z;
                this.m_LastRotate[i].x = this.m_BoneChest[i].localRotation.x;
                this.m_LastRotate[i].y = this.m_BoneChest[i].localRotation.y;
                this.m_LastRotate[i].z = this.m_BoneChest[i].localRotation.z;
                this.m_LastRotate[i].w = this.m_BoneChest[i].localRotation.w;
            }
        }
    }

    private void Start()
    {
        this.m_TimeLabor = 0f;
        this.m_BoneChest = new Transform[4];
        this.m_LastPos = new Vector3[4];
        this.m_OriginalPos = new Vector3[4];
        this.m_LastRotate = new Quaternion[4];
        for (int i = 0; i < this.m_LastPos.Length; i++)
        {
            this.m_LastPos[i] = new Vector3(0f, 0f, 0f);
            this.m_OriginalPos[i] = new Vector3(0f, 0f, 0f);
            this.m_LastRotate[i] = Quaternion.identity;
        }
        // A missing spine path leaves all four slots null, which turns the component into a no-op.
        Transform transform = base.gameObject.transform.Find("Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1/Bip01 Spine2");
        if (null != transform)
        {
            this.m_BoneChest[0] = transform.Find("Bone_Lchest1");
            // Each second bone is searched only under its first bone, so a missing first bone also
            // nulls the second.
            this.m_BoneChest[1] = (null != this.m_BoneChest[0]) ? this.m_BoneChest[0].Find("Bone_Lchest2") : null;
            this.m_BoneChest[2] = transform.Find("Bone_Rchest1");
            this.m_BoneChest[3] = (null != this.m_BoneChest[2]) ? this.m_BoneChest[2].Find("Bone_Rchest2") : null;
        }
        // The first snapshot makes the first Update restore the current pose rather than the
        // zeroed defaults.
        this.SnapParams();
    }

    private void Update()
    {
        this.FillParams();
    }
}
