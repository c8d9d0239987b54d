/// <summary>
/// Keeps per-page sign indicators in step with the server. One CSignsManager, built on the first
/// GetInstance call, registers a CSignsBase observer for each enumPersonPage key, loads path points
/// from the reminderPathConfig XML, and sends an initial update request. Server types enter through
/// PushSigns, which maps them to client main and sub types and broadcasts them to every observer.
/// Showing, deleting and clearing act on a single page, by default the one last given to
/// SetCurrentPageType. SignBaseData is a plain record whose constructor starts with SUB_TYPE_OTHER,
/// -1 for both ids and an empty content string.
/// </summary>
public class SignBaseData
{
    public int sub_type;
    public int action_type;
    public int path_id;
    public string content;

    public SignBaseData()
    {
        sub_type = (int)SignsSubType.SUB_TYPE_OTHER;
        action_type = -1;
        path_id = -1;
        content = string.Empty;
    }
}

/// <summary>
/// The constructor has no access modifier, so it is private and GetInstance is the only way to get
/// an instance.
/// </summary>
public class CSignsManager
{
    #region Constructor

    /// <summary>
    /// The page that OnUpdatePageSigns and the one-argument DeleteSigns act on; it starts as
    /// PersonPage_Main.
    /// </summary>
    ZaldaDor.Logic.enumPersonPage _current_page_type;
    
    /// <summary>
    /// One observer per page, filled once by RegisterSignsClass; dictionary keys are unique, so a
    /// page has at most one observer.
    /// </summary>
    System.Collections.Generic.Dictionary<ZaldaDor.Logic.enumPersonPage, CSignsBase> _observer_list;

    /// <summary>
    /// Maps path_id to its list of path points; it stays empty if the config asset is missing or
    /// parsing fails before the first table is added.
    /// </summary>
    System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<SignPathData>> _signs_path_config;


    /// <summary>
    /// Observers are registered before the config is read and the request is sent, so the
    /// dictionaries are filled by the time anything else runs.
    /// </summary>
    CSignsManager()
    {
        _observer_list = new System.Collections.Generic.Dictionary<ZaldaDor.Logic.enumPersonPage, CSignsBase>();
        _current_page_type = ZaldaDor.Logic.enumPersonPage.PersonPage_Main;
        _signs_path_config = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<SignPathData>>();
        RegisterSignsClass();
        LoadSignsPathConfig();
        RequestForServerToUpdateSigns();
    }
    #endregion

    #region Functions

    private static CSignsManager _instance = null;

    /// <summary>
    /// Created lazily; the first call also sends an update request, because the constructor does.
    /// </summary>
    public static CSignsManager GetInstance()
    {
        if (null == _instance)
        {
            _instance = new CSignsManager();
        }
        return _instance;
    }

    // Just update the current page sign.
    public void OnUpdatePageSigns()
    {
        // A current page with no registered observer is ignored.
        if (_observer_list.ContainsKey(_current_page_type))
        {
            _observer_list[_current_page_type].ShowSigns();
        }
    }

    // Request for Server to Update the Sign.
    public void RequestForServerToUpdateSigns()
    {
        ZaldaDor.CDataArray stream = new ZaldaDor.CDataArray();
        // The message carries only the ReminderID op code, with no payload.
        stream.Push((int)ZaldaDor.Net.opID.ReminderID);
        stream.Flush();
    }

    // Request the Sever to Delete the sign.
    public void RequestForServerToDeleteSigns(int main_type, int sub_type)
    {
        ZaldaDor.CDataArray stream = new ZaldaDor.CDataArray();
        // The payload order is op code, then main_type, then sub_type.
        stream.Push((int)ZaldaDor.Net.opID.DelReminderID);
        stream.Push(main_type);
        stream.Push(sub_type);
        stream.Flush();
    }

    /* 
     * @brief : Push one new sign to the current page.
     * @param : server_main_type -> the server-side main type. The argument is the Enum.
     * @param : server_sub_type -> the sub server-side sub type. The argument is the Enum.
     */
    public void PushSigns(int server_main_type, int server_sub_type)
    {
        // Convert the server type to the client-side.
        int main_type = server_main_type;
        // The raw server values are kept unless the converter overwrites them, so a main type
        // other than SERVER_TYPE_OTHER with a sub type handled by neither switch passes through
        // unchanged.
        int sub_type = server_sub_type;

        ConvertServerType2MainType((SignsServerMainType)server_main_type, (SignsSubType)server_sub_type, ref main_type, ref sub_type);

        // OTHER in either part marks a type that no page shows, such as lottery or quit-guild, so
        // it is dropped before any observer sees it.
        if (main_type == (int)SignsMainType.MAIN_TYPE_OTHER
            || sub_type == (int)SignsSubType.SUB_TYPE_OTHER)
        {
            return;
        }

        // Notify the observer-list.
        NotifySignsObject(main_type, sub_type);
    }

