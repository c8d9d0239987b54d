/*
 * Wraps one Unity scene camera and one UI camera behind a single object, with getters and setters
 * for the active camera's transform, clip planes, field of view and aspect. Snapshots of field of
 * view, position, rotation and clip planes can be taken and reapplied. PushCamera and PopCamera
 * keep these snapshots on a last-in-first-out stack so a temporary view can be undone. Most
 * methods use the active camera without a null check, so it must be non-null before they are
 * called; it comes from SetActiveCamera or from the constructor's pick of Camera.main.
 */
using UnityEngine;
using System.Collections.Generic;

using ZaldaDor.Framework.Misc;

namespace ZaldaDor.Camera
{
    //--------- CameraState -----------------
    public class ICameraBase
    {
        /// <summary>
        /// Starts as Camera.main, which is null when no enabled camera is tagged MainCamera;
        /// SetActiveCamera can replace it at any time.
        /// </summary>
        private UnityEngine.Camera m_activeCamera = null;
        private UnityEngine.Camera m_uiCamera     = null;

        // Internal data members
        private List<CCameraState> m_StoredCameraArray = null;

        private Transform m_DefaultWatchTarget = null;

        /// <summary>
        /// Pose recorded by SetActiveCamera and restored by ResumeStartState; the constructor does
        /// not record it, so after construction alone these keep their default values.
        /// </summary>
        private Vector3 m_StartPosition;
        private Quaternion m_StartRotation;

        public ICameraBase()
        {
            m_StoredCameraArray = new List<CCameraState>();
            m_activeCamera = UnityEngine.Camera.main;
            m_DefaultWatchTarget = null;
        }

        public void SetActiveCamera(UnityEngine.Camera camera)
        {
            // A null camera is accepted and the start pose is then left as it was, but later calls
            // that use the camera will throw.
            m_activeCamera = camera;
            if (null != m_activeCamera)
            {
                m_StartPosition = m_activeCamera.transform.position;
                m_StartRotation = m_activeCamera.transform.rotation;
            }
        }

        public UnityEngine.Camera GetActiveCamera()
        {
            return m_activeCamera;
        }

        public void ResumeStartState()
        {
            // Does nothing when no camera is active; otherwise the camera jumps back to the pose
            // captured by the last non-null SetActiveCamera, even if that was a different camera
            // object.
            if (null != m_activeCamera)
            {
                m_activeCamera.transform.position = m_StartPosition;
                m_activeCamera.transform.rotation = m_StartRotation;
            }
        }

        public void SetUICamera(UnityEngine.Camera camera)
        {
            m_uiCamera = camera;
        }

        public UnityEngine.Camera GetUICamera()
        {
            return m_uiCamera;
        }

        public Vector3 GetWatchTarget()
        {
            return (null != m_DefaultWatchTarget) ? m_DefaultWatchTarget.position : Vector3.zero;
        }

        public void SetWatchTarget(Transform target)
        {
            m_DefaultWatchTarget = target;
        }

        /// <summary>
        /// Captures field of view, position, rotation and both clip planes of the active camera;
        /// aspect is not part of the snapshot.
        /// </summary>
        public CCameraState SnapCurrentCamera()
        {
            CCameraState state = new CCameraState();
            SnapCameraState(ref state, m_activeCamera);
            return state;
        }

        public void FillFromSnap(CCameraState state)
        {
            // Writes a snapshot onto whichever camera is active now, which need not be the one it
            // was taken from.
            FillCameraState(ref m_activeCamera, state);
        }

        public void PushCamera()
        {
            CCameraState state = SnapCurrentCamera();
            m_StoredCameraArray.Add(state);
        }

        public void PopCamera()
        {
            // Popping an empty stack is a no-op; otherwise the most recently pushed snapshot is
            // removed and applied, so a Push followed by a Pop restores the view as it was at the
            // Push.
            if (0 >= m_StoredCameraArray.Count)
                return;

            CCameraState state = m_StoredCameraArray[m_StoredCameraArray.Count - 1];
            m_StoredCameraArray.RemoveAt(m_StoredCameraArray.Count - 1);
            FillFromSnap(state);
        }

        public void ClearCameraStackBuffer()
        {
            m_StoredCameraArray.Clear();
        }

        public void SetTransform(Vector3 location, Vector3 targetPosition, Vector3 up)
        {
            m_activeCamera.transform.position = location;
            // LookAt turns the camera so its forward axis points at targetPosition, using up as
            // the hint for the camera's up axis.
            m_activeCamera.transform.LookAt(targetPosition, up);
        }

        public void SetTransform(Vector3 location, Vector3 eulerAngle)
        {
            m_activeCamera.transform.position = location;
            m_activeCamera.transform.eulerAngles = eulerAngle;
        }

        public void SetTransform(Vector3 location, Quaternion rotation)
        {
            m_activeCamera.transform.position = location;
            m_activeCamera.transform.rotation = rotation;
        }

        public void SetClip(float fNear, float fFar)
        {
            m_activeCamera.nearClipPlane = fNear;
            m_activeCamera.farClipPlane  = fFar;
        }

        public void SetPerspect(float fov, float aspect)
        {
            m_activeCamera.fieldOfView = fov;
            m_activeCamera.aspect      = aspect;
        }

        public void MoveTo(Vector3 target)
        {
            m_activeCamera.transform.position = target;
        }

        public void MoveTick(Vector3 offset)
        {
            // Transform.Translate defaults to Space.Self, so the offset is taken in the camera's
            // own axes: (0,0,1) moves one unit along its view direction.
            m_activeCamera.transform.Translate(offset);
        }

        public void MoveForward(float fDistance)
        {
            Vector3 lookDirction = GetLookDirection() * fDistance;
            m_activeCamera.transform.Translate(lookDirction);
        }

        public Vector3 GetLocation()
        {
            return m_activeCamera.transform.position;
        }

        public Vector3 GetLookDirection()
        {
            return m_activeCamera.transform.forward;
        }

        public Vector3 GetUp()
        {
            return m_activeCamera.transform.up;
        }

        public Quaternion GetRotation()
        {
            return m_activeCamera.transform.rotation;
        }

        public float GetFov()
        {
            return m_activeCamera.fieldOfView;
        }

        public float GetAspect()
        {
            return m_activeCamera.aspect;
        }

        public Matrix4x4 GetProjectionMatrix()
        {
            return m_activeCamera.projectionMatrix;
        }

        // 以当前摄像机为特殊摄像机的world to projection
        //
        public Matrix4x4 GetWorldProjectionMatrix()
        {
            // Matrices apply right to left: a world point is first taken into camera space by
            // worldToCameraMatrix, then into clip space by projectionMatrix; swapping the factors
            // gives a different matrix.
            return m_activeCamera.projectionMatrix * m_activeCamera.worldToCameraMatrix;
        }

        protected void SnapCameraState(ref CCameraState state, UnityEngine.Camera cam)
        {
            state._fov      = cam.fieldOfView;
            state._position = cam.transform.position;
            state._rotation = cam.transform.rotation;
            state._near     = cam.nearClipPlane;
            state._far      = cam.farClipPlane;
        }

        protected void FillCameraState(ref UnityEngine.Camera cam, CCameraState state)
        {
            cam.fieldOfView             = state._fov;
            cam.transform.position      = state._position;
            cam.transform.rotation      = state._rotation;
            cam.nearClipPlane           = state._near;
            cam.farClipPlane            = state._far;
        }
    }
}
