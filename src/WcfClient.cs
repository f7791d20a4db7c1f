using System;
using System.ServiceModel;

namespace BMS.VistaIntegration.Mdws
{
    /// <summary>
    /// Client WCF extensions
    /// </summary>
    /// <remarks>
    /// <para>-  How to [solve the Closing the client] problem - http://msdn.microsoft.com/en-us/library/aa347784.aspx</para>
    /// <para>-  Do not use 'using' statement or finalizer when working with a WCF client - http://blogs.msdn.com/b/wenlong/archive/2007/10/27/best-practice-do-not-use-using-for-wcf-client-proxy-and-do-not-implement-dispose-to-call-close.aspx</para>
    /// </remarks>
    public static class WcfClient
    {
        /// <summary>
        /// Executes the specified <paramref name="action"/>
        /// on the specified <paramref name="client"/>, safely closing
        /// and disposing of the client.
        /// </summary>
        /// <typeparam name="TClient">
        /// The type of the client to use.
        /// </typeparam>
        /// <param name="client">
        /// The client instance.
        /// </param>
        /// <param name="action">
        /// The action to perform against the client.
        /// </param>
        /// <exception cref="T:System.ArgumentNullException">
        /// <para>
        /// When <paramref name="client"/> is <see langword="null"/>.
        /// </para>
        /// <para>- or -</para>
        /// <para>
        /// When <paramref name="action"/> is <see langword="null"/>.
        /// </para>
        /// </exception>
        public static void Using<TClient>(TClient client, Action<TClient> action)
            where TClient : ICommunicationObject
        {
            if (client == null)
            {
                throw new ArgumentNullException("client");
            }

            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            // Close runs only if action returns normally; any failure leaves the client not
            // Closed, so finally aborts it instead.
            try
            {
                client.Open();
                action(client);
                client.Close();
            }
            finally
            {
                // Abort is used when Close did not complete, because Close on a faulted channel
                // throws and would hide the first exception.
                if (client.State != CommunicationState.Closed)
                {
                    client.Abort();
                }
            }
        }

        public static void Using<TChannel>(ChannelFactory< TChannel > channelFactory, Action<TChannel> action)
            where TChannel : class 
        {
            if (channelFactory == null)
            {
                throw new ArgumentNullException("channelFactory");
            }

            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            // Creating the channel opens the factory.
            TChannel channel = channelFactory.CreateChannel();

            try
            {
                // Only the factory is closed or aborted, and the channel is never closed on its
                // own, so its lifetime follows the factory.
                action(channel);
                channelFactory.Close();
            }
            finally
            {
                // Anything other than Closed, whether faulted or still open after an exception,
                // ends in Abort so the factory does not keep its resources.
                if (channelFactory.State != CommunicationState.Closed)
                {
                    channelFactory.Abort();
                }

                channel = null;
            }
        }
    }
}
