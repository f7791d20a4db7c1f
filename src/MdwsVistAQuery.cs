/*
 * Reads VistA data for one site through an MdwsVistASession and hands it to IVistAQuery callers,
 * one list or record per call. Each getter sets its inputs on a command and runs that command
 * against querySession inside session.RunClientAction. On a reported service fault it checks the
 * session and tries once more. Paged getters go through GetResult. Its command fields keep the
 * position between calls, and it returns null once a listing has no more data. Before some getters
 * run, CacheType reads whole reference lists such as specialties and wards into querySession, each
 * at most once per instance. Several getters then attach ward and bed objects to the beds or
 * movements they return.
 */
using Mdws2ORM;
using BMS.Utils;
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using BMS.VistaIntegration.Data;
using BMS.VistaIntegration.Mdws.Commands;
using BMS.VistaIntegration.Mdws.Commands.Concrete.WF;
using BMS.VistaIntegration.Mdws.Commands.EIS;
using BMS.VistaIntegration.Mdws.Commands.EVS;
using BMS.VistaIntegration.Mdws.Commands.WF;
using BMS.VistaIntegration.VistA;
using Patient = BMS.VistaIntegration.Data.Patient;
using System.Linq;
using BMS.VistaIntegration.Data.WF;
using OrderStatus = BMS.VistaIntegration.Data.OrderStatus;
using MdwsVistAQueryCommands = BMS.VistaIntegration.Mdws.Commands.Concrete.WF;
using MdwsVistAQueryEIS = BMS.VistaIntegration.Mdws.Commands.Concrete.EIS;

namespace BMS.VistaIntegration.Mdws
{
    /// <summary>
    /// Calls on one instance depend on the calls made before them. The field commands keep their
    /// paging position and inputs, the bed command keeps its SecondTimeCall flag, and the cache
    /// flags stay set once a reference list has been read.
    /// </summary>
    public class MdwsVistAQuery : IVistAQuery
    {
        /// <summary>
        /// Starting value of BulkCount, which becomes the MaxCount of each batched command;
        /// GetPatientMovementsForAdmission takes a twentieth of it.
        /// </summary>
        private const int DEFAULT_BULK_COUNT = 1000;
        /// <summary>
        /// Shared by every instance; each start and end line it writes begins with the site name.
        /// </summary>
        private static readonly BmsLogger logger = new BmsLogger("MdwsVistAQuery:");

        /// <summary>
        /// Every Execute runs inside this session's RunClientAction. Its IsAlive check runs before
        /// each GetResult batch after the first, and after each fault.
        /// </summary>
        private readonly MdwsVistASession session;

        /// <summary>
        /// These commands live as long as the instance, so paging state such as From, Last and
        /// HasMore, and inputs set by earlier calls, carry over from one call to the next. Methods
        /// that must not move that state build a local command instead.
        /// </summary>
        private readonly ListHospitalLocationCommand hospitalLocationCommand = new ListHospitalLocationCommand();
        private readonly ListPatientCommand patientCommand = new ListPatientCommand();
        private readonly ListRoomBedCommand roomBedCommand = new ListRoomBedCommand();
        private readonly ListWardLocationCommand wardLocationCommand = new ListWardLocationCommand();
        private readonly ListNewPersonCommand newPersonCommand = new ListNewPersonCommand();
        private readonly ListFacilityTreatingSpecialtyCommand facilityTreatingSpecialtyCommand = new ListFacilityTreatingSpecialtyCommand();
        private readonly ListFacilityMovementTypeCommand facilityMovementTypeCommand = new ListFacilityMovementTypeCommand();
        private readonly ListOrderableItemCommand orderableItemCommand = new ListOrderableItemCommand();
        private readonly ListSpecialtyCommand specialtyCommand = new ListSpecialtyCommand();
        private readonly ListOrderStatusCommand orderStatusCommand = new ListOrderStatusCommand();
        private readonly MdwsVistAQueryCommands.ListOrdersCommand ordersFilterCommand = new MdwsVistAQueryCommands.ListOrdersCommand();
        private readonly ListPatientMovementCommand patientMovementCommand = new ListPatientMovementCommand();
        private readonly ListScheduledAdmissionCommand scheduledAdmissionCommand = new ListScheduledAdmissionCommand();
        private readonly ListMedicalCenterDivisionCommand medicalCenterDivisionCommand = new ListMedicalCenterDivisionCommand();
        private readonly ListPatientAppointmentFromClinicsCommand patAppFromClinics = new ListPatientAppointmentFromClinicsCommand();
        private readonly MdwsVistAQueryCommands.ListPatientAppointmentFromClinicsAndPatientCommand patAppFromClinicsAndPatient = new MdwsVistAQueryCommands.ListPatientAppointmentFromClinicsAndPatientCommand();
        private readonly MdwsVistAQueryCommands.ListPatientMovementsByAdmissionCommand patientMovementsByAdmissionCommand = new MdwsVistAQueryCommands.ListPatientMovementsByAdmissionCommand();
        private readonly MdwsVistAQueryCommands.ListAdmittedPatientsCommand admittedPatientsCommand = new MdwsVistAQueryCommands.ListAdmittedPatientsCommand();
        private readonly ListPatientMovementIensCommand patientMovementIensCommand = new ListPatientMovementIensCommand();
        private readonly MdwsVistAQueryEIS.ListAdmittedPatientsForUpdateCommand admittedPatientsForUpdateCommand = new MdwsVistAQueryEIS.ListAdmittedPatientsForUpdateCommand();

        /// <summary>
        /// Built once in the constructor. Every command executes against it, and SetCacheForType is
        /// called on it per entity type around some calls.
        /// </summary>
        private ISession querySession;

        /// <summary>
        /// Each flag guards one CacheType read, so a reference list is loaded at most once per
        /// instance; GetWardLocations sets the ward flag without any CacheType read.
        /// </summary>
        private bool isOrderStatusCached = false;
        private bool isNewPersonCached = false;
        private bool isTreatingSpecialtyCached = false;
        private bool isTypeOfMovementCached = false;
        private bool isWardLocationCached = false;
        private bool isMedicalCenterDivisionCached = false;
        private bool isSpecialtyCached = false;

        /// <summary>
        /// Read each time a command's MaxCount is set, so a change takes effect from the next
        /// batch, even in the middle of a listing.
        /// </summary>
        public int BulkCount { get; set; }

        public MdwsVistAQuery( MdwsVistASession session )
        {
            this.session = session;
            BulkCount = DEFAULT_BULK_COUNT;

            // Bed-hold support is decided from the site name alone and handed to the factory
            // together with the client and site.
            bool isBedHoldSupported = VistasBedHoldSupported.IsBedHoldSupported( session.VistASite.Name );
            querySession = BmsSessionFactory.CreateSession( session.Client, isBedHoldSupported, session.VistASite );
            // Has to follow the creation of querySession, since it changes settings on that
            // session.
            InitCache();
        }

