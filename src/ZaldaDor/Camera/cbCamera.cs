/*
 * Holds a camera's position, rotation, field of view and near and far clip distances as plain
 * fields.
 */
using UnityEngine;
namespace ZaldaDor.Camera
{
    public class CCameraState
    {
        public Vector3    _position;
        public Quaternion _rotation;
        public float      _fov;
        public float      _near;
        public float      _far;
    };
}
