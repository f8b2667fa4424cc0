/*
 * Declares part of a static class whose only shown state is a nested lookup of data tables.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ABGeneral;

namespace ABServer
{
	internal static partial class FABImportService
	{
		#region Members
		#region SupportData
		/// <summary>
		/// Not initialized here, so it stays null until something assigns it.
		/// </summary>
		private static Dictionary<String, Dictionary<AbMasterListType, DataTable>> dicSupportData;
		#endregion
		#endregion
    }
}
