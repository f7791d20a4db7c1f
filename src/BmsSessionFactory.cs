/*
 * Creates a Session over the given client and registers one map per entity type, so that later
 * calls can ask for any of these types by type alone. Maps are keyed by entity type. Because of
 * that, several maps over the same file, such as the three over file 405, coexist: each yields a
 * different type.
 */
using BMS.Utils;
using BMS.VistaIntegration.Data;
using Mdws2ORM;
using Mdws2ORM.Maps.EIS;
using Mdws2ORM.Maps.EVS;
using Mdws2ORM.Maps.WF;
using MdwsService;

namespace BMS.VistaIntegration.Mdws
{
    /// <summary>
    /// Builds the query session over a client, with a map for every entity type read.
    /// </summary>
    public static class BmsSessionFactory
    {
        private static readonly BmsLogger logger = new BmsLogger( "Vista Integration: BmsSessionFactory:" );

        /// <summary>
        /// site is used only in the log line. When isBedHoldSupported is false, no BedSwitch map is
        /// registered, and any session call that looks up the BedSwitch map throws
        /// InvalidOperationException.
        /// </summary>
        public static Session CreateSession( MdwsClient client, bool isBedHoldSupported, VistASite site )
        {
            logger.LogFormat( BmsLogger.Level.Debug, "Creating session for {0}, bed hold supported: {1}", site.Name, isBedHoldSupported );

            var session = new Session( client );
            session.AddMap( new PatientMap() );
            session.AddMap( new AdmittedPatientMap() );
            session.AddMap( new WardLocationMap() );
            session.AddMap( new HospitalLocationMap() );
            session.AddMap( new RoomBedMap() );
            session.AddMap( new NewPersonMap() );
            session.AddMap( new FacilityTreatingSpecialtyMap() );
            session.AddMap( new SpecialtyMap() );
            session.AddMap( new FacilityMovementTypeMap() );
            session.AddMap( new MasMovementTransactionTypeMap() );
            session.AddMap( new OrderStatusMap() );
            session.AddMap( new OrderableItemMap() );
            session.AddMap( new MedicalCenterDivisionMap() );
            session.AddMap( new PatientMovementMap() );
            session.AddMap( new PatientMovementIenMap() );
            session.AddMap( new PatientAppointmentMap() );
            session.AddMap( new ScheduledAdmissionMap() );
            session.AddMap( new OrderMap() );
            session.AddMap( new OrderActionMap() );

            // Bed switches are kept only at sites that support bed hold.
            if ( isBedHoldSupported )
                session.AddMap( new BedSwitchMap() );

            return session;
        }
    }
}
