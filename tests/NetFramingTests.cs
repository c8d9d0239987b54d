/*
 * Checks network framing inside the test process. Help.FormatSendNetStream builds frames and
 * FormatReceiveNetStream reads them back. CheckEscaped requires a doubled end mark at the tail and
 * a SOCKET_ZERO after every end mark inside the frame. The first test also feeds two frames one
 * byte at a time to a CNetReceiver and shows CNetService dispatching one message per OnUpdate. The
 * second builds server-style keyed frames by hand and checks that a received key also covers later
 * sends, and that a frame whose key was wrapped with another value does not decode. Steps within a
 * test share global network state, so their order matters.
 */
using System;
using System.Collections.Generic;
using Xunit;
using ZaldaDor.Net;
using ZaldaDor.Net.Protocol;

namespace ZaldaDor.Tests
{
    public class NetFramingTests
    {
        /// <summary>
        /// Wraps the key in KeyedFrame and is XORed into the length word; it is used here as given.
        /// </summary>
        private const uint LABOR = 0xEEBCEEBC;

        public NetFramingTests()
        {
            CTestEnv.Init();
        }

        // 服务器发来的系统消息: 消息号, 类型, 内容(含 0xEE 字节的字符), 参数个数
        private static BetterList<byte> SystemInfoPayload(string text)
        {
            BetterList<byte> payload = new BetterList<byte>();
            Help.Push(ref payload, (short)enumS2C.SERVER_SYSTEM_INFO);
            Help.Push(ref payload, (short)1);
            Help.Push(ref payload, text, 64);
            Help.Push(ref payload, (byte)0);
            return payload;
        }

        /// <summary>
        /// Skips the two trailing bytes. The ++i jumps over the zero it checks, so an escaped pair
        /// is never read as a second mark.
        /// </summary>
        private static void CheckEscaped(BetterList<byte> frame)
        {
            Assert.Equal(SerialDef.SOCKED_END_MARK, frame[frame.size - 1]);
            Assert.Equal(SerialDef.SOCKED_END_MARK, frame[frame.size - 2]);
            for (int i = 0; i < frame.size - 2; ++i)
            {
                if (frame[i] == SerialDef.SOCKED_END_MARK)
                {
                    Assert.Equal(SerialDef.SOCKET_ZERO, frame[++i]);
                }
            }
        }

        class CListener : INetListener
        {
            /// <summary>
            /// Keeps every dispatched message in arrival order so the test can count them per
            /// update.
            /// </summary>
            public List<INetMsgBaseS2C> m_Got = new List<INetMsgBaseS2C>();

            public override void OnReceiverMsg(INetMsgBaseS2C msgFromS)
            {
                m_Got.Add(msgFromS);
            }
        }

        [Fact]
        public void EndMarkInsideAFrameIsEscapedAndFramesSplitAcrossReadsAreJoined()
        {
            string text = "\u00EE\uEEEE";
            BetterList<byte> payload = SystemInfoPayload(text);
            BetterList<byte> frame = new BetterList<byte>();
            Help.FormatSendNetStream(ref frame, payload, 0, payload.size);
            CheckEscaped(frame);

            BetterList<byte> back = new BetterList<byte>();
            Help.FormatReceiveNetStream(ref back, frame, 0, frame.size);
            // Unescaping and decoding gives back exactly the payload bytes.
            Assert.Equal(payload.ToArray(), back.ToArray());

            // 两帧连在一起, 一字节一字节地收到
            CNetService service = CRoot.GetInstance().GetNetService();
            CRoot.GetInstance().GetNetControl().Close();
            service.OnUpdate();     // 断开: 先处理连接状态的变化, 清掉未分发的报文
            CListener listener = new CListener();
            service.RegisterListener(listener);
            CNetReceiver receiver = new CNetReceiver();
            // Two copies are placed back to back and each byte is sent in its own call. The
            // receiver therefore has to keep partial frames across calls and split where each
            // frame ends.
            byte[] stream = new byte[frame.size * 2];
            Array.Copy(frame.buffer, 0, stream, 0, frame.size);
            Array.Copy(frame.buffer, 0, stream, frame.size, frame.size);
            for (int i = 0; i < stream.Length; ++i)
            {
                receiver.OnGetStream(new byte[] { stream[i] }, 0, 1);
            }
            // 每帧分发一个报文
            service.OnUpdate();
            Assert.Single(listener.m_Got);
            service.OnUpdate();
            Assert.Equal(2, listener.m_Got.Count);
            // Index 1 is the second copy, and its text survives the byte-by-byte path.
            Assert.Equal(text, ((SMsgSystemInfo)listener.m_Got[1]).m_InfoContent);
        }

