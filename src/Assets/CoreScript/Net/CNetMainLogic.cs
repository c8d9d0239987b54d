/*
 * Drives the client side of the game-server connection as a state machine. Public request methods
 * check the current enumNetState, move it to a waiting state and send a packet through the net
 * service. The server-to-client handlers then move it on when the replies arrive. Incoming
 * messages enter through OnReceiverMsg, which indexes m_AllProcPtrs by message ID; the
 * custom-message handler dispatches a second time, on the first payload element, through
 * m_arrayCustomProc, which the constructor fills with handlers owned by other managers. The login
 * chain runs Link, then Register, SetUserACC or LoginPrironor, then the account reply, the
 * server-login reply and the lobby-login reply, and SendBeginGame works only once the lobby state
 * is reached. The state is an int behind m_NetStateLock, and the static helpers wipe cached game
 * data and return to the start scene after a lost link or a server-requested quit.
 */
using System.Collections.Generic;
using UnityEngine;
using ZaldaDor.Framework.Thread;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Logic;
using ZaldaDor.Net.Protocol;
using ZaldaDor.Framework.Scene;
namespace ZaldaDor.Net
{
	//匹配网络模块
	public class CNetMainLogic : INetListener
	{
		/// <summary>
		/// Content keys of system notices that AckSystemMessageBox compares against the key stored
		/// in the message box's user data, to choose which purchase window to open after the player
		/// confirms.
		/// </summary>
		private static readonly string GOLD_NOT_ENOUGH = "1071";
		private static readonly string DIAMOND_NOT_ENOUGH = "905";
		private static readonly string ENERGY_NOT_ENOUGH = "1184";
		
		/// <summary>
		/// Closes the link on purpose. m_bUserClose is raised only if a link existed, so the
		/// disconnect handling that follows shows no relink or failure prompt for this close.
		/// </summary>
		public void Close()
		{
			// The flag is set before the state goes to Invalid and before the service is closed,
			// so any OnLinkUnConnected that runs after this point sees it.
			if( this.GetNetState() != enumNetState.enumNetStateInvalid )
			{
				m_bUserClose = true;
			}
			
			this.SetNetState( enumNetState.enumNetStateInvalid );
			CRoot.GetInstance().GetNetService().Close();
		}
		
		/// <summary>
		/// Every read and write of the state goes through m_NetStateLock. The enum is stored as an
		/// int and cast back on read.
		/// </summary>
		public void SetNetState( enumNetState state )
		{
			m_NetStateLock.Lock();
			m_NetState = (int)state;
			m_NetStateLock.UnLock();
		}
		
		public enumNetState GetNetState()
		{
			// The -1 start value is always overwritten under the lock before the return.
			int state = -1;
			m_NetStateLock.Lock();
			state = m_NetState;
			m_NetStateLock.UnLock();		
			return (enumNetState)state;
		}
		
		/// <summary>
		/// Relies on the enum's ordering: Linked and every state declared after it (account, login,
		/// lobby, in game) count as alive, while Invalid and WaittingLink do not.
		/// </summary>
		public bool IsLinkAlive()
		{
			return enumNetState.enumNetStateLinked <= this.GetNetState() ? true : false;
		}	
		
		/// <summary>
		/// True for any state other than Invalid, including WaittingLink while the connect attempt
		/// is still running.
		/// </summary>
		public bool IsLinkValid()
		{
			return enumNetState.enumNetStateInvalid != this.GetNetState() ? true : false;
		}		
		
		/// <summary>
		/// Starts a connection only from Invalid, or from a state ordered before it. A call made
		/// while already linking or linked is ignored.
		/// </summary>
		public void Link( string ip, int port )
		{
			if( enumNetState.enumNetStateInvalid < this.GetNetState() ) return;
			
			// The address is remembered so Relink can reconnect to the same server later.
			m_ip = ip;
			m_port = port;
			
			this.SetNetState( enumNetState.enumNetStateWaittingLink );
			CRoot.GetInstance().GetNetService().Link( m_ip, m_port );
		}
		
		/// <summary>
		/// Reconnects to the last address passed to Link, whatever the current state. It returns
		/// false only when Link was never called, because m_ip is still null.
		/// </summary>
		public bool Relink()
		{
			if(string.IsNullOrEmpty(m_ip))
			{
				return false;
			}
				
			// The old connection is closed before the state is set and the new link starts.
			// OnLinkSuccess later moves the state from WaittingLink to Linked.
			CRoot.GetInstance().GetNetService().Close();
			this.SetNetState( enumNetState.enumNetStateWaittingLink );
			CRoot.GetInstance().GetNetService().Link( m_ip, m_port );
			return true;
		}
		
		/// <summary>
		/// Sends an account-registration request only in the Linked state. Empty account or secret
		/// strings make it return silently, and .Length is read directly, so both arguments must be
		/// non-null.
		/// </summary>
		public void Register( string account, string scret )
		{
			if( enumNetState.enumNetStateLinked != this.GetNetState() || account.Length == 0 || scret.Length == 0) return;
			
			CMsgAccRegister registerPak = new CMsgAccRegister();
			registerPak.account = account;
			registerPak.secrte  = scret;
			// The state becomes WaittingRegisterAcc before sending. OnSMsgRegister then moves it
			// to RegisterAccSuccess, or back to Linked on failure.
			this.SetNetState( enumNetState.enumNetStateWaittingRegisterAcc );
			CRoot.GetInstance().GetNetService().SendMsgStruct( registerPak );
		}
		
		/// <summary>
		/// Sends the account login. It is accepted right after linking or right after a successful
		/// registration, and any other state makes the call a no-op.
		/// </summary>
		public void SetUserACC( string account, string scret )
		{
			if( enumNetState.enumNetStateLinked == this.GetNetState() || enumNetState.enumNetStateRegisterAccSuccess == this.GetNetState() )
			{			
				// OnSMsgAcc resolves this waiting state. A failed reply returns to Linked, so this
				// method can be called again.
				this.SetNetState( enumNetState.enumNetStateWaittingAcc );
				
				CMsgAcc accPak = new CMsgAcc();
				// The protocol version goes with every account packet.
				accPak.version = Common.CURRENT_PROTOCOL_VERSION;
				accPak.account = account;
				accPak.secrte  = scret;
				CRoot.GetInstance().GetNetService().SendMsgStruct( accPak );
			}
		}
		
		/// <summary>
		/// Same state gate and waiting state as SetUserACC, but it sends platform credentials. The
		/// guest and non-guest packets carry identical fields and differ only in message type.
		/// </summary>
		public void LoginPrironor( string gameId, string openId, string sessionId,string whiteSign ,bool bGuest)
		{
			// The log line is written before the state check, so it appears even when the request
			// is then dropped.
			IHelp.GetLogManager().LogFile("CNetMainLogic LoginAcc"+gameId+","+openId);
			if( enumNetState.enumNetStateLinked == this.GetNetState() || enumNetState.enumNetStateRegisterAccSuccess == this.GetNetState() )
			{			
				this.SetNetState( enumNetState.enumNetStateWaittingAcc );
				if( bGuest )
				{
					CMsgPrironorAcc_Guest accPak = new CMsgPrironorAcc_Guest();
					accPak.version = Common.CURRENT_PROTOCOL_VERSION;
					accPak.gameId = gameId;
					accPak.openId = openId;
					accPak.sessionId = sessionId;
					accPak.whiteSign = whiteSign;
					CRoot.GetInstance().GetNetService().SendMsgStruct( accPak );
				}
				else
				{
					CMsgPrironorAcc accPak = new CMsgPrironorAcc();
					accPak.version = Common.CURRENT_PROTOCOL_VERSION;
					accPak.gameId = gameId;
					accPak.openId = openId;
					accPak.sessionId = sessionId;					
					accPak.whiteSign = whiteSign;
					CRoot.GetInstance().GetNetService().SendMsgStruct( accPak );
				}
			}
		}
		
		/// <summary>
		/// Sends the role-creation request only after the first-login intro has ended (the
		/// FirstLogin state set by OnStoryPlayEnd). The caller's roleInfo object is changed: its
		/// UserID is overwritten with the main role's id.
		/// </summary>
		public bool RegisterRole( CMsgCreateRole roleInfo )
		{
			if( enumNetState.enumNetStateFirstLogin == this.GetNetState() )
			{			
				// OnSMsgCreateRoleResult moves this to CreateRoleSuccess, or back to FirstLogin so
				// another attempt can be made.
				this.SetNetState( enumNetState.enumNetStateWaittingCreateRole );
				roleInfo.UserID = CRoot.GetInstance().GetSceneService().GetMainRole().GetUserId();	
				CRoot.GetInstance().GetNetService().SendMsgStruct( roleInfo );
				return true;
			}			
			return false;
		}
		
