/*
 * Holds one user's profile card: typed values keyed by parameter id in a CDataProperty, the owned
 * title ids, and the photo ids. DeSerialFromMsg fills the values and titles from a network array
 * and uses GetUnitType to decide how each value slot is read. GetInt, GetLong and GetWideStr read
 * the values back using the same key form, which is the parameter's integer value as a decimal
 * string. Photo ids are filled separately through PushPhotoID and passed to the photo library by
 * CallPhotoLoad.
 */
using ZaldaDor.Framework;
using System;
using System.Collections.Generic;

namespace ZaldaDor.Logic
{
    public class CUserCardParams
    {
        /// <summary>
        /// Values are stored under the parameter's integer value as a string; for example, a
        /// parameter whose value is 3 is stored under "3".
        /// </summary>
        private CDataProperty m_propAll;
        /// <summary>
        /// Owned title ids; DeSerialFromMsg adds each id only once.
        /// </summary>
        private List<int> m_TitleArray;
        private List<long> m_PhotoIDArray;

        public CUserCardParams()
        {
            m_propAll = new CDataProperty();
            m_TitleArray = new List<int>();
            m_PhotoIDArray = new List<long>();
        }

        /// <summary>
        /// Replaces this card's titles with a copy of the other card's titles and merges the
        /// other's values into this property set; photo ids are left unchanged.
        /// </summary>
        public void Append(CUserCardParams other)
        {
            m_TitleArray.Clear();
            if (null != other.m_TitleArray)
            {
                m_TitleArray.AddRange(other.m_TitleArray);
            }

            m_propAll.Append(other.m_propAll);
        }

        public CDataProperty GetPropPtr()
        {
            return m_propAll;
        }



        /// <summary>
        /// Maps a card parameter to how its value is encoded; any parameter not listed gives
        /// UNIT_TYPE_MAX, which DeSerialFromMsg skips.
        /// </summary>
        public static emUnitType GetUnitType(enumCardParams param)
        {
            switch (param)
            {
                case enumCardParams.enumCardParam_UserID:
                case enumCardParams.enumCardParam_HeadPhotoID:
                    {
                        return emUnitType.UNIT_TYPE_LONG;

                    }

                case enumCardParams.enumCardParam_Sex:
                case enumCardParams.enumCardParam_VIP:
                case enumCardParams.enumCardParam_Charm:
                case enumCardParams.enumCardParam_Level:
                case enumCardParams.enumCardParam_TitleID:
                case enumCardParams.enumCardParam_StarSign:
                case enumCardParams.enumCardParam_Distance:
                case enumCardParams.enumCardParam_Praise:
                case enumCardParams.enumCardParam_EnablePraise:
                case enumCardParams.enumCardParam_EnableFocus:
                case enumCardParams.enumCardParam_Fashion:
                case enumCardParams.enumCardParam_CurExp:
                case enumCardParams.enumCardParam_LevelUpExp:
                case enumCardParams.enumCardParam_Guide:
                case enumCardParams.enumCardParam_MemberLevel:
                    {
                        return emUnitType.UNIT_TYPE_DWORD;
                    }

                case enumCardParams.enumCardParam_Name:
                case enumCardParams.enumCardParam_Home:
                case enumCardParams.enumCardParam_ProfileSign:
                case enumCardParams.enumCardParam_Description:
                case enumCardParams.enumCardParam_GuildName:
                    {
                        return emUnitType.UNIT_TYPE_WIDESTR;
                    }

                case enumCardParams.enumCardParam_RechargedValue:
                    {
                        return emUnitType.UNIT_TYPE_FLOAT;
                    }
                default:
                    break;
            }

            return emUnitType.UNIT_TYPE_MAX;
        }

        /// <summary>
        /// Title id 0 counts as owned for every user; any other id must be in the title list.
        /// </summary>
        public  bool   IsOwnTitle(int titleId)
        {
            if (titleId == 0)
            {
                return true;
            }

            return null == m_TitleArray || m_TitleArray.Count == 0 ? false : m_TitleArray.Contains(titleId);
        }

        public int GetTitleCount()
        {
            return m_TitleArray.Count;
        }