        /// <summary>
        /// Fetches the next batch of a paged list command. It returns null once the command reports
        /// no more data, and callers loop until they get that null. A failure that the retry below
        /// does not mend is thrown to the caller, and the position stays at the failed batch.
        /// </summary>
        private IList<T> GetResult<T>( BaseListCommand<T> command, bool isCached = false )
            where T : class, new()
        {
            // The end of a listing is seen through HasMore: once a batch has left it false, this
            // call returns null without a service call.
            if ( !command.HasMore )
                return null;

            // A non-empty Last means an earlier batch was read, so the session is checked before
            // every batch but the first.
            if ( !string.IsNullOrEmpty( command.Last ) )
            {
                session.RunClientAction( () => session.IsAlive() );
            }

            // Set again for each batch, so it follows the current BulkCount.
            command.MaxCount = BulkCount;

            // With isCached false, caching for T is switched off while the batch runs and back on
            // after it.
            if ( !isCached )
                querySession.SetCacheForType<T>( false );

            IList<T> result = null;
            Exception error = null;
            try
            {
                // result is set inside the lambda, so it stays null when Execute throws and is
                // filled only by the try that succeeds.
                session.RunClientAction( () => result = command.Execute( querySession ) );
            }
            catch ( Exception e )
            {
                // A fault reported by the service triggers a session check and exactly one retry.
                // If the retry also faults, the session is checked again. Any other exception is
                // traced. Either failure is kept and thrown once the cache is switched back on.
                if ( e.Message.Contains( "Mdws return a fault. Fault msj" ) )
                {
                    session.RunClientAction( () => session.IsAlive() );
                    try
                    {
                        session.RunClientAction( () => result = command.Execute( querySession ) );
                    }
                    catch ( Exception ex )
                    {
                        error = ex;
                        if ( ex.Message.Contains( "Mdws return a fault. Fault msj" ) )
                        {
                            session.RunClientAction( () => session.IsAlive() );
                        }
                        else
                        {
                            Tracer.TraceMessage( "MdwsVistaQuery GetResult - exception (second try)" );
                            Tracer.TraceException( ex );
                        }
                    }
                }
                else
                {
                    error = e;
                    Tracer.TraceMessage( "MdwsVistaQuery GetResult - exception" );
                    Tracer.TraceException( e );
                }
            }

            // The next call starts after the last record of this batch. A failed batch leaves
            // Last as it was, so the next call asks for that batch again.
            command.From = command.Last;
            // Runs before the rethrow below, so a failed batch does not leave caching for T
            // switched off.
            if ( !isCached )
                querySession.SetCacheForType<T>( true );

            // Rethrowing through ExceptionDispatchInfo keeps the stack trace of the stored
            // exception instead of starting a new one here.
            if ( error != null )
                ExceptionDispatchInfo.Throw( error );

            return result;
        }

        /// <summary>
        /// Sets the date window on the command, then pages as the other overload does. The window
        /// is set on every call while From keeps its place, so a different window passed
        /// mid-listing applies from the current position onward.
        /// </summary>
        private IList<T> GetResult<T>( BaseListPeriodCommand<T> command,
                                       DateTime? startDate,
                                       DateTime? endDate,
                                       bool isCached = false )
            where T : class, new()
        {
            command.StartDate = startDate;
            command.EndDate = endDate;

            return GetResult( command, isCached );
        }

        /// <summary>
        /// Turns caching off at construction for five transactional types. None of the five is
        /// passed to SetCacheForType anywhere else in this class, so they stay off for the life of
        /// the instance.
        /// </summary>
        private void InitCache()
        {
            querySession.SetCacheForType<PatientAppointment>( false );
            querySession.SetCacheForType<PatientMovement>( false );
            querySession.SetCacheForType<Order>( false );
            querySession.SetCacheForType<OrderAction>( false );
            querySession.SetCacheForType<ScheduledAdmission>( false );
        }

        /// <summary>
        /// Reads every batch of a reference list with a new command of type T and throws the
        /// returned lists away, so what remains is whatever Execute leaves in querySession. No
        /// exception from Execute is rethrown: a failed read is traced or only followed by a
        /// session check, and the caller goes on without the full list.
        /// </summary>
        private void CacheType<T, V>( ref bool isCached )
            where T : BaseListCommand<V>, new()
            where V : class
        {
            if ( isCached )
                return;

            // Set before the read, so even a read that fails marks the list as loaded and is not
            // repeated by later calls.
            isCached = true;

            // A new command starts from the first record and leaves the paging of the matching
            // field command, such as specialtyCommand, untouched.
            var command = new T();
            try
            {
                session.RunClientAction( () =>
                {
                    command.MaxCount = BulkCount;
                    // Each pass asks for one batch and moves From to that batch's Last, until the
                    // command reports HasMore false.
                    while ( command.HasMore )
                    {
                        command.Execute( querySession );
                        command.From = command.Last;
                    }
                } );
            }
            catch ( Exception e )
            {
                // On a fault the session is checked and the loop runs once more with the same
                // command. From was advanced after each batch that succeeded, so the retry resumes
                // at the batch that failed, not at the start.
                if ( e.Message.Contains( "Mdws return a fault. Fault msj" ) )
                {
                    session.RunClientAction( () => session.IsAlive() );
                    try
                    {
                        session.RunClientAction( () =>
                        {
                            command.MaxCount = BulkCount;
                            while ( command.HasMore )
                            {
                                command.Execute( querySession );
                                command.From = command.Last;
                            }
                        } );
                    }
                    catch ( Exception ex )
                    {
                        // A second fault ends the read with only a session check and no trace.
                        if ( ex.Message.Contains( "Mdws return a fault. Fault msj" ) )
                        {
                            session.RunClientAction( () => session.IsAlive() );
                        }
                        else
                        {
                            Tracer.TraceMessage( "MdwsVistaQuery CacheType - exception (second try)" );
                            Tracer.TraceException( ex );
                        }
                    }
                }
                else
                {
                    Tracer.TraceMessage( "MdwsVistaQuery CacheType - exception" );
                    Tracer.TraceException( e );
                }
            }
        }

        private void CacheOrderStatus()
        {
            CacheType<ListOrderStatusCommand, OrderStatus>( ref isOrderStatusCached );
        }

        private void CacheNewPersons()
        {
            CacheType<ListNewPersonCommand, NewPerson>( ref isNewPersonCached );
        }

        private void CacheTreatingSpecialty()
        {
            CacheType<ListFacilityTreatingSpecialtyCommand, FacilityTreatingSpecialty>( ref isTreatingSpecialtyCached );
        }

        private void CacheTypeOfMovement()
        {
            CacheType<ListFacilityMovementTypeCommand, FacilityMovementType>( ref isTypeOfMovementCached );
        }

        private void CacheSpecialty()
        {
            CacheType<ListSpecialtyCommand, Specialty>( ref isSpecialtyCached );
        }

        /// <summary>
        /// Specialties are read before wards here, the same order used in GetWardLocations and
        /// GetAllWardLocations.
        /// </summary>
        private void CacheWardLocation()
        {
            CacheSpecialty();
            CacheType<ListWardLocationCommand, WardLocation>( ref isWardLocationCached );
        }

        private void CacheMedicalCenterDivision()
        {
            CacheType<ListMedicalCenterDivisionCommand, MedicalCenterDivision>( ref isMedicalCenterDivisionCached );
        }

