/*
 * Room list panel whose quick-join and search-condition handlers are empty.
 */
using UnityEngine;

public class uiRoomList : MonoBehaviour
{
	void Start ()
    {
	
	}
	
	void Update ()
    {
	
	}

    void OnQuickJoin()
    {

    }

    void OnChangeSearchCond()
    {

    }
}
