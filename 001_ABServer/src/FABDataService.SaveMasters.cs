/*
 * Validates and saves master records of several kinds, one method per kind, and most methods
 * follow the same path. A method first calls DataValidationMaster with its menu kind, the record,
 * its id and name, and a shared list of pending write steps. Any non-success result is handed
 * straight back. Some methods then run an extra duplicate or permission check against the
 * database. The method then appends SetDataInfo write steps, each a query kind with an ordered
 * parameter array, and returns the result of passing the whole list to DataAccess.SetData; the
 * template savers queue a delete step before one save step per detail row.
 */
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;

using ABGeneral;

namespace ABServer
{
    internal static partial class FABDataService
    {
        /// <summary>
        /// Saves one item specification value. After validation it queues a single write carrying
        /// the value's name and the id of the specification it belongs to. master.specification
        /// must be non-null, since its id is read for the last parameter.
        /// </summary>
        internal static ABGeneral.ABServiceRetObject SaveUpdate_ItemSpecificationValue(APIExtendedData apiData, bool is_new_mode, ABGeneral.ABIItemSpecificationValue master)
		{
			// This is the shared batch of pending writes. It is passed into validation first, so
			// any step queued there comes ahead of the save step added below, and SetData receives
			// all of them together.
			List<SetDataInfo> queryInfoList = new List<SetDataInfo>();

			// This master has no code settings of its own, so a local null is passed by ref to
			// validation and is not read afterwards in this method.
			ABGeneral.ABMasterCodeConfig code_config = null;
			// It starts at the enum default and is passed by ref to validation. The value is not
			// used after that here.
			ABGeneral.AbApprovalStatus approval_status = default(ABGeneral.AbApprovalStatus);
            ABGeneral.ABServiceRetObject retObject;

            // Validation receives the menu kind, whether this is an insert or an edit, the record
            // object, its id and name, and the pending list.
            retObject = DataValidationMaster(apiData, ABGeneral.AbMenuMaster.ItemSpecificationValue, is_new_mode, master, ref code_config, ref approval_status, master.id, master.name, null, queryInfoList);
            // Any non-success code from validation ends the save before this method queues
            // anything, so SetData never runs for a rejected record.
            if (retObject.ReturnCode != ABGeneral.APIReturnCode.Success) { return retObject; }

            // The parameters form an ordered array, so adding or moving one means the query kind
            // it is paired with has to agree. The menu kind is sent as its GetHashCode; for an
            // int-backed enum that is its numeric value.
            queryInfoList.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.SaveItemSpecificationValues, new QueryParamML[]
            {
                new QueryParamML(ParamTypeML.Guid, master.id),
                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),  
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.String, master.name, 50),  
                new QueryParamML(ParamTypeML.Int, ABGeneral.AbMenuMaster.ItemSpecificationValue.GetHashCode()), 

