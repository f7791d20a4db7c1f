/*
 * Loads the globals in site.zwr beside the executable into the client, then wraps the client in a
 * session and a query for the site. It runs four queries and writes one console line per result.
 * The client is loaded before the query objects are built, so every call below reads the loaded
 * data.
 */
using System;
using System.IO;
using BMS.VistaIntegration.Data;
using BMS.VistaIntegration.Mdws;
using MdwsService;

// Reads the sample site through the stand-in web service and prints what a few queries return.
var site = new VistASite { Name = "SAMPLE" };
var client = new MdwsClient( site.Name );
client.Load( Path.Combine( AppContext.BaseDirectory, "site.zwr" ) );

var query = new MdwsVistAQuery( new MdwsVistASession( site, client ) );
// The window spans one calendar month, and end falls on the first day of the next month.
var start = new DateTime( 2012, 12, 1 );
var end = new DateTime( 2013, 1, 1 );

Console.WriteLine( "Movements in December 2012:" );
// Ward and Bed may be null, so both go through the null-conditional operator.
foreach ( var movement in query.GetPatientMovements( start, end ) )
    Console.WriteLine( "  {0} {1:yyyy-MM-dd HH:mm} transaction {2}, patient {3}, ward {4}, bed {5}",
                       movement.IEN, movement.DateTime, movement.TransactionTypeId, movement.PatientId,
                       movement.Ward?.Name, movement.Bed?.Name );

Console.WriteLine( "Patients moved in December 2012:" );
foreach ( var patient in query.GetPatients( start, end ) )
    Console.WriteLine( "  {0} {1}, treating specialty {2}", patient.IEN, patient.Name, patient.TreatingSpecialty?.Name );

Console.WriteLine( "Appointments in the cardiology clinic in December 2012:" );
// Null for the patient is the parameter's default, so only the one clinic IEN is passed as a
// filter.
foreach ( var appointment in query.GetPatientAppointments( start, end, null, new[] { "3" } ) )
    Console.WriteLine( "  {0:yyyy-MM-dd HH:mm} {1}", appointment.AppointmentDateTime, appointment.Patient.Name );

Console.WriteLine( "Scheduled admissions:" );
foreach ( var admission in query.GetScheduledAdmissions() )
    Console.WriteLine( "  patient {0} on {1:yyyy-MM-dd HH:mm} to {2}", admission.PatientId, admission.ReservationDateTime, admission.Ward?.Name );