        public IList<HospitalLocation> GetHospitalLocations()
        {
            // Wards, and specialties before them, are loaded once before the first batch. The
            // batches then page through hospitalLocationCommand with HospitalLocation caching off
            // during each one.
            CacheWardLocation();
            return GetResult( hospitalLocationCommand );
        }

        public IList<WardLocation> GetWardLocations()
        {
            // Specialties come first, as in CacheWardLocation.
            CacheSpecialty();
            // Marks wards as loaded, so a later CacheWardLocation from another getter skips its
            // own full read.
            isWardLocationCached = true;
            // isCached true leaves WardLocation caching untouched while these batches are read.
            return GetResult( wardLocationCommand, true );
        }

        /// <summary>
        /// Every ward, read through a fresh command, so the paging of GetWardLocations is left
        /// where its caller has it.
        /// </summary>
        private List<WardLocation> GetAllWardLocations()
        {
            CacheSpecialty();
            var command = new ListWardLocationCommand();
            var wards = new List<WardLocation>();
            // GetResult rethrows a batch failure that the retry does not mend, and nothing here
            // catches it. The failure therefore reaches GetRoomBeds or GetPatientMovements and
            // ends that call with the exception.
            for ( var batch = GetResult( command, true ); batch != null; batch = GetResult( command, true ) )
                wards.AddRange( batch );
            return wards;
        }

        /// <summary>
        /// Fetches one ward by IEN with the same single retry as the getters. Every failure is
        /// absorbed, so a ward that cannot be read comes back as null.
        /// </summary>
        private WardLocation GetWardLocationByIen( string ien )
        {
            // A new command per lookup, so lookups share no inputs.
            var getWardLocationCommand = new Commands.Concrete.EIS.GetWardLocationCommand();
            WardLocation result = null;
            getWardLocationCommand.Ien = ien;
            try
            {
                session.RunClientAction( () => result = getWardLocationCommand.Execute( querySession ) );
            }
            catch ( Exception e )
            {
                if ( e.Message.Contains( "Mdws return a fault. Fault msj" ) )
                {
                    session.RunClientAction( () => session.IsAlive() );
                    try
                    {
                        session.RunClientAction( () => result = getWardLocationCommand.Execute( querySession ) );
                    }
                    catch ( Exception ex )
                    {
                        if ( ex.Message.Contains( "Mdws return a fault. Fault msj" ) )
                        {
                            session.RunClientAction( () => session.IsAlive() );
                        }
                        else
                        {
                            Tracer.TraceMessage( "MdwsVistaQuery GetWardLocationByIen - exception (second try)" );
                            Tracer.TraceException( ex );
                        }
                    }
                }
                else
                {
                    Tracer.TraceMessage( "MdwsVistaQuery GetWardLocationByIen - exception" );
                    Tracer.TraceException( e );
                }
            }

            return result;
        }

        /// <summary>
        /// Lists all beds in one Execute on the first call and returns null after that, so a caller
        /// looping until null gets one list and stops. Failures of the Execute are traced and
        /// absorbed, leaving null.
        /// </summary>
        public IList<RoomBed> GetRoomBeds()
        {
            if ( roomBedCommand.SecondTimeCall )
                return null;

            roomBedCommand.MaxCount = BulkCount;

            List<RoomBed> result = null;
            try
            {
                session.RunClientAction( () => result = roomBedCommand.Execute( querySession ) );
            }
            catch ( Exception e )
            {
                if ( e.Message.Contains( "Mdws return a fault. Fault msj" ) )
                {
                    session.RunClientAction( () => session.IsAlive() );
                    try
                    {
                        session.RunClientAction( () => result = roomBedCommand.Execute( querySession ) );
                    }
                    catch ( Exception ex )
                    {
                        if ( ex.Message.Contains( "Mdws return a fault. Fault msj" ) )
                        {
                            session.RunClientAction( () => session.IsAlive() );
                        }
                        else
                        {
                            Tracer.TraceMessage( "MdwsVistaQuery GetRoomBeds - exception (second try)" );
                            Tracer.TraceException( ex );
                        }
                    }
                }
                else
                {
                    Tracer.TraceMessage( "MdwsVistaQuery GetRoomBeds - exception" );
                    Tracer.TraceException( e );
                }
            }

            // Wards are read in full once for the whole bed list, and each bed's assignable ward
            // IENs are then matched against that list in memory.
            if ( result != null && result.Count > 0 )
            {
                var wards = GetAllWardLocations();

                foreach ( var rb in result )
                {
                    // Beds with no assignable wards are left as the command returned them; the
                    // others get a new Wards list.
                    if ( rb.WardsWhichCanAssign != null && rb.WardsWhichCanAssign.Count > 0 )
                    {
                        rb.Wards = new List<WardLocation>();

                        rb.WardsWhichCanAssign.ForEach( a =>
                        {
                            // A linear scan runs per IEN, and an IEN with no loaded ward is
                            // skipped, so Wards can be shorter than WardsWhichCanAssign. For
                            // example, IENs 5, 7 and 9, with no ward 7 loaded, give two wards.
                            var wardLocation = wards.Where( b => b.IEN.Equals( a ) ).FirstOrDefault();
                            if ( wardLocation != null )
                                rb.Wards.Add( wardLocation );
                        } );
                    }
                }
            }

            // Set whatever the Execute's outcome, so a failed first call is not repeated. It is
            // skipped only when GetAllWardLocations throws, and then the next call lists the beds
            // again.
            roomBedCommand.SecondTimeCall = true;

            return result;
        }

        /// <summary>
        /// Uses a fresh command, so GetRoomBeds keeps listing from the first bed. Callers pass the
        /// bed IEN minus one. For example, RoomBedId "42" is looked up as "41". Only the first
        /// record returned is used, and null is returned when there is none.
        /// </summary>
        private RoomBed GetRoomBedByIen( string ien )
        {
            // The local name hides the roomBedCommand field. Every use below means this local
            // command and leaves the field's SecondTimeCall flag alone.
            var roomBedCommand = new ListRoomBedCommand();
            roomBedCommand.MaxCount = 1;
            roomBedCommand.Ien = ien;

            List<RoomBed> result = null;
            try
            {
                session.RunClientAction( () => result = roomBedCommand.Execute( querySession ) );
            }
            catch ( Exception e )
            {
                if ( e.Message.Contains( "Mdws return a fault. Fault msj" ) )
                {
                    session.RunClientAction( () => session.IsAlive() );
                    try
                    {
                        session.RunClientAction( () => result = roomBedCommand.Execute( querySession ) );
                    }
                    catch ( Exception ex )
                    {
                        if ( ex.Message.Contains( "Mdws return a fault. Fault msj" ) )
                        {
                            session.RunClientAction( () => session.IsAlive() );
                        }
                        else
                        {
                            // Traces here carry the GetRoomBeds label, so a failed single lookup
                            // is logged under the bed listing's name.
                            Tracer.TraceMessage( "MdwsVistaQuery GetRoomBeds - exception (second try)" );
                            Tracer.TraceException( ex );
                        }
                    }
                }
                else
                {
                    Tracer.TraceMessage( "MdwsVistaQuery GetRoomBeds - exception" );
                    Tracer.TraceException( e );
                }
            }

            return result != null && result.Count > 0 ? result[0] : null;
        }

