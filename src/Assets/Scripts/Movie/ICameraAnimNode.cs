/*
 * Base camera node for movie animations. By default it pushes the camera state when its animation
 * begins and pops it when it ends. It also holds a local rotation and translation offset.
 * Subclasses set that offset and call FlushCamera, which applies it to a CCameraState and passes
 * the snapshot to the camera through FillFromSnap.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Camera;

namespace ZaldaDor.Framework.Movie
{
    public class ICameraAnimNode : CAnimNode
    {
        public ICameraAnimNode()
        {
            m_Rotation = Quaternion.identity;
            m_Position = new Vector3(0, 0, 0);
        }
        public virtual enumCameraType GetCameraType()
        {
            return enumCameraType.CAMERA_TYPE_FREE;
        }

        // 首先保存当前的摄影机状态
        public override void OnAnimBegin()
        {
            GetCameraEntity().PushCamera();
        }

        // 恢复之前保存的摄影机状态
        public override void OnAnimEnd()
        {
            GetCameraEntity().PopCamera();
        }

        public static ICameraBase GetCameraEntity()
        {
            return CRoot.GetInstance().GetCamera();
        }

        public Quaternion GetLocalRotation()
        {
            return m_Rotation;
        }

        public Vector3 GetLocalTranslate()
        {
            return m_Position;
        }

        protected void SetLocalRotation(Quaternion rotate)
        {
            m_Rotation.x = rotate.x;
            m_Rotation.y = rotate.y;
            m_Rotation.z = rotate.z;
            m_Rotation.w = rotate.w;
        }
        protected void SetLocalTranslate(Vector3 position)
        {
            m_Position.x = position.x;
            m_Position.y = position.y;
            m_Position.z = position.z;
        }

        protected void FlushCamera(CCameraState state)
        {
            // The local rotation is multiplied on the right of the state's rotation and the
            // translation is added; the modified state is then applied to the camera.
            state._rotation *= GetLocalRotation();
            state._position += GetLocalTranslate();

            GetCameraEntity().FillFromSnap(state);  //摄影机效果
        }
        Quaternion m_Rotation;
        Vector3 m_Position;
    }
}
