/*
 * Static logging helpers over Unity Debug: d and i prefix the message, v logs it plain, w logs a
 * warning and e logs an error.
 */
using System.Web;
using UnityEngine;
public class RecPlayLog : MonoBehaviour
{
	public static void v(string msg)
	{ Debug.Log(msg); }
	public static void d(string msg)
	{ Debug.Log("debug " + msg); }
	public static void e(string msg)
	{ Debug.LogError(msg); }
	public static void i(string msg)
	{ Debug.Log("info " + msg); }
	public static void w(string msg)
	{ Debug.LogWarning(msg); }
}