        public IList<NewPerson> GetNewPersons( DateTime? startDate = null, DateTime? endDate = null )
        {
            // Pages through person records within the window through the period overload of
            // GetResult. Null marks the end, and a batch failure that the retry does not mend is
            // thrown.
            return GetResult( newPersonCommand, startDate, endDate );
        }

        /// <summary>
        /// Reads patients in the window in one Execute on the field command, optionally narrowed by
        /// vistaPatientIen, after treating specialties are loaded. Failures are traced and
        /// absorbed, so the caller gets null both after a failure and when Execute returns null.
        /// </summary>
        public IList<Patient> GetPatients( DateTime? startDate = null,
                                           DateTime? endDate = null,
                                           string vistaPatientIen = null )
        {
            logger.LogFormat( BmsLogger.Level.INFO, "{0} - MdwsVistaQuery: Start GetPatients", session.VistASite.Name );

            CacheTreatingSpecialty();

            patientCommand.StartTime = startDate;
            patientCommand.EndTime = endDate;
            patientCommand.MaxCount = BulkCount;
            // The command is given the client and site directly, besides the querySession it
            // executes against.
            patientCommand.Client = session.Client;
            patientCommand.VistaSite = session.VistASite;
            patientCommand.VistaPatientIen = vistaPatientIen;
            // Patient caching is off only around this Execute. The switch back below is also
            // reached after a failed Execute, since the catch blocks absorb the failure.
            querySession.SetCacheForType<Patient>( false );

            IList<Patient> result = null;
            try
            {
                session.RunClientAction( () => result = patientCommand.Execute( querySession ) );
            }
            catch ( Exception e )
            {
                if ( e.Message.Contains( "Mdws return a fault. Fault msj" ) )
                {
                    session.RunClientAction( () => session.IsAlive() );
                    try
                    {
                        session.RunClientAction( () => result = patientCommand.Execute( querySession ) );
                    }
                    catch ( Exception ex )
                    {
                        // After a second fault only the session is checked; nothing is traced, and
                        // result stays null.
                        if ( ex.Message.Contains( "Mdws return a fault. Fault msj" ) )
                        {
                            session.RunClientAction( () => session.IsAlive() );
                        }
                        else
                        {
                            Tracer.TraceMessage( "MdwsVistaQuery GetPatients - exception (second try)" );
                            Tracer.TraceException( ex );
                        }
                    }
                }
                else
                {
                    Tracer.TraceMessage( "MdwsVistaQuery GetPatients - exception" );
                    Tracer.TraceException( e );
                }
            }

            querySession.SetCacheForType<Patient>( true );
            logger.LogFormat( BmsLogger.Level.INFO, "{0} - MdwsVistaQuery: End GetPatients", session.VistASite.Name );
            return result;
        }

        /// <summary>
        /// Fetches one patient by IEN with a new command; a failure leaves result null, so null is
        /// returned.
        /// </summary>
        public Patient GetPatientByIen( string ien )
        {
            var getPatientCommand = new Commands.EIS.GetPatientCommand();
            Patient result = null;

            getPatientCommand.Ien = ien;
            try
            {
                session.RunClientAction( () => result = getPatientCommand.Execute( querySession ) );
            }
            catch ( Exception e )
            {
                if ( e.Message.Contains( "Mdws return a fault. Fault msj" ) )
                {
                    session.RunClientAction( () => session.IsAlive() );
                    try
                    {
                        session.RunClientAction( () => result = getPatientCommand.Execute( querySession ) );
                    }
                    catch ( Exception ex )
                    {
                        if ( ex.Message.Contains( "Mdws return a fault. Fault msj" ) )
                        {
                            session.RunClientAction( () => session.IsAlive() );
                        }
                        else
                        {
                            Tracer.TraceMessage( "MdwsVistaQuery GetPatientByIen - exception (second try)" );
                            Tracer.TraceException( ex );
                        }
                    }
                }
                else
                {
                    Tracer.TraceMessage( "MdwsVistaQuery GetPatientByIen - exception" );
                    Tracer.TraceException( e );
                }
            }

            return result;
        }

        /// <summary>
        /// Looks up patients for a set of SSNs in one Execute with a new command, so patientCommand
        /// is not touched. Its traces share the GetPatients label with the window overload.
        /// </summary>
        public IList<Patient> GetPatients( IEnumerable<string> ssns )
        {
            var command = new Commands.EIS.ListPatientBySsnCommand();

            command.SSNs = ssns;

            IList<Patient> result = null;
            try
            {
                session.RunClientAction( () => result = command.Execute( querySession ) );
            }
            catch ( Exception e )
            {
                if ( e.Message.Contains( "Mdws return a fault. Fault msj" ) )
                {
                    session.RunClientAction( () => session.IsAlive() );
                    try
                    {
                        session.RunClientAction( () => result = command.Execute( querySession ) );
                    }
                    catch ( Exception ex )
                    {
                        if ( ex.Message.Contains( "Mdws return a fault. Fault msj" ) )
                        {
                            session.RunClientAction( () => session.IsAlive() );
                        }
                        else
                        {
                            Tracer.TraceMessage( "MdwsVistaQuery GetPatients - exception (second try)" );
                            Tracer.TraceException( ex );
                        }
                    }
                }
                else
                {
                    Tracer.TraceMessage( "MdwsVistaQuery GetPatients - exception" );
                    Tracer.TraceException( e );
                }
            }

            return result;
        }

        /// <summary>
        /// Patient caching is turned off for the call and back on afterwards, as in GetPatients.
        /// </summary>
        public IList<Patient> GetAdmittedPatientsForUpdate()
        {
            // Treating specialties are loaded first, as in GetPatients.
            CacheTreatingSpecialty();

            admittedPatientsForUpdateCommand.MaxCount = BulkCount;
            querySession.SetCacheForType<Patient>( false );

            IList<Patient> result = null;
            try
            {
                session.RunClientAction( () => result = admittedPatientsForUpdateCommand.Execute( querySession ) );
            }
            catch ( Exception e )
            {
                if ( e.Message.Contains( "Mdws return a fault. Fault msj" ) )
                {
                    session.RunClientAction( () => session.IsAlive() );
                    try
                    {
                        session.RunClientAction( () => result = admittedPatientsForUpdateCommand.Execute( querySession ) );
                    }
                    catch ( Exception ex )
                    {
                        if ( ex.Message.Contains( "Mdws return a fault. Fault msj" ) )
                        {
                            session.RunClientAction( () => session.IsAlive() );
                        }
                        else
                        {
                            Tracer.TraceMessage( "MdwsVistaQuery GetAdmittedPatientsForUpdate - exception (second try)" );
                            Tracer.TraceException( ex );
                        }
                    }
                }
                else
                {
                    Tracer.TraceMessage( "MdwsVistaQuery GetAdmittedPatientsForUpdate - exception" );
                    Tracer.TraceException( e );
                }
            }

            querySession.SetCacheForType<Patient>( true );
            return result;
        }

