/*
 * Manages guild reminders, which come in two kinds chosen by the config's action field. Sub-types
 * with action 1 are queued in _message_box_type_list and shown as confirm message boxes; every
 * other sub-type is queued as an ordinary sign and placed by the base ShowSigns. Closing a box
 * asks the server to delete that reminder. Once no boxes or signs remain, the guild marker on the
 * main page is removed. When the player is not in a guild, ShowSigns asks the server to delete
 * every queued sign.
 */
using System.Collections.Generic;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;
using UnityEngine;

public class CSignsGuild : CSignsBase
{
    /// <summary>
    /// Set when the destroy-guild box is answered. While set, every message-box update is deleted
    /// at once instead of being queued, until a ClearGuild update resets it.
    /// </summary>
    private bool _is_canceled;
    /// <summary>
    /// True once the queued boxes have been pushed, so ShowSigns does not push them again; it is
    /// reset when the queue changes or empties.
    /// </summary>
    private bool _is_show_message_box;

    /// <summary>
    /// Queued message-box reminders, mapping each sub-type to its main type.
    /// </summary>
    private Dictionary<int, int> _message_box_type_list;

    public CSignsGuild()
    {
        _page_type = enumPersonPage.PersonPage_Guild;
        _message_box_type_list = new Dictionary<int, int>();
        _is_show_message_box = false;
        _is_canceled = false;

        LoadSignsBaseDataConfig("guild");
    }

    public override void OnUpdate (int main_type, int sub_type)
    {
		// Sub-types absent from the guild config are ignored.
		if (!_signs_data_config.ContainsKey (sub_type)) 
		{
			return;
		}

        if (_signs_data_config[sub_type].action_type == 1) //messagebox
        {
            if (sub_type == (int)enumGuildSubtype.enumGuildSubtype_ClearGuild)
            {
                _is_canceled = false;
            }

            if (_is_canceled)
            {
                //send to delete
                CSignsManager.GetInstance().RequestForServerToDeleteSigns(main_type, sub_type);
                if (_message_box_type_list.ContainsKey(sub_type))
                {
                    _message_box_type_list.Remove(sub_type);
                }
                if (_message_box_type_list.Count == 0)
                {
                    _is_show_message_box = false;
                    if (_signs_type_list.Count == 0)
                    {
                        CDataArray data = new CDataArray();
                        if (data != null)
                        {
                            data.Push((int)enumFunResource.enumFunRes_UnionRes);
                            CSignsManager.GetInstance().DeleteSigns
                                (enumPersonPage.PersonPage_Main, data);
                        }
                    }
                }
                return;
            }

            // A queued destroy-guild box absorbs everything: the incoming update is dropped. If
            // other boxes are queued, they are deleted on the server and the queue is reduced to
            // the destroy entry under the union resource type.
            if (_message_box_type_list.ContainsKey((int)enumGuildSubtype.enumGuildSubtype_DestroyGuild))
            {
                if(_message_box_type_list.Count != 1)
                {
                    Dictionary<int, int>.Enumerator iter = _message_box_type_list.GetEnumerator();
                    while (iter.MoveNext())
                    {
                        if (iter.Current.Key != (int)enumGuildSubtype.enumGuildSubtype_DestroyGuild)
                        {
                            CSignsManager.GetInstance().RequestForServerToDeleteSigns
                                (iter.Current.Value, iter.Current.Key);
                        }
                    }
                    _message_box_type_list.Clear();
                    _message_box_type_list.Add((int)enumGuildSubtype.enumGuildSubtype_DestroyGuild, (int)enumFunResource.enumFunRes_UnionRes);
                }
                return;
            }
            else if (!_message_box_type_list.ContainsKey(sub_type))
            {
                // FeastBegin is dropped while a science-award box is queued. A science award
                // instead replaces a queued FeastBegin, which is deleted on the server.
                if((sub_type == (int)enumGuildSubtype.enumGuildSubtype_FeastBegin) 
                    && _message_box_type_list.ContainsKey((int)enumGuildSubtype.enumFunRes_GuildScienceAward))
                {
                    return;
                }
                if ((sub_type == (int)enumGuildSubtype.enumFunRes_GuildScienceAward) 
                    && _message_box_type_list.ContainsKey((int)enumGuildSubtype.enumGuildSubtype_FeastBegin))
                {
                    _message_box_type_list.Remove((int)enumGuildSubtype.enumGuildSubtype_FeastBegin);
                    CSignsManager.GetInstance().RequestForServerToDeleteSigns
                        ((int)enumFunResource.enumFunRes_UnionRes, (int)enumGuildSubtype.enumGuildSubtype_FeastBegin);
                }

				// A destroy-guild update discards all other queued boxes, deleting each on the
				// server first.
				if(sub_type == (int)enumGuildSubtype.enumGuildSubtype_DestroyGuild)
				{
					Dictionary<int, int>.Enumerator iter = _message_box_type_list.GetEnumerator();
					while(iter.MoveNext())
					{
						CSignsManager.GetInstance().RequestForServerToDeleteSigns
							(iter.Current.Value, iter.Current.Key);
					}
					_message_box_type_list.Clear();
				}

                _message_box_type_list.Add(sub_type, main_type);
                // Reset so the next ShowSigns pushes the queue, now including the new entry.
                _is_show_message_box = false;
            }
            return;
        }

        if (!_signs_type_list.ContainsKey(sub_type))
        {
            _signs_type_list.Add(sub_type, main_type);
        }
		
	}

