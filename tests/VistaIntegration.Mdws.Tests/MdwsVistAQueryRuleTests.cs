/*
 * Checks the paging, retry and reconnect rules of MdwsVistAQuery, and its empty or null answers
 * for missing input, each test on a fresh copy of the sample site. Lookup lists hand out BulkCount
 * entries per call and then null, and a batch that could not be fetched is asked for again on the
 * next call. Commands keep reading pages, and movements that share a time across a page boundary
 * still come back once each. A query made after the connection dropped opens it again.
 */
using System;
using System.Linq;
using BMS.VistaIntegration.Data;
using BMS.VistaIntegration.Mdws;
using Xunit;
using static VistaIntegration.Mdws.Tests.SampleSite;

namespace VistaIntegration.Mdws.Tests
{
    /// <summary>
    /// The rules and error paths the queries rest on.
    /// </summary>
    public class MdwsVistAQueryRuleTests
    {
        /// <summary>
        /// The site has four order statuses, so with BulkCount 3 the first call gives three, the
        /// second the remaining one, and the third null.
        /// </summary>
        [Fact]
        public void LookupList_ReturnsTheNextBatchOnEachCall_ThenNull()
        {
            var query = Query();
            query.BulkCount = 3;

            Assert.Equal( new[] { "1", "2", "6" }, query.GetOrderStatuses().Select( s => s.IEN ) );
            Assert.Equal( new[] { "13" }, query.GetOrderStatuses().Select( s => s.IEN ) );
            Assert.Null( query.GetOrderStatuses() );
        }

        [Fact]
        public void ABatchThatFailsTwice_IsThrown_AndAskedForAgainOnTheNextCall()
        {
            // The site object is kept so its name can be changed under the session, while Client()
            // still loads the SAMPLE copy.
            var site = new VistASite { Name = "SAMPLE" };
            var client = Client();
            var query = new MdwsVistAQuery( new MdwsVistASession( site, client ) );
            query.BulkCount = 3;

            Assert.Equal( new[] { "1", "2", "6" }, query.GetOrderStatuses().Select( s => s.IEN ) );
            // The connection drops and the site cannot be reached again for a while.
            client.Disconnect();
            // With the connection dropped and the name no longer the one the client loaded, the
            // next batch cannot be fetched and the query throws.
            site.Name = "ELSEWHERE";
            Assert.Throws<InvalidOperationException>( () => query.GetOrderStatuses() );
            site.Name = "SAMPLE";
            // Once the name is back, the call gives 13, the batch that failed, rather than
            // skipping it or starting over at 1.
            Assert.Equal( new[] { "13" }, query.GetOrderStatuses().Select( s => s.IEN ) );
        }

        [Fact]
        public void Commands_ReadPageAfterPage_WhileAPageIsFull()
        {
            var query = Query();
            // With BulkCount 2 each of these answers is longer than one page, so the complete
            // lists show that later pages were read.
            query.BulkCount = 2;

            Assert.Equal( new[] { "1", "2", "3", "4", "6", "7", "8" }, query.GetPatientMovementIens( December, February ).Select( m => m.IEN ) );
            Assert.Equal( new[] { "1", "2", "5" }, query.GetAdmittedPatientsForUpdate().Select( p => p.IEN ) );
            Assert.Equal( new[] { "1", "2", "5" }, query.GetAdmittedPatients( "9" ).Select( p => p.IEN ) );
            Assert.Equal( new[] { "1", "2" }, query.GetScheduledAdmissions().Select( a => a.IEN ) );
            Assert.Equal( 4, query.GetOrderActions( December, January, null, new[] { "1", "2" } ).Count );
        }

        [Fact]
        public void MovementsAtOneTimeAcrossAPage_AreReadOnce()
        {
            var client = Client();
            // Movement 9 gets FileMan time 3121205.1, 10:00 on 5 December 2012, the time at which
            // GetPatientMovement finds movement 3, so 9 sorts right after 3.
            client.Set( "^DGPM(9,0)", "3121205.1^2^2^^^2^3" );
            client.Set( "^DGPM(9,\"USR\")", "^3121205.1" );
            var query = Query( client );
            // With BulkCount 3 the first page ends at movement 3, and 9, at the same time, has to
            // come from the next page once, neither skipped nor repeated.
            query.BulkCount = 3;

            Assert.Equal( new[] { "1", "2", "3", "9", "4", "6" }, query.GetPatientMovementIens( December, new DateTime( 2012, 12, 31 ) ).Select( m => m.IEN ) );

            // Pages that hold one time only.
            query.BulkCount = 1;
            // With BulkCount 1 no page holds both movements at 10:00, and both the IEN query and
            // the full movement query must still give each once.
            Assert.Equal( new[] { "1", "2", "3", "9", "4", "6" }, query.GetPatientMovementIens( December, new DateTime( 2012, 12, 31 ) ).Select( m => m.IEN ) );
            Assert.Equal( new[] { "1", "2", "3", "9", "4", "6" }, query.GetPatientMovements( December, new DateTime( 2012, 12, 31 ) ).Select( m => m.IEN ) );
        }

        [Fact]
        public void AQueryAfterTheSiteDroppedTheConnection_ReconnectsAndAnswers()
        {
            var client = Client();
            var query = Query( client );
            // Dropping the connection before any query means the query itself has to open it
            // again, as IsConnected then shows.
            client.Disconnect();

            Assert.Equal( new[] { "1", "3" }, query.GetPatientMovementsForAdmission( "1" ).Select( m => m.IEN ) );
            Assert.True( client.IsConnected );
        }

        [Fact]
        public void GetAdmittedPatients_WithNoAdmissionIen_IsEmpty()
        {
            // An empty admission IEN gives an empty list, not null or an error.
            Assert.Empty( Query().GetAdmittedPatients( "" ) );
        }

        [Fact]
        public void GetPatientAppointments_WithNoPatientAndNoClinicList_IsNull()
        {
            // With neither a patient nor a clinic list there is nothing to search, and the answer
            // is null rather than empty.
            Assert.Null( Query().GetPatientAppointments( December, January ) );
        }

        [Fact]
        public void GetBedsSwitch_AtASiteWithoutBedHold_IsNull()
        {
            // SAMPLE is not among VistasBedHoldSupported.SiteNames, to which the bed-hold test
            // adds only BEDHOLD, so the answer is null.
            Assert.Null( Query().GetBedsSwitch( new[] { "3" } ) );
        }

        [Fact]
        public void GetOrderActions_WithNoOrderableItems_IsEmpty()
        {
            // With no orderable items passed, the answer is empty, even for patient 1, who has
            // orders.
            Assert.Empty( Query().GetOrderActions( December, January, "1" ) );
        }
    }
}