        public IList<FacilityTreatingSpecialty> GetFacilityTreatingSpecialties()
        {
            // Blank or whitespace names are dropped from each batch, while a null batch passes
            // through as null so the end of the listing still shows. A batch whose names are all
            // blank becomes an empty list, not null, so a caller looping until null keeps going.
            var result = GetResult( facilityTreatingSpecialtyCommand );
            return result?.Where( a => a.Name != null && !string.IsNullOrEmpty( a.Name.Trim() ) ).ToList();
        }

        public IList<FacilityMovementType> GetFacilityMovementTypes()
        {
            // Same paging and blank-name filter as GetFacilityTreatingSpecialties.
            var result = GetResult( facilityMovementTypeCommand );
            return result?.Where( a => a.Name != null && !string.IsNullOrEmpty( a.Name.Trim() ) ).ToList();
        }

        public IList<OrderableItem> GetOrderableItems()
        {
            // Same paging and blank-name filter as GetFacilityTreatingSpecialties.
            var result = GetResult( orderableItemCommand );
            return result?.Where( a => a.Name != null && !string.IsNullOrEmpty( a.Name.Trim() ) ).ToList();
        }

        public IList<Specialty> GetSpecialties()
        {
            var result = GetResult( specialtyCommand );
            // Besides blank names, names starting with z in either case are dropped. The test runs
            // on the untrimmed name, so "zOld" and "ZOld" are dropped, " zOld" with a leading
            // space is kept, and "   " is dropped as blank.
            return result?.Where( a => a.Name != null &&
                                       !string.IsNullOrEmpty( a.Name.Trim() ) &&
                                       !a.Name.StartsWith( "z", StringComparison.InvariantCultureIgnoreCase ) )
                .ToList();
        }

        public IList<OrderStatus> GetOrderStatuses()
        {
            // Statuses pass through without any filtering.
            return GetResult( orderStatusCommand );
        }

        public IList<MedicalCenterDivision> GetMedicalCenterDivisions()
        {
            var result = GetResult( medicalCenterDivisionCommand );
            // Same paging and blank-name filter as GetFacilityTreatingSpecialties.
            return result?.Where( a => a.Name != null && !string.IsNullOrEmpty( a.Name.Trim() ) ).ToList();
        }

        public IList<OrderAction> GetOrderActions( DateTime? startDate = null,
                                                   DateTime? endDate = null,
                                                   string patientIen = null,
                                                   IEnumerable<string> orderableItemsIen = null )
        {
            logger.LogFormat( BmsLogger.Level.INFO, "{0} - MdwsVistaQuery: Start GetOrderActions", session.VistASite.Name );
            // Wards and order statuses are loaded before the empty check, so even a call without
            // orderable items triggers those reads if they have not run yet.
            CacheWardLocation();
            CacheOrderStatus();

            // With no orderable items, no service call is made and a new empty list is returned,
            // not null.
            if ( orderableItemsIen == null || !orderableItemsIen.Any() )
                return new List<OrderAction>();

            ordersFilterCommand.PatientIen = patientIen;
            ordersFilterCommand.OrderableItemsIen = orderableItemsIen;
            ordersFilterCommand.StartTime = startDate;
            ordersFilterCommand.EndTime = endDate;
            // Client and site go to the command directly, as in GetPatients.
            ordersFilterCommand.Client = session.Client;
            ordersFilterCommand.MaxCount = BulkCount;
            ordersFilterCommand.VistaSite = session.VistASite;

            // OrderAction caching was switched off in InitCache and is never switched back on, so
            // nothing is toggled around this call.
            IList<OrderAction> result = null;
            try
            {
                session.RunClientAction( () => result = ordersFilterCommand.Execute( querySession ) );
            }
            catch ( Exception e )
            {
                if ( e.Message.Contains( "Mdws return a fault. Fault msj" ) )
                {
                    session.RunClientAction( () => session.IsAlive() );
                    try
                    {
                        session.RunClientAction( () => result = ordersFilterCommand.Execute( querySession ) );
                    }
                    catch ( Exception ex )
                    {
                        if ( ex.Message.Contains( "Mdws return a fault. Fault msj" ) )
                        {
                            session.RunClientAction( () => session.IsAlive() );
                        }
                        else
                        {
                            Tracer.TraceMessage( "MdwsVistaQuery GetOrderActions - exception (second try)" );
                            Tracer.TraceException( ex );
                        }
                    }
                }
                else
                {
                    Tracer.TraceMessage( "MdwsVistaQuery GetOrderActions - exception" );
                    Tracer.TraceException( e );
                }
            }

            logger.LogFormat( BmsLogger.Level.INFO, "{0} - MdwsVistaQuery: End GetOrderActions", session.VistASite.Name );
            return result;
        }

        public IList<PatientAppointment> GetPatientAppointments( DateTime? startDate = null,
                                                                 DateTime? endDate = null,
                                                                 string patientIen = null,
                                                                 IEnumerable<string> clinicIens = null )
        {
            logger.LogFormat( BmsLogger.Level.INFO, "{0} - Start GetPatientAppointments", session.VistASite.Name );

            IList<PatientAppointment> result = null;
            // A null or empty patientIen selects the clinics-only command, which gets MaxCount.
            // Any other value selects the clinics-and-patient command, which uses its own
            // StartTime and EndTime fields and gets no MaxCount.
            if ( string.IsNullOrEmpty( patientIen ) )
            {
                patAppFromClinics.ClinicIens = clinicIens;
                patAppFromClinics.StartDate = startDate;
                patAppFromClinics.EndDate = endDate;
                patAppFromClinics.MaxCount = BulkCount;

                try
                {
                    session.RunClientAction( () => result = patAppFromClinics.Execute( querySession ) );
                }
                catch ( Exception e )
                {
                    if ( e.Message.Contains( "Mdws return a fault. Fault msj" ) )
                    {
                        session.RunClientAction( () => session.IsAlive() );
                        try
                        {
                            session.RunClientAction( () => result = patAppFromClinics.Execute( querySession ) );
                        }
                        catch ( Exception ex )
                        {
                            if ( ex.Message.Contains( "Mdws return a fault. Fault msj" ) )
                            {
                                session.RunClientAction( () => session.IsAlive() );
                            }
                            else
                            {
                                Tracer.TraceMessage( "MdwsVistaQuery GetPatientAppointments - exception (second try)" );
                                Tracer.TraceException( ex );
                            }
                        }
                    }
                    else
                    {
                        Tracer.TraceMessage( "MdwsVistaQuery GetPatientAppointments - exception" );
                        Tracer.TraceException( e );
                    }
                }
            }
            else
            {
                patAppFromClinicsAndPatient.ClinicIens = clinicIens;
                patAppFromClinicsAndPatient.PatientIen = patientIen;
                patAppFromClinicsAndPatient.StartTime = startDate;
                patAppFromClinicsAndPatient.EndTime = endDate;

                try
                {
                    // ToList copies the command's result into a List to fit the IList result.
                    session.RunClientAction( () => result = patAppFromClinicsAndPatient.Execute( querySession ).ToList() );
                }
                catch ( Exception e )
                {
                    if ( e.Message.Contains( "Mdws return a fault. Fault msj" ) )
                    {
                        session.RunClientAction( () => session.IsAlive() );
                        try
                        {
                            session.RunClientAction( () => result = patAppFromClinicsAndPatient.Execute( querySession ).ToList() );
                        }
                        catch ( Exception ex )
                        {
                            if ( ex.Message.Contains( "Mdws return a fault. Fault msj" ) )
                            {
                                session.RunClientAction( () => session.IsAlive() );
                            }
                            else
                            {
                                // Traces from this branch carry the "2" label, which tells them
                                // apart from those of the clinics-only branch.
                                Tracer.TraceMessage( "MdwsVistaQuery GetPatientAppointments 2 - exception (second try)" );
                                Tracer.TraceException( ex );
                            }
                        }
                    }
                    else
                    {
                        Tracer.TraceMessage( "MdwsVistaQuery GetPatientAppointments 2 - exception" );
                        Tracer.TraceException( e );
                    }
                }
            }
            logger.LogFormat( BmsLogger.Level.INFO, "{0} - End GetPatientAppointments", session.VistASite.Name );
            return result;
        }

