using System;
using System.IO;
using DAL.Models;
using SqlServerStandIn;

namespace DAL.Tests
{
    /// <summary>
    /// Each test's own SQL Server stand-in, seeded, on a free port; the repository on a DbContext
    /// against it, as a caller joins them.
    /// </summary>
    public abstract class StandInTest : IDisposable
    {
        private readonly TdsServer server = new TdsServer(0, Path.Combine(AppContext.BaseDirectory, "seed.xml"));

        protected StandInTest()
        {
            server.Start();
            ConnectionString = $"Server=127.0.0.1,{server.Port};User Id=sa;Password=stand-in;Encrypt=false";
            Repository = new CustomerMasterRepository(new DbContext(ConnectionString));
        }

        protected string ConnectionString { get; }

        internal CustomerMasterRepository Repository { get; }

        public void Dispose() => server.Stop();
    }
}
