/*
 * Checks the static CDanceModeManager: which cached CDanceMode instance each play mode yields, and
 * when the locally chosen key and play modes differ from the room's so that a change is needed.
 */
using Xunit;
using ZaldaDor.DanceMode;

namespace ZaldaDor.Tests
{
    public class DanceModeTests
    {
        /// <summary>
        /// The manager's settings are static, so each test starts by initialising the test
        /// environment in its constructor.
        /// </summary>
        public DanceModeTests()
        {
            CTestEnv.Init();
        }

        [Fact]
        public void EachPlayModeIsPlayedByItsDanceMode()
        {
            ENUM_PLAY_MODE backup = CDanceModeManager.PlayMode;
            CDanceModeManager.PlayMode = ENUM_PLAY_MODE.PLAY_MODE_SCORE;
            CDanceMode score = CDanceModeManager.GetDanceModeIns();
            Assert.IsType<CDanceMode_Score>(score);
            // The instance is cached, so a second call with the same mode returns the same object.
            Assert.Same(score, CDanceModeManager.GetDanceModeIns());

            CDanceModeManager.PlayMode = ENUM_PLAY_MODE.PLAY_MODE_NORMAL;
            CDanceMode normal = CDanceModeManager.GetDanceModeIns();
            Assert.IsType<CDanceMode_Normal>(normal);
            CDanceModeManager.PlayMode = ENUM_PLAY_MODE.PLAY_MODE_HEART;
            // The heart mode gets back the very instance that was created for normal.
            Assert.Same(normal, CDanceModeManager.GetDanceModeIns());
            // PlayMode is static, so it is put back for the tests that run after this one.
            CDanceModeManager.PlayMode = backup;
        }

        [Fact]
        public void LocalChoiceDifferingFromTheRoomNeedsAChange()
        {
            CDanceModeManager.KeyMode = ENUM_KEY_MODE.KEY_MODE_PAOPAO;
            CDanceModeManager.PlayMode = ENUM_PLAY_MODE.PLAY_MODE_NORMAL;
            CDanceModeManager.LocalPlayMode = ENUM_PLAY_MODE.PLAY_MODE_NORMAL;
            CDanceModeManager.LocalKeyMode = ENUM_KEY_MODE.KEY_MODE_CLASSICS;
            // Here the key modes differ (room PAOPAO, local CLASSICS) while the play modes match.
            // A difference in either one is enough.
            Assert.True(CDanceModeManager.IsNeedChangeDanceMode);
            CDanceModeManager.LocalKeyMode = ENUM_KEY_MODE.KEY_MODE_PAOPAO;
            Assert.False(CDanceModeManager.IsNeedChangeDanceMode);
            CDanceModeManager.LocalPlayMode = ENUM_PLAY_MODE.PLAY_MODE_SCORE;
            Assert.True(CDanceModeManager.IsNeedChangeDanceMode);
            CDanceModeManager.LocalPlayMode = ENUM_PLAY_MODE.PLAY_MODE_NORMAL;
            Assert.Equal(12, CDanceModeManager.MakeDanceMode((int)ENUM_KEY_MODE.KEY_MODE_CLASSICS, (int)ENUM_PLAY_MODE.PLAY_MODE_SCORE));
        }
    }
}