    /*
     * @brief : Delete the sign by the data.
     * @param : data -> delete sign condition.
     */
    public void DeleteSigns(ZaldaDor.CDataArray data)
    {
        // Uses whatever page SetCurrentPageType last set.
        DeleteSigns(_current_page_type, data);
    }

    /*
     * @brief : delete the signs.
     * @param : page_type -> the page type that need delete the signs.
     * @param : data -> the data that used to init the delete condition.
     */
    public void DeleteSigns(ZaldaDor.Logic.enumPersonPage page_type, ZaldaDor.CDataArray data)
    {
        // Does nothing for a page without an observer.
        if (_observer_list.ContainsKey(page_type))
        {
            _observer_list[page_type].DeleteSigns(data);
        }
    }

    /*
     * @brief : clear the page's signs.
     */
    public void ClearAllSigns(ZaldaDor.Logic.enumPersonPage page_type)
    {
        if (_observer_list.ContainsKey(page_type))
        {
            _observer_list[page_type].ClearAllSignsType();
        }
    }

    /*
     * @brief : Set the current page type.
     * @param : page_type -> the page type that need update the sign.
     */
    public void SetCurrentPageType(ZaldaDor.Logic.enumPersonPage page_type)
    {
        // Clears the sign objects of the page being left; this must run before _current_page_type
        // is overwritten below, or it would clear the new page instead.
        if (_observer_list.ContainsKey(_current_page_type))
        {
             CSignsBase observer = null;
            if (_observer_list.TryGetValue(_current_page_type, out observer) && observer != null)
            {
                observer.ClearAllSignsObj();
            }
        }

        // Request the server to update the sign.
        if(page_type == ZaldaDor.Logic.enumPersonPage.PersonPage_Main
            || page_type == ZaldaDor.Logic.enumPersonPage.PersonPage_PVE)
        {
            // Only Main and PVE trigger a fresh request; switching to any other page sends
            // nothing.
            RequestForServerToUpdateSigns();
        }

        _current_page_type = page_type;
    }

    /*
     * @brief : Get the current page type.
     */
    public ZaldaDor.Logic.enumPersonPage GetCurrentPageType()
    {
        return _current_page_type;
    }

    /*
     * @brief : find and get the path list by the path ID.
     * @param : path_id -> the sign path since from the 'reminderpath.xml'.
     * @return: the path list, find successfully, or null.
     */
    public System.Collections.Generic.List<SignPathData> GetPathDataByID(int path_id)
    {
        // Returns the stored list itself, so a caller that edits it changes the cached config; an
        // unknown id gives null.
        if (_signs_path_config.ContainsKey(path_id))
        {
            return _signs_path_config[path_id];
        }
        return null;
    }

