/*
 * Runs each MdwsVistAQuery method against a fresh sample site and checks the IENs, names and
 * linked records it returns. Each test builds its own query through SampleSite, so paging state
 * and any nodes set with Client().Set stay inside that test. The expected values are the sample
 * site's data: for example, movement 3 is patient 1's interward transfer to bed ICU-1 at 10:00 on
 * 5 December 2012, and order 2 is cancelled, on ward 4 SOUTH. The site holds FileMan dates while
 * the tests compare DateTime values, so 3121210.09 is read as 09:00 on 10 December 2012.
 */
using System;
using System.Linq;
using BMS.VistaIntegration.Data;
using BMS.VistaIntegration.Mdws;
using BMS.VistaIntegration.Mdws.Commands.EVS;
using Xunit;
using static VistaIntegration.Mdws.Tests.SampleSite;

namespace VistaIntegration.Mdws.Tests
{
    /// <summary>
    /// One test for each query, on the sample site.
    /// </summary>
    public class MdwsVistAQueryTests
    {
        [Fact]
        public void GetHospitalLocations_ResolvesWardsAndTheirSpecialtiesFromTheCache()
        {
            // Wards come back with their specialty filled in, while a clinic such as CARDIOLOGY
            // CLINIC, at index 2, has no ward location.
            var result = Query().GetHospitalLocations();

            Assert.Equal( new[] { "3 NORTH", "4 SOUTH", "CARDIOLOGY CLINIC", "PRIMARY CARE CLINIC" }, result.Select( h => h.Name ) );
            Assert.Equal( "4 SOUTH", result[1].WardLocation.Name );
            Assert.Equal( "SURGERY", result[1].WardLocation.Specialty.Name );
            Assert.Null( result[2].WardLocation );
        }

        [Fact]
        public void GetWardLocations_ListsAllWards()
        {
            var result = Query().GetWardLocations();

            // Each ward carries its specialty, and ICU and 3 NORTH share MEDICINE.
            Assert.Equal( new[] { "1:3 NORTH:MEDICINE", "2:4 SOUTH:SURGERY", "3:ICU:MEDICINE" },
                          result.Select( w => w.IEN + ":" + w.Name + ":" + w.Specialty.Name ) );
        }

        [Fact]
        public void GetRoomBeds_GivesEachBedItsWards_AndAnswersOnce()
        {
            var query = Query();
            // A bed looked up for a movement first changes nothing.
            query.GetPatientMovementByIen( "4" );

            // The bed list is still complete after movement 4's bed has been resolved on its own.
            var result = query.GetRoomBeds();

            Assert.Equal( new[] { "3N-101-A", "3N-101-B", "4S-201-A", "ICU-1" }, result.Select( b => b.Name ) );
            // ICU-1 can be assigned from wards 3 and 1, and Wards holds the resolved ward records
            // in that same order.
            Assert.Equal( new[] { "3", "1" }, result[3].WardsWhichCanAssign );
            Assert.Equal( new[] { "ICU", "3 NORTH" }, result[3].Wards.Select( w => w.Name ) );
            // Beds come as one batch, so a second call gives null.
            Assert.Null( query.GetRoomBeds() );
            // The caller's own ward paging still starts at the first ward.
            Assert.Equal( 3, query.GetWardLocations().Count );
        }

        [Fact]
        public void GetNewPersons_SelectsByDateEntered_WithAnOpenEnd()
        {
            // With an end date, only persons entered before January come back; without one,
            // everyone entered from December on.
            Assert.Equal( new[] { "PROVIDER,ONE" }, Query().GetNewPersons( December, January ).Select( p => p.Name ) );
            Assert.Equal( new[] { "PROVIDER,ONE", "NURSE,TWO" }, Query().GetNewPersons( December ).Select( p => p.Name ) );
        }

        [Fact]
        public void GetPatients_ByPeriod_GivesEachMovedPatientOnce()
        {
            var result = Query().GetPatients( December, January );

            // Patient 1 has two movements in the period but is listed once.
            Assert.Equal( new[] { "1", "2", "3" }, result.Select( p => p.IEN ) );
            Assert.Equal( "BRAVO,BOB", result[1].Name );
            Assert.Equal( "666-00-0002", result[1].SocialSecurityNumber );
            Assert.Equal( "GENERAL SURGERY", result[1].TreatingSpecialty.Name );
            // The third argument narrows the period search to patient 3.
            Assert.Equal( new[] { "3" }, Query().GetPatients( December, February, "3" ).Select( p => p.IEN ) );
        }