        public IList<PatientMovement> GetPatientMovements( DateTime? startDate = null,
                                                           DateTime? endDate = null )
        {
            logger.LogFormat( BmsLogger.Level.INFO, "{0} - Start GetPatientMovements", session.VistASite.Name );

            // Treating specialties and movement types are loaded before the movements are read.
            CacheTreatingSpecialty();
            CacheTypeOfMovement();

            patientMovementCommand.StartTime = startDate;
            patientMovementCommand.EndTime = endDate;
            patientMovementCommand.MaxCount = BulkCount;

            IList<PatientMovement> result = null;
            try
            {
                session.RunClientAction( () => result = patientMovementCommand.Execute( querySession ) );
            }
            catch ( Exception e )
            {
                if ( e.Message.Contains( "Mdws return a fault. Fault msj" ) )
                {
                    session.RunClientAction( () => session.IsAlive() );
                    try
                    {
                        session.RunClientAction( () => result = patientMovementCommand.Execute( querySession ) );
                    }
                    catch ( Exception ex )
                    {
                        if ( ex.Message.Contains( "Mdws return a fault. Fault msj" ) )
                        {
                            session.RunClientAction( () => session.IsAlive() );
                        }
                        else
                        {
                            Tracer.TraceMessage( "MdwsVistaQuery GetPatientMovements - exception (second try)" );
                            Tracer.TraceException( ex );
                        }
                    }
                }
                else
                {
                    Tracer.TraceMessage( "MdwsVistaQuery GetPatientMovements - exception" );
                    Tracer.TraceException( e );
                }
            }

            if ( result != null && result.Count > 0 )
            {
                // All wards are read once and matched in memory; a movement whose WardLocationId
                // matches no loaded ward gets a null Ward.
                var wards = GetAllWardLocations();

                foreach ( var pm in result )
                {
                    if ( !string.IsNullOrEmpty( pm.WardLocationId ) )
                        pm.Ward = wards.Where( a => a.IEN.Equals( pm.WardLocationId ) ).FirstOrDefault();

                    if ( !string.IsNullOrEmpty( pm.RoomBedId ) )
                    {
                        // Makes one bed lookup, with its own Execute, for each movement that has a
                        // bed. long.Parse throws on a RoomBedId that is not a whole number, and
                        // because this runs outside the try, the exception leaves the method.
                        pm.Bed = GetRoomBedByIen( ( long.Parse( pm.RoomBedId ) - 1 ).ToString() );

                        if ( pm.Bed != null && pm.Bed.WardsWhichCanAssign != null && pm.Bed.WardsWhichCanAssign.Count > 0 )
                        {
                            pm.Bed.Wards = new List<WardLocation>();
                            // Assignable ward IENs with no loaded ward are skipped, as in
                            // GetRoomBeds.
                            pm.Bed.WardsWhichCanAssign.ForEach( a =>
                            {
                                var wardLocation = wards.Where( b => b.IEN.Equals( a ) ).FirstOrDefault();
                                if ( wardLocation != null )
                                    pm.Bed.Wards.Add( wardLocation );
                            } );
                        }
                    }
                }
            }

            logger.LogFormat( BmsLogger.Level.INFO, "{0} - End GetPatientMovements", session.VistASite.Name );
            return result;
        }

        public IList<ScheduledAdmission> GetScheduledAdmissions( DateTime? startDate = null,
                                                                 DateTime? endDate = null,
                                                                 string patientIen = null )
        {
            logger.LogFormat( BmsLogger.Level.INFO, "{0} - Start GetScheduledAdmissions", session.VistASite.Name );

            // Divisions, treating specialties and wards, with specialties before the wards, are
            // loaded before the admissions are read.
            CacheMedicalCenterDivision();
            CacheTreatingSpecialty();
            CacheWardLocation();

            // The field command is reused, so every input is set again on each call, including a
            // null patientIen that replaces an earlier value.
            scheduledAdmissionCommand.PatientIen = patientIen;
            scheduledAdmissionCommand.StartTime = startDate;
            scheduledAdmissionCommand.EndTime = endDate;
            scheduledAdmissionCommand.MaxCount = BulkCount;

            // ScheduledAdmission caching stays off from InitCache, so nothing is toggled around
            // this call.
            IList<ScheduledAdmission> result = null;
            try
            {
                session.RunClientAction( () => result = scheduledAdmissionCommand.Execute( querySession ) );
            }
            catch ( Exception e )
            {
                if ( e.Message.Contains( "Mdws return a fault. Fault msj" ) )
                {
                    session.RunClientAction( () => session.IsAlive() );
                    try
                    {
                        session.RunClientAction( () => result = scheduledAdmissionCommand.Execute( querySession ) );
                    }
                    catch ( Exception ex )
                    {
                        if ( ex.Message.Contains( "Mdws return a fault. Fault msj" ) )
                        {
                            session.RunClientAction( () => session.IsAlive() );
                        }
                        else
                        {
                            Tracer.TraceMessage( "MdwsVistaQuery GetScheduledAdmissions - exception (second try)" );
                            Tracer.TraceException( ex );
                        }
                    }
                }
                else
                {
                    Tracer.TraceMessage( "MdwsVistaQuery GetScheduledAdmissions - exception" );
                    Tracer.TraceException( e );
                }
            }

            logger.LogFormat( BmsLogger.Level.INFO, "{0} - End GetScheduledAdmissions", session.VistASite.Name );
            return result;
        }