        // 服务器的帧: [密钥长度][用固定值加密的密钥][用密钥加密的数据]
        private static BetterList<byte> KeyedFrame(byte[] key, BetterList<byte> payload, uint labor)
        {
            BetterList<byte> keyBuf = new BetterList<byte>();
            NetEncrypt.Encrypt(ref keyBuf, BetterList<byte>.Create(key), BitConverter.GetBytes(labor));
            BetterList<byte> body = new BetterList<byte>();
            NetEncrypt.Encrypt(ref body, payload, key);
            // The length word always uses LABOR, so a frame built with another labor differs only
            // in how the key is wrapped.
            BetterList<byte> raw = BetterList<byte>.Create(BitConverter.GetBytes(~(uint)keyBuf.size ^ LABOR));
            raw.Append(keyBuf);
            raw.Append(body);
            BetterList<byte> frame = new BetterList<byte>();
            for (int i = 0; i < raw.size; ++i)
            {
                frame.Add(raw[i]);
                if (raw[i] == SerialDef.SOCKED_END_MARK)
                {
                    frame.Add(SerialDef.SOCKET_ZERO);
                }
            }
            frame.Add(SerialDef.SOCKED_END_MARK);
            frame.Add(SerialDef.SOCKED_END_MARK);
            return frame;
        }

        [Fact]
        public void KeyFromTheServerEncryptsWhatFollowsAndAWrongKeyDoesNotDecrypt()
        {
            byte[] key = new byte[] { 58, 40, 89, 118, 47, 104, 96, 5, 0xCF, 56, 23, 27, 5, 48, 82, 118 };
            BetterList<byte> payload = SystemInfoPayload("hello");
            BetterList<byte> back = new BetterList<byte>();
            Help.FormatReceiveNetStream(ref back, KeyedFrame(key, payload, LABOR), 0, KeyedFrame(key, payload, LABOR).size);
            Assert.Equal(payload.ToArray(), back.ToArray());

            // 之后客户端发出的数据用这个密钥加密, 明文不再出现
            BetterList<byte> sent = new BetterList<byte>();
            BetterList<byte> request = SystemInfoPayload("secret words");
            Help.FormatSendNetStream(ref sent, request, 0, request.size);
            CheckEscaped(sent);
            // Decodes the whole frame as UTF-16 and checks the request's plain text is absent, so
            // the send path must have encrypted it.
            Assert.DoesNotContain("secret words", System.Text.Encoding.Unicode.GetString(sent.ToArray()));
            // Reading its own send back with the same helper gives the request, so send and
            // receive use the same key.
            Help.FormatReceiveNetStream(ref back, sent, 0, sent.size);
            Assert.Equal(request.ToArray(), back.ToArray());

            // 密钥用别的固定值加密: 解出的不是原数据
            BetterList<byte> wrong = KeyedFrame(key, payload, 0x12345678);
            Help.FormatReceiveNetStream(ref back, wrong, 0, wrong.size);
            Assert.NotEqual(payload.ToArray(), back.ToArray());

            // 下一帧带来正确的密钥
            BetterList<byte> good = KeyedFrame(key, payload, LABOR);
            // After the bad frame, a correctly keyed frame decodes again.
            Help.FormatReceiveNetStream(ref back, good, 0, good.size);
            Assert.Equal(payload.ToArray(), back.ToArray());
        }
    }
}
