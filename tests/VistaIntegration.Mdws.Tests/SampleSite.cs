/*
 * Builds queries on a fresh sample site. Each Client call loads site.zwr from the test output
 * folder into a new MdwsClient, so nodes set and connections dropped in one test never reach
 * another. December, January and February are the first days of the months the tests use as period
 * bounds.
 */
using System;
using System.IO;
using BMS.VistaIntegration.Data;
using BMS.VistaIntegration.Mdws;
using MdwsService;

namespace VistaIntegration.Mdws.Tests
{
    /// <summary>
    /// A query on a fresh copy of the sample site in stubs/site.zwr.
    /// </summary>
    internal static class SampleSite
    {
        public static readonly DateTime December = new DateTime( 2012, 12, 1 );
        public static readonly DateTime January = new DateTime( 2013, 1, 1 );
        public static readonly DateTime February = new DateTime( 2013, 2, 1 );

        public static MdwsClient Client( string siteName = "SAMPLE" )
        {
            var client = new MdwsClient( siteName );
            client.Load( Path.Combine( AppContext.BaseDirectory, "site.zwr" ) );
            return client;
        }

        public static MdwsVistAQuery Query( MdwsClient client )
        {
            // The site name SAMPLE matches the default name Client loads under.
            return new MdwsVistAQuery( new MdwsVistASession( new VistASite { Name = "SAMPLE" }, client ) );
        }

        public static MdwsVistAQuery Query()
        {
            return Query( Client() );
        }
    }
}
