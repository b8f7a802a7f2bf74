using System;

#region Atlas Using

using CALBEREL.Atlas;
using System.Runtime.Serialization;

#endregion Atlas Using

namespace CALBEREL.Atlas.Visualization.Config.Graph
{
	#region CFGGraphAppEvaluationResult

	/// <summary>
	/// Ergebnis der Validierung von CFGGraphSettings.
	/// <seealso cref="CFGGraphSettings"/> 
	/// </summary>
	[DataContract]
	public class CFGGraphAppEvaluationResult : ATVisualParamObject
	{
		#region Constructors

		/// <summary>
		/// Standardkonstruktor.
		/// </summary>
		public CFGGraphAppEvaluationResult()
		{
			// The three flags start false, so a fresh result reports neither fatal errors nor
			// readiness until validation sets them.
			IsCorrectlyConfiguredForCalendarSync =
			IsCorrectlyConfiguredForVDir =
			ContainsFatalErrors = false;
			// Goes through the setter, so the error text starts as an empty string rather than
			// null.
			Error = null;
		} // Standardkonstruktor

		#endregion Constructors

		#region Properties

		/// <summary>
		/// Speichert alle im Zuge der Validierung aufgetretenen Fehler.
		/// </summary>
		[DataMember]
		private string error;

		/// <summary>
		/// Hier wird das Auftreten Fataler Fehler angezeigt.
		/// </summary>
		[DataMember]
		public bool ContainsFatalErrors { get; set; }

		/// <summary>
		/// Hier wird die Korrekte Konfiguration für die Nutzung des CalendarSync Service für viele Kalender angezeigt
		/// </summary>
		[DataMember]
		public bool IsCorrectlyConfiguredForCalendarSync { get; set; }

		/// <summary>
		/// Hier wird die Korrekte Konfiguration für die Nutzung als virtuelles Verzeichnis angezeigt
		/// </summary>
		[DataMember]
		public bool IsCorrectlyConfiguredForVDir { get; set; }

		/// <summary>
		/// Hier werden alle im Zuge der Validierung aufgetretenen Fehler angezeigt.
		/// </summary>
		public string Error
		{
			get { return error; }
			set
			{
				// Null is stored as an empty string and other text is trimmed, so the getter
				// returns null only if the serialized field itself was null.
				if (value == null)
					error = string.Empty;
				else
					error = value.Trim();
			}
		} // Error

		#endregion // Properties

		#region ToString

		/// <summary>
		/// Gibt den Typnamen des Ergebnisobjekts zurück.
		/// </summary>
		/// <returns>Typname des Auftretenden Ergebnisobjekts.</returns>
		public override string ToString()
		{
			// Returns a fixed type name; it does not include the error text or flags.
			return "CFGGraphAppEvaluationResult";
		} // ToString

		#endregion // ToString
	} // class CFGGraphAppEvaluationResult

	#endregion // CFGGraphAppEvaluationResult
} // namespace CALBEREL.Atlas.Visualization.Config.Graph