        [Fact]
        public void GetPatientByIen_ReadsThePatient_OrNull()
        {
            var query = Query();

            Assert.Equal( "DELTA,DEE", query.GetPatientByIen( "4" ).Name );
            // An IEN with no patient gives null, not an error.
            Assert.Null( query.GetPatientByIen( "99" ) );
        }

        [Fact]
        public void GetPatients_BySsn_LeavesOutSsnsNotFound()
        {
            var result = Query().GetPatients( new[] { "666-00-0004", "000-00-0000", "666-00-0001" } );

            // Answers follow the order of the SSNs asked for, and 000-00-0000, which no patient
            // has, is left out.
            Assert.Equal( new[] { "DELTA,DEE", "ALPHA,ANN" }, result.Select( p => p.Name ) );
        }

        [Fact]
        public void GetAdmittedPatientsForUpdate_ListsPatientsWithACurrentAdmission()
        {
            var result = Query().GetAdmittedPatientsForUpdate();

            // The third patient, 5, comes with its treating specialty resolved.
            Assert.Equal( new[] { "1", "2", "5" }, result.Select( p => p.IEN ) );
            Assert.Equal( "GENERAL SURGERY", result[2].TreatingSpecialty.Name );
        }

        [Fact]
        public void LookupLists_LeaveOutBlankNames_AndSpecialtiesStartingWithZ()
        {
            var query = Query();

            // Order statuses have gaps in their IENs (1, 2, 6, 13), so the test compares IENs
            // rather than counting entries.
            Assert.Equal( new[] { "GENERAL MEDICINE", "GENERAL SURGERY", "CARDIOLOGY" }, query.GetFacilityTreatingSpecialties().Select( s => s.Name ) );
            Assert.Equal( new[] { "DIRECT", "INTERWARD TRANSFER", "REGULAR" }, query.GetFacilityMovementTypes().Select( s => s.Name ) );
            Assert.Equal( new[] { "ADMIT TO WARD", "TRANSFER TO WARD", "DISCHARGE" }, query.GetOrderableItems().Select( s => s.Name ) );
            Assert.Equal( new[] { "MEDICINE", "SURGERY" }, query.GetSpecialties().Select( s => s.Name ) );
            Assert.Equal( new[] { "MAIN HOSPITAL", "ANNEX CLINIC" }, query.GetMedicalCenterDivisions().Select( s => s.Name ) );
            Assert.Equal( new[] { "1", "2", "6", "13" }, query.GetOrderStatuses().Select( s => s.IEN ) );
        }

        [Fact]
        public void GetOrderActions_GivesActionsInThePeriodOfOrdersHoldingTheItems()
        {
            var query = Query();

            // These are orders holding item 1 or 2, with actions in the December period, each
            // written as order IEN / action IEN.
            var result = query.GetOrderActions( December, January, null, new[] { "1", "2" } );

            Assert.Equal( new[] { "1/1", "1/2", "2/1", "4/1" }, result.Select( a => a.Order.IEN + "/" + a.IEN ) );
            Assert.Equal( new DateTime( 2012, 12, 5, 9, 0, 0 ), result[1].DateTime );
            Assert.Equal( "CANCELLED", result[2].Order.Status.Name );
            Assert.Equal( "4 SOUTH", result[2].Order.Ward.Name );
            // With null dates and patient 1, order 2 drops out, so it belongs to another patient,
            // while orders 1 and 4 stay; adding item 3 brings in no further action.
            Assert.Equal( new[] { "1/1", "1/2", "4/1" },
                          query.GetOrderActions( null, null, "1", new[] { "1", "2", "3" } ).Select( a => a.Order.IEN + "/" + a.IEN ) );
        }