		/// <summary>
		/// Asks to start a game only from the lobby state. It returns false in any other state,
		/// including while a previous request is still waiting.
		/// </summary>
		public bool SendBeginGame()
		{
			if( enumNetState.enumNetStateLogonLobby == this.GetNetState() )
			{
				// OnSMsgSceneEnterScene later sets InGame once the server places the player in a
				// scene.
				this.SetNetState( enumNetState.enumNetStateWaittingToPlayGame );
				CMsgBeginGame begin = new CMsgBeginGame();
				begin.UserID = CRoot.GetInstance().GetSceneService().GetMainRole().GetUserId();
				CRoot.GetInstance().GetNetService().SendMsgStruct(begin);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Sends no state check and makes no state change. The packet has no fields set here.
		/// </summary>
		public void SendStageReady()
		{
			CMsgClientStageReady clientReadyPak = new CMsgClientStageReady();
			CRoot.GetInstance().GetNetService().SendMsgStruct( clientReadyPak );
		}
		
		/// <summary>
		/// Wraps an arbitrary data array in a custom packet and returns the net service's send
		/// result. Replies to such packets come back through OnSMsgCustomMsg.
		/// </summary>
		public bool SendCustomMsg( CDataArray msg )
		{
			CMsgCustom custompak = new CMsgCustom();
			custompak.dataArray = msg;
			return CRoot.GetInstance().GetNetService().SendMsgStruct( custompak );
		}


		/// <summary>
		/// Entry point for every server message. A missing message, an ID outside the table and an
		/// ID with no registered handler are all dropped without logging.
		/// </summary>
		public override void OnReceiverMsg( INetMsgBaseS2C msg )
		{
			if( null == msg ) return;
			int msgId = (int)msg.GetS2CMsgID();
			// The table has 181 slots, so IDs below 0 or from 181 up are ignored. For example, ID
			// 181 returns here while ID 180 is looked up.
			if( 0 > msgId || m_AllProcPtrs.Length <= msgId ) return;

			_ProcDelegate proc = m_AllProcPtrs[ msgId ];
			if( null != proc )
			{
				proc( msg );
			}
		}

		/// <summary>
		/// Wipes every client-side cache filled from server data and resets the framework
		/// singletons, so the next login starts from empty tables. It is static so that the
		/// message-box callbacks can call it without an instance.
		/// </summary>
		public static void ClearAllCachedServerTable()
		{
			CDelayBindWndCtrl.GetInstance().Clear();
			CPropertySiteManager.GetInstance().ClearAll();
			shopModel.GetInstance().Destroy();
			IHelp.GetSceneManager().ClearAll();
			IHelp.GetMovieSystem().DelSequenceAll();
			IHelp.GetMovieSystem().Resume();
			// The root is reset in the middle of the list, and the event manager reached through
			// CRoot further down is the one present after this reset.
			CRoot.GetInstance().Reset();			
			CurrencyGetManager.Clear();
			CPropDictionary.ClearAll();
			CFriendManager.GetInstance().DelFriendAll();
			CPlayerSearchTable.GetInstance().ClearAll();
			CPlayerInviteTable.GetInstance().ClearAll();
			CTaskManager.GetInstance().ClearAll();
			CItemManager.GetInstance().ClearAll();
			CPveManager.GetInstance().ClearAll();
			CShopManager.GetInstance().ClearAll();
			CMessageManager.GetInstance().ClearAll();
			CPhotoManager.GetInstance().ClearAll();
			CGuildManager.GetInstance().ClearAll();
			CRoot.GetInstance().GetEventManager().Reset();
			IHelp.GetSoundManager().Stop();
			Framework.Resource.IResourceManager.ForceClearAll();
			// Restores normal game speed in case it was left paused or scaled when the session
			// ended.
			Time.timeScale = 1;
			// User id 0 clears the id that OnSMsgServerLogin set after a successful login.
			Framework.Plugin.CUserInfoApi.GetInstance().SetUserID(0);
		}

		/// <summary>
		/// Message-box callback that ends the session. It runs the same cleanup whatever button was
		/// pressed, since bConfirmed and userData are not read.
		/// </summary>
		public static void OnMsgBoxNeedQuit( bool bConfirmed, CDataArray userData )
		{
			ClearAllCachedServerTable();
			// Scene objects and the resource cache are destroyed here as well, beyond what
			// ClearAllCachedServerTable does.
			IHelp.GetSceneManager().DestroyAll( true );
			Framework.Resource.IResourceManager.GetInstance().ClearCache();
			
			// The start level is loaded only when a different level is active, so a quit raised on
			// the start scene does not reload it.
			if( Application.loadedLevelName.CompareTo("start") != 0 )
			{
				Application.LoadLevel( "start" );
			}
		}

		/// <summary>
		/// Callback for the error-code box of codes 10010 and 10011. It sends the activation-input
		/// window a request to come back. DontRequireReceiver keeps the broadcast silent when no UI
		/// component handles it.
		/// </summary>
		private static void OnActivationCodeInvalid( bool bConfirmed, CDataArray userData )
		{
			UnityEngine.Camera uiCamera = IHelp.GetUICamera();
			if( null != uiCamera )
			{
				uiCamera.transform.BroadcastMessage( "OnReturnActivationInputWnd", SendMessageOptions.DontRequireReceiver );
			}
		}

		/// <summary>
		/// Callback for the disconnect box shown outside the start and Login scenes. UI objects are
		/// told first, while they still exist, then caches are cleared and the "Start" level is
		/// loaded.
		/// </summary>
		public static void OnMsgBoxRelink( bool bConfirmed, CDataArray userData )
		{
			UnityEngine.Camera uiCamera = IHelp.GetUICamera();
			if( null != uiCamera )
			{
				uiCamera.transform.BroadcastMessage( "OnBeforeRelink", SendMessageOptions.DontRequireReceiver );
			}
			
			ClearAllCachedServerTable();
			Application.LoadLevel( "Start" );
		}

		/// <summary>
		/// Called by the net service once the socket connects. It only moves WaittingLink to
		/// Linked; the login requests are left to the caller.
		/// </summary>
		public override void OnLinkSuccess()
		{
			this.SetNetState( enumNetState.enumNetStateLinked );
			return;
		}
		
		/// <summary>
		/// Called when the link drops or a connect attempt fails. The state goes back to Invalid so
		/// that Link is accepted again.
		/// </summary>
		public override void OnLinkUnConnected()
		{
			this.SetNetState( enumNetState.enumNetStateInvalid );
			
			// The user guide is reset and its background hidden, because a guide step in progress
			// cannot go on without a connection.
			if( UserGuideManager.Instance != null )
			{
				UserGuideManager.Instance.ReSetIndex();
				UserGuideManager.Instance.HideBG();
			}
			
			// Marks the server choice as not yet linked, so the next successful link is handled as
			// a first connection.
			CServerChoice.GetInstance().IsFirstTimeLinked = true;
			
			// With no network at all, the quit box is shown whether or not the close was intended.
			if( CNetService.GetNetWorkMode() == enumNetWorkMode.enumNetWork_None )
			{
				CMsgBoxControl.GetInstance().PushUseTextHelp( enumMsgBoxType.enumMsgBox_Confirm, "NoNetEnviroment", OnMsgBoxNeedQuit );
			}
			else if( false == m_bUserClose)
			{
				// Outside the start and Login scenes a relink confirmation is offered, which
				// clears the session in OnMsgBoxRelink. On those two scenes only a short failure
				// hint is shown, since the player is already at the login flow.
				if( Application.loadedLevelName.CompareTo("start") != 0 
					&& Application.loadedLevelName.CompareTo("Login") != 0) 
				{
					CMsgBoxControl.GetInstance().PushUseTextHelp( enumMsgBoxType.enumMsgBox_Confirm, "ReLink", OnMsgBoxRelink );
				}
				else
				{
					CMsgManager.GetInstance().PushHintUseTextHelp("linkFailed", true);
				}
			}
			
			// The user-close flag covers a single disconnect and is cleared for the next one.
			m_bUserClose = false;
		}

		///////////////////////DMSGS - S2C			
		private void OnSMsgAcc( INetMsgBaseS2C msg )
		{
			// Reply to SetUserACC or LoginPrironor. A result of 0 means success, and any other
			// value counts as failure.
			SMsgAcc accMsg = (SMsgAcc)msg;
			// The login UI is looked up by name each time and may be missing, for example in a
			// scene without that root, in which case only the state changes.
			GameObject uia = GameObject.Find( "UI Root (2D)" );
			CLogin pLogin = ( null != uia ) ? uia.GetComponent<CLogin>() : null;
			bool bResult = ( 0 == accMsg.result ) ? true : false;
			if( bResult )
			{
				// On success the state passes through AccSuccess and is then set straight to
				// WaittingLoginServer, because the server-login packet is sent immediately with no
				// further caller step.
				SetNetState( enumNetState.enumNetStateAccSuccess );
				if( null != pLogin ) pLogin.OnLoginAccResult( bResult );
					
				CMsgLogin login = new CMsgLogin();
				this.SetNetState( enumNetState.enumNetStateWaittingLoginServer );
				CRoot.GetInstance().GetNetService().SendMsgStruct( login );
			}
			else
			{
				// Failure goes back to Linked, which is one of the two states SetUserACC and
				// LoginPrironor accept, so the player can retry.
				this.SetNetState( enumNetState.enumNetStateLinked );
				if( null != pLogin ) pLogin.OnLoginAccResult( bResult );
			}
		}	
		
		/// <summary>
		/// Reply to the server login sent by OnSMsgAcc. On success it records the user id and then
		/// starts the lobby login with device details.
		/// </summary>
		private void OnSMsgServerLogin( INetMsgBaseS2C msg )
		{
			SMsgLogin loginMsg = (SMsgLogin)msg;
			if( 0 == loginMsg.result )
			{
				this.SetNetState( enumNetState.enumNetStateLogonServer );
				// The id is stored on the main role and in the user-info plugin. RegisterRole,
				// SendBeginGame and OnSMsgSceneAddObj all read the main role's id later.
				CRoot.GetInstance().GetSceneService().GetMainRole().SetUserId( loginMsg.userID );
				Framework.Plugin.CUserInfoApi.GetInstance().SetUserID(loginMsg.userID);
				
				GameObject prironorObj = GameObject.Find("prironorApi");
				CPriroNorApi prironorAPi = ( null != prironorObj ) ? prironorObj.GetComponent<CPriroNorApi>() : null;
				// Without the "prironorApi" object and its component the method returns here: the
				// state stays at LogonServer and no lobby request is sent.
				if( prironorAPi == null )
				{
					return;
				}
				
				CMsgLoginLobby lobbyPak = new CMsgLoginLobby();
				lobbyPak.UserID = loginMsg.userID;
	 
				// Each device field is read from the system tool singleton at send time.
				lobbyPak.DevicesId = ZaldaDor.Framework.Plugin.CSystemTool.GetInstance().GetDeviceId();
				lobbyPak.GameVersion = ZaldaDor.Framework.Plugin.CSystemTool.GetInstance().GetAppVersion();
				lobbyPak.PrironorChannelId = prironorAPi.GetChannelId();
				lobbyPak.MobileModel = ZaldaDor.Framework.Plugin.CSystemTool.GetInstance().GetMobileModel();
				lobbyPak.MobilePlatform = ZaldaDor.Framework.Plugin.CSystemTool.GetInstance().GetMobilePlatform();
				lobbyPak.NetType = ZaldaDor.Framework.Plugin.CSystemTool.GetInstance().GetNetType();
				lobbyPak.OSVersion = ZaldaDor.Framework.Plugin.CSystemTool.GetInstance().GetOSVersion();
				lobbyPak.ServiceProvider = ZaldaDor.Framework.Plugin.CSystemTool.GetInstance().GetProviderName();
				
				// The log text begins with "CreateRole" even though it describes the lobby-login
				// packet.
				string strInfo = "CreateRole"+
				" devicesId:" + lobbyPak.DevicesId +
						", AppVersion:" + lobbyPak.GameVersion + 
						", prironorChannelId:" + lobbyPak.PrironorChannelId + 
						", mobileModel:" + lobbyPak.MobileModel +
						", MobilePlatform:" + lobbyPak.MobilePlatform +
						", netType:" + lobbyPak.NetType +						
				        ", OSVersion:" + lobbyPak.OSVersion +
						", Provider:" + lobbyPak.ServiceProvider;
				Debug.Log( strInfo );
				
				// OnSMsgLoginLobby moves this waiting state to LogonLobby.
				this.SetNetState( enumNetState.enumNetStateWaittingLoginLobby );
				CRoot.GetInstance().GetNetService().SendMsgStruct( lobbyPak );
			}
			else
			{
				// Failure falls back to Linked, as the failed account reply does.
				this.SetNetState( enumNetState.enumNetStateLinked );
			}
		}
		/// <summary>
		/// Sets the lobby state whatever the reply holds. The message body is not read.
		/// </summary>
		private void OnSMsgLoginLobby( INetMsgBaseS2C msg )
		{
			Debug.Log("OnSMsgLoginLobby");
			this.SetNetState( enumNetState.enumNetStateLogonLobby );
		}		
		/// <summary>
		/// Appends a scene-wide property update. An already parsed property object is used first;
		/// otherwise the raw buffer is deserialized from offset 0. When both are null the message
		/// changes nothing.
		/// </summary>
		private void OnSMsgSceneProperty( INetMsgBaseS2C msg )
		{
			SMsgSceneProperty roomPropServerMsg = (SMsgSceneProperty)msg;			
			if( null != roomPropServerMsg.m_PropPtr )
			{
				CRoot.GetInstance().GetSceneService().GetSceneNetProperty().Append( roomPropServerMsg.m_PropPtr );
			}
			else if (null != roomPropServerMsg.m_PropBuf)
			{
				int readIdx = 0;
				CProperty roleProp = new CProperty();
				roleProp.DeserialStream( roomPropServerMsg.m_PropBuf, ref readIdx );
				CRoot.GetInstance().GetSceneService().GetSceneNetProperty().Append( roleProp );
			}
		}
		
		/// <summary>
		/// Creates or updates a scene role from the server's add message. An id equal to the main
		/// role's id updates the local player rather than creating a new object.
		/// </summary>
		private void OnSMsgSceneAddObj( INetMsgBaseS2C msg )
		{
			SMsgAddObj addMsg = (SMsgAddObj)msg;
			ISceneRole serverRole = null;
			CMainRole mainRole = IHelp.GetMainRole();
			if( mainRole.GetUserId() == addMsg.ObjectId )
			{
				serverRole = mainRole;
			}
			else
			{
				// A role that already exists for this id is reused and only a warning is logged,
				// so a repeated add message updates the existing object rather than creating a
				// duplicate.
				serverRole = IHelp.GetSceneManager().FindRoleByUserID( addMsg.ObjectId ) as ISceneRole;
				if( null == serverRole )
				{
					// New role objects are created with an empty name and get their user id on the
					// next step.
					serverRole = IHelp.GetSceneManager().CreateGameObj(string.Empty, enumSceneObjType.SCENE_OBJ_ROLE) as ISceneRole;
				}
				else
				{
					IHelp.GetLogManager().LogConsole("[Warning]: OnSMsgSceneAddObj Twice! UserID=>" + addMsg.ObjectId );
				}
				serverRole.SetUserId( addMsg.ObjectId );
			}
			
			// Model and server type are applied before the properties, whichever branch found the
			// role.
			serverRole.SetModelID( addMsg.nModelId );
			serverRole.SetServerType((ServerSceneObjType)addMsg.nType );
			
			// An attached property set is used only if it holds at least one entry. An empty set
			// falls through to the raw buffer, and with neither available only an error is logged.
			if( null != addMsg._attachedProp 
				&& 0 < addMsg._attachedProp.GetCount() )
			{
				serverRole.GetNetProperty().Append( addMsg._attachedProp );
			}
			else if (null != addMsg.m_PropBuf)
			{
				int readIdx = 0;
				CProperty roleProp = new CProperty();
				roleProp.DeserialStream( addMsg.m_PropBuf, ref readIdx );
				serverRole.GetNetProperty().Append(roleProp);
			}
			else
			{
				IHelp.GetLogManager().LogConsole("[Error]:Can't Get Role Property!!!!");
			}
			
			// In the waiting room every role other than the local player triggers a title
			// animation. A role with no "Title" property passes 0.
			bool bIsInWaitingRoom = string.Compare("waitingRoom", Application.loadedLevelName) == 0 ? true : false;
			if (bIsInWaitingRoom && serverRole.GetUserId() != mainRole.GetUserId())
			{
				int kTitle = serverRole.GetNetProperty().GetInt("Title",0);
				CTitleManager.GetInstance().AddTitleAnim(kTitle);
			}
		}	
		
		/// <summary>
		/// Removes a role by the object id in the message. Finding and destroying the role are left
		/// to the scene manager.
		/// </summary>
		private void OnSMsgSceneRemoveObj( INetMsgBaseS2C msg )
		{
			SMsgRemoveObj removeMsg = (SMsgRemoveObj)msg;
			IHelp.GetSceneManager().DestroyRoleObj( removeMsg.ObjectId );
		}	
		
		/// <summary>
		/// Applies a property update to an existing role. Unlike OnSMsgSceneAddObj it looks the
		/// role up through the scene service and never creates one: an unknown id is logged to file
		/// and the update is dropped.
		/// </summary>
		private void OnSMsgChangeProperty( INetMsgBaseS2C msg )
		{
			SMsgChangeProperty propMsg = (SMsgChangeProperty)msg;
			ISceneRole serverRole = CRoot.GetInstance().GetSceneService().FindRoleByUserID( propMsg.ObjectId );
			if ( null != serverRole )
			{
				// Same preference as the other property handlers: the parsed object first, then
				// the raw buffer read from offset 0.
				if( null != propMsg.m_PropPtr )
				{
					serverRole.GetNetProperty().Append( propMsg.m_PropPtr );
				}
				else if (null != propMsg.m_PropBuf)
				{
					int readIdx = 0;
					CProperty roleProp = new CProperty();
					roleProp.DeserialStream( propMsg.m_PropBuf, ref readIdx );
					serverRole.GetNetProperty().Append( roleProp );
				}
			}
			else
			{
				CRoot.GetInstance().GetLogService().LogFile("[Error]:Can't Find Role=>" + propMsg.ObjectId.ToString() );
			}
		}
		
		/// <summary>
		/// Updates one inventory item's properties. The buffer is read directly with no null check,
		/// unlike the scene property handlers.
		/// </summary>
		private void OnSMsgChangeItemProperty( INetMsgBaseS2C msg )
		{
			SMsgItemPropertyChange msgOBj = (SMsgItemPropertyChange)msg;
			
			int readIdx = 0;
			CProperty propertyObj = new CProperty();
			propertyObj.DeserialStream( msgOBj.m_PropBuf, ref readIdx );
			// The single converted data object is given to both the prop manager and the item
			// manager.
			CDataProperty dataObj = propertyObj.ToUserProperty();
			CPropManager.GetInstance().FreshPropItem(msgOBj.m_nItemServerID, dataObj );
			
			CItemManager.GetInstance().ChangeItemProperty(msgOBj.m_nItemServerID, dataObj);
			// These two managers are only flagged, so they rebuild their views when next shown
			// rather than at once.
			CFragmentManager.GetInstance().IsNeedRefreshAll = true;
			CActivityManager.GetInstance().IsNeedRefreshAll = true;
		}
		
		/// <summary>
		/// The server has placed the player in a scene. The state becomes InGame before the message
		/// is read, and the scene id and player count are stored only if the scene service exists.
		/// </summary>
		private void OnSMsgSceneEnterScene( INetMsgBaseS2C msg )
		{
			this.SetNetState( enumNetState.enumNetStateInGame );
			SMsgEntryScene pMsg = (SMsgEntryScene) msg;
			CSceneService sceneServ = CRoot.GetInstance().GetSceneService();
			if( null != sceneServ )
			{
				sceneServ.SetSceneID( pMsg.nSceneModel );
				sceneServ.SetRoleNum( pMsg.nEntryPlayersNum );
			}
		}
		
		/// <summary>
		/// Fills the shared property-name dictionary with type and name pairs from the server. The
		/// list is emptied afterwards so the message object no longer holds the entries.
		/// ClearAllCachedServerTable empties the dictionary again on logout.
		/// </summary>
		private void OnSMsgPropertyTable( INetMsgBaseS2C msg )
		{
			SMsgPropertyTable pMsg = (SMsgPropertyTable) msg;
			if( null != pMsg.propArray )
			{
				foreach (SMsgPropertyTable.PropData data in pMsg.propArray) 
				{
					CPropDictionary.Push((emUnitType)(data.propType), data.propName);
				}
				pMsg.propArray.Clear();
			}
		}
		
		/// <summary>
		/// Server signal that the account has no role yet. It hides the login panel, plays the
		/// intro movie and, once the movie ends, enables role creation through OnStoryPlayEnd.
		/// </summary>
		private void OnSMsgFirstLogin( INetMsgBaseS2C msg )
		{
			UnityEngine.Camera uiCamera = IHelp.GetUICamera();
			if ( null == uiCamera ) return;
			
			Transform loginPanel = uiCamera.transform.Find("Panel");
			CMiscHelp.SetActive( loginPanel, false );
			
			// The player window is created below with this exact name, so a second first-login
			// message while the movie plays is ignored here.
			Transform moviePlayerWnd = uiCamera.transform.Find("Wnd_MoviePlayer");
			if ( null != moviePlayerWnd )
			{
				//已经在播放视频
				return;
			}
			
			GameObject effectRoot = GameObject.Find( "EffectRoot" );
			CMiscHelp.SetActive( effectRoot, false );
			
			// Music on the UI camera is stopped so it does not play over the movie.
			AudioSource audioSource = uiCamera.GetComponent<AudioSource>();
			if ( null != audioSource ) audioSource.Stop();
			
			GameObject moviePlayerPrefab = Framework.Resource.IResourceManager.GetInstance().GetGameObj( "Prefab/Wnd_MoviePlayer" );
			GameObject playerObj = CMiscHelp.Instantiate(moviePlayerPrefab) as GameObject;
			playerObj.transform.parent = uiCamera.transform;
			// The window is parented to the UI camera and placed 5 units past the near clip plane.
			// For example, a near plane of 0.3 puts it at local z 5.3.
			playerObj.transform.localPosition = new Vector3(0,0,uiCamera.nearClipPlane+5);
			playerObj.transform.localRotation = Quaternion.identity;
			playerObj.transform.localScale = Vector3.one;
			playerObj.name = "Wnd_MoviePlayer";
			
			moviePlayer moviePlayInfo = playerObj.GetComponent<moviePlayer>();
			if( null != moviePlayInfo )
			{
				moviePlayInfo.PlayMovie( "logo.mp4", OnStoryPlayEnd );
			}
			else
			{
				// Without a player component the end callback runs at once, so the state still
				// reaches FirstLogin and registration is not blocked.
				OnStoryPlayEnd();
			}
		}
		
		/// <summary>
		/// Moves to FirstLogin, the only state RegisterRole accepts, then asks the login UI to open
		/// the avatar registration.
		/// </summary>
		private void OnStoryPlayEnd()
		{
			this.SetNetState( enumNetState.enumNetStateFirstLogin );
			GameObject uia = GameObject.Find( "UI Root (2D)" );
			CLogin pLogin = ( null != uia ) ? uia.GetComponent<CLogin>() : null;
			if( null != pLogin ) pLogin.OnServerCallRegAvatar();
		}
		
		/// <summary>
		/// Reply to Register. On success the saved current account is used to log in at once.
		/// </summary>
		private void OnSMsgRegister( INetMsgBaseS2C msg )
		{
			SMsgRegister regMsg = (SMsgRegister)msg;
			if( 0 == regMsg.result )
			{
				// This state must be set before SetUserACC is called, because SetUserACC accepts
				// only Linked or RegisterAccSuccess and would otherwise ignore the request.
				this.SetNetState( enumNetState.enumNetStateRegisterAccSuccess );
				string accPath = string.Empty; 
				string accPsd = string.Empty;
				CRoot.GetInstance().GetAccManager().GetCurAcc( ref accPath, ref accPsd );
				// The account is saved before the login request is sent, so it is kept even if
				// that login later fails.
				CRoot.GetInstance().GetAccManager().Save();	
				CRoot.GetInstance().GetNetControl().SetUserACC( accPath, accPsd );	
				
				GameObject uia = GameObject.Find( "UI Root (2D)" );
				CLogin pLogin = ( null != uia ) ? uia.GetComponent<CLogin>() : null;
				if( null != pLogin ) pLogin.OnRegisterAccResult( true );
			}
			else
			{
				// Failure returns to Linked, from which Register can be called again.
				this.SetNetState( enumNetState.enumNetStateLinked );
					
				GameObject uia = GameObject.Find( "UI Root (2D)" );
				CLogin pLogin = ( null != uia ) ? uia.GetComponent<CLogin>() : null;
				if( null != pLogin ) pLogin.OnRegisterAccResult( false );
			}
		}
		
		/// <summary>
		/// Reply to RegisterRole. A result of 0 is success, and any other value goes back to
		/// FirstLogin so a new role request is accepted.
		/// </summary>
		private void OnSMsgCreateRoleResult( INetMsgBaseS2C msg )
		{
			SMsgCreateRoleResult result = (SMsgCreateRoleResult) msg;
			bool bResult = ( 0 == result.result ) ? true : false;
			if( bResult )
			{
				this.SetNetState( enumNetState.enumNetStateCreateRoleSuccess );
			}
			else
			{
				this.SetNetState( enumNetState.enumNetStateFirstLogin );
			}
		}
		
		/// <summary>
		/// Reply after reconnecting to an existing session: scene type 1 restores the InGame state,
		/// and every other value restores the lobby state.
		/// </summary>
		private void OnSMsgRelink( INetMsgBaseS2C msg )
		{
			SMsgRelink relink = (SMsgRelink)msg;
			int sceneType = relink.m_SceneType;
			if( 1 == sceneType )
			{
				this.SetNetState( enumNetState.enumNetStateInGame );
			}
			else
			{
				this.SetNetState( enumNetState.enumNetStateLogonLobby );
			}
		}
		
		/// <summary>
		/// Shows a server notice. The content field is a text key that is localized and formatted
		/// with the message parameters, then sent to every output whose bit is set in the info
		/// type, so one notice can appear in several places.
		/// </summary>
		private void OnSMsgSystemInfo( INetMsgBaseS2C msg )
		{
			SMsgSystemInfo sysInfo = (SMsgSystemInfo)msg;
			if( null == sysInfo ) return;
			
			// For content key "1160" the second parameter is itself replaced by localized text.
			// For example, a parameter of "3" is looked up as "dance_room_level_3", with "???"
			// shown if that key is missing. At least two parameters are needed for the swap.
			if( "1160" == sysInfo.m_InfoContent && sysInfo.m_Params.Length > 1 )
			{
				string keyname = "dance_room_level_"+sysInfo.m_Params[1];
				sysInfo.m_Params[1] = CTextHelp.GetInstance().GetText(keyname,"???");
			}
			string kInfoText = CTextHelp.GetInstance().GetText(sysInfo.m_InfoContent);
			// Formatting is skipped when the key has no text or there are no parameters. An empty
			// text string is then passed on unchanged to the outputs below.
			if( !string.IsNullOrEmpty(kInfoText) && sysInfo.m_Params != null )
			{
				kInfoText = string.Format( kInfoText, sysInfo.m_Params );
			}
			if( CMiscHelp.IsContainBit(sysInfo.m_InfoType, (short)enumNoticeType.INFORM_BYTE_NOTIFY ))
			{
				CMsgManager.GetInstance().PushHint( kInfoText, false );
			}
			
			if( CMiscHelp.IsContainBit(sysInfo.m_InfoType, (short)enumNoticeType.INFORM_BYTE_CHAT ))
			{
				CChatManager.GetInstance().AddSystemInfo(enumSystemNoticeType.enumSystemNoticeType_Notice, kInfoText );
			}
			
			if( CMiscHelp.IsContainBit(sysInfo.m_InfoType, (short)enumNoticeType.INFORM_BYTE_ALERT ))
			{
			}
			
			if( CMiscHelp.IsContainBit(sysInfo.m_InfoType, (short)enumNoticeType.INFORM_BYTE_MSGBOX ))
			{
				// The raw content key, not the localized text, goes into the box's user data so
				// AckSystemMessageBox can tell which notice was answered.
				CDataArray userData = new CDataArray();
				userData.Push( sysInfo.m_InfoContent );
				CMsgBoxControl.GetInstance().PushUseTextHelp( enumMsgBoxType.enumMsgBox_ConfirmCancel, kInfoText, AckSystemMessageBox, userData );
			}
			
			if( CMiscHelp.IsContainBit(sysInfo.m_InfoType, (short)enumNoticeType.INFORM_BYTE_BROADCAST))
			{
				CSystemBroadCast.GetInstance().Push( kInfoText );
			}
			
			if( CMiscHelp.IsContainBit(sysInfo.m_InfoType, (short)enumNoticeType.INFORM_BYTE_ANNOUNCE))
			{
			}
			
			// bottom text message
			if( CMiscHelp.IsContainBit(sysInfo.m_InfoType, (short)enumNoticeType.INFORM_BYTE_BOTTOM) )
			{
			}
		}
		
		/// <summary>
		/// Activation-code failure: the activation input window is asked to reappear and the login
		/// UI is given a failed account result. The net state is not changed here.
		/// </summary>
		private void OnSMsgActivationCode( INetMsgBaseS2C msg )
		{
			UnityEngine.Camera uiCamera = IHelp.GetUICamera();
			if( null != uiCamera )
			{
				uiCamera.transform.BroadcastMessage( "OnReturnActivationInputWnd", SendMessageOptions.DontRequireReceiver );
			}
			
			GameObject uia = GameObject.Find( "UI Root (2D)" );
			CLogin pLogin = ( null != uia ) ? uia.GetComponent<CLogin>() : null;
			if( null != pLogin ) pLogin.OnLoginAccResult( false );
		}
        
		/// <summary>
		/// Second-level dispatch for custom messages: element 0 of the payload is the sub-ID, read
		/// with -1 as the default when absent. The whole array, ID included, goes to the handler
		/// registered in the constructor.
		/// </summary>
		private void OnSMsgCustomMsg( INetMsgBaseS2C msg )
		{
			SMsgCustom msgObj = (SMsgCustom)msg;
			
			int msgId = msgObj.dataArray.GetInt( 0, -1 );
			if( m_arrayCustomProc.ContainsKey( msgId ) )
			{
				_ProcCustomMsg proc = m_arrayCustomProc[ msgId ];
				proc( msgObj.dataArray );
			}
			else
			{
				// Unregistered sub-IDs are only logged to the console, and the message is dropped.
				CRoot.GetInstance().GetLogService().LogConsole("Can't Find Call Back MsgID:" + msgId.ToString() );
			}
			
		}
		
		/// <summary>
		/// Logs a server error code, then shows it in one of three ways. Quit-flagged codes close
		/// the session, codes 10010 and 10011 go to the activation box, and all other codes appear
		/// as a hint.
		/// </summary>
		private void OnSMsgErrorCode( INetMsgBaseS2C msg )
		{
			SMsgErrorCode errorMsg = (SMsgErrorCode)msg;
			
			string strErrorCode = "Server Error Code : " + errorMsg.errorcode.ToString();
			CRoot.GetInstance().GetLogService().LogConsole(strErrorCode);
			CRoot.GetInstance().GetLogService().LogFile(strErrorCode);
			
			// The localization key is built from the code. For example, code 42 looks up
			// "errorCode_42" and falls back to "ErrorCode : 42" when that key has no text.
			string errorKey = "errorCode_" + errorMsg.errorcode.ToString();
			string errorText = CTextHelp.GetInstance().GetText( errorKey, "ErrorCode : " + errorMsg.errorcode.ToString() );

            // The quit check comes first, so a quit-flagged 10010 or 10011 code ends the session
            // rather than opening the activation box.
            if (CTextHelp.GetInstance().IfErrorCodeNeedQuit( errorKey ))
            {
                CMsgBoxControl.GetInstance().Push(enumMsgBoxType.enumMsgBox_Confirm, errorText, OnMsgBoxNeedQuit);
            }
            else if( errorMsg.errorcode == 10010 || errorMsg.errorcode == 10011 )
			{				
				CMiscHelp.ShowMessageBox( enumMsgBoxType.enumMsgBox_Confirm, errorText, OnActivationCodeInvalid );
			}
			else
			{
				CMsgManager.GetInstance().PushHint( errorText, false );
			}
			
		}
		
		/// <summary>
		/// Stores the handler under the enum's integer value. The dictionary indexer replaces an
		/// earlier handler for the same ID rather than throwing.
		/// </summary>
		private void RegisterCustomCallback( CustomServer msgID, _ProcCustomMsg proc )
		{
			int id = (int)msgID;
			m_arrayCustomProc[id] = proc;
		}
		
		/// <summary>
		/// Callback for the system-notice message box. Only a confirmation does anything, and the
		/// content key stored by OnSMsgSystemInfo picks the purchase window to open.
		/// </summary>
		private void AckSystemMessageBox( bool result, CDataArray userData )
		{
			if( result )
			{
				string kMsgType = userData.GetWideStr(0, string.Empty);
				//check currency
				enumCurrencyType currencyType = enumCurrencyType.COUNT;
				if( kMsgType == GOLD_NOT_ENOUGH )
				{
					currencyType = enumCurrencyType.GOLD;
				}
				else if( kMsgType == DIAMOND_NOT_ENOUGH )
				{
					currencyType = enumCurrencyType.DIAMOND;
				}
				else if( kMsgType == ENERGY_NOT_ENOUGH )
				{
					currencyType = enumCurrencyType.ENERGY;
				}
				if( currencyType != enumCurrencyType.COUNT )
				{
					// When the currency manager refuses, the method returns before any window is
					// sent.
					if( !CurrencyGetManager.CanDo( currencyType ) ) return;
				}
				
				UnityEngine.Camera kCamera = CRoot.GetInstance().GetCamera().GetUICamera();
				if( null != kCamera )
				{
					if( kMsgType == GOLD_NOT_ENOUGH )
					{
						// SendMessage goes to the camera's own game object only, not its children,
						// and DontRequireReceiver keeps it silent when no component there handles
						// the message.
						kCamera.gameObject.SendMessage( "ShowExchangeWnd", SendMessageOptions.DontRequireReceiver );
					}
					else if( kMsgType == DIAMOND_NOT_ENOUGH )
					{
						kCamera.gameObject.SendMessage( "ShowRechargeWndInternal", CRechargeManager.enumRequestFrom.Other, SendMessageOptions.DontRequireReceiver );
					}
					else if( kMsgType == ENERGY_NOT_ENOUGH )
					{
						kCamera.gameObject.SendMessage( "ShowEnergyValueWnd", SendMessageOptions.DontRequireReceiver );
					}
				}
			}
		}

        /// <summary>
        /// Passes the room list straight to the room manager.
        /// </summary>
        void OnSMsgRoomList(INetMsgBaseS2C msg)
        {
            SMsgRoomList pMsg = (SMsgRoomList)msg;
			CRoomMananger.GetInstance().OnFreshRoomList(pMsg);
        }

        /// <summary>
        /// Splits one page of the marriage list into the local player's entry and everyone else's.
        /// An entry counts as the player's own if the player's id matches either partner.
        /// </summary>
        void OnSMsgMarryList(INetMsgBaseS2C msg)
        {
			SMsgMarryList msgObj = (SMsgMarryList)msg;
			
			MarryListItemData selfData = null;
			long userId = IHelp.GetMainRole().GetUserId();
			
			List<MarryListItemData> otherDataList = new List<MarryListItemData>();
			
			// nRoomNum controls the loop, so arrMarryInfo must hold at least that many entries.
			for(int i=0; i<msgObj.nRoomNum; i++)
			{
				MarryListItemData itemData = new MarryListItemData();
				itemData.roomId = msgObj.arrMarryInfo[i].roomId;
				// The room number is always 0 in this conversion, whatever the server sends.
				itemData.roomNo = 0;
				itemData.roomState = msgObj.arrMarryInfo[i].roomState;
				itemData.time = msgObj.arrMarryInfo[i].leftTime;
				itemData.createTime = msgObj.arrMarryInfo[i].createTime;
				itemData.lookNumCur = msgObj.arrMarryInfo[i].lookCur;
				itemData.lookNumMax = msgObj.arrMarryInfo[i].lookMax;
				itemData.userId1 = msgObj.arrMarryInfo[i].userId1;
				itemData.userName1 = msgObj.arrMarryInfo[i].userName1;
				itemData.userPhoto1 = msgObj.arrMarryInfo[i].userPhoto1;
				itemData.userVip1 = msgObj.arrMarryInfo[i].vip1;
				itemData.sex1 = msgObj.arrMarryInfo[i].sex1;
				itemData.userId2 = msgObj.arrMarryInfo[i].userId2;
				itemData.userName2 = msgObj.arrMarryInfo[i].userName2;
				itemData.userPhoto2 = msgObj.arrMarryInfo[i].userPhoto2;
				itemData.userVip2 = msgObj.arrMarryInfo[i].vip2;
				itemData.sex2 = msgObj.arrMarryInfo[i].sex2;
				
				if( userId == itemData.userId1 || userId == itemData.userId2 )
				{
					// Should several entries contain the player, the last one seen is kept as the
					// player's own.
					selfData = itemData;
				}
				else
				{
					otherDataList.Add(itemData);
				}
			}
			
			// Paging fields are set on the manager before InitMarryData receives the entries.
			CMarryListManager.GetInstance().CurPage = msgObj.nCurPage;
			CMarryListManager.GetInstance().MaxPage = msgObj.nTotalPage;
			CMarryListManager.GetInstance().InitMarryData(selfData, otherDataList);
        }

        /// <summary>
        /// Only result 8 is handled here, with a localized hint. Every other result is ignored by
        /// this handler.
        /// </summary>
        private void OnSMsgMarryRoom(INetMsgBaseS2C msg)
        {
            SMsgEntryMARRYRoom pMsg = (SMsgEntryMARRYRoom)msg;
			int iResult = (int)pMsg.nResult;
			if( iResult == 8  )
			{
				string tishiValue = CTextHelp.GetInstance().GetText("entry_marryroom_error8");
				CMsgManager.GetInstance().PushHint(tishiValue,true);
			}
        }
		
		
        /// <summary>
        /// Forwards only the create result code to the room manager.
        /// </summary>
        private void OnSMsgCreateRoom(INetMsgBaseS2C msg)
		{
            SMsgCreateRoom pMsg = (SMsgCreateRoom)msg;
			CRoomMananger.GetInstance().OnCreateResult(pMsg.nResult);
        }

        /// <summary>
        /// Forwards only the entry result code to the room manager.
        /// </summary>
        private void OnSMsgEntryRoom(INetMsgBaseS2C msg)
		{
            SMsgEntryRoom pMsg = (SMsgEntryRoom)msg;
			CRoomMananger.GetInstance().OnEntryResult(pMsg.nResult);
        }

        /// <summary>
        /// Forwards the whole room-info message to the room manager.
        /// </summary>
        private void OnSMsgRoomInfo(INetMsgBaseS2C msg)
		{
            SMsgRoomInfo pMsg = (SMsgRoomInfo)msg;
			CRoomMananger.GetInstance().OnRoomInfo(pMsg);
        }

        /// <summary>
        /// Passes the name-check reply to the change-name manager. The null check returns before
        /// the cast is made.
        /// </summary>
        private void OnSMsgChangeName(INetMsgBaseS2C msg)
		{
            if (msg == null) return;
            CChangeNameManager.GetInstance().RecieveCheckNameMsgFromServer((SMsgCheckNameResult)msg);
        }

		/// <summary>
		/// Signature of the custom-message handlers stored in m_arrayCustomProc. Each one receives
		/// the full payload array.
		/// </summary>
		public delegate void _ProcCustomMsg( CDataArray msg );
		
        /// <summary>
        /// Handler table indexed by S2C message ID. Slots never assigned stay null, and
        /// OnReceiverMsg skips them.
        /// </summary>
        private CNetMainLogic._ProcDelegate[] m_AllProcPtrs;
        /// <summary>
        /// Holds an enumNetState value as an int. Read and write it only through GetNetState and
        /// SetNetState so the lock is always taken.
        /// </summary>
        private int m_NetState;
       	private CThreadLock m_NetStateLock;
        public delegate void _ProcDelegate( INetMsgBaseS2C msg );
		
		/// <summary>
		/// Last address and port passed to Link. Relink reuses them, and a null m_ip is how Relink
		/// tells that Link was never called.
		/// </summary>
		string		m_ip;
		int			m_port;
		/// <summary>
		/// True only between an intended Close and the next OnLinkUnConnected, which reads and
		/// clears it.
		/// </summary>
		bool		m_bUserClose;
		
		/// <summary>
		/// Custom-message handlers keyed by the integer sub-ID that OnSMsgCustomMsg reads from
		/// payload element 0.
		/// </summary>
		private Dictionary<int, _ProcCustomMsg> m_arrayCustomProc;
		
		//////////////////////////////////////////////////////////////////////////
        
        public CNetMainLogic()
        {
			// Starts with no link and no remembered port, then registers with the net service so
			// that link events and server messages arrive here.
			m_bUserClose = false;
            m_NetStateLock = new CThreadLock();
			m_arrayCustomProc = new Dictionary<int,_ProcCustomMsg>();
			this.m_NetState = (int)enumNetState.enumNetStateInvalid;
			m_port = 0;
			CRoot.GetInstance().GetNetService().RegisterListener(this);
			
			// Every S2C ID assigned below must be less than 181, or the assignment throws
			// IndexOutOfRangeException during construction.
			m_AllProcPtrs = new CNetMainLogic._ProcDelegate[ 181 ];
			for( int i=0; i<m_AllProcPtrs.Length; ++i )
			{
				m_AllProcPtrs[ i ] = null;
			}
			
			//Register Custom Msg Callback
			RegisterCustomCallback( CustomServer.CustomServer_AllReady, CCustomMsgProc.OnAllReady );
			// Handlers written as GetInstance().Method are bound to whichever singleton instance
			// exists while this constructor runs, while the static handlers are bound to no
			// instance.
			RegisterCustomCallback( CustomServer.CustomServer_MusicSectionResult, CCustomMsgProc.OnMusicSectionResult );
			RegisterCustomCallback( CustomServer.CustomServer_MusicEndResult, CCustomMsgProc.OnMusicEndResult );
			RegisterCustomCallback( CustomServer.CustomServer_CUSTOMMSG_KEY_RESULT, CCustomMsgProc.OnBeatKeyResult );
			RegisterCustomCallback( CustomServer.CustomServer_CUSTOMMSG_RESTART_GAME, CCustomMsgProc.OnRestartGame );
			RegisterCustomCallback( CustomServer.CustomServer_CUSTOMMSG_PLAY_RESULT, CCustomMsgProc.OnDancePlayResult );	
			
			RegisterCustomCallback( CustomServer.CustomServer_RECHARGE_ACK, CCustomMsgProc.OnRechargeCallSignedCode );
			
			RegisterCustomCallback( CustomServer.CustomServer_PVE_LIST, CCustomMsgProc.OnCallPveResultList );
			
			RegisterCustomCallback( CustomServer.CustomServer_SWITCH_TO_DANCE_ROOM, CCustomMsgProc.OnStartCountDownForSwitchToDance );
			RegisterCustomCallback( CustomServer.CustomServer_PRE_SWITCH_POS, CCustomMsgProc.OnBeforeSwitchPosition );
			
			RegisterCustomCallback( CustomServer.CustomServer_ITEM_EQUIP_RESULT, cbPackage.OnFreshPackage );
			RegisterCustomCallback( CustomServer.CustomServer_ITEM_DELETE, cbPackage.OnItemDelete );
			RegisterCustomCallback( CustomServer.CustomServer_GET_ITEM_NOTICE, cbPackage.OnGetItemNoticeProc );
			
			RegisterCustomCallback( CustomServer.CustomServer_SHOP_PAGE_DATA_RESULT, cbShop.OnShopPageData );	
			RegisterCustomCallback( CustomServer.CustomServer_SHOP_BUY_RESULT, cbShop.OnShopBuyItemResult );
			RegisterCustomCallback( CustomServer.CustomServer_CUSTOMMSG_TEST_BUY_ITEM, cbShop.OnQuickBuyResult );
			RegisterCustomCallback( CustomServer.CustomServer_SPECIAL_STORE_ITEM, cbShop.OnShopAcitvityData );	
			RegisterCustomCallback( CustomServer.CustomServer_GROUP_BUYING_DATA, cbShop.OnGroupBuyingData );	
			RegisterCustomCallback( CustomServer.SERVER_CUSTOMMSG_RENEW_ITEM, cbShop.OnRenewItemResult );
			RegisterCustomCallback( CustomServer.SERVER_CUSTOMMSG_RENEW_ITEM_PRICE, cbShop.OnFreshRnewItemInfo );	
			
			RegisterCustomCallback( CustomServer.CustomServer_PUSH_ADD_FRIEND, CCustomMsgProcFriend.OnPushAddFriend );
			RegisterCustomCallback( CustomServer.CustomServer_PUSH_NEAR_PLAYERS, CCustomMsgProcFriend.OnPushSearchPlayers );
			RegisterCustomCallback( CustomServer.CustomServer_GET_INVITE_LIST, CCustomMsgProcFriend.OnPushInvitePlayers );
			RegisterCustomCallback( CustomServer.CustomServer_FRIEND_CHANGE_STATE, CCustomMsgProcFriend.OnFriendChangeState );
			RegisterCustomCallback( CustomServer.CustomServer_FRIEND_LIST, CCustomMsgProcFriend.OnFriendsList );
			RegisterCustomCallback( CustomServer.CustomServer_DELETE_FRIEND, CCustomMsgProcFriend.OnDeleteFriend );
			RegisterCustomCallback( CustomServer.CustomServer_GetInvitePlayGame, CCustomMsgProcFriend.OnGetInvitePlayGame );
			
			RegisterCustomCallback( CustomServer.CustomServer_CHAT_PUBLIC, CCustomMsgProcChat.OnChatPublic );
			RegisterCustomCallback( CustomServer.CustomServer_CHAT_PUBLIC_RESULT, CCustomMsgProcChat.OnChatPublicResult );
			RegisterCustomCallback( CustomServer.CustomServer_CHAT_PRIVATE_CALL, CCustomMsgProcChat.OnChatPrivate );
			RegisterCustomCallback( CustomServer.CustomServer_CHAT_PRIVATE_ME, CCustomMsgProcChat.OnChatPrivateMyself );
			RegisterCustomCallback( CustomServer.CustomServer_CHAT_SCENE, CCustomMsgProcChat.OnChatScene );
            RegisterCustomCallback(CustomServer.CustomServer_CHAT_GUILD, CCustomMsgProcChat.OnChatGuild);
			
			//卡牌
			RegisterCustomCallback( CustomServer.CustomServer_Card_Infomation, CCustomMsgProcCard.OnCardRefresh );
			RegisterCustomCallback( CustomServer.CustomServer_Card_RoomInfo, CCustomMsgProcCard.OnCardRoomInfo );
			RegisterCustomCallback( CustomServer.CustomServer_POHOT_LIST,CCustomMsgProcCard.OnFreshPhotoList);
			
			//任务列表
			RegisterCustomCallback( CustomServer.CustomServer_TASK_LIST, CCustomMsgProcTask.OnFreshTaskList );
			RegisterCustomCallback( CustomServer.CustomServer_TASK_ITEM_FRESH, CCustomMsgProcTask.OnFreshTaskItem );
			RegisterCustomCallback( CustomServer.CutomServer_GET_VITALITY_DATA_ACK, CCustomMsgProcTask.OnFreshDailyActiveData );
			RegisterCustomCallback( CustomServer.CutomServer_GET_VITALITY_AWARD_ACK, CCustomMsgProcTask.OnAcceptAwardResult );
			
			RegisterCustomCallback( CustomServer.CustomServer_TOPLIST_INFORMATION, CCustomMsgProcTopList.OnFreshTopList );
			
			//公会
			RegisterCustomCallback( CustomServer.CustomServer_BEINVITED_JOININ_GUILD, CCustomMsgProcGuild.OnBeInvitedJoinInGuild );
			RegisterCustomCallback( CustomServer.CustomServer_REPONSE_GUILD_LIST, CCustomMsgProcGuild.OnReponseGuildList );
			RegisterCustomCallback( CustomServer.CustomServer_SELF_GUILD_BASE_INFO, CCustomMsgProcGuild.OnSelfGuildBaseInfo );
			RegisterCustomCallback( CustomServer.CustomServer_SELF_GUILD_MEMBER_INFO, CCustomMsgProcGuild.OnSelfGuildMemberInfo );
			RegisterCustomCallback( CustomServer.CustomServer_SELF_GUILD_NOTICE_INFO, CCustomMsgProcGuild.OnSelfGuildNoticeInfo );
			RegisterCustomCallback( CustomServer.CustomServer_SELF_GUILD_LOG_INFO, CCustomMsgProcGuild.OnSelfGuildLogInfo );
			RegisterCustomCallback( CustomServer.CustomServer_DISTRIBUTE_RIGHT_RESULT, CCustomMsgProcGuild.OnDistributeRightResult );
			RegisterCustomCallback( CustomServer.CustomServer_REQUEST_JOININ_RESULT, CCustomMsgProcGuild.OnRequestJoinInResult );
			RegisterCustomCallback( CustomServer.CustomServer_CANCEL_JONININ_RESULT, CCustomMsgProcGuild.OnCancelJoinInResult );
			RegisterCustomCallback( CustomServer.CustomServer_CREATE_GUILD_RESULT, CCustomMsgProcGuild.OnCreateGuildResult );	
			RegisterCustomCallback( CustomServer.CustomServer_EXPEL_MEMBER_RESULT, CCustomMsgProcGuild.OnExpelMemberResult );	
			RegisterCustomCallback( CustomServer.CustomServer_TRANSFER_MASTER_RESULT, CCustomMsgProcGuild.OnTransferMasterResult );	
			RegisterCustomCallback( CustomServer.CustomServer_REQUEST_JOININ_LIST, CCustomMsgProcGuild.OnRequestJoinInList );	
			RegisterCustomCallback( CustomServer.CustomServer_GUILD_LOG_LIST, CCustomMsgProcGuild.OnGuildLogList );
			RegisterCustomCallback( CustomServer.CustomServer_ADD_CONTRIBUTION_VALUE, CCustomMsgProcGuild.OnAddContributionValue );
			RegisterCustomCallback( CustomServer.CustomServer_GUILD_SIGNIN_RESULT, CCustomMsgProcGuild.OnGuildSignInResult );
			RegisterCustomCallback( CustomServer.CustomServer_JOINREQUEST_PROCESS_RESULT, CCustomMsgProcGuild.OnJoinRequestProcessResult );
			RegisterCustomCallback( CustomServer.CustomServer_GUILD_LEVEL_UPGRADE, CCustomMsgProcGuild.OnGuildLevelUp );
			RegisterCustomCallback( CustomServer.CustomServer_REQUEST_DISSOLVE_RESULT, CCustomMsgProcGuild.OnRequestDissolveResult );
			RegisterCustomCallback( CustomServer.CustomServer_CANCEL_DISSOLVE_RESULT, CCustomMsgProcGuild.OnCancelDissolveResult );
			RegisterCustomCallback( CustomServer.CustomServer_CREATE_GUILD_CONDITON, CCustomMsgProcGuild.OnCreateGuildContion );	
			
			//贵族
			RegisterCustomCallback( CustomServer.CustomServer_GET_VIP_GIFT_RESULT, CVipConfig.OnGetVipGiftResult );
			
			//玩家装备
			RegisterCustomCallback( CustomServer.CustomServer_REQUEST_PLAYER_EQUIP_INFO, CAvatarEquipManager.GetInstance().OnResponseEquipInfo );
			
			// Chat
			RegisterCustomCallback( CustomServer.CustomServer_GET_USERINFO_SIMPLE, CChatManager.GetInstance().AddChatUser );
			
			// WorldTrumpet
			RegisterCustomCallback( CustomServer.CustomServer_TRUMPET_CHAT_RESULT, CChatManager.GetInstance().onWorldChatResult );
			
			RegisterCustomCallback(CustomServer.CustomServer_SAVE_PVE_SCORE_RESULT, CCustomMsgProc.OnSavePveScoreSuccess);

            RegisterCustomCallback(CustomServer.CustomServer_RESPONSE_EXCHANGE_TIMES, CExchangeManager.GetInstance().GetExchangTimesFromServer);
            RegisterCustomCallback(CustomServer.CustomServer_RESPONSE_EXCHANGE_RESULT, CExchangeManager.GetInstance().GetExchangResultFromServer);

			//留言
			RegisterCustomCallback( CustomServer.CustomServer_SEND_MAIL_RESULT, CCustomMsgProcMessage.OnSendMailResult );
			RegisterCustomCallback( CustomServer.CustomServer_MSG_HINT_HAS_NEW_MAIL, CCustomMsgProcMessage.OnNewMailNotify );
			RegisterCustomCallback( CustomServer.CustomServer_MAIL_LIST_DATA, CCustomMsgProcMessage.OnMailListData );
			RegisterCustomCallback( CustomServer.CustomServer_MAIL_INFO, CCustomMsgProcMessage.OnMailInfoData );
			RegisterCustomCallback( CustomServer.CustomServer_MAIL_DELETE_MAIL_RESULT, CCustomMsgProcMessage.OnDeleteMailResult );			
			
			//玩家社交
			RegisterCustomCallback( CustomServer.CustomServer_PRISE_PLAYER_RESULT, CCustomMsgProcPlayerContact.OnPrisePlayer );
			RegisterCustomCallback( CustomServer.CustomServer_ADD_FOCUS_RESULT, CCustomMsgProcPlayerContact.OnAddFocus );
			RegisterCustomCallback( CustomServer.CustomServer_GIVE_GIFT_RESULT, CCustomMsgProcPlayerContact.OnGiveGift );
			
			
			// 幸运转盘
			RegisterCustomCallback(CustomServer.CustomServer_OPEN_LOTTERY_UI, CCustomMsgProcLottery.OnFreshLotteryTickets);
			RegisterCustomCallback(CustomServer.CustomServer_Get_Cost_Config, CCustomMsgProcLottery.OnFreshAwardCostConfig);
			RegisterCustomCallback(CustomServer.CustomServer_LOTTERY_RESULT, CCustomMsgProcLottery.OnFreshLotteryResult);
			RegisterCustomCallback(CustomServer.CustomServer_LOTTERY_AWARD_GET_INFO, CCustomMsgProcLottery.OnFreshLotteryGetInfo);
			
			//活动
			RegisterCustomCallback(CustomServer.CustomServer_MSG_GET_ACTIVITY_DATA_ACK, cbActivity.FreshActivityDetail);
			RegisterCustomCallback(CustomServer.CustomServer_MSG_RECEIVE_ACTIVITY_AWARD_ACK, cbActivity.AcceptAwardResult);
			RegisterCustomCallback(CustomServer.CustomServer_MSG_GET_ACTIVITY_LIST_ACK, cbActivity.FreshActivityList);
			RegisterCustomCallback( CustomServer.CustomServer_MSG_GET_GIFT_BAG_ACK, cbActivity.FreshGiftConfig );
			
			RegisterCustomCallback(CustomServer.CustomServer_START_INTERACTIVE_ACTIONS, CCustomMsgProcInteractive.OnReceiveInviteMsgFromSender );
			RegisterCustomCallback(CustomServer.CustomServer_ACCEED_INTERACTIVE_ACTIONS, CCustomMsgProcInteractive.OnReceiveAcceedResultFromOther );
			RegisterCustomCallback(CustomServer.CustomServer_DO_INTERACTIVE_ACTIONS, CCustomMsgProcInteractive.OnReceiveBeginInteractiveMsg );
			RegisterCustomCallback(CustomServer.CustomServer_GIVE_ITEM_GLAMOUR, CCustomMsgProcPlayerContact.OnSendOrRecvGiftResult );
			
			RegisterCustomCallback( CustomServer.CustomServer_TOP_LIST_HOT_MUSIC, CCustomMsgProc.OnFreshHotMusic);
			RegisterCustomCallback( CustomServer.CustomServer_GET_PLAYER_MAX_SCORE, CCustomMsgProc.OnFreshSongInfoMyScore);
			RegisterCustomCallback( CustomServer.CustomServer_GET_DANCE_SCORE_LIST, CCustomMsgProc.OnFreshSongInfoRankList);

			RegisterCustomCallback( CustomServer.CustomServer_GET_NOTIFY_MESSAGE, cbReminder.OnProcessNotifyMessage);

            //摇奖
            RegisterCustomCallback(CustomServer.CustomServer_GET_TREVI_DATA_ACK, cbDraw.OnFreshDrawData);
            RegisterCustomCallback(CustomServer.CustomServer_TREVI_LOTTERY_AWARD_ACK, cbDraw.OnFreshPrize);
            RegisterCustomCallback(CustomServer.CustomServer_GET_TREVI_LEGEND_AWARD_ACK, cbDraw.OnFreshLegendItemData);
			
			//广播
			RegisterCustomCallback( CustomServer.CustomServer_CUSTOMMSG_BROADCAST_MSG, CCustomMsgBroadCastProc.OnBroadCastMsg );
			
			//成就
			RegisterCustomCallback( CustomServer.CustomServer_GET_ACHIEVEMENT_ACK, cbAchievement.OnFreshAchList );
			RegisterCustomCallback( CustomServer.CustomServer_UPDATE_COND_ACK, cbAchievement.OnFreshProgress );
			RegisterCustomCallback( CustomServer.CustomServer_GET_ACHIEVEMENT_DATA_ACK, cbAchievement.OnFreshDetail );

			RegisterCustomCallback( CustomServer.CustomServer_Get_Reward_List, cbTopRewardList.RefreshRewardList );

			RegisterCustomCallback(CustomServer.CustomServer_REQUEST_ENERGY_CONFIG_ACK, CEnergyManager.GetInstance().ReponseEnergyConfig);					

            RegisterCustomCallback(CustomServer.CustomServer_RESPONSE_COMPOSE_FORMULA, cbFragment.cbResponseComposeFormula);
            RegisterCustomCallback(CustomServer.CustomServer_RESPONSE_DECOMPOSE_FORMULA, cbFragment.cbResponseDecomposeFormula);
            RegisterCustomCallback(CustomServer.CustomServer_RESPONSE_COMPOSE, cbFragment.cbResponseCompose);
            RegisterCustomCallback(CustomServer.CustomServer_RESPONSE_DECOMPOSE, cbFragment.cbResponseDecompose);

			RegisterCustomCallback( CustomServer.CustomServer_GET_PVE_CONFIG, CPveAwardManager.GetInstance().ResponseConfigDataRequest );
			RegisterCustomCallback( CustomServer.CustomServer_BEGIN_PVE_GAME, CPveManager.GetInstance().ResponseCheckEnergyState );	
			
			//聊天频道
			RegisterCustomCallback( CustomServer.CustomServer_ENTRY_CHAT_CHNL, CCustomMsgProcChat.ChannelChangeResult );	
			RegisterCustomCallback( CustomServer.CustomServer_PUMSGCHNL, CCustomMsgProcChat.ChannelNumChangeResult );
			
			//情侣
			RegisterCustomCallback( CustomServer.CustomServer_RESPONSE_PROFESS, cbProfess.OnProfess );
            RegisterCustomCallback(CustomServer.CustomServer_LOVERS_DECLARATION_ACK, cbProfess.OnGiftBoo);
			RegisterCustomCallback(CustomServer.CustomServer_RESPONSE_IS_LOVERS, cbCouple.OnResponseIsLover);
			RegisterCustomCallback( CustomServer.CustomServer_RESPONSE_LOVERS_DATA, cbCouple.OnCoupleInfo );
			
			RegisterCustomCallback( CustomServer.CustomServer_RESPONSE_APPLY_MARRY, cbMarry.OnMarryApply );
			RegisterCustomCallback( CustomServer.CustomServer_RESPONSE_BEGIN_MARRAY, cbMarry.OnStartMarry );
			RegisterCustomCallback( CustomServer.CustomServer_RESPONSE_REFRESH_MARRAY_TAG, cbMarry.OnRefreshMarryTag );
            RegisterCustomCallback(CustomServer.CustomServer_RESPONSE_MARRAY_BLESS, cbMarry.OnResponseBless);
			RegisterCustomCallback(CustomServer.CustomServer_RESPONSE_MARRAY_BLESSLIST, cbMarry.OnResponseBlessList);
			RegisterCustomCallback( CustomServer.CustomServer_RESPONSE_GIVE_CANDIES, cbMarry.OnGiveCandies );
			RegisterCustomCallback( CustomServer.CustomServer_RESPONSE_REFRESH_CANDIES, cbMarry.OnRefreshCandies );
			RegisterCustomCallback( CustomServer.CustomServer_RESPONSE_GET_CANDIES,cbMarry.OnGetCandies );
			
			RegisterCustomCallback( CustomServer.CustomServer_RESPONSE_WATER_LOVE_TREE, cbCouple.OnWaterInfo );
			RegisterCustomCallback( CustomServer.CustomServer_RESPONSE_RELIVE_LOVERS, cbCouple.OnReliveLoverInfo );
			RegisterCustomCallback( CustomServer.CustomServer_RESPONSE_LOVE_LOG, cbCouple.OnLoveLog );
			
			RegisterCustomCallback( CustomServer.CustomServer_RESPONSE_COUPLE_GIFT, cbCouple.OnGetGift );


            RegisterCustomCallback(CustomServer.CustomServer_RESPONSE_SWEEP, cbSweep.OnResponseSweep);

            RegisterCustomCallback(CustomServer.CustomServer_RESPONSE_CONTISHOP, cbContriShop.OnResponseContriShop);

			RegisterCustomCallback(CustomServer.CustomServer_RESPONSE_MEMBER, cbMember.OnResponseMember);
			
			//状态
			RegisterCustomCallback( CustomServer.CustomServer_BUSY_STATEINFO, CCustomMsgProc.OnChangeRoleState );
			
          	//改名
			RegisterCustomCallback(CustomServer.CutomServer_ChangeName_Result, ZaldaDor.Logic.CChangeNameManager.RecieveChangeNameMsgFromServer);
			
			//装扮
			RegisterCustomCallback( CustomServer.CustomServer_Response_Customization_Data, ZaldaDor.Logic.CCustomizationManager.GetInstance().ResponseCustomization );
			RegisterCustomCallback( CustomServer.CustomServer_Response_Customization_Buy, ZaldaDor.Logic.CCustomizationManager.GetInstance().ResponseBuy );
			RegisterCustomCallback( CustomServer.CustomServer_Response_Customization_Equip, ZaldaDor.Logic.CCustomizationManager.GetInstance().ResponseEquip );

			
			// S2C >>
			m_AllProcPtrs[ (int)S2CEventID.enumS2CEventID_UpateProperty  ]			= OnSMsgSceneProperty;		
			
			// Core login-chain handlers. Each one moves the net state forward, or back to Linked
			// on a failed result.
			m_AllProcPtrs[ (int)S2CEventID.enumS2CEventID_ACC	      		] 	= OnSMsgAcc;		
       		m_AllProcPtrs[ (int)S2CEventID.enumS2CEventID_Login	      		]	= OnSMsgServerLogin;
       		m_AllProcPtrs[ (int)S2CEventID.enumS2CEventID_ErrorCode    		] 	= OnSMsgErrorCode;
            m_AllProcPtrs[ (int)S2CEventID.enumS2CEventID_LoginLobby    	] 	= OnSMsgLoginLobby;
			m_AllProcPtrs[ (int)S2CEventID.enumS2CEventID_AddObj			] 	= OnSMsgSceneAddObj;
			m_AllProcPtrs[ (int)S2CEventID.enumS2CEventID_RemoveObj			] 	= OnSMsgSceneRemoveObj;
			m_AllProcPtrs[ (int)S2CEventID.enumS2CEventID_EnterScene		] 	= OnSMsgSceneEnterScene;		
			m_AllProcPtrs[ (int)S2CEventID.enumS2CEventID_RoomPropRefrsh	] 	= OnSMsgPropertyTable;
			m_AllProcPtrs[ (int)S2CEventID.enumS2CEventID_ChangeProperty 	] 	= OnSMsgChangeProperty;
			m_AllProcPtrs[ (int)S2CEventID.enumS2CEventID_FirstLogin		] 	= OnSMsgFirstLogin;
			m_AllProcPtrs[ (int)S2CEventID.enumS2CEventID_ItemPropertyResponse	] = OnSMsgChangeItemProperty;
			m_AllProcPtrs[ (int)S2CEventID.enumS2CEventID_MsgCreateRoleResult	] = OnSMsgCreateRoleResult;
			m_AllProcPtrs[ (int)S2CEventID.enumS2CEventID_Register				] = OnSMsgRegister;
			
			// All custom sub-messages arrive under this single ID and are dispatched again by
			// OnSMsgCustomMsg.
			m_AllProcPtrs[ (int)S2CEventID.enumS2CEventID_CustomMsg			] 	= OnSMsgCustomMsg;
			
			m_AllProcPtrs[ (int)S2CEventID.enumS2CEventID_Relink			] 	= OnSMsgRelink;
			m_AllProcPtrs[ (int)S2CEventID.enumS2CEventID_SystemInfo		] 	= OnSMsgSystemInfo;
			m_AllProcPtrs[ (int)S2CEventID.enumS2CEventID_ActivateionCodeFaile] = OnSMsgActivationCode;
			// Room and marriage handlers mostly forward their message to their managers and leave
			// the net state unchanged.
			m_AllProcPtrs[ (int)S2CEventID.enumS2CEventID_RoomList			] 	= OnSMsgRoomList;
			m_AllProcPtrs[ (int)S2CEventID.enumS2CEventID_MarryList			] 	= OnSMsgMarryList;
			m_AllProcPtrs[ (int)S2CEventID.enumS2CEventID_MarryRoom			] 	= OnSMsgMarryRoom;
			m_AllProcPtrs[ (int)S2CEventID.enumS2CEventID_CreateRoom		] 	= OnSMsgCreateRoom;
			m_AllProcPtrs[ (int)S2CEventID.enumS2CEventID_EntryRoom			] 	= OnSMsgEntryRoom;
			m_AllProcPtrs[ (int)S2CEventID.enumS2CEventID_RoomInfo			] 	= OnSMsgRoomInfo;

			// The name-check reply is registered last. Any S2C ID left without an entry here is
			// ignored by OnReceiverMsg.
			m_AllProcPtrs[ (int)S2CEventID.enumS2CEventID_RecCheckName		] 	= OnSMsgChangeName;
		}
    }
}