                new QueryParamML(ParamTypeML.Guid, master.specification.id)  
            }));

            // SetData receives every queued step, including any added during validation, and its
            // result object is returned to the caller unchanged.
            return DataAccess.SetData(apiData, queryInfoList);
        }
		
        /// <summary>
        /// Saves an item specification template as a header name plus an ordered list of
        /// specifications. A delete step keyed by enterprise, company and template id is queued
        /// ahead of one save step per detail, so master.detail replaces the stored list on every
        /// save.
        /// </summary>
        internal static ABGeneral.ABServiceRetObject SaveUpdate_ItemSpecificationTemplate(APIExtendedData apiData, bool is_new_mode, ABGeneral.ABIItemSpecificationTemplate master)
		{
			List<SetDataInfo> queryInfoList = new List<SetDataInfo>();

			ABGeneral.ABMasterCodeConfig code_config = null;
			ABGeneral.AbApprovalStatus approval_status = default(ABGeneral.AbApprovalStatus);
            ABGeneral.ABServiceRetObject retObject;

            retObject = DataValidationMaster(apiData, ABGeneral.AbMenuMaster.ItemSpecificationTemplate, is_new_mode, master, ref code_config, ref approval_status, master.id, master.name, null, queryInfoList);
            if (retObject.ReturnCode != ABGeneral.APIReturnCode.Success) { return retObject; }

            // The delete is added before the loop so that it precedes every insert in the list
            // handed to SetData. Moving it after the loop would queue the delete behind the new
            // rows.
            queryInfoList.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.DeleteItemSpecificationTemplate, new QueryParamML[] 
            {
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.Guid, master.id)
            }));

            // Sequence numbers start at 1 and follow the order of master.detail; for three details
            // the rows get 1, 2 and 3. An empty detail list queues only the delete step, besides
            // anything added during validation.
            int detail_sequence = 1;
            // master.detail must be non-null, and each detail's specification must be set, because
            // their members are read without checks.
            foreach (ABGeneral.ABIItemSpecificationTemplateDetail detail in master.detail)
            {
                // Every detail row repeats the template id and name. No separate header step is
                // queued here.
                queryInfoList.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.SaveItemSpecificationTemplate, new QueryParamML[]
                {
                    new QueryParamML(ParamTypeML.Guid, detail.id),
                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),  
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid, master.id),  
                    new QueryParamML(ParamTypeML.String, master.name, 50),  
                    new QueryParamML(ParamTypeML.Int, ABGeneral.AbMenuMaster.ItemSpecificationTemplate.GetHashCode()), 
                    new QueryParamML(ParamTypeML.Int, detail_sequence), 
                    new QueryParamML(ParamTypeML.Guid, detail.specification.id)  
                }));
                // The counter is incremented after the add, so the current row keeps the number it
                // was built with.
                detail_sequence++; 
            }

            return DataAccess.SetData(apiData, queryInfoList);
        }
		
		/// <summary>
		/// Saves a city, which carries a parent id, a code and an inactive flag. This is the only
		/// saver here that guards against a null master, and the only one that checks the name
		/// through FABGenericService.
		/// </summary>
		internal static ABGeneral.ABServiceRetObject SaveUpdate_City(APIExtendedData apiData, bool is_new_mode, ABGeneral.AbISingleLineMaster master)
		{
            // This guard must come first. The next line and the ref argument to validation both
            // reach into master, which would throw on null.
            if (master == null) { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.Error, "SaveUpdate_City: master is null"); }
            // A missing code config is replaced with an empty one, so a real object sits in the
            // field that is passed by ref to validation.
            if (master.code_config == null) { master.code_config = new ABGeneral.ABMasterCodeConfig(); }

			List<SetDataInfo> queryInfoList = new List<SetDataInfo>();

			ABGeneral.AbApprovalStatus approval_status = default(ABGeneral.AbApprovalStatus);
            ABGeneral.ABServiceRetObject retObject;

            // Unlike the template savers, this passes the record's own code_config field by ref.
            // Whatever validation assigns lands on master itself, and that is what the save step
            // below reads.
            retObject = DataValidationMaster(apiData, ABGeneral.AbMenuMaster.City, is_new_mode, master, ref master.code_config, ref approval_status, master.id, master.name, null, queryInfoList);
            if (retObject.ReturnCode != ABGeneral.APIReturnCode.Success) { return retObject; }

            // Validation can reassign the ref field, so it is checked again before its code is
            // read for the save parameters.
            if (master.code_config == null) { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.Error, "SaveUpdate_City: code_config is null"); }

            // The name check runs only after validation succeeds. It passes the city id, name, a
            // zero and the parent id, and any non-success result is returned unchanged with
            // nothing saved.
            retObject = FABGenericService.IsDuplicateMasterName(apiData, ABGeneral.AbMenuMaster.City, master.id, master.name, 0, master.parent);
			if (retObject.ReturnCode != ABGeneral.APIReturnCode.Success) { return retObject; }
			
			// The code is sent twice: as a string with length 4 and as an integer from
			// ABConvert.ToInt32. The inactive flag follows the code, and the parent id sits right
			// after the menu kind.
			queryInfoList.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.SaveCityMaster, new QueryParamML[]
            {
				new QueryParamML(ParamTypeML.Guid, master.id), 
				new QueryParamML(ParamTypeML.DateTime, DateTime.Now),  
				new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),  
				new QueryParamML(ParamTypeML.Guid, apiData.company_id),  
                new QueryParamML(ParamTypeML.String, master.name, 50),  
                new QueryParamML(ParamTypeML.Int, ABGeneral.AbMenuMaster.City.GetHashCode()), 

                new QueryParamML(ParamTypeML.Guid, master.parent), 
                new QueryParamML(ParamTypeML.String, master.code_config.code, 4), 
                new QueryParamML(ParamTypeML.Int, ABGeneral.ABConvert.ToInt32(master.code_config.code)), 
                new QueryParamML(ParamTypeML.Bool, master.inactive) 
            }));
			
            return DataAccess.SetData(apiData, queryInfoList);
		}

        /// <summary>
        /// Saves an expense head with the same fields as a city, but without a name check or a null
        /// guard. master must be non-null, because taking ref master.code_config on a null
        /// reference throws.
        /// </summary>
        internal static ABGeneral.ABServiceRetObject SaveUpdate_ExpenseHeadMaster(APIExtendedData apiData, bool is_new_mode, ABGeneral.AbISingleLineMaster master)
        {
            List<SetDataInfo> queryInfoList = new List<SetDataInfo>();

            ABGeneral.AbApprovalStatus approval_status = default(ABGeneral.AbApprovalStatus);
            ABGeneral.ABServiceRetObject retObject;

            retObject = DataValidationMaster(apiData, ABGeneral.AbMenuMaster.ExpenseHeadMaster, is_new_mode, master, ref master.code_config, ref approval_status, master.id, master.name, null, queryInfoList);
            if (retObject.ReturnCode != ABGeneral.APIReturnCode.Success) { return retObject; }

            // Validation may leave the field null, and the code is read from it just below. A null
            // here is therefore returned as an error result.
            if (master.code_config == null) { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.Error, "SaveUpdate_ExpenseHeadMaster: code_config is null"); }

            // Here the parent id comes before the menu kind, the reverse of the city parameters.
            // The two arrays cannot be swapped between query kinds without reordering.
            queryInfoList.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.SaveExpenseHeadMaster, new QueryParamML[]
            {
                new QueryParamML(ParamTypeML.Guid, master.id), 
                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),  
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),  
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),  
                new QueryParamML(ParamTypeML.String, master.name, 50),  
                new QueryParamML(ParamTypeML.Guid, master.parent), 
                new QueryParamML(ParamTypeML.Int, ABGeneral.AbMenuMaster.ExpenseHeadMaster.GetHashCode()), 

                new QueryParamML(ParamTypeML.String, master.code_config.code, 4), 
                new QueryParamML(ParamTypeML.Int, ABGeneral.ABConvert.ToInt32(master.code_config.code)), 
                new QueryParamML(ParamTypeML.Bool, master.inactive) 
            	}));

            return DataAccess.SetData(apiData, queryInfoList);
        }

        /// <summary>
        /// Saves an investment master and sends master.type as an integer alongside the name and
        /// code. The menu kind is the last parameter here, rather than following the name.
        /// </summary>
        internal static ABGeneral.ABServiceRetObject SaveUpdate_Investment(APIExtendedData apiData, bool is_new_mode, ABGeneral.AbIInvestmentMaster master)
        {
            List<SetDataInfo> queryInfoList = new List<SetDataInfo>();

            ABGeneral.AbApprovalStatus approval_status = default(ABGeneral.AbApprovalStatus);
            ABGeneral.ABServiceRetObject retObject;

            // master must be non-null, and its code_config must be non-null after validation,
            // because the save step reads code_config.code without a check.
            retObject = DataValidationMaster(apiData, ABGeneral.AbMenuMaster.InvestmentMaster, is_new_mode, master, ref master.code_config, ref approval_status, master.id, master.name, null, queryInfoList);
            if (retObject.ReturnCode != ABGeneral.APIReturnCode.Success) { return retObject; }

            queryInfoList.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.SaveInvestmentMaster, new QueryParamML[]
            {
                new QueryParamML(ParamTypeML.Guid, master.id), 
                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),  
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),  
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),  
                new QueryParamML(ParamTypeML.String, master.name, 50),  
                new QueryParamML(ParamTypeML.Int, master.type.GetHashCode()),  

                new QueryParamML(ParamTypeML.String, master.code_config.code, 4), 
                new QueryParamML(ParamTypeML.Int, ABGeneral.ABConvert.ToInt32(master.code_config.code)), 
                new QueryParamML(ParamTypeML.Bool, master.inactive),
                new QueryParamML(ParamTypeML.Int, ABGeneral.AbMenuMaster.InvestmentMaster.GetHashCode()) 
            	}));

            return DataAccess.SetData(apiData, queryInfoList);
        }

        /// <summary>
        /// Saves a free item template. Each detail row carries an item id and a quantity and is
        /// numbered from 1 in list order.
        /// </summary>
        internal static ABGeneral.ABServiceRetObject SaveUpdate_FreeItemTemplate(APIExtendedData apiData, bool is_new_mode, ABGeneral.ABIFreeItemTemplate master)
		{
			List<SetDataInfo> queryInfoList = new List<SetDataInfo>();

			ABGeneral.ABMasterCodeConfig code_config = null;
			ABGeneral.AbApprovalStatus approval_status = default(ABGeneral.AbApprovalStatus);
            ABGeneral.ABServiceRetObject retObject;

            retObject = DataValidationMaster(apiData, ABGeneral.AbMenuMaster.FreeItemTemplate, is_new_mode, master, ref code_config, ref approval_status, master.id, master.name, null, queryInfoList);
            if (retObject.ReturnCode != ABGeneral.APIReturnCode.Success) { return retObject; }

            // The template's rows are deleted and then written fresh with new sequence numbers.
            // The delete is queued before the inserts in the same SetData batch, so a save that
            // fails leaves the stored rows as they were.
            queryInfoList.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.DeleteFreeItemTemplate, new QueryParamML[] { new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, master.id) }));

            // For two details the rows get sequence 1 and 2. The counter is local, so numbering
            // restarts at 1 on every save.
            int detail_sequence = 1;
            // Each detail must have a non-null item, since item.id is read directly.
            foreach (ABGeneral.ABIFreeItemTemplateDetail detail in master.detail)
            {
                queryInfoList.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.SaveFreeItemTemplate, new QueryParamML[]
                {
                    new QueryParamML(ParamTypeML.Guid, detail.id),
                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),  
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid, master.id),  
                    new QueryParamML(ParamTypeML.String, master.name, 50),  
                    new QueryParamML(ParamTypeML.Int, ABGeneral.AbMenuMaster.FreeItemTemplate.GetHashCode()), 
                    new QueryParamML(ParamTypeML.Int, detail_sequence), 
                    new QueryParamML(ParamTypeML.Guid, detail.item.id), 
                    new QueryParamML(ParamTypeML.Decimal, detail.qty) 
				}));
                detail_sequence++; 
			}

            return DataAccess.SetData(apiData, queryInfoList);
		}

        /// <summary>
        /// Saves a suggested item template, built like the free item template except that each
        /// detail also carries a rate after the quantity.
        /// </summary>
        internal static ABGeneral.ABServiceRetObject SaveUpdate_SuggestedItemTemplate(APIExtendedData apiData, bool is_new_mode, ABGeneral.ABISuggestedItemTemplate master)
        {
            List<SetDataInfo> queryInfoList = new List<SetDataInfo>();

            ABGeneral.ABMasterCodeConfig code_config = null;
            ABGeneral.AbApprovalStatus approval_status = default(ABGeneral.AbApprovalStatus);
            ABGeneral.ABServiceRetObject retObject;

            retObject = DataValidationMaster(apiData, ABGeneral.AbMenuMaster.SuggestedItemTemplate, is_new_mode, master, ref code_config, ref approval_status, master.id, master.name, null, queryInfoList);
            if (retObject.ReturnCode != ABGeneral.APIReturnCode.Success) { return retObject; }

            // This is the same delete-then-rewrite pattern as the free item template. The delete
            // is queued first in the same batch, before any detail row is saved.
            queryInfoList.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.DeleteSuggestedItemTemplate, new QueryParamML[] { new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, master.id) }));

            // Numbering again starts at 1 and rises by one per detail in list order.
            int detail_sequence = 1;
            foreach (ABGeneral.ABISuggestedItemTemplateDetail detail in master.detail)
            {
                // Each row gets its own DateTime.Now, so rows from one save can carry slightly
                // different timestamps.
                queryInfoList.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.SaveSuggestedItemTemplate, new QueryParamML[]
                {
                    new QueryParamML(ParamTypeML.Guid, detail.id),
                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),  
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid, master.id),  
                    new QueryParamML(ParamTypeML.String, master.name, 50),  
                    new QueryParamML(ParamTypeML.Int, ABGeneral.AbMenuMaster.SuggestedItemTemplate.GetHashCode()), 
                    new QueryParamML(ParamTypeML.Int, detail_sequence), 
                    new QueryParamML(ParamTypeML.Guid, detail.item.id), 
                    new QueryParamML(ParamTypeML.Decimal, detail.qty), 
                    new QueryParamML(ParamTypeML.Decimal, detail.rate) 
                }));
                detail_sequence++;
            }

            return DataAccess.SetData(apiData, queryInfoList);
        }

        /// <summary>
        /// Saves a similar item template. Each detail row holds its own id, the template header,
        /// its sequence and the item id.
        /// </summary>
        internal static ABGeneral.ABServiceRetObject SaveUpdate_SimilarItemTemplate(APIExtendedData apiData, bool is_new_mode, ABGeneral.ABISimilarItemTemplate master)
        {
            List<SetDataInfo> queryInfoList = new List<SetDataInfo>();

            ABGeneral.ABMasterCodeConfig code_config = null;
            ABGeneral.AbApprovalStatus approval_status = default(ABGeneral.AbApprovalStatus);
            ABGeneral.ABServiceRetObject retObject;

            retObject = DataValidationMaster(apiData, ABGeneral.AbMenuMaster.SimilarItemTemplate, is_new_mode, master, ref code_config, ref approval_status, master.id, master.name, null, queryInfoList);
            if (retObject.ReturnCode != ABGeneral.APIReturnCode.Success) { return retObject; }

            // This step covers the template's existing rows, keyed by enterprise, company and
            // template id. It is queued before the loop so it comes first in the batch.
            queryInfoList.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.DeleteSimilarItemTemplate, new QueryParamML[] { new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, master.id) }));

            int detail_sequence = 1;
            foreach (ABGeneral.ABISimilarItemTemplateDetail detail in master.detail)
            {
                queryInfoList.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.SaveSimilarItemTemplate, new QueryParamML[]
                {
                    new QueryParamML(ParamTypeML.Guid, detail.id),
                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),  
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid, master.id),  
                    new QueryParamML(ParamTypeML.String, master.name, 50),  
                    new QueryParamML(ParamTypeML.Int, ABGeneral.AbMenuMaster.SimilarItemTemplate.GetHashCode()), 
                    new QueryParamML(ParamTypeML.Int, detail_sequence), 
                    new QueryParamML(ParamTypeML.Guid, detail.item.id)
                }));
                detail_sequence++;
            }

            return DataAccess.SetData(apiData, queryInfoList);
        }

        /// <summary>
        /// Saves an item set template using the same model and detail types as the similar item
        /// template. It uses the ItemSetTemplate menu kind and its own delete and save query kinds.
        /// </summary>
        internal static ABGeneral.ABServiceRetObject SaveUpdate_ItemSetTemplate(APIExtendedData apiData, bool is_new_mode, ABGeneral.ABISimilarItemTemplate master)
        {
            List<SetDataInfo> queryInfoList = new List<SetDataInfo>();

            ABGeneral.ABMasterCodeConfig code_config = null;
            ABGeneral.AbApprovalStatus approval_status = default(ABGeneral.AbApprovalStatus);
            ABGeneral.ABServiceRetObject retObject;

            retObject = DataValidationMaster(apiData, ABGeneral.AbMenuMaster.ItemSetTemplate, is_new_mode, master, ref code_config, ref approval_status, master.id, master.name, null, queryInfoList);
            if (retObject.ReturnCode != ABGeneral.APIReturnCode.Success) { return retObject; }

            // As in the other template savers, the delete goes into the list before any detail
            // insert.
            queryInfoList.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.DeleteItemSetTemplate, new QueryParamML[] { new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, master.id) }));

            int detail_sequence = 1;
            foreach (ABGeneral.ABISimilarItemTemplateDetail detail in master.detail)
            {
                // The template name here is passed without the length of 50 that the other
                // template savers give.
                queryInfoList.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.SaveItemSetTemplate, new QueryParamML[]
                {
                    new QueryParamML(ParamTypeML.Guid, detail.id),
                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),  
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid, master.id),  
                    new QueryParamML(ParamTypeML.String, master.name),  
                    new QueryParamML(ParamTypeML.Int, ABGeneral.AbMenuMaster.ItemSetTemplate.GetHashCode()), 
                    new QueryParamML(ParamTypeML.Int, detail_sequence), 
                    new QueryParamML(ParamTypeML.Guid, detail.item.id)
                }));
                detail_sequence++;
            }

            return DataAccess.SetData(apiData, queryInfoList);
        }

        /// <summary>
        /// Saves a coupon. The coupon code takes the place of the name in validation, and a
        /// separate lookup rejects a code already in use before the save step is queued.
        /// </summary>
        internal static ABGeneral.ABServiceRetObject SaveUpdate_Coupon(APIExtendedData apiData, bool is_new_mode, ABGeneral.AbICouponMaster master)
        {
            List<SetDataInfo> queryInfoList = new List<SetDataInfo>();

            ABGeneral.ABMasterCodeConfig code_config = null;
            ABGeneral.AbApprovalStatus approval_status = default(ABGeneral.AbApprovalStatus);
            ABGeneral.ABServiceRetObject retObject;

            retObject = DataValidationMaster(apiData, ABGeneral.AbMenuMaster.Coupon, is_new_mode, master, ref code_config, ref approval_status, master.id, master.code, null, queryInfoList);
            if (retObject.ReturnCode != ABGeneral.APIReturnCode.Success) { return retObject; }

            // GetData fills this through out. Only the data set result decides the branch below.
            string strErrorMessage = string.Empty;
            // IsCouponExist receives the enterprise, the company, the code and this coupon's id. A
            // non-empty result ends the save with an error; an empty one lets it go on.
            if (!ABGeneral.ABConvert.IsEmptyDataSet(DataAccess.GetData(apiData, ABGeneral.DatabaseType.Online, DataAccess.GetQuerySubType.IsCouponExist, out strErrorMessage,
                                                                new QueryParamML[] { 
                                                                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), 
                                                                    new QueryParamML(ParamTypeML.Guid, apiData.company_id), 
                                                                    new QueryParamML(ParamTypeML.String, master.code), 
                                                                    new QueryParamML(ParamTypeML.Guid, master.id) })))
            {
                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.Error, "Coupon code already exists");
            }

            // usage and calculate_on are sent as integers via GetHashCode, and selected_item is
            // written as the integer 1 or 0 rather than as a Bool. item_set_template must be
            // non-null, because its id is read.
            queryInfoList.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.SaveCouponMaster, new QueryParamML[]
            {
				new QueryParamML(ParamTypeML.Guid, master.id),
				new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
				new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
				new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.String, master.code, 50),
                new QueryParamML(ParamTypeML.Date, master.valid_upto),
                new QueryParamML(ParamTypeML.Int, master.usage.GetHashCode()),
                new QueryParamML(ParamTypeML.Int, master.calculate_on.GetHashCode()),
                new QueryParamML(ParamTypeML.Decimal, master.value),
                new QueryParamML(ParamTypeML.Decimal, master.max_amount),
                new QueryParamML(ParamTypeML.Int, master.selected_item ? 1 : 0),
                new QueryParamML(ParamTypeML.Guid, master.item_set_template.id)
            }));

            return DataAccess.SetData(apiData, queryInfoList);
        }

        /// <summary>
        /// Saves a bank reference master after rejecting a name already used by a different record
        /// of the same company.
        /// </summary>
        internal static ABGeneral.ABServiceRetObject SaveUpdate_BankRef(APIExtendedData apiData, bool is_new_mode, ABGeneral.AbISingleLineMaster master)
		{
			List<SetDataInfo> queryInfoList = new List<SetDataInfo>();

			ABGeneral.AbApprovalStatus approval_status = default(ABGeneral.AbApprovalStatus);
            ABGeneral.ABServiceRetObject retObject;

            retObject = DataValidationMaster(apiData, ABGeneral.AbMenuMaster.BankRefMaster, is_new_mode, master, ref master.code_config, ref approval_status, master.id, master.name, null, queryInfoList);
            if (retObject.ReturnCode != ABGeneral.APIReturnCode.Success) { return retObject; }

			string strErrorMessage = "";
            // A null name becomes empty before MySqlHelper escaping, and the escaped text is then
            // placed between quotes in the query string below.
            string safeName = MySql.Data.MySqlClient.MySqlHelper.EscapeString(master.name ?? "");
            // When IsNotValidDataSet returns false, the lookup found another id in this company
            // with the same name, and the save stops. Excluding master.id lets an edit keep its
            // own name.
            if (!ABGeneral.AbValidateData.IsNotValidDataSet(GetMisc(apiData, "select id from mst_bank where company_id = '" + apiData.company_id + "' and name  = '" + safeName + "' and id <> '" + master.id + "'", ABGeneral.DatabaseType.Online, out strErrorMessage, true)))
			{
				return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.Error, "Bank name already exist");
			}
			
			// The code string here has no length argument, unlike the 4 used by the other coded
			// masters in this class. code_config must be non-null after validation, since it is
			// read without a check.
			queryInfoList.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.SaveBankMaster, new QueryParamML[]
            {
				new QueryParamML(ParamTypeML.Guid, master.id), 
				new QueryParamML(ParamTypeML.DateTime, DateTime.Now),  
				new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),  
				new QueryParamML(ParamTypeML.Guid, apiData.company_id),  
                new QueryParamML(ParamTypeML.String, master.name, 50),  
                new QueryParamML(ParamTypeML.Int, ABGeneral.AbMenuMaster.BankRefMaster.GetHashCode()), 

                new QueryParamML(ParamTypeML.String, master.code_config.code), 
                new QueryParamML(ParamTypeML.Int, ABGeneral.ABConvert.ToInt32(master.code_config.code)), 
                new QueryParamML(ParamTypeML.Bool, master.inactive) 
            }));
			
            return DataAccess.SetData(apiData, queryInfoList);
		}

        /// <summary>
        /// Saves a user role. Names are unique per enterprise, an existing role stored as super
        /// admin cannot be edited, and is_super_admin is written as the caller passes it.
        /// </summary>
        internal static ABGeneral.ABServiceRetObject SaveUpdate_UserRole(APIExtendedData apiData, bool is_new_mode, ABGeneral.AbIUserRoleMaster master, bool is_super_admin)
		{
			List<SetDataInfo> queryInfoList = new List<SetDataInfo>();

			ABGeneral.AbApprovalStatus approval_status = default(ABGeneral.AbApprovalStatus);
            ABGeneral.ABServiceRetObject retObject;

            retObject = DataValidationMaster(apiData,ABGeneral.AbMenuMaster.UserRole, is_new_mode, master, ref master.code_config, ref approval_status, master.id, master.name, null, queryInfoList);
            if (retObject.ReturnCode != ABGeneral.APIReturnCode.Success) { return retObject; }

			string strErrorMessage = "";
			string safeName = MySql.Data.MySqlClient.MySqlHelper.EscapeString(master.name ?? "");
			// The lookup is filtered by enterprise only, with no company, and excludes this role's
			// own id so an edit can keep its name.
			DataSet dsUserRole = GetMisc(apiData, "select id from mst_user_role where enterprise_id = '" + apiData.enterprise_id + "' and name  = '" + safeName + "' and id <> '" + master.id + "'", ABGeneral.DatabaseType.Online, out strErrorMessage, true);
            if (!ABGeneral.AbValidateData.IsNotValidDataSet(dsUserRole))
			{
                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.Error, "User Role already exist");
            }
			
			// Only edits read the stored flag; in new mode this check is skipped.
			if (!is_new_mode)
			{
				dsUserRole = GetMisc(apiData, "select is_super_admin from mst_user_role where enterprise_id = '" + apiData.enterprise_id + "' and id = '" + master.id + "'", ABGeneral.DatabaseType.Online, out strErrorMessage, true);
                // Rows[0] is read only after IsNotValidDataSet reports the set valid, because &&
                // short-circuits. A stored is_super_admin of 1 returns the error, and nothing is
                // queued.
                if (!ABGeneral.AbValidateData.IsNotValidDataSet(dsUserRole) && ABGeneral.ABConvert.ToInt32(dsUserRole.Tables[0].Rows[0]["is_super_admin"]) == 1)
                {
                    return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.Error, "Super Admin cannot be Modified");
                }
			}

			// The parameters carry the enterprise but no company id, which matches the
			// enterprise-only duplicate lookup above.
			queryInfoList.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.SaveUserRole, new QueryParamML[]
            {
				new QueryParamML(ParamTypeML.Guid, master.id), 
				new QueryParamML(ParamTypeML.DateTime, DateTime.Now),  
				new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),  
                new QueryParamML(ParamTypeML.String, master.name, 50),  
                new QueryParamML(ParamTypeML.Int, ABGeneral.AbMenuMaster.UserRole.GetHashCode()), 

                new QueryParamML(ParamTypeML.String, master.code_config.code, 4), 
                new QueryParamML(ParamTypeML.Int, ABGeneral.ABConvert.ToInt32(master.code_config.code)), 
                new QueryParamML(ParamTypeML.Bool, master.inactive),
                new QueryParamML(ParamTypeML.Bool, is_super_admin)
            }));
			
            return DataAccess.SetData(apiData, queryInfoList);
		}

        /// <summary>
        /// Saves a work project with its customer, currency, tender, contract value, dates, manager
        /// and stage. It is the only saver here that writes the approval status produced by
        /// validation.
        /// </summary>
        internal static ABGeneral.ABServiceRetObject SaveUpdate_WorkProject(APIExtendedData apiData, bool is_new_mode, ABGeneral.AbProject info)
        {
            List<SetDataInfo> queryInfoList = new List<SetDataInfo>();

            ABGeneral.AbApprovalStatus approval_status = default(ABGeneral.AbApprovalStatus);
            ABGeneral.ABServiceRetObject retObject;

            // approval_status goes in by ref, and whatever validation leaves in it is written as
            // the last parameter below.
            retObject = DataValidationMaster(apiData, ABGeneral.AbMenuMaster.WorkProject, is_new_mode, info, ref info.code_config, ref approval_status, info.id, info.name, null, queryInfoList);
            if (retObject.ReturnCode != ABGeneral.APIReturnCode.Success) { return retObject; }

            // info.customer and info.project_manager must be non-null, and so must code_config
            // after validation, since each is dereferenced while the array is built.
            queryInfoList.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.SaveWorkProject, new QueryParamML[]
            {
                new QueryParamML(ParamTypeML.Guid, info.id), 
                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),  
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),  
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),  
                new QueryParamML(ParamTypeML.String, info.name, 50),  
                new QueryParamML(ParamTypeML.Int, ABGeneral.AbMenuMaster.WorkProject.GetHashCode()), 
                new QueryParamML(ParamTypeML.String, info.code_config.code, 4), 
                new QueryParamML(ParamTypeML.Int, ABGeneral.ABConvert.ToInt32(info.code_config.code)), 
                new QueryParamML(ParamTypeML.Bool, info.inactive),
                new QueryParamML(ParamTypeML.Guid, info.customer.id),
                new QueryParamML(ParamTypeML.String, info.currency_code, 5),
                new QueryParamML(ParamTypeML.String, info.tender_no, 50),
                new QueryParamML(ParamTypeML.Decimal, info.contract_value),
                new QueryParamML(ParamTypeML.Date, info.start_date),
                new QueryParamML(ParamTypeML.Date, info.end_date),
                new QueryParamML(ParamTypeML.Guid, info.project_manager.id),
                new QueryParamML(ParamTypeML.Int, info.stage.GetHashCode()),
                new QueryParamML(ParamTypeML.Int, approval_status.GetHashCode()),
            }));

            return DataAccess.SetData(apiData, queryInfoList);
        }

        /// <summary>
        /// Records progress on a project activity without validation and without an is_new_mode
        /// flag. Every call queues one write under a freshly generated id, so two calls never share
        /// an id.
        /// </summary>
        internal static ABGeneral.ABServiceRetObject UpdateProjectActivityCompletion(APIExtendedData apiData, ABGeneral.AbIProjectActivityCompletion info)
        {
            List<SetDataInfo> queryInfoList = new List<SetDataInfo>();
            
            // project, site, stage and activity on info must all be non-null, since their ids are
            // read directly. remark is sent without a length argument.
            queryInfoList.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.UpdateProjectActivityCompletion, new QueryParamML[]
            {
                new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()), 
                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),  
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),  
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),  
                new QueryParamML(ParamTypeML.Guid, info.project.id),  
                new QueryParamML(ParamTypeML.Guid, info.site.id),  
                new QueryParamML(ParamTypeML.Guid, info.stage.id),
                new QueryParamML(ParamTypeML.Guid, info.activity.id),
                new QueryParamML(ParamTypeML.Date, info.date),
                new QueryParamML(ParamTypeML.Decimal, info.qty),
                new QueryParamML(ParamTypeML.String, info.remark),
            }));

            return DataAccess.SetData(apiData, queryInfoList);
        }

        /// <summary>
        /// Saves a stage of a work project, linking it to a project and a category and storing its
        /// sequence number as given.
        /// </summary>
        internal static ABGeneral.ABServiceRetObject SaveUpdate_WorkProjectStage(APIExtendedData apiData, bool is_new_mode, ABGeneral.AbProjectStage info)
        {
            List<SetDataInfo> queryInfoList = new List<SetDataInfo>();

            ABGeneral.AbApprovalStatus approval_status = default(ABGeneral.AbApprovalStatus);
            ABGeneral.ABServiceRetObject retObject;

            // The stage uses the WorkStage menu kind both for validation and in the save
            // parameters. approval_status is passed by ref but not written afterwards.
            retObject = DataValidationMaster(apiData, ABGeneral.AbMenuMaster.WorkStage, is_new_mode, info, ref info.code_config, ref approval_status, info.id, info.name, null, queryInfoList);
            if (retObject.ReturnCode != ABGeneral.APIReturnCode.Success) { return retObject; }

            // info.project and info.category must be non-null. The sequence is passed through
            // unchanged rather than numbered here, unlike the detail loops in the template savers.
            queryInfoList.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.SaveWorkProjectStage, new QueryParamML[]
            {
                new QueryParamML(ParamTypeML.Guid, info.id), 
                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),  
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),  
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),  
                new QueryParamML(ParamTypeML.String, info.name, 50),  
                new QueryParamML(ParamTypeML.Int, ABGeneral.AbMenuMaster.WorkStage.GetHashCode()), 

                new QueryParamML(ParamTypeML.String, info.code_config.code, 4), 
                new QueryParamML(ParamTypeML.Int, ABGeneral.ABConvert.ToInt32(info.code_config.code)), 
                new QueryParamML(ParamTypeML.Bool, info.inactive),
                new QueryParamML(ParamTypeML.Guid, info.project.id),
                new QueryParamML(ParamTypeML.Guid, info.category.id),
                new QueryParamML(ParamTypeML.Int, info.sequence),
            }));

            return DataAccess.SetData(apiData, queryInfoList);
        }

    }
}
