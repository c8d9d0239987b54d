/*
 * After a delay, feeds each step pair listed in ID to UserGuideManager.CheckStep. Start does this
 * once, and only when TAG is 0; OnContinueUserGuide repeats it on demand whatever TAG holds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//关联对象触发，一般是界面打开时的触发
public class UserGuideCheckStep : MonoBehaviour
{
    public int TAG;
    public string ID;
    public float Delay = 0.1f;
	// Use this for initialization
	IEnumerator Start () 
	{
        yield return new WaitForSeconds(Delay);

        if (TAG == 0 && UserGuideManager.Instance != null)
        {
            // ID holds pairs separated by ';', each pair being two integers separated by ','. For
            // example, "3,1;4,2" calls CheckStep(3,1) and then CheckStep(4,2). An empty or
            // malformed entry throws at int.Parse, and the remaining pairs are not checked.
            string[] step = ID.Split(new char[]{ ';' });
            for (int i = 0; i < step.Length; i++)
            {
                string[] info = step[i].Split(new char[] { ',' });
                UserGuideManager.Instance.CheckStep(int.Parse(info[0]), int.Parse(info[1]));
            }
        }
	}

    public void OnContinueUserGuide()
    {
        if (UserGuideManager.Instance != null)
        {
            string[] step = ID.Split(new char[] { ';' });
            for (int i = 0; i < step.Length; i++)
            {
                string[] info = step[i].Split(new char[] { ',' });
                UserGuideManager.Instance.CheckStep(int.Parse(info[0]), int.Parse(info[1]));
            }
        }
    }
}
