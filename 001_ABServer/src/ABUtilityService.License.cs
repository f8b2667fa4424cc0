/*
 * Builds a license for one enterprise from its subscription rows, encrypts it and stores it, tying
 * the license to the requesting machine unless the mode is Offline. After input checks, the
 * subscription query fills a LicenseResponse. A second query finds any saved license record, which
 * decides between inserting a new record and updating the existing one after a machine check. The
 * encrypted JSON is both stored as bytes and returned in JsonDataTable.
 */
namespace ABServer
{
    using System;
    using System.Data;
    using System.Collections.Generic;
    using ABGeneral;

    public partial class ABUtilityService : IABUtilityService
    {
        public ABServiceRetObject GenerateLicense(string enterprise_id, string machine_info)
        {
            // Both input checks run before any database access, so bad input never reaches a
            // query.
            if (!AbValidateData.IsValidGUID(enterprise_id))
            {
                return new ABServiceRetObject(APIReturnCode.Error_Invalid_Input, "Invalid Input : enterprise_id");
            }

            if (!AbValidateData.IsValidString(machine_info))
            {
                return new ABServiceRetObject(APIReturnCode.Error_Invalid_Input, "Invalid Input : machine_info");
            }

            string errMsg = string.Empty;
            DataSet ds = DataAccess.GetData(null, DatabaseType.Static, DataAccess.GetQuerySubType.GetSubscriptionInfoForEnterprise, out errMsg, new QueryParamML(ParamTypeML.Guid, enterprise_id, 0));
            // A non-blank errMsg means the query itself failed, so it is reported as an exception
            // and not as bad input.
            if (!string.IsNullOrWhiteSpace(errMsg))
            {
                return new ABServiceRetObject(APIReturnCode.Error_Exception, errMsg);
            }

            // With no subscription rows the enterprise is treated as unknown and reported as an
            // invalid enterprise_id.
            if (ABConvert.IsEmptyDataSet(ds))
            {
                return new ABServiceRetObject(APIReturnCode.Error_Invalid_Input, "Invalid Input : enterprise_id");
            }

            // license_mode and amc_upto come only from the first row; other rows supply company
            // entries only.
            DataRow dr = ds.Tables[0].Rows[0];

            LicenseResponse lrobj = new LicenseResponse();
            lrobj.enterprise_id = enterprise_id;
            lrobj.machine_info = machine_info;
            lrobj.license_mode = (ABLicenseMode)ABConvert.ToInt32(dr["register_for"]);
            lrobj.amc_upto = ABConvert.ToDateTimeString(dr["amc_upto"]);

            // Every row, the first included, adds one company entry, so three subscription rows
            // give three company_detail items.
            foreach (DataRow drFinal in ds.Tables[0].Rows)
            {
                LicenseResponseComapnyInfo lrobjc = new LicenseResponseComapnyInfo();
                lrobjc.company_id = ABConvert.ToString(drFinal["company_id"]);
                lrobjc.from_period = ABConvert.ToString(drFinal["from_period"]);
                lrobjc.to_period = ABConvert.ToString(drFinal["to_period"]);
                lrobjc.product_type = (ABSubscriptionProductType)ABConvert.ToInt32(drFinal["product_type"]);
                lrobjc.allowed_user = ABConvert.ToInt32(drFinal["allowed_users"]);
                lrobj.company_detail.Add(lrobjc);
            }

            // Whether this lookup returns a row decides below between inserting a new record and
            // updating the existing one.
            DataSet dsSavedData = DataAccess.GetData(null, DatabaseType.Static, DataAccess.GetQuerySubType.GetLicenseManager, out errMsg, new QueryParamML(ParamTypeML.Guid, enterprise_id, 0));
            if (!string.IsNullOrWhiteSpace(errMsg))
            {
                return new ABServiceRetObject(APIReturnCode.Error_Exception, errMsg);
            }

            string info = ABConvert.Encrypt(ABConvert.ClassToJson(lrobj));
            bool fbool = false;
            byte[] benc = ABConvert.StringToByteArray(info, 0x1388, out fbool);
            // This placeholder is always replaced by the SetData result before it is returned.
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error_Exception, "Error");
            List<SetDataInfo> sdif = new List<SetDataInfo>();
            if (ABConvert.IsEmptyDataSet(dsSavedData))
            {
                // On the first request a record is inserted with a new Guid and the current local
                // time.
                sdif.Add(new SetDataInfo(DatabaseType.Static, DataAccess.SetQuerySubType.SaveLicenseManager, new QueryParamML(ParamTypeML.Guid, Guid.NewGuid(), 0), new QueryParamML(ParamTypeML.DateTime, DateTime.Now, 0), new QueryParamML(ParamTypeML.Guid, enterprise_id, 0), new QueryParamML(ParamTypeML.Binary, benc, 0)));
            }
            else
            {
                // For non-Offline modes the saved license binds the enterprise to its first
                // machine; Offline skips the check, so a new machine_info simply overwrites the
                // old one.
                if (lrobj.license_mode != ABLicenseMode.Offline)
                {
                    // Empty saved bytes, JSON that does not parse, and a different machine each
                    // reject; the messages differ only in trailing dots, which tells the three
                    // cases apart.
                    string saved = ABConvert.ByteArrayToString(dsSavedData.Tables[0].Rows[0]["info"] as byte[]);
                    if (string.IsNullOrWhiteSpace(saved))
                    {
                        return new ABServiceRetObject(APIReturnCode.Error_Invalid_Input, "Invalid Input : Machine info changed");
                    }

                    saved = ABConvert.Decrypt(saved);
                    LicenseResponse lrSaved = ABConvert.JsonToClass(typeof(LicenseResponse), saved) as LicenseResponse;
                    if (lrSaved == null)
                    {
                        return new ABServiceRetObject(APIReturnCode.Error_Invalid_Input, "Invalid Input : Machine info changed.");
                    }

                    if (machine_info != lrSaved.machine_info)
                    {
                        return new ABServiceRetObject(APIReturnCode.Error_Invalid_Input, "Invalid Input : Machine info changed..");
                    }
                }

                // The update writes the new encrypted blob for this enterprise_id.
                sdif.Add(new SetDataInfo(DatabaseType.Static, DataAccess.SetQuerySubType.UpdateLicenseManager, new QueryParamML(ParamTypeML.Guid, enterprise_id, 0), new QueryParamML(ParamTypeML.Binary, benc, 0)));
            }

            ret = DataAccess.SetData(null, sdif);
            // A failed write is passed back as is, without the license string.
            if (ret.ReturnCode != APIReturnCode.OK) return ret;
            ret.JsonDataTable = info;
            return AbGeneralFunction.ReturnOK(ret);
        }
    }
}
