using System;
using BMS.VistaIntegration.Data;
using MdwsService;

namespace BMS.VistaIntegration.Mdws
{
    /// <summary>
    /// A client connected to one site. Actions on the client run one at a time.
    /// </summary>
    public class MdwsVistASession
    {
        private readonly object clientLock = new object();

        public MdwsVistASession( VistASite vistASite, MdwsClient client )
        {
            VistASite = vistASite;
            Client = client;
            Client.Connect( vistASite.Name );
        }

        public VistASite VistASite { get; private set; }

        public MdwsClient Client { get; private set; }

        public void RunClientAction( Action action )
        {
            lock ( clientLock )
            {
                action();
            }
        }

        /// <summary>
        /// True while the client is connected; otherwise connects it to the site again and says
        /// whether that worked.
        /// </summary>
        public bool IsAlive()
        {
            if ( Client.IsConnected )
                return true;

            return Client.Connect( VistASite.Name ).Fault == null;
        }
    }
}