        [Fact]
        public void GetPatientAppointments_FromClinics()
        {
            // These are appointments in clinics 3 and 4; each IEN is the FileMan time of the slot,
            // and each answer is written as IEN:clinic:patient.
            var result = Query().GetPatientAppointments( December, January, null, new[] { "3", "4" } );

            Assert.Equal( new[] { "3121210.09:3:DELTA,DEE", "3121214.1:3:CHARLIE,CAL", "3121218.14:4:DELTA,DEE" },
                          result.Select( a => a.IEN + ":" + a.ClinicId + ":" + a.Patient.Name ) );
            Assert.Equal( new DateTime( 2012, 12, 10, 9, 0, 0 ), result[0].AppointmentDateTime );

            // A patient with two appointments in the clinic gets each of them once.
            var client = Client();
            // Adds a second slot for patient 3 in clinic 3, in both the clinic's "S" nodes and the
            // patient's own "S" node.
            client.Set( "^SC(3,\"S\",3121220.1,0)", "3121220.1" );
            client.Set( "^SC(3,\"S\",3121220.1,1,1,0)", "3" );
            client.Set( "^DPT(3,\"S\",3121220.1,0)", "3" );
            // Clinic 3 then gives DELTA,DEE's slot and both of CHARLIE,CAL's slots, each once.
            Assert.Equal( new[] { "3121210.09", "3121214.1", "3121220.1" },
                          Query( client ).GetPatientAppointments( December, January, null, new[] { "3" } ).Select( a => a.IEN ) );
        }

        [Fact]
        public void GetPatientAppointments_OfAPatient_InTheClinicsOrInAny()
        {
            var query = Query();

            // Patient 4 alone is searched in every clinic; adding clinic 3 keeps only the
            // appointment there.
            Assert.Equal( new[] { "3121210.09", "3121218.14" }, query.GetPatientAppointments( December, January, "4" ).Select( a => a.IEN ) );
            Assert.Equal( new[] { "3121210.09" }, query.GetPatientAppointments( December, January, "4", new[] { "3" } ).Select( a => a.IEN ) );
        }

        [Fact]
        public void GetPatientMovements_KeepsAdmissionsTransfersDischargesAndSpecialtyTransfers()
        {
            var query = Query();
            // The caller's ward paging, used up here, is not the wards the movements are given.
            query.GetWardLocations();
            // This first run's answer is dropped; the second run must still give the full list.
            query.GetPatientMovements( December, February );

            var result = query.GetPatientMovements( December, February );

            // Movement 5 is a lodger's check-in.
            Assert.Equal( new[] { "1", "2", "3", "4", "6", "7", "8" }, result.Select( m => m.IEN ) );
            // Index 2 is movement 3, patient 1's transfer to ICU bed ICU-1, with its bed's wards
            // resolved as well.
            var transfer = result[2];
            Assert.Equal( "2", transfer.TransactionTypeId );
            Assert.Equal( "INTERWARD TRANSFER", transfer.TypeOfMovement.Name );
            Assert.Equal( "ICU", transfer.Ward.Name );
            Assert.Equal( "ICU-1", transfer.Bed.Name );
            Assert.Equal( new[] { "ICU", "3 NORTH" }, transfer.Bed.Wards.Select( w => w.Name ) );
            Assert.Equal( "GENERAL MEDICINE", transfer.TreatingSpecialty.Name );
        }

        [Fact]
        public void GetScheduledAdmissions_InThePeriod_OrOfAPatient()
        {
            var query = Query();

            var result = query.GetScheduledAdmissions( December, January );

            Assert.Equal( new[] { "1" }, result.Select( a => a.IEN ) );
            Assert.Equal( "4", result[0].PatientId );
            Assert.Equal( new DateTime( 2012, 12, 20, 8, 0, 0 ), result[0].ReservationDateTime );
            Assert.Equal( "3 NORTH", result[0].Ward.Name );
            Assert.Equal( "GENERAL MEDICINE", result[0].TreatingSpecialty.Name );
            Assert.Equal( "MAIN HOSPITAL", result[0].Division.Name );
            Assert.Equal( new[] { "2" }, query.GetScheduledAdmissions( null, null, "3" ).Select( a => a.IEN ) );
        }

