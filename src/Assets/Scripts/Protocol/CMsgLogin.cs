/*
 * Defines the client-to-server messages for the login flow: account validation (normal and guest),
 * login, lobby login, entering and beginning the game, stage readiness, role creation and
 * relinking. Each class returns a fixed enumC2S id from GetC2SMsgID. Where it overrides Serial, it
 * first calls base.Serial and then pushes its fields into the shared BetterList<byte> through
 * Help.Push. The push order, not the field declaration order, is the layout the server reads, so
 * reordering, adding or removing a Push changes the protocol. Callers fill the public fields
 * before Serial runs, and nothing here checks them.
 */
using System.Xml.Serialization;


namespace ZaldaDor.Net.Protocol
{
    /// <summary>
    /// Account message sent under CLIENT_LOGIN_DRAROLIX; its fields and push order match
    /// CMsgPrironorAcc_Guest exactly, and only the message id differs.
    /// </summary>
    public class CMsgPrironorAcc : INetMsgBaseC2S
    {
        public int version;
        public string openId;
        public string gameId;
        public string sessionId;
        public string whiteSign;
        public CMsgPrironorAcc()
        {
        }

        public override enumC2S GetC2SMsgID()
        {
            return enumC2S.CLIENT_LOGIN_DRAROLIX;
        }

        public override void Serial(ref BetterList<byte> buffer)
        {
            // base.Serial runs first, so whatever the base class writes comes before the body
            // fields.
            base.Serial(ref buffer);
            Help.Push(ref buffer, version);
            // The strings go out with the constant length arguments 64, 16, 64 and 128 rather than
            // their own Length, so the length passed for them does not depend on the string
            // contents.
            Help.Push(ref buffer, openId, 64);
            Help.Push(ref buffer, gameId, 16);
            Help.Push(ref buffer, sessionId, 64);
            Help.Push(ref buffer, whiteSign, 128);
        }
    }


    /// <summary>
    /// Same fields and push order as CMsgPrironorAcc; only the id returned by GetC2SMsgID differs.
    /// </summary>
    public class CMsgPrironorAcc_Guest : INetMsgBaseC2S
    {
        public int version;
        public string openId;
        public string gameId;
        public string sessionId;
        public string whiteSign;

        public CMsgPrironorAcc_Guest()
        {
        }

        public override enumC2S GetC2SMsgID()
        {
            return enumC2S.CLIENT_LOGIN_GUEST;
        }

        public override void Serial(ref BetterList<byte> buffer)
        {
            base.Serial(ref buffer);
            Help.Push(ref buffer, version);
            Help.Push(ref buffer, openId, 64);
            Help.Push(ref buffer, gameId, 16);
            Help.Push(ref buffer, sessionId, 64);
            Help.Push(ref buffer, whiteSign, 128);
        }
    }

    /// <summary>
    /// Has no Serial override, so its serialized form is only what the base class writes for
    /// CLIENT_LOGIN.
    /// </summary>
    public class CMsgLogin : INetMsgBaseC2S
    {
        public CMsgLogin()
        {
        }

        public override enumC2S GetC2SMsgID()
        {
            return enumC2S.CLIENT_LOGIN;
        }
    }

    public class CMsgLoginLobby : INetMsgBaseC2S
    {
        public long UserID;
        public int MobilePlatform;
        public string PrironorChannelId;
        public string GameVersion;
        public string DevicesId;
        public string OSVersion;
        public string MobileModel;
        public string ServiceProvider;
        public string NetType;

        public CMsgLoginLobby()
        {
        }

        public override enumC2S GetC2SMsgID()
        {
            return enumC2S.CLIENT_LOGIN_LOBBY;
        }

