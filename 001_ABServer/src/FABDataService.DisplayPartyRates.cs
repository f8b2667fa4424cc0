/*
 * Builds read-only display responses for several masters: party brand-wise charges, currency
 * conversion rates, a user's dashboard layout, metal rates, a full party record and an item
 * specification type. Most methods follow one path: reject a null id, resolve the caller context
 * (from APIExtendedData.GetExtendedData or a passed-in apiData), sometimes check MasterRead
 * permission, run a named query through DataAccess.GetData with enterprise and company ids as the
 * first parameters, then map rows into an ABGeneral info object. That object is serialised by
 * ABConvert.ClassToJson into retObj.JsonDataTable and returned through AbGeneralFunction.ReturnOK.
 * The dashboard method instead reads two configuration tables through GetMisc and falls back to
 * fixed layouts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Data;

using ABGeneral;
using System.Net.Http;

namespace ABServer
{
    internal static partial class FABDataService
    {
        /// <summary>
        /// Returns one header (description, effective_from, owner id and type) plus a JSON table of
        /// per-row charge details for the given owner record.
        /// </summary>
        internal static ABGeneral.ABServiceRetObject Display_PartyBrandwiseCharges(ABGeneral.AbMenuMaster master_type, string master_id)
        {
            // Only null is rejected here; an empty or malformed id string still reaches the query
            // as a Guid parameter.
            if (master_id == null) return new ABGeneral.ABServiceRetObject(APIReturnCode.InvalidUserInput, "Invalid Input : master_id");
            // Starts as a generic Error so that any early return before ReturnOK reports failure.
            ABGeneral.ABServiceRetObject retObj = new ABGeneral.ABServiceRetObject(APIReturnCode.Error, Constants.RetMSG_Error);
            try
            {
                #region get user object //
                // When no caller context can be resolved, retObj is returned unchanged, so it
                // carries whatever GetExtendedData left in it on top of the Error it was built
                // with.
                APIExtendedData apiData = APIExtendedData.GetExtendedData(retObj);
                if (apiData == null) return retObj;
                #endregion get user object

                string errorString = string.Empty;
                // The fourth parameter is not master_type itself: a Branch caller passes the
                // numeric code of Party, and every other master_type passes the code of Ledger.
                DataSet dsDataSet = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Display_PartyBrandwiseCharges, out errorString,
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, master_id),
                    new QueryParamML(ParamTypeML.Int, master_type == ABGeneral.AbMenuMaster.Branch ? ABGeneral.AbMenuMaster.Party.GetHashCode() : ABGeneral.AbMenuMaster.Ledger.GetHashCode()));
                // A non-blank errorString from the data layer wins over any data that came back
                // and is returned as an Error with that text.
                if (!string.IsNullOrWhiteSpace(errorString)) return new ABGeneral.ABServiceRetObject(APIReturnCode.Error, errorString);

                // No rows is not a failure: the caller gets OK with the "data not exist" message
                // and no JsonDataTable.
                if (ABGeneral.ABConvert.IsEmptyDataSet(dsDataSet)) return new ABGeneral.ABServiceRetObject(APIReturnCode.OK, Constants.RetMSG_DataNotExist);

                // The header fields repeat on detail rows, so the first row whose description is
                // neither NULL nor empty is taken as the source for the header.
                DataRow[] drCommonData = dsDataSet.Tables[0].Select("ISNULL(description,'') <> ''");
                AbPartyBrandwiseChargesMaster abPBCInfo = new AbPartyBrandwiseChargesMaster();
                // If no row has a description, description and effective_from keep their defaults,
                // but the detail JSON below is still built from all rows.
                if (drCommonData != null && drCommonData.Length > 0)
                {
                    DataRow drCD = drCommonData[0];
                    abPBCInfo.description = ABGeneral.ABConvert.ToString(drCD["description"]);
                    abPBCInfo.effective_from = ABConvert.ToDateTimeString(drCD["effective_from"]);
                }
                abPBCInfo.master_id = master_id;
                // Stores the numeric code of the caller's master_type, not the Party/Ledger code
                // sent to the query.
                abPBCInfo.master_type = master_type.GetHashCode();
                // The two header columns are dropped before serialising so the detail JSON holds
                // only per-row columns; Remove throws if a column is absent, which lands in the
                // catch below.
                dsDataSet.Tables[0].Columns.Remove("description");
                dsDataSet.Tables[0].Columns.Remove("effective_from");
                abPBCInfo.detail_json = ABConvert.DataTableToJSon(dsDataSet.Tables[0]);
                // The header object, with the detail table embedded as a JSON string, becomes the
                // response payload.
                retObj.JsonDataTable = ABGeneral.ABConvert.ClassToJson(abPBCInfo);
                return AbGeneralFunction.ReturnOK(retObj);
            }
            catch (Exception ex)
            {
                // Logs with a null first argument, then returns the exception message prefixed
                // with the API name and a newline.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABGeneral.ABServiceRetObject(APIReturnCode.Error, "API: Display_PartyBrandwiseCharges" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Returns the conversion-rate sheet for one master id: a header with description and
        /// effective_from, and the rate rows as a JSON table.
        /// </summary>
        internal static ABGeneral.ABServiceRetObject Display_CurrencyConversionRate(string master_id)
        {
            if (master_id == null) return new ABGeneral.ABServiceRetObject(APIReturnCode.InvalidUserInput, "Invalid Input : master_id");
            ABGeneral.ABServiceRetObject retObj = new ABGeneral.ABServiceRetObject(APIReturnCode.Error, Constants.RetMSG_Error);
            try
            {
                #region get user object //
                APIExtendedData apiData = APIExtendedData.GetExtendedData(retObj);
                if (apiData == null) return retObj;
                #endregion get user object

                // The company's base currency code is read before the query because it is sent as
                // the fourth parameter; if this setup lookup returns null, the property access
                // throws and the catch answers Error.
                AbICompanyGeneralSetup comGenSetup = ServerStatic.GetCompanyGeneralSetup(apiData);
                string errorString = string.Empty;
                DataSet dsDataSet = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.DisplayMstCurrencyConversionRate, out errorString,
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid, master_id),
                    new QueryParamML(ParamTypeML.String, comGenSetup.base_currency_code));
                if (!string.IsNullOrWhiteSpace(errorString)) return new ABGeneral.ABServiceRetObject(APIReturnCode.Error, errorString);

                // An empty result returns OK with the "data not exist" message rather than an
                // error code.
                if (ABGeneral.ABConvert.IsEmptyDataSet(dsDataSet)) return new ABGeneral.ABServiceRetObject(APIReturnCode.OK, Constants.RetMSG_DataNotExist);

                // Header values are taken from the first row with a non-empty description; rows
                // without one still go into the detail table.
                DataRow[] drCommonData = dsDataSet.Tables[0].Select("isnull(description,'') <> ''");
                AbCurrencyConversionRate abCCRateInfo = new AbCurrencyConversionRate();
                if (drCommonData != null && drCommonData.Length > 0)
                {
                    abCCRateInfo.description = ABConvert.ToString(drCommonData[0]["description"]);
                    abCCRateInfo.effective_from = ABConvert.ToDateTimeString(drCommonData[0]["effective_from"]);
                }
                abCCRateInfo.master_id = master_id;
                // Header columns are removed so rate_detail_json carries only the per-rate
                // columns; a missing column throws into the catch.
                dsDataSet.Tables[0].Columns.Remove("description");
                dsDataSet.Tables[0].Columns.Remove("effective_from");

                abCCRateInfo.rate_detail_json = ABConvert.DataTableToJSon(dsDataSet.Tables[0]);
                // master_id is echoed back unchanged, so the response holds the caller's text even
                // when no row matched a header.
                retObj.JsonDataTable = ABGeneral.ABConvert.ClassToJson(abCCRateInfo);
                return AbGeneralFunction.ReturnOK(retObj);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABGeneral.ABServiceRetObject(APIReturnCode.Error, "API: DisplayCurrencyConversionRate" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Builds the dashboard layout for one user: key-figure groups, widgets, or both, chosen by
        /// mode. mode "All" fills both lists, "KeyFiguresGroup" only key figures, "Widget" only
        /// widgets; any other value returns OK with an info object holding whatever its constructor
        /// gives both lists.
        /// </summary>
        internal static ABGeneral.ABServiceRetObject DisplayDashboardConfiguration(APIExtendedData apiData, string user_id, string mode="All")
        {
            // Unlike the other methods, apiData comes from the caller here instead of
            // GetExtendedData, so it is used without a null check.
            if (user_id == null) return new ABGeneral.ABServiceRetObject(APIReturnCode.InvalidUserInput, "Invalid Input : user_id");
            ABGeneral.ABServiceRetObject retObj = new ABGeneral.ABServiceRetObject(APIReturnCode.Error, Constants.RetMSG_Error);

            try
            {
                ABIDashboardConfig info = new ABIDashboardConfig();

                // errorString is shared by both queries; each query overwrites it and it is
                // checked straight after.
                string errorString = "";
                DataSet dsMiscDataSet = null;
                // user_id is spliced into literal SQL below, so backslashes are doubled first and
                // then single quotes; for example ab'c becomes ab''c inside the quoted value.
                string safeUserId = user_id.Replace("\\", "\\\\").Replace("'", "''");

                // The default mode "All" runs both blocks in turn, each with its own query.
                if (mode == "All" || mode == "KeyFiguresGroup")
                {
                    // Rows are ordered by seq, so the position numbers given below follow the
                    // stored sequence, not the table's physical order.
                    dsMiscDataSet = GetMisc(apiData, "select * from con_user_dashboard_keyfigure where enterprise_id = '" + apiData.enterprise_id + "' and user_id = '" + safeUserId + "' order by seq ", DatabaseType.Online, out errorString);
                    if (!string.IsNullOrWhiteSpace(errorString)) return new ABGeneral.ABServiceRetObject(APIReturnCode.Error, errorString);
                    // The double negative reads: when the dataset holds usable rows, build groups
                    // from them; otherwise use the fixed default set.
                    if (!AbValidateData.IsNotValidDataSet(dsMiscDataSet))
                    {
                        // Slot numbers start at 1 and increase by one per stored row; each group's
                        // nested zoom widget always gets slot 1.
                        int i = 1;
                        foreach (System.Data.DataRow drtmp in dsMiscDataSet.Tables[0].Rows)
                        {
                            // The three stored numeric columns are cast straight to the zoom
                            // widget's type, view and palette enums, and keyfigure_group_type to
                            // the group enum.
                            info.key_figure_groups.Add(new ABGeneral.ABIDashboardConfigKeyFigureGroupDetail(i,
                                    (ABGeneral.AbDashboardKeyFigureGroup)ABGeneral.ABConvert.ToInt32(drtmp["keyfigure_group_type"]),
                                    new ABGeneral.ABIDashboardConfigWidgetDetail(1,
                                            (ABGeneral.AbDashboardWidgetType)ABGeneral.ABConvert.ToInt32(drtmp["zoom_widget_type"]),
                                            (ABGeneral.AbDashboardWidgetDataType)ABGeneral.ABConvert.ToInt32(drtmp["zoom_view_type"]),
                                            (ABGeneral.ABChartPallet)ABGeneral.ABConvert.ToInt32(drtmp["zoom_color_pallet"]))
                                    ));
                            i = i + 1;
                        }

                        // Pads the list up to five slots with empty groups; for example two stored
                        // rows give slots 1 and 2 from the table and slots 3 to 5 as None. Six or
                        // more stored rows skip the padding and all are kept.
                        for (int k = i; k <= 5; k++)
                        {
                            info.key_figure_groups.Add(new ABGeneral.ABIDashboardConfigKeyFigureGroupDetail(k,
                                ABGeneral.AbDashboardKeyFigureGroup.None,
                                new ABGeneral.ABIDashboardConfigWidgetDetail()));
                        }
                    }
                    else
                    {
                        // With no stored rows, five fixed groups fill slots 1 to 5, each with its
                        // own chart type, period and palette.
                        info.key_figure_groups.Add(new ABGeneral.ABIDashboardConfigKeyFigureGroupDetail(1,
                                (ABGeneral.AbDashboardKeyFigureGroup)ABGeneral.AbDashboardKeyFigureGroup.SaleReturn,
                                new ABIDashboardConfigWidgetDetail(1,
                                    ABGeneral.AbDashboardWidgetType.AreaChart,
                                    ABGeneral.AbDashboardWidgetDataType.LastWeek,
                                    ABChartPallet.ColDodgerBlue)
                                ));
                        info.key_figure_groups.Add(new ABGeneral.ABIDashboardConfigKeyFigureGroupDetail(2,
                            (ABGeneral.AbDashboardKeyFigureGroup)ABGeneral.AbDashboardKeyFigureGroup.ReceivableWithin30Days,
                            new ABIDashboardConfigWidgetDetail(1,
                            ABGeneral.AbDashboardWidgetType.SplineArea,
                            ABGeneral.AbDashboardWidgetDataType.LastWeek,
                            ABChartPallet.ColHighlandBrownish)
                            ));
                        info.key_figure_groups.Add(new ABGeneral.ABIDashboardConfigKeyFigureGroupDetail(3,
                            (ABGeneral.AbDashboardKeyFigureGroup)ABGeneral.AbDashboardKeyFigureGroup.ReceivableMoreThan60Days,
                            new ABIDashboardConfigWidgetDetail(1,
                            ABGeneral.AbDashboardWidgetType.BarVertical,
                            ABGeneral.AbDashboardWidgetDataType.Last12Month,
                            ABChartPallet.ColMarinaPalette)
                            ));
                        info.key_figure_groups.Add(new ABGeneral.ABIDashboardConfigKeyFigureGroupDetail(4,
                            (ABGeneral.AbDashboardKeyFigureGroup)ABGeneral.AbDashboardKeyFigureGroup.CashInHand,
                            new ABIDashboardConfigWidgetDetail(1,
                            ABGeneral.AbDashboardWidgetType.UpDownBar,
                            ABGeneral.AbDashboardWidgetDataType.Last12MonthBucket,
                            ABChartPallet.ColRedBicolour)
                            ));
                        info.key_figure_groups.Add(new ABGeneral.ABIDashboardConfigKeyFigureGroupDetail(5,
                            (ABGeneral.AbDashboardKeyFigureGroup)ABGeneral.AbDashboardKeyFigureGroup.TopParty,
                            new ABIDashboardConfigWidgetDetail(1,
                            ABGeneral.AbDashboardWidgetType.StackedLines,
                            ABGeneral.AbDashboardWidgetDataType.LastWeek,
                            ABChartPallet.ColSemiContrast)
                            ));
                    }
                    // Adds a sixth group for a last-sync key figure only when api_key equals this
                    // exact value; it is appended after whatever the branch above produced.
                    if (apiData.api_key == "00000000-0000-0000-0000-000000000000")
                    {
                        info.key_figure_groups.Add(new ABGeneral.ABIDashboardConfigKeyFigureGroupDetail(6,
                        (ABGeneral.AbDashboardKeyFigureGroup)ABGeneral.AbDashboardKeyFigureGroup.LastSync,
                        new ABIDashboardConfigWidgetDetail(1,
                        ABGeneral.AbDashboardWidgetType.SyncKeyFigure,
                        ABGeneral.AbDashboardWidgetDataType.LastWeek,
                        ABChartPallet.ColSemiContrast)
                        ));
                    }
                }
                
                // Runs after the key-figure block in "All" mode, so both lists end up in the same
                // info object.
                if (mode == "All" || mode == "Widget")
                {
                    // Same pattern as the key-figure query, against the widget table, again
                    // ordered by seq.
                    dsMiscDataSet = GetMisc(apiData, "select * from con_user_dashboard_widget where enterprise_id = '" + apiData.enterprise_id + "' and user_id = '" + safeUserId + "' order by seq ", DatabaseType.Online, out errorString);
                    if (!string.IsNullOrWhiteSpace(errorString)) return new ABGeneral.ABServiceRetObject(APIReturnCode.Error, errorString);
                    if (!AbValidateData.IsNotValidDataSet(dsMiscDataSet))
                    {
                        // Widgets are numbered 1, 2, 3 and so on in seq order; the counter
                        // continues into the padding loop below.
                        int i = 1;
                        foreach (System.Data.DataRow drtmp in dsMiscDataSet.Tables[0].Rows)
                        {
                            // Stored widget_type, view_type and color_pallet are cast directly to
                            // their enums, with no range check on the stored numbers.
                            info.widgets.Add(new ABGeneral.ABIDashboardConfigWidgetDetail(i,
                                        (ABGeneral.AbDashboardWidgetType)ABGeneral.ABConvert.ToInt32(drtmp["widget_type"]),
                                        (ABGeneral.AbDashboardWidgetDataType)ABGeneral.ABConvert.ToInt32(drtmp["view_type"]),
                                        (ABGeneral.ABChartPallet)ABGeneral.ABConvert.ToInt32(drtmp["color_pallet"])));
                            i = i + 1;
                        }

                        // Pads to six widgets with type and view None; for example four stored
                        // rows give slots 5 and 6 as empty widgets. More than six stored rows are
                        // all kept and none are added.
                        for (int k = i; k <= 6; k++)
                        {
                            info.widgets.Add(new ABGeneral.ABIDashboardConfigWidgetDetail(k, ABGeneral.AbDashboardWidgetType.None, ABGeneral.AbDashboardWidgetDataType.None, ABGeneral.ABChartPallet.ColDodgerBlue));
                        }
                    }
                    else
                    {
                        // With no stored widgets, six fixed widgets fill slots 1 to 6.
                        info.widgets.Add(new ABGeneral.ABIDashboardConfigWidgetDetail(1,
                                    ABGeneral.AbDashboardWidgetType.TopSellingRecovering,
                                    ABGeneral.AbDashboardWidgetDataType.Last12Month,
                                    ABGeneral.ABChartPallet.ColMarinaPalette)
                             );
                        info.widgets.Add(new ABGeneral.ABIDashboardConfigWidgetDetail(2,
                                    ABGeneral.AbDashboardWidgetType.InteractiveMap,
                                    ABGeneral.AbDashboardWidgetDataType.Last12Month,
                                    ABGeneral.ABChartPallet.ColSemiContrast)
                             );
                        info.widgets.Add(new ABGeneral.ABIDashboardConfigWidgetDetail(3,
                                    ABGeneral.AbDashboardWidgetType.ReportBills,
                                    ABGeneral.AbDashboardWidgetDataType.Last12Month,
                                    ABGeneral.ABChartPallet.ColBulBluesh)
                             );
                        info.widgets.Add(new ABGeneral.ABIDashboardConfigWidgetDetail(4,
                                    ABGeneral.AbDashboardWidgetType.Top5TerritorySellers,
                                    ABGeneral.AbDashboardWidgetDataType.LastWeek,
                                    ABGeneral.ABChartPallet.ColDeepWater)
                             );
                        info.widgets.Add(new ABGeneral.ABIDashboardConfigWidgetDetail(5,
                                    ABGeneral.AbDashboardWidgetType.ItemStockAgeingWiseCounts,
                                    ABGeneral.AbDashboardWidgetDataType.LastWeek,
                                    ABGeneral.ABChartPallet.ColDarkBrownish)
                             );
                        info.widgets.Add(new ABGeneral.ABIDashboardConfigWidgetDetail(6,
                                    ABGeneral.AbDashboardWidgetType.ExportCumulativeData,
                                    ABGeneral.AbDashboardWidgetDataType.LastWeek,
                                    ABGeneral.ABChartPallet.ColPallet09)
                             );
                    }
                }

                // The whole info object, including any list left unfilled by the chosen mode,
                // becomes the payload.
                retObj.JsonDataTable = ABGeneral.ABConvert.ClassToJson(info);
                return AbGeneralFunction.ReturnOK(retObj);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABGeneral.ABServiceRetObject(APIReturnCode.Error, "API: DisplayDashboardConfiguration" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Returns gold and silver rates with their effective date for one metal-rate id.
        /// </summary>
        internal static ABGeneral.ABServiceRetObject Display_MetalRate(string id)
        {
            if (id == null) return new ABGeneral.ABServiceRetObject(APIReturnCode.InvalidUserInput, "Invalid Input : id");
            ABGeneral.ABServiceRetObject retObj = new ABGeneral.ABServiceRetObject(APIReturnCode.Error, Constants.RetMSG_Error);
            try
            {
                #region get user object //
                APIExtendedData apiData = APIExtendedData.GetExtendedData(retObj);
                if (apiData == null) return retObj;
                #endregion get user object

                string errorString = string.Empty;
                DataSet dsDataSet = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.DisplayMstMetalRate, out errorString,
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, id));
                if (!string.IsNullOrWhiteSpace(errorString)) return new ABGeneral.ABServiceRetObject(APIReturnCode.Error, errorString);

                // No rows returns OK with the "data not exist" message.
                if (ABGeneral.ABConvert.IsEmptyDataSet(dsDataSet)) return new ABGeneral.ABServiceRetObject(APIReturnCode.OK, Constants.RetMSG_DataNotExist);

                AbMetalRate info = new AbMetalRate();
                // Only the first row is read; any further rows the query returns are ignored.
                DataRow dr = dsDataSet.Tables[0].Rows[0];
                // The response id is the caller's id string, not a value read from the row.
                info.id = id;
                info.effective_from = ABConvert.ToDateTimeString(dr["effective_from"]);
                info.gold_rate = ABConvert.ToDouble(dr["gold_rate"]);
                info.silver_rate = ABConvert.ToDouble(dr["silver_rate"]);

                retObj.JsonDataTable = ABGeneral.ABConvert.ClassToJson(info);
                return AbGeneralFunction.ReturnOK(retObj);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABGeneral.ABServiceRetObject(APIReturnCode.Error, "API: Display_MetalRate" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Loads one party master in full: the master row, its two addresses, tax and bank fields,
        /// user-defined fields, attachments, contact persons and common properties, returned as one
        /// AbIPartyMaster.
        /// </summary>
        internal static ABGeneral.ABServiceRetObject Display_Party(APIExtendedData apiData, ABGeneral.AbMenuMaster master_type, string party_id)
        {
            if (party_id == null) return new ABGeneral.ABServiceRetObject(APIReturnCode.InvalidUserInput, "Invalid Input : party_id");
            ABGeneral.ABServiceRetObject retObj = new ABGeneral.ABServiceRetObject(APIReturnCode.Error, Constants.RetMSG_Error);
            try
            {
                // retObj is replaced by the permission result; anything but OK, such as a denied
                // MasterRead, is returned as is. On OK that same object is later filled and
                // returned.
                retObj = FABConfigurationService.CheckForUserPermission(apiData, master_type, AbDocumentRightBasedAction.MasterRead);
                if (retObj.ReturnCode != APIReturnCode.OK) return retObj;

                string errorString = string.Empty;
                DataSet dsDataSet = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.DisplayParty, out errorString,
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, party_id));
                if (!string.IsNullOrWhiteSpace(errorString)) return new ABGeneral.ABServiceRetObject(APIReturnCode.Error, errorString);

                // A missing party is reported with the PartyNotExist code, unlike the plain OK
                // used by the rate methods.
                if (ABGeneral.ABConvert.IsEmptyDataSet(dsDataSet)) return new ABGeneral.ABServiceRetObject(APIReturnCode.PartyNotExist, Constants.RetMSG_DataNotExist);

                ABGeneral.AbIPartyMaster info = new ABGeneral.AbIPartyMaster();
                DataRow dr = dsDataSet.Tables[0].Rows[0];
                // Guid columns go through ToGuid and then ToString, so the response always holds a
                // Guid string form.
                info.id = ABGeneral.ABConvert.ToGuid(dr["id"]).ToString();
                info.master_type = (AbMenuMaster)ABConvert.ToInt32(dr["master_type"]);
                info.name = ABGeneral.ABConvert.ToString(dr["name"]);
                // The code configuration is filled from the same row by DisplayCode through a ref
                // to the info field.
                DisplayCode(ref info.code_config, dr);
                info.print_name = ABGeneral.ABConvert.ToString(dr["print_name"]);
                info.under_ledger_id = ABGeneral.ABConvert.ToGuid(dr["under_ledger_id"]).ToString();
                info.is_subparty = ABConvert.ToBool(dr["is_subparty"]);
                info.is_common = ABConvert.ToBool(dr["is_common"]);
                info.gst_category = (AbPartyGSTCategory)ABConvert.ToInt32(dr["gst_category"]);
                info.goods_service = (AbServiceGoodsType)ABConvert.ToInt32(dr["goods_service"]);
                info.tax_style = (ABTaxStyle)ABConvert.ToInt32(dr["tax_style"]);
                info.inactive = ABGeneral.ABConvert.ToBool(dr["inactive"]);
                info.under_party_id = ABGeneral.ABConvert.ToGuid(dr["under_party_id"]).ToString();
                info.firm_type = ABGeneral.ABConvert.ToInt32(dr["firm_type"]);
                info.barcode_rate = (AbBatchRateCategory)ABConvert.ToInt32(dr["barcode_rate"]);
                info.territory_id = ABGeneral.ABConvert.ToGuid(dr["territory_id"]).ToString();
                info.contact_person = ABGeneral.ABConvert.ToString(dr["contact_person"]);
                info.id_name = ABConvert.ToString(dr["id_name"]);

                // A fresh address object is built from the billing_* columns; state and city carry
                // ids, while state_name and city_name carry display names.
                info.billing_address = new ABAddressInfo();
                info.billing_address.address = ABGeneral.ABConvert.ToString(dr["billing_address"]);
                info.billing_address.country = ABGeneral.ABConvert.ToString(dr["billing_country"]);
                info.billing_address.state = ABGeneral.ABConvert.ToGuid(dr["billing_state_id"]).ToString();
                info.billing_address.city = ABGeneral.ABConvert.ToGuid(dr["billing_city_id"]).ToString();
                info.billing_address.state_name = ABGeneral.ABConvert.ToString(dr["billing_state_name"]);
                info.billing_address.city_name = ABGeneral.ABConvert.ToString(dr["billing_city_name"]);
                info.billing_address.pin = ABGeneral.ABConvert.ToString(dr["billing_pin"]);
                info.billing_address.phone = ABGeneral.ABConvert.ToString(dr["billing_phone"]);
                info.billing_address.email = ABGeneral.ABConvert.ToString(dr["billing_email"]);
                info.billing_address.longitude = ABGeneral.ABConvert.ToString(dr["billing_longitude"]);
                info.billing_address.latitude = ABGeneral.ABConvert.ToString(dr["billing_latitude"]);

                // shipping_address_same is returned as stored, and the shipping address is still
                // read from its own columns whatever that flag says.
                info.shipping_address_same = ABConvert.ToBool(dr["shipping_address_same"]);
                info.shipping_address = new ABAddressInfo();
                info.shipping_address.address = ABGeneral.ABConvert.ToString(dr["shipping_address"]);
                info.shipping_address.country = ABGeneral.ABConvert.ToString(dr["shipping_country"]);
                info.shipping_address.state = ABGeneral.ABConvert.ToGuid(dr["shipping_state_id"]).ToString();
                info.shipping_address.city = ABGeneral.ABConvert.ToGuid(dr["shipping_city_id"]).ToString();
                info.shipping_address.state_name = ABGeneral.ABConvert.ToString(dr["shipping_state_name"]);
                info.shipping_address.city_name = ABGeneral.ABConvert.ToString(dr["shipping_city_name"]);
                info.shipping_address.pin = ABGeneral.ABConvert.ToString(dr["shipping_pin"]);
                info.shipping_address.phone = ABGeneral.ABConvert.ToString(dr["shipping_phone"]);
                info.shipping_address.email = ABGeneral.ABConvert.ToString(dr["shipping_email"]);
                info.shipping_address.longitude = ABGeneral.ABConvert.ToString(dr["shipping_longitude"]);
                info.shipping_address.latitude = ABGeneral.ABConvert.ToString(dr["shipping_latitude"]);

                info.gst = ABConvert.ToString(dr["gst"]); 
                info.gst_effective_from = ABConvert.ToDateTimeString(dr["gst_effective_from"]);
                info.cin = ABConvert.ToString(dr["cin"]);
                info.pan = ABConvert.ToString(dr["pan"]);
                info.dl_no = ABConvert.ToString(dr["dl_no"]);
                info.tds_applicable = ABConvert.ToBool(dr["tds_applicable"]);
                info.inactive_gstn = ABConvert.ToBool(dr["inactive_gstn"]);
                info.tax_from_party = ABConvert.ToBool(dr["tax_from_party"]);
                info.gst_based_tds = ABConvert.ToBool(dr["gst_based_tds"]);
                info.tds_section_id = ABConvert.ToGuid(dr["tds_section_id"]).ToString();

                info.payment_term_id = ABGeneral.ABConvert.ToGuid(dr["payment_term_id"]).ToString();
                info.price_category_id = ABGeneral.ABConvert.ToGuid(dr["price_category_id"]).ToString();
                info.party_category_id = ABGeneral.ABConvert.ToGuid(dr["party_category_id"]).ToString();
                info.sales_executive_id = ABGeneral.ABConvert.ToGuid(dr["sales_executive_id"]).ToString();
                info.agent_id = ABGeneral.ABConvert.ToGuid(dr["agent_id"]).ToString();
                info.transporter_id = ABGeneral.ABConvert.ToGuid(dr["transporter_id"]).ToString();
                info.root_map_id = ABGeneral.ABConvert.ToGuid(dr["root_map_id"]).ToString();

                info.credit_limit = ABGeneral.ABConvert.ToDouble(dr["credit_limit"]);
                info.max_credit_days = ABGeneral.ABConvert.ToInt32(dr["max_credit_days"]);

                info.interest_rate = ABGeneral.ABConvert.ToDouble(dr["interest_rate"]);
                info.distance = ABGeneral.ABConvert.ToDouble(dr["distance"]);

                info.bank_name = ABGeneral.ABConvert.ToString(dr["bank_name"]);
                info.bank_branch = ABGeneral.ABConvert.ToString(dr["bank_branch"]);
                info.bank_account_no = ABGeneral.ABConvert.ToString(dr["bank_account_no"]);
                info.bank_rtgs_no = ABGeneral.ABConvert.ToString(dr["bank_rtgs_no"]);

                info.facebook = ABGeneral.ABConvert.ToString(dr["facebook"]);
                info.website = ABGeneral.ABConvert.ToString(dr["website"]);
                info.twitter = ABGeneral.ABConvert.ToString(dr["twitter"]);
                info.skype = ABGeneral.ABConvert.ToString(dr["skype"]);
                info.linkedin = ABGeneral.ABConvert.ToString(dr["linkedin"]);

                // Exactly five user-defined values are returned, in column order udf1 to udf5.
                info.udf_list = new List<string>();
                info.udf_list.Add(ABConvert.ToString(dr["udf1"]));
                info.udf_list.Add(ABConvert.ToString(dr["udf2"]));
                info.udf_list.Add(ABConvert.ToString(dr["udf3"]));
                info.udf_list.Add(ABConvert.ToString(dr["udf4"]));
                info.udf_list.Add(ABConvert.ToString(dr["udf5"]));

                // The mobile-access columns are read as integers and count as true only when equal
                // to 1; any other number gives false.
                info.allow_mobile_access = ABGeneral.ABConvert.ToInt32(dr["allow_mobile_access"]) == 1;
                // Filled from the same column as allow_mobile_access, so both fields start out
                // equal in every response.
                info.allow_mobile_access_old = ABGeneral.ABConvert.ToInt32(dr["allow_mobile_access"]) == 1;
                info.mobile_access_password = ABGeneral.ABConvert.ToString(dr["mobile_access_password"]);
                info.customer_on_watch = ABGeneral.ABConvert.ToInt32(dr["customer_on_watch"]) == 1;

                // Fetches the party's FL names by enterprise, company and party id; retObj is
                // passed along to the helper as well.
                info.fl_names = GetFLNames(apiData, retObj,
                    apiData.enterprise_id,
                    apiData.company_id,
                    party_id);

                // Image bytes are resolved only when an attachment mode is configured; otherwise
                // info.image keeps its default, while the URL below is always set.
                if (FABUtilityService.GetAttachmentMode(apiData) != AbAttachmentMode.None) info.image = GetAttachmentBinary(apiData, master_type, party_id, dr["image"] as byte[]);
                info.image_url = GetAttachmentURL(apiData, master_type, party_id, URLType.MasterImageCase);
                // Uses info.id, the Guid string read from the row, rather than the raw party_id
                // the caller passed.
                info.attachments = Display_DocumentAttachmentList(apiData, info.id, true); 

                #region contact detail

                // errorString is reset before the contact query, but its result is never checked
                // here; an empty or invalid contact dataset simply adds no contacts.
                errorString = string.Empty;
                DataSet dsContactDataSet = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.DisplayPartyContactDetail, out errorString,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                        new QueryParamML(ParamTypeML.Guid, party_id));

                if (!AbValidateData.IsNotValidDataSet(dsContactDataSet))
                {
                    // Each contact row becomes one contact-person entry, added in the order the
                    // query returns them.
                    foreach (DataRow drtmp in dsContactDataSet.Tables[0].Rows)
                    {
                        AbIPartyContactPersonInfo detail = new AbIPartyContactPersonInfo();
                        detail.id = ABConvert.ToString(drtmp["id"]);
                        detail.name = ABConvert.ToString(drtmp["name"]);
                        detail.phone = ABConvert.ToString(drtmp["phone"]);
                        detail.email = ABConvert.ToString(drtmp["email"]);
                        detail.designation = ABConvert.ToString(drtmp["designation"]);
                        info.contact_detail.Add(detail);
                    }
                }

                #endregion contact detail

                // Common properties are built from the same master row and the party's Guid
                // string.
                info.common_property = Display_CommonProperty_Master(apiData, master_type, info.id, dr);

                retObj.JsonDataTable = ABGeneral.ABConvert.ClassToJson(info);
                return AbGeneralFunction.ReturnOK(retObj);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                // The error text names the API as "DisplayParty", without the underscore used in
                // the method name.
                return new ABGeneral.ABServiceRetObject(APIReturnCode.Error, "API: DisplayParty" + Environment.NewLine + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Returns one item specification type: id, name, input type and its parent as an id/name
        /// pair, after a MasterRead permission check.
        /// </summary>
        internal static ABGeneral.ABServiceRetObject Display_ItemSpecificationType(ABGeneral.AbMenuMaster master_type, string id)
        {
            if (id == null) return new ABGeneral.ABServiceRetObject(APIReturnCode.InvalidUserInput, "Invalid Input : id");
            ABGeneral.ABServiceRetObject retObj = new ABGeneral.ABServiceRetObject(APIReturnCode.Error, Constants.RetMSG_Error);
            // info is created before the try, so the only work done outside exception handling is
            // this construction and the null check.
            ABGeneral.ABIItemSpecificationType info = new ABGeneral.ABIItemSpecificationType();
            try
            {
                #region get user object //
                APIExtendedData apiData = APIExtendedData.GetExtendedData(retObj);
                if (apiData == null) return retObj;
                #endregion get user object

                // Permission is checked only after the caller context resolves, and a non-OK
                // result is returned unchanged.
                retObj = FABConfigurationService.CheckForUserPermission(apiData, master_type, AbDocumentRightBasedAction.MasterRead);
                if (retObj.ReturnCode != APIReturnCode.OK) return retObj;

                string errorString = string.Empty;
                DataSet dsDataSet = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.DisplayItemSpecificationType, out errorString,
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, id));

                if (!string.IsNullOrWhiteSpace(errorString)) return new ABGeneral.ABServiceRetObject(APIReturnCode.Error, errorString);

                // A missing record gives NoRecordFound with a fixed message, unlike the OK plus
                // "data not exist" used by the rate methods.
                if (ABGeneral.ABConvert.IsEmptyDataSet(dsDataSet)) return new ABGeneral.ABServiceRetObject(APIReturnCode.NoRecordFound, "No Record Found");

                DataRow dr = dsDataSet.Tables[0].Rows[0];
                info.id = ABGeneral.ABConvert.ToGuid(dr["id"]).ToString();
                info.name = ABGeneral.ABConvert.ToString(dr["name"]);
                info.input_type = (ABGeneral.ABSpecificationInputType)ABGeneral.ABConvert.ToInt32(dr["input_type"]);
                // Parent id and name are read as plain strings (no Guid conversion) and set
                // together on the parent pair.
                info.parent.SetValue(ABGeneral.ABConvert.ToString(dr["parent_id"]), ABGeneral.ABConvert.ToString(dr["parent_name"]));

                retObj.JsonDataTable = ABGeneral.ABConvert.ClassToJson(info);
                return AbGeneralFunction.ReturnOK(retObj);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABGeneral.ABServiceRetObject(APIReturnCode.Error, "API: Display_ItemSpecificationType" + Environment.NewLine + ex.Message.ToString());
            }
        }
    }
}
