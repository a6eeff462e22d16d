// Stand-in for the toy-index host: serves the online toy database's index JSON ({"md5","url"})
// and the database file from a folder, on 127.0.0.1 at the port of the TOY_INDEX_PORT setting.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;

namespace Server
{
    /// <summary>Serves GET /index.json and GET /toys.db from a folder.</summary>
    public sealed class ToyIndexServer : IDisposable
    {
        /// <summary>The setting (environment variable) holding the port; unset means a free port.</summary>
        public const string PortSetting = "TOY_INDEX_PORT";

        /// <summary>The database file's name in the folder and in its URL.</summary>
        public const string DatabaseFile = "toys.db";

        private readonly LoopbackServer server;
        private readonly string folder;

        /// <summary>Starts serving the folder at the port of the setting.</summary>
        public ToyIndexServer(string folder) : this(folder, LoopbackServer.PortFromSetting(PortSetting)) { }

        /// <summary>Starts serving the folder at the port (0: a free port).</summary>
        public ToyIndexServer(string folder, int port)
        {
            this.folder = folder;
            server = new LoopbackServer(port);
            server.Map("GET", "index.json", request => Index());
            server.Map("GET", DatabaseFile, request => File.Exists(DatabasePath) ? Reply.Bytes(File.ReadAllBytes(DatabasePath)) : Reply.Json("{}", 404));
        }

        /// <summary>The index's URL, for OnlineToyDatabase.IndexUrl.</summary>
        public string IndexUrl { get { return server.BaseUrl + "index.json"; } }

        /// <summary>Where the served database file lies.</summary>
        public string DatabasePath { get { return Path.Combine(folder, DatabaseFile); } }

        /// <summary>Every request received, in order.</summary>
        public List<ReceivedRequest> Requests { get { return server.Requests; } }

        /// <summary>The hex MD5 of the database file and its URL; 404 while the folder holds no database.</summary>
        private Reply Index()
        {
            if (!File.Exists(DatabasePath)) { return Reply.Json("{}", 404); }
            string md5 = Convert.ToHexString(MD5.HashData(File.ReadAllBytes(DatabasePath))).ToLowerInvariant();
            return Reply.Json("{\"md5\":\"" + md5 + "\",\"url\":\"" + server.BaseUrl + DatabaseFile + "\"}");
        }

        public void Dispose() { server.Dispose(); }
    }
}