        /// <summary>
        /// Returns -1 for an out-of-range index.
        /// </summary>
        public int GetTitleID(int index)
        {
            if( 0 <= index && m_TitleArray.Count > index )
            {
                return m_TitleArray[index];
            }

            return -1;
        }

        public int GetPhotoCount()
        {
            return m_PhotoIDArray.Count;
        }

        /// <summary>
        /// Returns 0L for an out-of-range index.
        /// </summary>
        public long GetPhotoID(int index)
        {
            if (0 <= index && m_PhotoIDArray.Count > index)
            {
                return m_PhotoIDArray[index];
            }

            return 0L;
        }
        public void ClearPhoto()
        {
            m_PhotoIDArray.Clear();
        }
        public void PushPhotoID( long id )
        {
            m_PhotoIDArray.Add(id);
        }
        /// <summary>
        /// Passes a copy of the current photo ids to the library for userID, so later PushPhotoID
        /// calls do not change what was passed.
        /// </summary>
        public void CallPhotoLoad(long userID)
        {
            CPlayerPhotoLib library = CPhotoManager.GetInstance().GetPlayerPhotoLib(userID);
            library.FreshPhotoID(m_PhotoIDArray.ToArray());
        }

        public int GetInt(enumCardParams paramIndex, int nDefault)
        {
            int someKey = (int)paramIndex;
            return m_propAll.GetInt(someKey.ToString(), nDefault);
        }

        public long GetUserID()
        {
            return GetLong(enumCardParams.enumCardParam_UserID, 0);
        }

        public long GetLong(enumCardParams paramIndex, long lDefault)
        {
            int someKey = (int)paramIndex;
            return m_propAll.GetLong(someKey.ToString(), lDefault);
        }

        public string GetWideStr(enumCardParams paramIndex)
        {
            int someKey = (int)paramIndex;
            return m_propAll.GetWideStr(someKey.ToString(), string.Empty);
        }

        /// <summary>
        /// Reads from nStartIndex: a value count, then for each value a key slot followed by one
        /// value slot, then a title count and that many title ids. For example, [2, k1, v1, k2, v2,
        /// 2, 7, 7] stores v1 under k1 and v2 under k2, and adds title 7 once.
        /// </summary>
        public void DeSerialFromMsg( CDataArray msg, int nStartIndex )
        {
            int nIndex = nStartIndex;

            int exNum = msg.GetInt(nIndex++, 0);
            for (int i = 0; i < exNum; ++i)
            {
                int key_ = msg.GetInt(nIndex++, 0);
                // The key's type decides which getter reads the next slot; an unknown key still
                // uses up one slot, so later pairs stay aligned.
                emUnitType curType = GetUnitType((enumCardParams)key_);
                switch (curType)
                {
                    case emUnitType.UNIT_TYPE_DWORD:
                        {
                            m_propAll.Add(key_.ToString(), msg.GetInt(nIndex, 0));
                        }
                        break;
                    case emUnitType.UNIT_TYPE_LONG:
                        {
                            m_propAll.Add(key_.ToString(), msg.GetLong(nIndex, 0));
                        }
                        break;
                    case emUnitType.UNIT_TYPE_WIDESTR:
                        {
                            m_propAll.Add(key_.ToString(), msg.GetWideStr(nIndex, string.Empty));
                        }
                        break;
                    case emUnitType.UNIT_TYPE_FLOAT:
                        {
                            m_propAll.Add(key_.ToString(), msg.GetFloat(nIndex, 0f));
                        }
                        break;
                    default:
                        break;
                }
                // Each value takes exactly one slot whatever its type, so this single advance
                // moves past it.
                ++nIndex;
            }

            int num_ = msg.GetInt(nIndex++, 0);
            if (0 == num_)
            {
                return;
            }

            for (int i = 0; i < num_; ++i)
            {
                int titleID = msg.GetInt(nIndex++, 0);
                // Ids already present, from this message or an earlier one, are not added again;
                // the title list is not cleared here.
                if (!m_TitleArray.Contains(titleID))
                {
                    m_TitleArray.Add(titleID);
                }
            }
        }
    



    }
}