        public PatientMovement GetPatientMovement( string patientIen,
                                                   DateTime dateTime,
                                                   MovementTransactionType movementType )
        {
            // Finds one movement by patient, time and movement type, then fills in its ward and
            // bed by single-record lookups rather than by reading the full ward list. A movement
            // whose bed has three assignable wards costs six Execute calls: the movement, its
            // ward, the bed and three ward lookups.
            var getPatientMovementCommand = new Commands.Concrete.WF.GetPatientMovementCommand();
            PatientMovement result = null;

            getPatientMovementCommand.PatientIen = patientIen;
            getPatientMovementCommand.DateTime = dateTime;
            getPatientMovementCommand.MovementType = movementType;
            try
            {
                session.RunClientAction( () => result = getPatientMovementCommand.Execute( querySession ) );
            }
            catch ( Exception e )
            {
                if ( e.Message.Contains( "Mdws return a fault. Fault msj" ) )
                {
                    session.RunClientAction( () => session.IsAlive() );
                    try
                    {
                        session.RunClientAction( () => result = getPatientMovementCommand.Execute( querySession ) );
                    }
                    catch ( Exception ex )
                    {
                        if ( ex.Message.Contains( "Mdws return a fault. Fault msj" ) )
                        {
                            session.RunClientAction( () => session.IsAlive() );
                        }
                        else
                        {
                            Tracer.TraceMessage( "MdwsVistaQuery GetPatientMovement - exception (second try)" );
                            Tracer.TraceException( ex );
                        }
                    }
                }
                else
                {
                    Tracer.TraceMessage( "MdwsVistaQuery GetPatientMovement - exception" );
                    Tracer.TraceException( e );
                }
            }

            if ( result != null )
            {
                // GetWardLocationByIen returns null on failure, so Ward can end up null here as
                // well.
                if ( !string.IsNullOrEmpty( result.WardLocationId ) )
                    result.Ward = GetWardLocationByIen( result.WardLocationId );

                if ( !string.IsNullOrEmpty( result.RoomBedId ) )
                {
                    // long.Parse throws on a non-numeric RoomBedId outside the try, so the
                    // exception leaves the method.
                    result.Bed = GetRoomBedByIen( ( long.Parse( result.RoomBedId ) - 1 ).ToString() );

                    if ( result.Bed != null && result.Bed.WardsWhichCanAssign != null && result.Bed.WardsWhichCanAssign.Count > 0 )
                    {
                        result.Bed.Wards = new List<WardLocation>();
                        // Every assignable IEN gets an entry, and a lookup that fails adds null.
                        // Wards therefore has as many items as WardsWhichCanAssign, unlike the
                        // list paths, which skip misses.
                        foreach ( var wardIen in result.Bed.WardsWhichCanAssign )
                            result.Bed.Wards.Add( GetWardLocationByIen( wardIen ) );
                    }
                }
            }

            return result;
        }

        public PatientMovement GetPatientMovementByIen( string patientMovementIen )
        {
            // Same lookup and the same ward and bed filling as GetPatientMovement, keyed by the
            // movement's own IEN. The new command leaves the patient, time and type inputs at
            // their defaults.
            var getPatientMovementCommand = new Commands.Concrete.WF.GetPatientMovementCommand();
            PatientMovement result = null;

            getPatientMovementCommand.PatientMovementIen = patientMovementIen;
            try
            {
                session.RunClientAction( () => result = getPatientMovementCommand.Execute( querySession ) );
            }
            catch ( Exception e )
            {
                if ( e.Message.Contains( "Mdws return a fault. Fault msj" ) )
                {
                    session.RunClientAction( () => session.IsAlive() );
                    try
                    {
                        session.RunClientAction( () => result = getPatientMovementCommand.Execute( querySession ) );
                    }
                    catch ( Exception ex )
                    {
                        if ( ex.Message.Contains( "Mdws return a fault. Fault msj" ) )
                        {
                            session.RunClientAction( () => session.IsAlive() );
                        }
                        else
                        {
                            Tracer.TraceMessage( "MdwsVistaQuery GetPatientMovementByIen - exception (second try)" );
                            Tracer.TraceException( ex );
                        }
                    }
                }
                else
                {
                    Tracer.TraceMessage( "MdwsVistaQuery GetPatientMovementByIen - exception" );
                    Tracer.TraceException( e );
                }
            }

            if ( result != null )
            {
                if ( !string.IsNullOrEmpty( result.WardLocationId ) )
                    result.Ward = GetWardLocationByIen( result.WardLocationId );

                if ( !string.IsNullOrEmpty( result.RoomBedId ) )
                {
                    result.Bed = GetRoomBedByIen( ( long.Parse( result.RoomBedId ) - 1 ).ToString() );

                    if ( result.Bed != null && result.Bed.WardsWhichCanAssign != null && result.Bed.WardsWhichCanAssign.Count > 0 )
                    {
                        result.Bed.Wards = new List<WardLocation>();
                        foreach ( var wardIen in result.Bed.WardsWhichCanAssign )
                            result.Bed.Wards.Add( GetWardLocationByIen( wardIen ) );
                    }
                }
            }

            return result;
        }

        public IList<BedSwitch> GetBedsSwitch( IEnumerable<string> iens )
        {
            logger.LogFormat( BmsLogger.Level.INFO, "{0} - Start GetBedsSwitch", session.VistASite.Name );

            // One Execute for the given movement IENs with a new command. A failure is traced or
            // followed by a session check, and null is returned.
            var bedSwitchCommand = new ListBedSwitchCommand();
            IList<BedSwitch> result = null;
            bedSwitchCommand.PatientMovementsIEn = iens;

            try
            {
                session.RunClientAction( () => result = bedSwitchCommand.Execute( querySession ) );
            }
            catch ( Exception e )
            {
                if ( e.Message.Contains( "Mdws return a fault. Fault msj" ) )
                {
                    session.RunClientAction( () => session.IsAlive() );
                    try
                    {
                        session.RunClientAction( () => result = bedSwitchCommand.Execute( querySession ) );
                    }
                    catch ( Exception ex )
                    {
                        if ( ex.Message.Contains( "Mdws return a fault. Fault msj" ) )
                        {
                            session.RunClientAction( () => session.IsAlive() );
                        }
                        else
                        {
                            Tracer.TraceMessage( "MdwsVistaQuery GetBedsSwitch - exception (second try)" );
                            Tracer.TraceException( ex );
                        }
                    }
                }
                else
                {
                    Tracer.TraceMessage( "MdwsVistaQuery GetBedsSwitch - exception" );
                    Tracer.TraceException( e );
                }
            }

            logger.LogFormat( BmsLogger.Level.INFO, "{0} - End GetBedsSwitch", session.VistASite.Name );
            return result;
        }

