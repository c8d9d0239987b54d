/*
 * Boots the client with a fresh CHost and checks that the start scene loads, that logoState is
 * attached to its object, and that the root's Tell value grows as frames run.
 */
using UnityEngine;
using Xunit;
using ZaldaDor.Host;

namespace ZaldaDor.Tests
{
    public class StartTests : CHostDriver
    {
        [Fact]
        public void StartSceneRunsLogoStateThatTicksTheRoot()
        {
            if (InFreshClient()) return;
            CHost host = new CHost();
            host.Start();
            Assert.Equal("start", Application.loadedLevelName);
            Assert.NotNull(GameObject.Find("logoState").GetComponent<logoState>());
            host.RunFrames(5);
            float t = CRoot.GetInstance().Tell();
            Assert.True(t > 0.0f);
            host.RunFrames(5);
            Assert.True(CRoot.GetInstance().Tell() > t);
        }
    }
}
