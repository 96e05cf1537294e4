using System;
using System.Collections;
using System.IO;
using System.Threading;
using ImporterWrapper;
using Xunit;

namespace Importer.Tests
{
    public class DLNATests
    {
        /// <summary>Records the server list the engine replies with.</summary>
        private class ServerListSink : IDLNACallbackRef
        {
            public readonly ManualResetEvent Replied = new ManualResetEvent(false);
            public ValueType[] Servers;

            public void OnContentChange(UPDATEINFOTYPE errorcode, ValueType[] svrList)
            {
                Servers = svrList;
                Replied.Set();
            }

            public void OnContentChange(UPDATEINFOTYPE errorcode, uint num, uint percent, uint remainTime, int totalpercent) { }
            public void OnContentChange(UPDATEINFOTYPE errorcode, int index, string thumbnailPath) { }
            public void OnContentChange(serverStatus errorcode, uint num, uint percent) { }
            public void OnContentChange(serverStatusEffect errorcode, string name) { }
            public void OnContentChange(UPDATEINFOTYPE errorcode, ArrayList fileInfo) { }
            public void OnContentChange(stopProgram errorCode) { }
            public void OnContentChange(UPDATEINFOTYPE errorcode, uint Remaintime) { }
            public void OnContentChange(serverNotify errorcode) { }
            public void OnContentChange(UPDATEINFOTYPE errorcode, string[,] folderList) { }
        }

        // After a server is lost during a download, the DLNA window asks for the servers before it
        // attaches itself again: the reply must still reach it, or its tree stays empty.
        [Fact]
        public void ServerListAskedBeforeTheWindowAttachesReachesIt()
        {
            string server = Path.Combine(Path.GetTempPath(), "DLNATests" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(server);
            Environment.SetEnvironmentVariable("IMPORTER_DLNA_SERVER", server);
            CDLNAImporterWrapper engine = new CDLNAImporterWrapper();
            try
            {
                engine.Initialize();
                ServerListSink window = new ServerListSink();
                engine.GetServer();
                Thread.Sleep(200);
                engine.AttachNotify(window);

                Assert.True(window.Replied.WaitOne(5000));
                Assert.Equal(server, ((serverProp)window.Servers[0]).serverID);
            }
            finally
            {
                engine.SetStopThreadFlag(true);
                engine.UnInitialize();
                Environment.SetEnvironmentVariable("IMPORTER_DLNA_SERVER", null);
                Directory.Delete(server, true);
            }
        }
    }
}