        public IList<string> GetCanceledOrders( IEnumerable<string> iens )
        {
            logger.LogFormat( BmsLogger.Level.INFO, "{0} - Start GetCanceledOrders", session.VistASite.Name );

            // Passes the order IENs to a new command in one Execute and returns the strings it
            // yields, or null after a failure.
            var command = new Commands.Concrete.WF.ListCancelOrdersCommand();
            IList<string> result = null;
            command.OrderIens = iens;

            try
            {
                session.RunClientAction( () => result = command.Execute( querySession ) );
            }
            catch ( Exception e )
            {
                if ( e.Message.Contains( "Mdws return a fault. Fault msj" ) )
                {
                    session.RunClientAction( () => session.IsAlive() );
                    try
                    {
                        session.RunClientAction( () => result = command.Execute( querySession ) );
                    }
                    catch ( Exception ex )
                    {
                        if ( ex.Message.Contains( "Mdws return a fault. Fault msj" ) )
                        {
                            session.RunClientAction( () => session.IsAlive() );
                        }
                        else
                        {
                            Tracer.TraceMessage( "MdwsVistaQuery GetCanceledOrders - exception (second try)" );
                            Tracer.TraceException( ex );
                        }
                    }
                }
                else
                {
                    Tracer.TraceMessage( "MdwsVistaQuery GetCanceledOrders - exception" );
                    Tracer.TraceException( e );
                }
            }

            logger.LogFormat( BmsLogger.Level.INFO, "{0} - End GetCanceledOrders", session.VistASite.Name );
            return result;
        }

        public IList<PatientMovement> GetPatientMovementsForAdmission( string admissionIen )
        {
            // The field command is reused, so AdmissionIen and MaxCount are set again on every
            // call.
            patientMovementsByAdmissionCommand.AdmissionIen = admissionIen;
            // A twentieth of BulkCount by integer division: the default 1000 gives 50, 30 gives 1,
            // and any BulkCount below 20 gives 0.
            patientMovementsByAdmissionCommand.MaxCount = BulkCount / 20;

            IList<PatientMovement> result = null;
            try
            {
                session.RunClientAction( () => result = patientMovementsByAdmissionCommand.Execute( querySession ) );
            }
            catch ( Exception e )
            {
                if ( e.Message.Contains( "Mdws return a fault. Fault msj" ) )
                {
                    session.RunClientAction( () => session.IsAlive() );
                    try
                    {
                        session.RunClientAction( () => result = patientMovementsByAdmissionCommand.Execute( querySession ) );
                    }
                    catch ( Exception ex )
                    {
                        if ( ex.Message.Contains( "Mdws return a fault. Fault msj" ) )
                        {
                            session.RunClientAction( () => session.IsAlive() );
                        }
                        else
                        {
                            Tracer.TraceMessage(
                                "MdwsVistaQuery GetPatientMovementsForAdmission - exception (second try)" );
                            Tracer.TraceException( ex );
                        }
                    }
                }
                else
                {
                    Tracer.TraceMessage( "MdwsVistaQuery GetPatientMovementsForAdmission - exception" );
                    Tracer.TraceException( e );
                }
            }

            if ( result != null && result.Count > 0 )
            {
                foreach ( var patientMovement in result )
                {
                    // Ward, bed and assignable wards are fetched one by one for each movement, as
                    // in GetPatientMovement. The number of Execute calls therefore grows with the
                    // movements and with their beds' ward lists.
                    if ( !string.IsNullOrEmpty( patientMovement.WardLocationId ) )
                        patientMovement.Ward = GetWardLocationByIen( patientMovement.WardLocationId );

                    if ( !string.IsNullOrEmpty( patientMovement.RoomBedId ) )
                    {
                        // A non-numeric RoomBedId makes long.Parse throw outside the try, so the
                        // exception leaves the method.
                        patientMovement.Bed = GetRoomBedByIen( ( long.Parse( patientMovement.RoomBedId ) - 1 ).ToString() );

                        if ( patientMovement.Bed != null &&
                             patientMovement.Bed.WardsWhichCanAssign != null &&
                             patientMovement.Bed.WardsWhichCanAssign.Count > 0 )
                        {
                            patientMovement.Bed.Wards = new List<WardLocation>();
                            foreach ( var wardIen in patientMovement.Bed.WardsWhichCanAssign )
                                patientMovement.Bed.Wards.Add( GetWardLocationByIen( wardIen ) );
                        }
                    }
                }
            }

            return result;
        }

        public IList<PatientMovementIen> GetPatientMovementIens( DateTime startDate,
                                                                 DateTime endDate )
        {
            logger.LogFormat( BmsLogger.Level.INFO, "{0} - Start GetPatientMovementIens", session.VistASite.Name );
            // The window dates are required here, unlike in the other window getters. There is one
            // Execute on the field command, and failures are traced and absorbed.
            patientMovementIensCommand.StartTime = startDate;
            patientMovementIensCommand.EndTime = endDate;
            patientMovementIensCommand.MaxCount = BulkCount;

            IList<PatientMovementIen> result = null;
            try
            {
                session.RunClientAction( () => result = patientMovementIensCommand.Execute( querySession ) );
            }
            catch ( Exception e )
            {
                if ( e.Message.Contains( "Mdws return a fault. Fault msj" ) )
                {
                    session.RunClientAction( () => session.IsAlive() );
                    try
                    {
                        session.RunClientAction( () => result = patientMovementIensCommand.Execute( querySession ) );
                    }
                    catch ( Exception ex )
                    {
                        if ( ex.Message.Contains( "Mdws return a fault. Fault msj" ) )
                        {
                            session.RunClientAction( () => session.IsAlive() );
                        }
                        else
                        {
                            Tracer.TraceMessage( "MdwsVistaQuery GetPatientMovementIens - exception (second try)" );
                            Tracer.TraceException( ex );
                        }
                    }
                }
                else
                {
                    Tracer.TraceMessage( "MdwsVistaQuery GetPatientMovementIens - exception" );
                    Tracer.TraceException( e );
                }
            }

            logger.LogFormat( BmsLogger.Level.INFO, "{0} - End GetPatientMovementIens", session.VistASite.Name );
            return result;
        }

        public IList<AdmittedPatient> GetAdmittedPatients( string lastPatientMovementIen )
        {
            logger.LogFormat( BmsLogger.Level.INFO, "{0} - Start GetAdmittedPatients", session.VistASite.Name );

            // The IEN passed in is set as the command's AdmissionIen. The field command is reused,
            // so this and MaxCount are set again on every call.
            admittedPatientsCommand.AdmissionIen = lastPatientMovementIen;
            admittedPatientsCommand.MaxCount = BulkCount;

            IList<AdmittedPatient> result = null;
            try
            {
                session.RunClientAction( () => result = admittedPatientsCommand.Execute( querySession ) );
            }
            catch ( Exception e )
            {
                if ( e.Message.Contains( "Mdws return a fault. Fault msj" ) )
                {
                    session.RunClientAction( () => session.IsAlive() );
                    try
                    {
                        session.RunClientAction( () => result = admittedPatientsCommand.Execute( querySession ) );
                    }
                    catch ( Exception ex )
                    {
                        if ( ex.Message.Contains( "Mdws return a fault. Fault msj" ) )
                        {
                            session.RunClientAction( () => session.IsAlive() );
                        }
                        else
                        {
                            Tracer.TraceMessage( "MdwsVistaQuery GetAdmittedPatients - exception (second try)" );
                            Tracer.TraceException( ex );
                        }
                    }
                }
                else
                {
                    Tracer.TraceMessage( "MdwsVistaQuery GetAdmittedPatients - exception" );
                    Tracer.TraceException( e );
                }
            }

            logger.LogFormat( BmsLogger.Level.INFO, "{0} - End GetAdmittedPatients", session.VistASite.Name );
            return result;
        }
    }
}
