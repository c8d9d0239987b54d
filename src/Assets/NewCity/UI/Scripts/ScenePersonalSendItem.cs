using UnityEngine;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Window;

public class ScenePersonalSendItem : MonoBehaviour
{
}
