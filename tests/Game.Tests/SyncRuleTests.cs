using System;
using System.Collections.Generic;
using EvneDor;
using EvneDor.CloudDocument.CloudDocumentManager;
using UnityEngine.StandIn;
using Xunit;
using CloudDoc = EvneDor.CloudDocument.Core.CloudDocument;

namespace Game.Tests
{
    /// <summary>
    /// The cloud document's sync rules, run in this process on the engine's frames against the server stand-in:
    /// two managers of one document stand for two devices of one account.
    /// </summary>
    public class SyncRuleTests
    {
        /// <summary>A device's local store of the document state (PlayerPrefs on a device).</summary>
        private class DeviceStorage : CloudDocumentManager.StorageAdaptor
        {
            private readonly Dictionary<string, string> m_Values = new Dictionary<string, string>();
            protected override void SetString(string name, string value) { m_Values[name] = value; }
            protected override string GetString(string name) { string v; return m_Values.TryGetValue(name, out v) ? v : ""; }
            protected override void Save() { }
        }

        private static void Sync(CloudDocumentManager device)
        {
            bool? done = null;
            device.Synchronise(false, ok => done = ok);
            for (int i = 0; done == null && i < 600; i++) Engine.RunFrame();
            Assert.True(done, "the sync did not complete");
        }

        [Fact]
        public void AStaleUploadIsResolvedAgainstTheServersCurrentCopy()
        {
            using (ServerRunner server = new ServerRunner())
            {
                Engine.DataPath = StartRunner.NewDevice();
                FuzzNetterManager.ServerAddress = server.Address;
                AuthenticatedFuzzNetter netter = FuzzNetterManager.Instance[null];
                CloudDocumentManager phone = new CloudDocumentManager("Doc", 1, netter, new DeviceStorage());
                CloudDocumentManager tablet = new CloudDocumentManager("Doc", 1, netter, new DeviceStorage());
                List<object> remotesSeenByPhone = new List<object>();
                phone.OnConflictOccurred += (local, remote, accept) => { remotesSeenByPhone.Add(remote.Content["score"]); accept(local); };
                tablet.OnConflictOccurred += (local, remote, accept) => accept(local);

                phone.Set("score", 1L);
                Sync(phone);
                tablet.Set("score", 2L);
                Sync(tablet);

                // The phone downloads the tablet's copy and pauses; the tablet uploads again meanwhile.
                Action resume = null;
                phone.OnSynchronisationPaused += r => resume = r;
                phone.Set("score", 3L);
                bool? phoneDone = null;
                phone.Synchronise(true, ok => phoneDone = ok);
                for (int i = 0; resume == null && i < 600; i++) Engine.RunFrame();
                tablet.Set("score", 4L);
                Sync(tablet);
                resume();
                for (int i = 0; phoneDone == null && i < 600; i++) Engine.RunFrame();

                Assert.True(phoneDone);
                // The phone's upload carried the timestamp it had read; the server's answer carried its newer
                // copy, and the phone decided again against that one before its own copy went up.
                Assert.Equal(new object[] { 2L, 4L }, remotesSeenByPhone);
                Assert.Equal(3, server.Document("Doc").GetProperty("score").GetInt32());
            }
        }
    }
}