        public override void Serial(ref BetterList<byte> buffer)
        {
            base.Serial(ref buffer);
            // UserID as a long, then MobilePlatform as an int, both written before any string.
            Help.Push(ref buffer, UserID);
            Help.Push(ref buffer, MobilePlatform);
            // Each string is pushed with its own Length as the length argument, so none of these
            // seven fields may be null: reading .Length on null throws NullReferenceException
            // partway through filling the buffer. An empty string gives a length argument of zero.
            Help.Push(ref buffer, PrironorChannelId, PrironorChannelId.Length);
            Help.Push(ref buffer, GameVersion, GameVersion.Length);
            Help.Push(ref buffer, DevicesId, DevicesId.Length);
            Help.Push(ref buffer, OSVersion, OSVersion.Length);
            Help.Push(ref buffer, MobileModel, MobileModel.Length);
            Help.Push(ref buffer, ServiceProvider, ServiceProvider.Length);
            Help.Push(ref buffer, NetType, NetType.Length);
        }
    }

    /// <summary>
    /// The body is only UserID after the base fields; CMsgBeginGame and CMsgRelink have the same
    /// body and differ only in message id.
    /// </summary>
    public class CMsgEntryGame : INetMsgBaseC2S
    {
        public long UserID;

        public CMsgEntryGame()
        {
        }

        public override enumC2S GetC2SMsgID()
        {
            return enumC2S.CLIENT_ENTRY_GAME;
        }

        public override void Serial(ref BetterList<byte> buffer)
        {
            base.Serial(ref buffer);
            Help.Push(ref buffer, UserID);
        }
    }

    public class CMsgClientStageReady : INetMsgBaseC2S
    {
        public CMsgClientStageReady()
        {
        }

        public override enumC2S GetC2SMsgID()
        {
            return enumC2S.CLIENT_READY;

        }

        public override void Serial(ref BetterList<byte> buffer)
        {
            // Readiness is signalled by the message id alone; no body fields follow the base data.
            base.Serial(ref buffer);
        }
    }

    public class CMsgBeginGame : INetMsgBaseC2S
    {
        public long UserID;

        public CMsgBeginGame()
        {
        }

        public override enumC2S GetC2SMsgID()
        {
            return enumC2S.CLIENT_BEGIN_GAME;
        }

        public override void Serial(ref BetterList<byte> buffer)
        {
            base.Serial(ref buffer);
            Help.Push(ref buffer, UserID);
        }
    }

    public class CMsgCreateRole : INetMsgBaseC2S
    {
        public long UserID;
        public short Sex;
        public string Name;
        public int MobilePlatform;
        public string PrironorChannelId;
        public string GameVersion;
        public string DevicesId;
        public string OSVersion;
        public string MobileModel;
        public string ServiceProvider;
        public string NetType;

        public CMsgCreateRole()
        {
        }

        public override enumC2S GetC2SMsgID()
        {
            return enumC2S.CLIENT_CREATE_ROLE;
        }

        public override void Serial(ref BetterList<byte> buffer)
        {
            base.Serial(ref buffer);
            Help.Push(ref buffer, UserID);
            // Wire order is UserID, Sex, MobilePlatform, then Name, which is not the declaration
            // order, where Name comes before MobilePlatform.
            Help.Push(ref buffer, Sex);
            Help.Push(ref buffer, MobilePlatform);
            // Name uses the constant length argument 32, while the strings after it use their own
            // Length and so must be non-null.
            Help.Push(ref buffer, Name, 32);
            Help.Push(ref buffer, PrironorChannelId, PrironorChannelId.Length);
            Help.Push(ref buffer, GameVersion, GameVersion.Length);
            Help.Push(ref buffer, DevicesId, DevicesId.Length);
            Help.Push(ref buffer, OSVersion, OSVersion.Length);
            Help.Push(ref buffer, MobileModel, MobileModel.Length);
            Help.Push(ref buffer, ServiceProvider, ServiceProvider.Length);
            Help.Push(ref buffer, NetType, NetType.Length);
        }
    }

    public class CMsgRelink : INetMsgBaseC2S
    {
        public long UserID;

        public CMsgRelink()
        {
        }

        public override enumC2S GetC2SMsgID()
        {
            return enumC2S.CLIENT_RELINK;
        }

        public override void Serial(ref BetterList<byte> buffer)
        {
            base.Serial(ref buffer);
            Help.Push(ref buffer, UserID);
        }
    }
}
