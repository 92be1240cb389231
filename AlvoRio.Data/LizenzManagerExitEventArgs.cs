using System;

namespace AlvoRio.Data
{
	/// <summary>
	/// Ereignisargumente für den ExitEvent des LizenzManagers
	/// </summary>
	public class LizenzManagerExitEventArgs : EventArgs
	{
		#region Öffentliche Eigenschaften

		/// <summary>
		/// Ist Ok true, so war die Lizenzüberprüfung erfolgreich, anderenfalls nicht.
		/// </summary>
		public Boolean Ok { get; set; }

		/// <summary>
		/// Grund der Exit-Meldung
		/// </summary>
		public int ExitCode { get; set; }

		#endregion

		/// <summary>
		/// Konstruktor
		/// </summary>
		public LizenzManagerExitEventArgs()
			: base()
		{
		}
	}
}
