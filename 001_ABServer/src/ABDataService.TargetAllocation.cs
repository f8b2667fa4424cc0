/*
 * Replaces the stored target allocations for one target template. It loads the template to learn
 * its scope and periodicity, then builds a filter clause for the rows already stored. It queues a
 * delete of the matching rows, then one insert per detail row, and submits the list through
 * DataAccess.SetData. Period dates for each row come from the filter year, with the year running
 * from April to March. ToSqlGuidInList cuts comma-separated id strings down to the parseable GUIDs
 * for the IN lists.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Reflection;
using System.Runtime.Serialization.Json;
using ABGeneral;

namespace ABServer
{
    public partial class ABDataService : IABDataService
    {
        public ABServiceRetObject SaveTargetAllocation(AbITargetAllocation info)
        {
            // A null info returns InvalidInput before any field of it is read.
            if (info == null) return (new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : info"));
            // serviceReturn starts as a generic error; GetExtendedData receives it, and it is
            // returned unchanged when no extended data comes back.
            ABServiceRetObject serviceReturn = new ABServiceRetObject(APIReturnCode.Error, "Error");

            try
            {
                APIExtendedData extendedData = APIExtendedData.GetExtendedData(serviceReturn);
                if (extendedData == null) return serviceReturn;

                // An expired subscription returns before any read or write.
                if (FABDataService.IsSubscriptionExpired(extendedData))
                {
                    return (new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired"));
                }

                List<SetDataInfo> dataInfo = new List<SetDataInfo>();
                string strWhere = "";

                // The template is loaded first because its common_target_for_all, target_on and
                // periodicity shape both the delete filter and the dates of each row; a failed
                // load is returned as it is.
                serviceReturn = FABDataService.Display_TargetTemplate(extendedData, info.filter.template_id);
                if (serviceReturn.ReturnCode != APIReturnCode.Success) return serviceReturn;
                AbITargetTemplateInfo item = ABConvert.JsonToClass(typeof(AbITargetTemplateInfo), serviceReturn.JsonDataTable) as AbITargetTemplateInfo;

                // Rows are narrowed by target_for ids only when the template has no common target
                // and ids were supplied; otherwise every row of the template and year stays in
                // scope.
                if (item.common_target_for_all == false && !string.IsNullOrWhiteSpace(info.filter.target_for_id))
                    strWhere += " and target_for_id is not null and target_for_id in ('" + ToSqlGuidInList(info.filter.target_for_id) + "') ";
                if (item.target_on != AbTargetOn.None && !string.IsNullOrWhiteSpace(info.filter.target_on_id))
                    strWhere += " and target_on_id is not null and target_on_id in ('" + ToSqlGuidInList(info.filter.target_on_id) + "') ";

                // Periodic templates match on for_year alone; DoNotPrepareInAdvance matches rows
                // whose from_date or to_date falls within the filter's from_date..to_date,
                // formatted as yyyy-MM-dd.
                if (item.periodicity != AbTargetPeriodicity.DoNotPrepareInAdvance)
                    strWhere += " and for_year = " + info.filter.for_year;
                else
                    strWhere += " and (" +
                           "     (from_date >= '" + ABConvert.ToDateTimeFromString(info.filter.from_date).ToString("yyyy-MM-dd") + "' and from_date <= '" + ABConvert.ToDateTimeFromString(info.filter.to_date).ToString("yyyy-MM-dd") + "') " +
                           "     OR (to_date >= '" + ABConvert.ToDateTimeFromString(info.filter.from_date).ToString("yyyy-MM-dd") + "' and to_date <= '" + ABConvert.ToDateTimeFromString(info.filter.to_date).ToString("yyyy-MM-dd") + "') " +
                           " ) ";

                // The delete goes into the list ahead of the inserts, so allocations in scope are
                // removed before the new rows are written; strWhere is passed as ReplaceInQuery
                // text.
                dataInfo.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteTargetAllocation, new QueryParamML[] { new QueryParamML(ParamTypeML.Guid, extendedData.enterprise_id), new QueryParamML(ParamTypeML.Guid, extendedData.company_id), new QueryParamML(ParamTypeML.Int, (int)info.filter.master_type), new QueryParamML(ParamTypeML.Guid, info.filter.template_id), new QueryParamML(ParamTypeML.ReplaceInQuery, strWhere) }));

                // With no detail rows, only the delete is queued, so the save clears the
                // allocations in scope.
                if (info.detail != null && info.detail.Count > 0)
                {
                    foreach (AbITargetAllocationRow row in info.detail)
                    {
                        // The filter's own range is the default, and it is kept for any
                        // periodicity not handled below.
                        string fromDate = info.filter.from_date;
                        string toDate = info.filter.to_date;
                        int fromMonth = 0;
                        int fromYear = 0;

                        if (item.periodicity == AbTargetPeriodicity.label_Monthly) {
                            // Monthly indexes count from April: index 1 gives month 4, while index
                            // 10 gives 13, which rolls over to January of for_year + 1.
                            fromMonth = row.period_index + 3;
                            fromYear = info.filter.for_year;
                            if (fromMonth > 12) { fromYear++; fromMonth -= 12; }
                            fromDate = ABConvert.ToDateTimeString(new DateTime(fromYear, fromMonth, 1));
                            toDate = ABConvert.ToDateTimeString(ABConvert.ToMonthEndDate(fromYear, fromMonth));
                        }
                        else if (item.periodicity == AbTargetPeriodicity.label_Quarterly)
                        {
                            // Quarters also start in April: index 4 covers January to March of the
                            // following year, and toDate is the end of the month two after
                            // fromMonth, so 4 gives the end of June.
                            if (row.period_index == 1) { fromMonth = 4; fromYear = info.filter.for_year; }
                            else if (row.period_index == 2) { fromMonth = 7; fromYear = info.filter.for_year; }
                            else if (row.period_index == 3) { fromMonth = 10; fromYear = info.filter.for_year; }
                            else if (row.period_index == 4) { fromMonth = 1; fromYear = info.filter.for_year + 1; }

                            fromDate = ABConvert.ToDateTimeString(new DateTime(fromYear, fromMonth, 1));
                            toDate = ABConvert.ToDateTimeString(ABConvert.ToMonthEndDate(fromYear, fromMonth + 2));
                        }
                        else if (item.periodicity == AbTargetPeriodicity.label_Annually)
                        {
                            // An annual row covers 1 April of for_year through the end of March of
                            // the next year.
                            fromDate = ABConvert.ToDateTimeString(new DateTime(info.filter.for_year, 4, 1));
                            toDate = ABConvert.ToDateTimeString(ABConvert.ToMonthEndDate(info.filter.for_year + 1, 3));
                        }

                        // Each inserted row gets a fresh Guid and the current local time, along
                        // with its period index, dates, target, incentive and slab index.
                        dataInfo.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveTargetAllocation, new QueryParamML[] { new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()), new QueryParamML(ParamTypeML.DateTime, DateTime.Now), new QueryParamML(ParamTypeML.Guid, extendedData.enterprise_id), new QueryParamML(ParamTypeML.Guid, extendedData.company_id), new QueryParamML(ParamTypeML.Int, (int)info.filter.master_type), new QueryParamML(ParamTypeML.Guid, info.filter.template_id), new QueryParamML(ParamTypeML.Guid, row.target_for_id), new QueryParamML(ParamTypeML.Guid, row.target_on_id), new QueryParamML(ParamTypeML.Int, info.filter.for_year), new QueryParamML(ParamTypeML.Int, row.period_index), new QueryParamML(ParamTypeML.Date, fromDate), new QueryParamML(ParamTypeML.Date, toDate), new QueryParamML(ParamTypeML.Decimal, row.target), new QueryParamML(ParamTypeML.Decimal, row.incentive), new QueryParamML(ParamTypeML.Int, row.slab_index) }));
                    }
                }
                // The queued delete and inserts go to SetData in that order, and its result
                // becomes the method's result.
                return DataAccess.SetData(extendedData, dataInfo);
            }
            catch (Exception ex)
            {
                // Any exception is logged, and an Error result carrying the message is returned.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return (new ABServiceRetObject(APIReturnCode.Error, "API: SaveTargetAllocation" + Environment.NewLine + ex.Message.ToString()));
            }
        }

        /// <summary>
        /// Single quotes are stripped, the string is split on commas and only entries that
        /// Guid.TryParse accepts are kept, joined by "','" for the caller's surrounding quotes;
        /// "guid1,abc,guid2" becomes "guid1','guid2".
        /// </summary>
        private static string ToSqlGuidInList(string ids)
        {
            List<string> validIds = new List<string>();
            foreach (string id in ids.Replace("'", "").Split(','))
            {
                Guid parsed;
                if (Guid.TryParse(id, out parsed)) validIds.Add(id);
            }
            return string.Join("','", validIds);
        }
    }
}
