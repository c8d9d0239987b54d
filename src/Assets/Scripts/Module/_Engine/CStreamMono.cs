/*
 * Copies each file named in the packaged stream list out of the APK, one at a time. Start runs
 * _FirstGet, which reads and parses the list. After that, Update starts _ResGet for the next entry
 * whenever m_bCanPop is set. Each _ResGet sets the flag again and advances m_doneCount when it
 * finishes, so only one copy runs at a time. Callers poll GetTotalCount, GetDoneCount and IfDone
 * for progress.
 */
using ZaldaDor;
using ZaldaDor.Framework.IO;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Package;
using ZaldaDor.Framework.Version;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CStreamMono : MonoBehaviour
{
	private int m_doneCount;
	private bool m_bIfDone;
	private bool m_bCanPop;
	private List<CStreamFileData> m_listStreamFiles;
	private void Awake ()
	{
		this.m_doneCount = 0;
		this.m_listStreamFiles = null;
		this.m_bIfDone = false;
		this.m_bCanPop = false;
	}
	
	private void Start ()
	{
		base.StartCoroutine ("_FirstGet");
	}
	
	private void Update ()
	{
		// Update does nothing until the list is loaded and the previous copy has finished;
		// m_bCanPop is the single slot that gates the next start.
		if (this.m_bIfDone || !this.m_bCanPop || this.m_listStreamFiles == null || this.m_listStreamFiles.Count == 0) {
			return;
		}
		// Completion is flagged on the frame after the last copy ends; for example, with 3 entries
		// m_doneCount reaches 3 and the next Update sets m_bIfDone.
		if (this.m_doneCount >= this.m_listStreamFiles.Count) {
			this.m_bIfDone = true;
			return;
		}
		// Cleared before starting so the next frame's Update cannot launch a second coroutine for
		// the same entry.
		this.m_bCanPop = false;
		base.StartCoroutine ("_ResGet", this.m_listStreamFiles [this.m_doneCount]);
	}
	
	public int GetTotalCount ()
	{
		return (this.m_listStreamFiles != null) ? this.m_listStreamFiles.Count : 0;
	}
	
	public int GetDoneCount ()
	{
		return this.m_doneCount;
	}
	
	public bool IfDone ()
	{
		return this.m_bIfDone;
	}
	
	private IEnumerator _ResGet (CStreamFileData data)
	{
		// The same _filePath is the packaged asset path, the target path for CWriteVar and the key
		// in the version database.
		WWW wwwVal = new WWW (CStreamFileManager.GetFileRealPath (data._filePath));
		yield return wwwVal;
		if (string.IsNullOrEmpty (wwwVal.error) 
			&& wwwVal.bytes != null 
			&& wwwVal.bytes.Length  != 0) {
			if (CWriteVar.WriteFile (data._filePath, wwwVal.bytes, true) 
				&& CVersionDB.GetInstance ().BeginTransaction ()) {
				CVersionDB.GetInstance ().ForceSetResInfo (data._filePath, data._fileVersion, wwwVal.bytes.Length);
				CVersionDB.GetInstance ().EndTransaction ();
			}
		} else {
			// On a failed or empty read the version is still recorded and the error logged, and
			// the counter still advances below, so one bad file cannot stall the queue.
			if (CVersionDB.GetInstance ().BeginTransaction ()) {
				CVersionDB.GetInstance ().SetResInfo (data._filePath, data._fileVersion);
				CVersionDB.GetInstance ().EndTransaction ();
			}
			IHelp.GetLogManager ().LogFile ("[Error]: Unpress Stream Files Faild!!" + data._filePath);
		}
		wwwVal = null;
		this.m_bCanPop = true;
		this.m_doneCount++;
	}
	
	private IEnumerator _FirstGet ()
	{
		WWW wwwVal = new WWW (CStreamFileManager.GetStreamFileCfg ());
		yield return wwwVal;
		if (string.IsNullOrEmpty (wwwVal.error)) {
			this.m_listStreamFiles = CStreamFileManager.GetStreamFileList (wwwVal);
			// An empty or unparsable list finishes at once with the done flag set.
			if (this.m_listStreamFiles == null || this.m_listStreamFiles.Count == 0) {
				this.m_bCanPop = false;
				this.m_bIfDone = true;
			} else {
				this.m_bCanPop = true;
			}
		} else {
			this.m_bIfDone = true;
			this.m_bCanPop = false;
			IHelp.GetLogManager ().LogFile ("[Error]: Unpress Stream Files Config!!");
		}
		wwwVal = null;
	}
}
