/*
 * Checks WcfClient.Using with a channel factory that never sends a message, overriding OnClose and
 * OnAbort to record which one ended it. A run whose action returns must end in close, and a run
 * whose action throws must end in abort, with the exception still reaching the caller. One test
 * covers the overload that hands over the object itself, the other the overload that hands over a
 * channel from the factory.
 */
using System;
using System.ServiceModel;
using BMS.VistaIntegration.Mdws;
using Xunit;

namespace VistaIntegration.Mdws.Tests
{
    public class WcfClientTests
    {
        [ServiceContract]
        public interface IPing
        {
            [OperationContract]
            void Ping();
        }

        /// <summary>
        /// Records whether it ended closed or aborted. No call is made through its channels.
        /// </summary>
        private class PingFactory : ChannelFactory<IPing>
        {
            public string Ended;

            /// <summary>
            /// The binding and the localhost address only satisfy the base constructor.
            /// </summary>
            public PingFactory() : base( new BasicHttpBinding(), new EndpointAddress( "http://localhost/ping" ) )
            {
            }

            protected override void OnAbort()
            {
                Ended = "aborted";
                // The base call keeps ChannelFactory's own abort and close steps after recording.
                base.OnAbort();
            }

            protected override void OnClose( TimeSpan timeout )
            {
                Ended = "closed";
                base.OnClose( timeout );
            }
        }

        [Fact]
        public void Using_Client_RunsTheActionAndCloses_OrAbortsWhenItThrows()
        {
            var client = new PingFactory();
            ICommunicationObject seen = null;
            // The generic overload passes the object itself to the action, as Assert.Same checks.
            WcfClient.Using<ICommunicationObject>( client, c => seen = c );

            Assert.Same( client, seen );
            Assert.Equal( "closed", client.Ended );

            var failing = new PingFactory();
            Assert.Throws<TimeoutException>( () => WcfClient.Using<ICommunicationObject>( failing, c => throw new TimeoutException() ) );
            Assert.Equal( "aborted", failing.Ended );
        }

        [Fact]
        public void Using_ChannelFactory_RunsTheActionOnAChannelAndCloses_OrAbortsWhenItThrows()
        {
            var factory = new PingFactory();
            IPing seen = null;
            // The factory overload hands the action an IPing channel created from the factory,
            // which PingFactory itself is not.
            WcfClient.Using( factory, c => seen = c );

            Assert.NotNull( seen );
            Assert.Equal( "closed", factory.Ended );

            var failing = new PingFactory();
            Assert.Throws<TimeoutException>( () => WcfClient.Using( failing, c => throw new TimeoutException() ) );
            Assert.Equal( "aborted", failing.Ended );
        }
    }
}
