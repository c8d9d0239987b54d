/*
 * Declares an empty MonoBehaviour with no fields or methods.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Logic;

public class ScenePersonalSendItem : MonoBehaviour
{
}