    public override void ShowSigns()
    {
        if(CSignsManager.GetInstance().GetCurrentPageType() != _page_type)
        {
            return;
        }

        // Each box carries [main type, sub-type] in its data so the callback can identify it; the
        // text comes from the config content key.
        if(!_is_show_message_box && _message_box_type_list.Count != 0)
        {
            _is_show_message_box = true;
            Dictionary<int, int>.Enumerator iter = _message_box_type_list.GetEnumerator();
            while (iter.MoveNext())
            {
                int type = iter.Current.Value;
                int sub_type = iter.Current.Key;

                CDataArray data = new CDataArray();
                data.Push(type);
                data.Push(sub_type);
                string key_value = CTextHelp.GetInstance().GetText(_signs_data_config[sub_type].content);
                CMsgBoxControl.GetInstance().Push(enumMsgBoxType.enumMsgBox_Confirm, key_value, OnMessageBoxCallBack, data);
            }
        }

        // Ordinary signs go through the base pass, which rechecks the page and the counts.
        base.ShowSigns();

        // Outside a guild, every queued sign is deleted on the server and unqueued, and the
        // main-page guild marker is removed even if nothing was queued.
        if(!CGuildManager.GetInstance().IsAlreayInGuild())
        {
            //nothing to show
            if(_signs_type_list.Count != 0)
            {
                Dictionary<int, int>.Enumerator signs = _signs_type_list.GetEnumerator();
                while(signs.MoveNext())
                {
                    CSignsManager.GetInstance().RequestForServerToDeleteSigns
                        (signs.Current.Value, signs.Current.Key);
                }
                _signs_type_list.Clear();
            }
            CDataArray data = new CDataArray();
            if(data != null)
            {
                data.Push((int)enumFunResource.enumFunRes_UnionRes);
                CSignsManager.GetInstance().DeleteSigns(enumPersonPage.PersonPage_Main, data);
            }
        }
    }

    public override void DeleteSigns(CDataArray data)
    {
        if (null == data)
        {
            return;
        }

        // Here the first int is the sub-type itself, defaulting to ChangeLeader when absent.
        // JoinGuild and QuitGuild are never removed this way.
        int sub_type = data.GetInt(0, (int)enumGuildSubtype.enumGuildSubtype_ChangeLeader);

        //impossible
        if (sub_type == (int)enumGuildSubtype.enumGuildSubtype_JoinGuild
            || sub_type == (int)enumGuildSubtype.enumGuildSubtype_QuitGuild)
        {
            return;
        }
       
        DeleteSignObjectBySubtype(sub_type, true);
    }

    /// <summary>
    /// is_ok is not read, so confirming and closing take the same path.
    /// </summary>
    private void OnMessageBoxCallBack(bool is_ok, CDataArray data)
    {
        int type = data.GetInt(0, 0);
        int sub_type = data.GetInt(1, 0);

        if (sub_type == (int)enumGuildSubtype.enumGuildSubtype_DestroyGuild)
        {
            _is_canceled = true;
        }
        CSignsManager.GetInstance().RequestForServerToDeleteSigns(type, sub_type);
        if (_message_box_type_list.ContainsKey(sub_type))
        {
            _message_box_type_list.Remove(sub_type);
        }

        // Answering destroy-guild deletes on the server every sub-type from QuitGuild through
        // ClearGuild inclusive, plus the science award, and empties the box queue.
        if (sub_type == (int)enumGuildSubtype.enumGuildSubtype_DestroyGuild)
        {
            for (int i = (int)enumGuildSubtype.enumGuildSubtype_QuitGuild;
                i <= (int)enumGuildSubtype.enumGuildSubtype_ClearGuild; i++)
            {
                CSignsManager.GetInstance().RequestForServerToDeleteSigns
                    ((int)enumFunResource.enumFunRes_UnionRes, i);
            }

			CSignsManager.GetInstance().RequestForServerToDeleteSigns
				((int)enumFunResource.enumFunRes_UnionRes, (int)enumGuildSubtype.enumFunRes_GuildScienceAward);

            _message_box_type_list.Clear();
        }
        // With no boxes left, the flag is reset. If no ordinary signs are queued either, the guild
        // marker on the main page is removed.
        if (_message_box_type_list.Count == 0)
        {
            _is_show_message_box = false;
            if (_signs_type_list.Count == 0)
            {
                CDataArray _data = new CDataArray();
                if (_data != null)
                {
                    _data.Push((int)enumFunResource.enumFunRes_UnionRes);
                    CSignsManager.GetInstance().DeleteSigns
                        (enumPersonPage.PersonPage_Main, _data);
                }
            }
        }

    }
}
