/*
 * Merges the current company's ledger groups and ledgers into the matching records of its parent
 * company. First it checks that a parent company exists and that the setup takes its chart of
 * accounts from that parent. Groups are handled before ledgers. Each child record is matched to a
 * parent record by name, and references to the child id in the merge tables are repointed to the
 * parent id. The child record is then deleted. Records that cannot be merged are collected and
 * returned as JSON rather than stopping the run.
 */
using ABGeneral;
using static ABServer.DataAccess;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Reflection;
using System.Runtime.Serialization.Json;

namespace ABServer
{
    public partial class ABDataService : IABDataService
    {
		public ABServiceRetObject ConfigureCommonCOA()
		{
			// abResponse is passed to GetExtendedData and returned as is when that yields null, so
			// whatever it holds then reaches the caller.
			ABServiceRetObject abResponse = new ABServiceRetObject(APIReturnCode.Exception, "Error");
			try
			{
				APIExtendedData extensionData = APIExtendedData.GetExtendedData(abResponse, false);
				if (extensionData == null)
				{
					return abResponse;
				}

				AbICompanyGeneralSetup companyGeneralSetup = ServerStatic.GetCompanyGeneralSetup(extensionData);
				// Both prerequisites are checked before any data is read, so a company without a
				// parent, or not set to take its COA from the parent, is left untouched.
				if (ABConvert.ToGuid(companyGeneralSetup.parent_company_id) == Guid.Empty)
				{
					return new ABServiceRetObject(APIReturnCode.Exception, "Parent company not defined, cannot configure Common COA");
				}

				if (!companyGeneralSetup.coa_from_parent_company)
				{
					return new ABServiceRetObject(APIReturnCode.Exception, "COA From Parent Company not defined, cannot configure Common COA");
				}

				Guid enterpriseId = ABConvert.ToGuid(extensionData.enterprise_id);
				Guid companyId = ABConvert.ToGuid(extensionData.company_id);
				Guid parentCompanyId = ABConvert.ToGuid(companyGeneralSetup.parent_company_id);

				DataTable dtFail = new DataTable();
				string headerError;
				List<SetDataInfo> setDataInfo = new List<SetDataInfo>();

				// One query loads the groups of both companies, which are then split by company_id
				// in memory. ifnull turns a missing parent into '', so top-level groups still
				// compare equal by parent_name.
				DataSet resGroup = FABDataService.GetMisc(extensionData, @"select g.company_id, g.id, g.name, ifnull(p.name, '') as parent_name "
					+ " from mst_ledger_group g "
					+ " left outer join mst_ledger_group p on p.id = g.parent_id "
					+ " where g.enterprise_id = '" + enterpriseId + "' and g.company_id in ('" + companyId + "', '" + parentCompanyId + "') ", DatabaseType.Online, out headerError, true);
				if (!string.IsNullOrWhiteSpace(headerError))
				{
					return new ABServiceRetObject(APIReturnCode.Exception, headerError);
				}

				DataRow[] childRow = resGroup.Tables[0].Select("company_id = '" + companyId + "'");
				// The parent rows are kept as a table so they can be searched again with Select
				// for every child row.
				DataTable parentRow = ABConvert.FilterDataTable(resGroup.Tables[0], "company_id = '" + parentCompanyId + "'");
				if (childRow != null && childRow.Length > 0)
				{
					List<MergeTableInfo> mergeTable = FABDataService.GetMergeTable(AbMenuMaster.LedgerGroup_New);
					foreach (DataRow dataRowChild in childRow)
					{
						// Quotes are doubled to keep names valid inside the filter expression. A
						// child matches only when both its name and its parent's name agree, and
						// only the first match is used. For example, child "Bank Accounts" under
						// "Current Assets" maps to the parent's group with that same pair.
						DataRow[] dataRowParentArr = parentRow.Select("name = '" + ABConvert.ToString(dataRowChild["name"]).Replace("'", "''") + "' and parent_name = '" + ABConvert.ToString(dataRowChild["parent_name"]).Replace("'", "''") + "'");
						if (dataRowParentArr != null && dataRowParentArr.Length > 0)
						{
							DataRow dataRowParent = dataRowParentArr[0];

							// A fresh list per child means each SetData call carries only this
							// record's updates and delete.
							setDataInfo = new List<SetDataInfo>();

							foreach (MergeTableInfo table in mergeTable)
							{
								// Updates are limited to rows of the child company, so the parent
								// company's own data is not touched.
								setDataInfo.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.ExecuteMisc, new QueryParamML(ParamTypeML.ReplaceInQuery, "update " + table.table_name + "  set " + table.field_name + " = '" + ABConvert.ToGuid(dataRowParent["id"]) + "'  where company_id = '" + companyId + "' and " + table.field_name + " = '" + ABConvert.ToGuid(dataRowChild["id"]) + "'")));
							}

							// The delete is queued after the updates, so the child id is removed
							// only once references to it have been moved.
							setDataInfo.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.ExecuteMisc, new QueryParamML(ParamTypeML.ReplaceInQuery, "Delete from mst_ledger_group  where company_id = '" + companyId + "' and id = '" + ABConvert.ToGuid(dataRowChild["id"]) + "'")));
							abResponse = DataAccess.SetData(extensionData, setDataInfo);

							// A failed batch is recorded and the loop goes on. Batches already
							// applied for earlier records stay as they are.
							if (abResponse.ReturnCode != APIReturnCode.Success)
							{
								AbGeneralFunction.AddInFail(dtFail, 1, "Ledger Group: " + ABConvert.ToString(dataRowChild["name"]) + " Under " + ABConvert.ToString(dataRowChild["parent_name"]), "Exception: " + abResponse.Message);
							}
						}
						else
						{
							// A child with no counterpart in the parent is kept and reported as
							// "Not Found".
							AbGeneralFunction.AddInFail(dtFail, 1, "Ledger Group: " + ABConvert.ToString(dataRowChild["name"]) + " Under " + ABConvert.ToString(dataRowChild["parent_name"]), "Not Found");
						}
					}
				}

				// Ledgers are processed after groups and are also matched on their group's name,
				// which the join resolves to '' when a ledger has no group.
				DataSet resLedger = FABDataService.GetMisc(extensionData, @"select l.company_id, l.id, l.name, ifnull(p.name, '') as parent_name, " +
					"ifnull(mst_ledger_group.name, '') as group_name " +
					" from mst_ledger l " +
					" left outer join mst_ledger p on p.id = l.under_ledger_id " +
					" left outer join mst_ledger_group on mst_ledger_group.id = l.under_ledger_group_id " +
					" where l.enterprise_id = '" + enterpriseId + "' and l.company_id in ('" + companyId + "', '" + parentCompanyId + "') ", DatabaseType.Online, out headerError, true);
				if (!string.IsNullOrWhiteSpace(headerError))
				{
					return new ABServiceRetObject(APIReturnCode.Exception, headerError);
				}

				childRow = resLedger.Tables[0].Select("company_id = '" + companyId + "'");
				parentRow = ABConvert.FilterDataTable(resLedger.Tables[0], "company_id = '" + parentCompanyId + "'");
				if (childRow != null && childRow.Length > 0)
				{
					List<MergeTableInfo> mergeTable = FABDataService.GetMergeTable(AbMenuMaster.Ledger_New);
					foreach (DataRow dataRowChild in childRow)
					{
						// Ledgers need all three names to agree, so two same-named ledgers under
						// different groups are not merged into one.
						DataRow[] dataRowParentArr = parentRow.Select("name = '" + ABConvert.ToString(dataRowChild["name"]).Replace("'", "''") + "' and parent_name = '" + ABConvert.ToString(dataRowChild["parent_name"]).Replace("'", "''") + "' and group_name = '" + ABConvert.ToString(dataRowChild["group_name"]).Replace("'", "''") + "'");
						if (dataRowParentArr != null && dataRowParentArr.Length > 0)
						{
							setDataInfo = new List<SetDataInfo>();
							DataRow dataRowParent = dataRowParentArr[0];

							foreach (MergeTableInfo table in mergeTable)
							{
								setDataInfo.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.ExecuteMisc, new QueryParamML(ParamTypeML.ReplaceInQuery, "update " + table.table_name + "  set " + table.field_name + " = '" + ABConvert.ToGuid(dataRowParent["id"]) + "'  where company_id = '" + companyId + "' and " + table.field_name + " = '" + ABConvert.ToGuid(dataRowChild["id"]) + "'")));
							}

							setDataInfo.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.ExecuteMisc, new QueryParamML(ParamTypeML.ReplaceInQuery, "Delete from mst_ledger  where company_id = '" + companyId + "' and id = '" + ABConvert.ToGuid(dataRowChild["id"]) + "'")));
							abResponse = DataAccess.SetData(extensionData, setDataInfo);

							if (abResponse.ReturnCode != APIReturnCode.Success)
							{
								AbGeneralFunction.AddInFail(dtFail, 1, "Ledger: " + ABConvert.ToString(dataRowChild["name"]) + " Under " + ABConvert.ToString(dataRowChild["parent_name"]), "Exception: " + abResponse.Message);
							}
						}
						else
						{
							AbGeneralFunction.AddInFail(dtFail, 1, "Ledger: " + ABConvert.ToString(dataRowChild["name"]) + " Under " + ABConvert.ToString(dataRowChild["parent_name"]), "Not Found");
						}
					}
				}

				// For example, three unmatched records give "Configure With 3 Errors", with the
				// failure table attached as JSON.
				if (dtFail.Rows.Count > 0)
				{
					return new ABServiceRetObject(APIReturnCode.Exception, "Configure With " + dtFail.Rows.Count + " Errors", ABConvert.DataTableToJSon(dtFail));
				}
				else
				{
					return new ABServiceRetObject(APIReturnCode.Success, "");
				}
			}
			catch (Exception e)
			{
				// Changes committed by earlier SetData calls are not undone here. Only the error
				// message is returned.
				ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), e, e.Message);
				return new ABServiceRetObject(APIReturnCode.Exception, "API: ConfigureCommonCOA" + Environment.NewLine + e.Message);
			}
		}
	}
}