        [Fact]
        public void GetPatientMovement_ByPatientDateAndType()
        {
            var query = Query();
            var dateTime = new DateTime( 2012, 12, 5, 10, 0, 0 );

            // The lookup needs patient, exact time and transaction type to match, so the same time
            // with the admission type gives null.
            var result = query.GetPatientMovement( "1", dateTime, MovementTransactionType.Transfer );

            Assert.Equal( "3", result.IEN );
            Assert.Equal( "ICU", result.Ward.Name );
            Assert.Equal( new[] { "ICU", "3 NORTH" }, result.Bed.Wards.Select( w => w.Name ) );
            Assert.Null( query.GetPatientMovement( "1", dateTime, MovementTransactionType.Admission ) );
        }

        [Fact]
        public void GetPatientMovementByIen_ResolvesWardAndBed()
        {
            var result = Query().GetPatientMovementByIen( "4" );

            // Movement 4 is read with its time and with its ward and bed names resolved.
            Assert.Equal( new DateTime( 2012, 12, 6, 9, 15, 0 ), result.DateTime );
            Assert.Equal( "3 NORTH", result.Ward.Name );
            Assert.Equal( "3N-101-B", result.Bed.Name );
        }

        [Fact]
        public void GetBedsSwitch_AtASiteWithBedHold()
        {
            // SiteNames is shared static state and the name stays added after this test; only the
            // BEDHOLD site built here uses it.
            VistasBedHoldSupported.SiteNames.Add( "BEDHOLD" );
            var query = new MdwsVistAQuery( new MdwsVistASession( new VistASite { Name = "BEDHOLD" }, Client( "BEDHOLD" ) ) );

            var result = query.GetBedsSwitch( new[] { "3", "8" } );

            // Each answer for IENs 3 and 8 is written as IEN:ward IEN:room-bed IEN.
            Assert.Equal( new[] { "3:3:4", "8:2:2" }, result.Select( b => b.IEN + ":" + b.WardLocationId + ":" + b.RoomBedId ) );
        }

        [Fact]
        public void GetCanceledOrders_KeepsOrdersThatAreNotActive()
        {
            // Orders 1 and 4 and the IEN 99 are left out, and the answer is plain IEN strings.
            Assert.Equal( new[] { "2", "3" }, Query().GetCanceledOrders( new[] { "1", "2", "3", "4", "99" } ) );
        }

        [Fact]
        public void GetPatientMovementsForAdmission_ListsTheAdmissionsMovements()
        {
            var result = Query().GetPatientMovementsForAdmission( "1" );

            // Admission 1 holds patient 1's movements 1 and 3, and the first comes with its bed
            // resolved.
            Assert.Equal( new[] { "1", "3" }, result.Select( m => m.IEN ) );
            Assert.Equal( "3N-101-A", result[0].Bed.Name );
        }

        [Fact]
        public void GetPatientMovementIens_OverTwoMonths()
        {
            var result = Query().GetPatientMovementIens( December, February );

            Assert.Equal( new[] { "1", "2", "3", "4", "6", "7", "8" }, result.Select( m => m.IEN ) );
            // Index 5 is movement 7, in January, with transaction type 3.
            Assert.Equal( new DateTime( 2013, 1, 4, 8, 0, 0 ), result[5].MovementDate );
            Assert.Equal( "3", result[5].TransactionTypeId );
        }

        [Fact]
        public void GetAdmittedPatients_WithAnAdmissionBeforeTheOneGiven()
        {
            var result = Query().GetAdmittedPatients( "8" );

            // Patients 1 and 2 come back paired with the earlier admission each has, written as
            // patient:admission IEN.
            Assert.Equal( new[] { "1:1", "2:2" }, result.Select( p => p.IEN + ":" + p.AdmissionIen ) );
        }

        [Fact]
        public void ListMasMovementTransactionTypeCommand_ThroughTheFactorysSession()
        {
            var client = Client();
            // The client is connected by hand before the factory wraps it in a session.
            client.Connect( "SAMPLE" );
            var session = BmsSessionFactory.CreateSession( client, false, new VistASite { Name = "SAMPLE" } );

            var result = new ListMasMovementTransactionTypeCommand().Execute( session );

            // The command lists all five types, the lodger check-in included, which the movement
            // queries leave out; SPECIALTY TRANSFER has IEN 6.
            Assert.Equal( new[] { "ADMISSION", "TRANSFER", "DISCHARGE", "CHECK-IN LODGER", "SPECIALTY TRANSFER" }, result.Select( t => t.Name ) );
            Assert.Equal( "6", result[4].IEN );
        }
    }
}