    /*
     * @brief : Convert the server type to the client-side.
     * @param : server_main_type -> server-side main type.
     * @param : server_sub_type -> server-side sub type.
     * @param : main_type -> the client-side main type.
     * @param : sub_type -> the clint-side sub type.
     */
    private void ConvertServerType2MainType(SignsServerMainType server_main_type, SignsSubType server_sub_type, ref int main_type, ref int sub_type)
    {
        // The first pass applies only to SERVER_TYPE_OTHER. VIP becomes VIP/VIP_GIFT, lottery is
        // left for the final check, and every other sub type is set to OTHER/OTHER, though the
        // second switch may still overwrite it. Example: SERVER_TYPE_OTHER with SUB_TYPE_MEMBER
        // becomes OTHER/OTHER here, then MEMBER/MEMBER_INFO below.
        if(server_main_type == SignsServerMainType.SERVER_TYPE_OTHER)
        {
            switch(server_sub_type)
            {
                case SignsSubType.SUB_TYPE_VIP:
                    main_type = (int)SignsMainType.MAIN_TYPE_VIP;
                    sub_type = (int)SignsSubType.SUB_TYPE_VIP_GIFT;
                    break;
                case SignsSubType.SUB_TYPE_LOTTERY:
                    break;
                default:
                    main_type = (int)SignsMainType.MAIN_TYPE_OTHER;
                    sub_type = (int)SignsSubType.SUB_TYPE_OTHER;
                    break;             
            }
        }


        // This switch is keyed on the original server_sub_type whatever the main type, so its
        // cases override the first pass.
        switch(server_sub_type)
        {
            case SignsSubType.SUB_TYPE_ACHIVEMENT:
                main_type = (int)SignsMainType.MAIN_TYPE_ACHIEVEMENT;
                // Here the sub type comes from enumOpenType, not from SignsSubType.
                sub_type = (int)ZaldaDor.Logic.enumOpenType.enumOpenType_Achieve;
                break;
            case SignsSubType.SUB_TYPE_MEMBER:
                main_type = (int)SignsMainType.MAIN_TYPE_MEMBER;
                sub_type = (int)SignsSubType.SUB_TYPE_MEMBER_INFO;
                break;
            case SignsSubType.SUB_TYPE_ONLINE:
                main_type = (int)SignsMainType.MAIN_TYPE_ONLINE;
                sub_type = (int)SignsSubType.SUB_TYPE_ONLINE_EXPIRED;
                break;
            case SignsSubType.SUB_TYPE_DAY_RECHARGE:
                main_type = (int)SignsMainType.MAIN_TYPE_DAY_RECHARGE;
                sub_type = (int)SignsSubType.SUB_TYPE_DAY_RECHARGE_ENABLE;
                break;
            case SignsSubType.SUB_TYPE_QUIT_GUILD:
                main_type = (int)SignsMainType.MAIN_TYPE_OTHER;
                sub_type = (int)SignsSubType.SUB_TYPE_OTHER;
                break;
            case SignsSubType.SUB_TYPE_RECHARGE:
                main_type = (int)SignsMainType.MAIN_TYPE_RECHARGE;
                sub_type = (int)SignsSubType.SUB_TYPE_RECHARGE_REMIND;
                break;
            default:
                break;
        }

        // Lottery is forced to OTHER last, so PushSigns drops it for any main type.
        if (server_sub_type == SignsSubType.SUB_TYPE_LOTTERY)
        {
            main_type = (int)SignsMainType.MAIN_TYPE_OTHER;
            sub_type = (int)SignsSubType.SUB_TYPE_OTHER;
            return;
        }

    }

    /*
     * @brief : Load the sign path config.
     */
    private void LoadSignsPathConfig()
    {
        UnityEngine.TextAsset text = (UnityEngine.TextAsset)ZaldaDor.Framework.Resource.IResourceManager.GetInstance().CreateResource("Config/reminderPathConfig");
        if (null == text)
        {
            ZaldaDor.IHelp.GetLogManager().LogConsole("[Error]:Can't Load reminderPathConfig Config File!");
            return;
        }

        // Any exception in here ends loading silently, and tables added before the failure remain
        // in _signs_path_config.
        try
        {
            System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
            // With a null resolver, no external resources are fetched while parsing.
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(text.text);
            // The cache is released only after LoadXml succeeds; a parse exception skips this
            // line.
            ZaldaDor.Framework.Resource.IResourceManager.GetInstance().ClearCache("Config/reminderPathConfig");
            text = null;

            System.Xml.XmlElement rootElem = (null != xmlDoc) ? xmlDoc.DocumentElement : null;

            // Get the config table.
            System.Xml.XmlNodeList tableNodes = rootElem.ChildNodes;
            if (null == tableNodes)
            {
                return;
            }

            // Each child of the root is one path table, keyed by its path_id.
            for (int i = 0; i < tableNodes.Count; i++)
            {
                System.Xml.XmlElement tableElem = tableNodes.Item(i) as System.Xml.XmlElement;
                // Get the path ID.
                int path_id = ZaldaDor.Framework.Misc.CMiscHelp.GetXmlElemInt(tableElem, "path_id");

                System.Collections.Generic.List<SignPathData> save_path_list = new System.Collections.Generic.List<SignPathData>();

                // Get the path.
                System.Xml.XmlNodeList valueNodes = tableElem.ChildNodes;
                // Each child of a table is one point; x, y and z are read as ints and stored in
                // the float Vector3.
                for (int v = 0; v < valueNodes.Count; ++v)
                {
                    SignPathData path_data = new SignPathData();
                    System.Xml.XmlElement valueElem = valueNodes.Item(v) as System.Xml.XmlElement;
                    path_data.path_name = ZaldaDor.Framework.Misc.CMiscHelp.GetXmlElemString(valueElem, "name");
                    path_data.position.x = ZaldaDor.Framework.Misc.CMiscHelp.GetXmlElemInt(valueElem, "x");
                    path_data.position.y = ZaldaDor.Framework.Misc.CMiscHelp.GetXmlElemInt(valueElem, "y");
                    path_data.position.z = ZaldaDor.Framework.Misc.CMiscHelp.GetXmlElemInt(valueElem, "z");

                    save_path_list.Add(path_data);
                }

                // Add throws on a repeated path_id, so loading stops at the first duplicate and
                // earlier tables are kept.
                _signs_path_config.Add(path_id, save_path_list);
            }
            
        }
        catch
        {
            
        }


    }
    #endregion

