/*
 * Parses a sweep response and returns early when the success flag is 0. Otherwise it reads a count
 * of (config id, count, times) triples and builds a "configId_count" string for each. Each string
 * is logged, and the list is passed to PveSweepManager for display.
 */
using UnityEngine;
using System.Collections.Generic;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;

public class cbSweep {
    

	public cbSweep () {
	
	}

    public static void OnResponseSweep(CDataArray msg){
		int offset = 0;
		int isSucc = msg.GetInt(++offset,0);
		if(isSucc == 0){
			return;
		}
		int num = msg.GetInt (++offset,0);
		List<string> rewards = new List<string>();
		IHelp.GetLogManager ().LogConsole ("reponse sweep data:"+num);
		for(int i = 0;i<num;i++){
						int configid = msg.GetInt (++offset, 0);
						int count = msg.GetInt (++offset, 0);
						// Reading times advances the offset but is left out of the string; for
						// example, 1001, 3, 2 gives "1001_3".
						int times = msg.GetInt (++offset, 0);						
						rewards.Add (configid + "_" + count);
			IHelp.GetLogManager ().LogConsole(configid+"_"+count);
				}
		PveSweepManager.GetInstance ().ShowSweepDetail (rewards);
		}
}
