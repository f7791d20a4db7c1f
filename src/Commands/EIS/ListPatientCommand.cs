using System;
using System.Collections.Generic;
using System.Linq;
using BMS.Utils;
using BMS.VistaIntegration.Data;
using BMS.VistaIntegration.Mdws.Commands.WF;
using Mdws2ORM;
using MdwsService;

namespace BMS.VistaIntegration.Mdws.Commands.EIS
{
	/// <summary>
	/// Lists the patients that have movements in the period (of one patient when VistaPatientIen
	/// is given), each read once by IEN.
	/// </summary>
	public class ListPatientCommand
	{
		private readonly static BmsLogger logger = new BmsLogger("Vista Integration: ListPatientCommand:");

		public DateTime? StartTime { get; set; }

		public DateTime? EndTime { get; set; }

		public int? MaxCount { get; set; }

		public MdwsClient Client { get; set; }

		public VistASite VistaSite { get; set; }

		public string VistaPatientIen { get; set; }

		public IList<Patient> Execute(ISession session)
		{
			var movements = new ListPatientMovementCommand();
			movements.StartTime = StartTime;
			movements.EndTime = EndTime;
			movements.MaxCount = MaxCount;
			movements.PatientIen = VistaPatientIen;

			var result = new List<Patient>();

			foreach (var patientIen in movements.Execute(session).Select(m => m.PatientId).Distinct())
			{
				// The reads may take long, so the connection is checked before each one.
				if (!Client.IsConnected)
					Client.Connect(VistaSite.Name);

				var patient = session.Get<Patient>(GetParamBuilder.DefaultParam, patientIen);
				if (patient != null)
					result.Add(patient);
			}

			logger.LogFormat(BmsLogger.Level.Debug, "ListPatientCommand: count - {0}", result.Count);
			return result;
		}
	}
}