    #region Internal Class

    /*
     * @brief : config the reminder path, Because of more than one reminder will be used the required path.
     */
    public class SignPathData
    {
        /// <summary>
        /// Name of one point on a sign path.
        /// </summary>
        public string path_name;
        /// <summary>
        /// Position read from the config's integer x, y and z attributes.
        /// </summary>
        public UnityEngine.Vector3 position;

        public SignPathData()
        {
            path_name = string.Empty;
            position = UnityEngine.Vector3.zero;
        }
    }
    #endregion

    /*
     * @brief : Notify the observer-list.
     */
    private void NotifySignsObject(int main_type, int sub_type)
    {
        // Broadcasts to the observer of every registered page, not only the current one; each
        // OnUpdate decides whether the type concerns it.
        System.Collections.Generic.Dictionary<ZaldaDor.Logic.enumPersonPage, CSignsBase>.Enumerator enumerator = _observer_list.GetEnumerator();
        while (enumerator.MoveNext())
        {
            enumerator.Current.Value.OnUpdate(main_type, sub_type);
        }
    }

    /*
     * @brief : Register the sings class into the observer-list.
     */
    public void RegisterSignsClass()
    {

        // Dictionary.Add throws on a key that is already present, so this runs once, from the
        // constructor; a second call would throw at this first Add.
        _observer_list.Add(ZaldaDor.Logic.enumPersonPage.PersonPage_Main, 
                            new CSignsMain());

        _observer_list.Add(ZaldaDor.Logic.enumPersonPage.PersonPage_Friend,
                            new CSignsFriend());

        _observer_list.Add(ZaldaDor.Logic.enumPersonPage.PersonPage_Message,
                            new CSignsMail());

        _observer_list.Add(ZaldaDor.Logic.enumPersonPage.PersonPage_Guild, 
                            new CSignsGuild());

        _observer_list.Add(ZaldaDor.Logic.enumPersonPage.PersonPage_Wish,
                            new CSignsWish());

        _observer_list.Add(ZaldaDor.Logic.enumPersonPage.PersonPage_MyPackage,
                            new CSignsPackage());                          
      
        _observer_list.Add(ZaldaDor.Logic.enumPersonPage.PersonPage_Activity,
                            new CSignsActivity());// the activity remind.

        // The PersonPage_MaxVal key holds the waiting-room observer.
        _observer_list.Add(ZaldaDor.Logic.enumPersonPage.PersonPage_MaxVal,
                            new CSignsWaitingRoom());

        _observer_list.Add(ZaldaDor.Logic.enumPersonPage.PersonPage_PVE,
                            new CSignsPVE());

        _observer_list.Add(ZaldaDor.Logic.enumPersonPage.PersonPage_SignIn,
                         new CSignsLogIn());

        _observer_list.Add(ZaldaDor.Logic.enumPersonPage.PersonPage_VIP,
                        new CSignsVIP());

         _observer_list.Add(ZaldaDor.Logic.enumPersonPage.PersonPage_Lottery,
                        new CSignsLottery());


        _observer_list.Add(ZaldaDor.Logic.enumPersonPage.PersonPage_Achievement,
                        new CSignsAchievement());

        _observer_list.Add(ZaldaDor.Logic.enumPersonPage.PersonPage_Member,
                        new CSignsMember());
    }
}
