/*
 * Adds per-account training columns to the first table of an account dataset and fills them from
 * training detail rows in the support database. Six columns are created for each of levels 1 to 5,
 * plus one finished flag. The training query returns one row per enterprise and level. Each
 * account row is matched to its training rows by enterprise_id.
 */
using System;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.ServiceModel.Activation;
using System.Data;

using System.Xml.Serialization;

namespace ABServer
{
    internal static partial class FABInternalCRMService
    {
        private static void ModifyDataset_AccountTrainingStatus(DataSet ds)
        {
            // An invalid input set returns before any column is added, so callers then see no
            // training columns at all.
            if (ABGeneral.AbValidateData.IsNotValidDataSet(ds) == true) return;
            string sError = "";

            ds.Tables[0].Columns.Add(@"training_finished");
            for (int i = 1; i <= 5; i++)
            {
                ds.Tables[0].Columns.Add(@"training_manager_level" + i);
                ds.Tables[0].Columns.Add(@"training_total_count_level" + i, typeof(int));
                ds.Tables[0].Columns.Add(@"training_total_duration_level" + i, typeof(int));
                ds.Tables[0].Columns.Add(@"training_status_level" + i);
                ds.Tables[0].Columns.Add(@"training_satisfaction_level" + i, typeof(int));
                ds.Tables[0].Columns.Add(@"training_remark_level" + i);
            }

            // Count, minutes and the ordered remark list cover every detail row of the enterprise
            // and level. Manager, status and satisfaction come only from that group's most
            // recently updated row.
            var dsTraining = FABDataService.GetMisc(null, @" select t.enterprise_id, t.level, count(*) as total_count, sum(t.duration_in_minute) as duration_in_minute,
 crm_user.name as manager_name, det.level_status, det.satisfaction_level,
 (select group_concat(internal_remark order by updated_at) from crmtrn_training_detail where enterprise_id = t.enterprise_id and level = t.level) as internal_remark,
 (select count(*) from crmtrn_training_detail where enterprise_id = t.enterprise_id and ifnull(training_finished, 0) = 1) as training_finished
 from crmtrn_training_detail t
 left outer join crmtrn_training_detail det on det.id = (select id from crmtrn_training_detail where enterprise_id = t.enterprise_id and level = t.level order by updated_at desc limit 1)
 left outer join crm_user on crm_user.id = det.manager_id
 group by t.enterprise_id, t.level ", ABGeneral.DatabaseType.Support, out sError, true);
            // If this query yields nothing valid, the new columns stay in place but remain empty
            // for every account.
            if (ABGeneral.AbValidateData.IsNotValidDataSet(dsTraining) == true) return;

            foreach (DataRow drAccount in ds.Tables[0].Rows)
            {
                // Doubling single quotes keeps the id valid in the Select filter, so O'Neil
                // becomes 'O''Neil'.
                var drsTraining = dsTraining.Tables[0].Select(@"enterprise_id = '" + ABGeneral.ABConvert.ToString(drAccount["enterprise_id"]).Replace("'", "''") + @"'");
                if (drsTraining == null || drsTraining.Length == 0) continue;

                // The finished count is per enterprise, so any matching row carries it. It reads
                // Yes only when that count is exactly 1.
                drAccount["training_finished"] = ABGeneral.ABConvert.ToInt32(drsTraining[0]["training_finished"]) == 1 ? @"Yes" : @"No";

                foreach (DataRow drTraining in drsTraining)
                {
                    int iLevel = ABGeneral.ABConvert.ToInt32(drTraining["level"]);
                    // Only levels 1 to 5 have columns, so other levels are skipped.
                    if (iLevel < 1 || iLevel > 5) continue;

                    drAccount[@"training_manager_level" + iLevel] = ABGeneral.ABConvert.ToString(drTraining["manager_name"]);
                    drAccount[@"training_total_count_level" + iLevel] = ABGeneral.ABConvert.ToInt32(drTraining["total_count"]);
                    drAccount[@"training_total_duration_level" + iLevel] = ABGeneral.ABConvert.ToInt32(drTraining["duration_in_minute"]);
                    // A status number with no enum name is stored as its digits.
                    drAccount[@"training_status_level" + iLevel] = ((ABGeneral.ABTrainingLevelStatus)ABGeneral.ABConvert.ToInt32(drTraining["level_status"])).ToString();
                    drAccount[@"training_satisfaction_level" + iLevel] = ABGeneral.ABConvert.ToInt32(drTraining["satisfaction_level"]);
                    drAccount[@"training_remark_level" + iLevel] = ABGeneral.ABConvert.ToString(drTraining["internal_remark"]);
                }
            }
        }
    }
}
