/*
 * Validates and saves rate, charge, currency, metal-rate, item-specification and complaint masters
 * by turning each master into SetDataInfo write steps for the online database. The rate and charge
 * savers, and the currency-conversion and metal-rate savers, only append to a list the caller
 * passes in and return OK, so the caller must run that list itself. The currency, specification,
 * complaint-master and complaint-category savers build their own list and run it at once through
 * DataAccess.SetData; the customer-complaint saver does the same but with no check first. Every
 * row carries enterprise_id and company_id from apiData, and saved rows carry DateTime.Now.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using MySql.Data.MySqlClient;
using ABGeneral;
using Newtonsoft.Json;

namespace ABServer
{
    internal static partial class FABDataService
    {
        /// <summary>
        /// Queues a full replacement of one rate master: a delete of its existing rows, then one
        /// rate row per detail worth keeping, and slab and option rows for that detail's three misc
        /// charges. Nothing is written here; the caller must pass lstSetData on to
        /// DataAccess.SetData, and if validation fails it should not run the list.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_RateMaster(APIExtendedData apiData, bool is_new_mode, AbMenuMaster master_type, AbRateMaster rate_master, List<SetDataInfo> lstSetData)
        {
            // A null master is rejected before validation so that none of the property reads below
            // can fail. Nothing has been added to lstSetData by this point.
            if (rate_master == null)
            {
                return new ABServiceRetObject(APIReturnCode.BAD_CONDITION, "Invalid Input: rate_master_list");
            }

            // These start as null and PENDING and are passed by ref, so DataValidationMaster can
            // replace them; this method does not read them afterwards.
            ABMasterCodeConfig masterCodeConfig = null;
            AbApprovalStatus approval_status = AbApprovalStatus.PENDING;
            // The shared master validation gets the same lstSetData, so any steps it adds sit in
            // the list ahead of the delete and the inserts queued below.
            var getRowStatus = DataValidationMaster(apiData, master_type, is_new_mode, rate_master, ref masterCodeConfig, ref approval_status, rate_master.master_id, rate_master.description, null, lstSetData);
            // A failed validation returns its own status and code, and this method queues no
            // steps.
            if (getRowStatus.ReturnCode != APIReturnCode.OK)
            {
                return getRowStatus;
            }

            // The delete is queued before any insert, and it matches on enterprise, company,
            // master_id and the type number. When the list runs in order, re-saving a master
            // replaces its rows and does not add to them. Each insert below gets a new Guid, so
            // without this delete an edit would leave the old rows in place next to the new ones.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteRateMaster, new QueryParamML[] {
                                                            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                                            new QueryParamML(ParamTypeML.String, rate_master.master_id),
                                                            new QueryParamML(ParamTypeML.Int, master_type.GetHashCode())
            }));

            // The details are read straight from rate_detail with no null check, so an edit that
            // omits a detail removes that item's rates, because the delete above has already
            // cleared them.
            foreach (AbRateMasterDetail detail in rate_master.rate_detail)
            {
                // Cleaning runs before the test below, so the test sees the cleaned values and the
                // cleaned slab and option lists. The test reads Count on all six lists with no
                // null check.
                detail.SetDefaultValuesAndCleanData();
                // A detail is kept only if one of its rates or misc amounts is nonzero, or it has
                // at least one slab or option entry. A detail with rate 0, all other amounts 0 and
                // empty lists is dropped, so that item ends up with no rate row at all. The mrp
                // field is not part of this test, so a detail whose only nonzero value is mrp is
                // also dropped.
                if (detail.rate != 0 || detail.wholesale_rate != 0 || detail.dealer_rate != 0 || detail.misc1 != 0 || detail.misc2 != 0 || detail.misc3 != 0 || detail.min_rate != 0 || detail.misc1_slab.Count > 0 || detail.misc1_options.Count > 0 ||
                    detail.misc2_slab.Count > 0 || detail.misc2_options.Count > 0 || detail.misc3_slab.Count > 0 || detail.misc3_options.Count > 0)
                {
                    // Each kept detail writes one row that repeats the master's header fields
                    // (master_id, description with length 50, price category, type number,
                    // effective_from, brand, location) beside the detail's item, subitem and rate
                    // values. The master therefore has no separate header row, only these per-item
                    // rows.
                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.Save_Rate_Master, new QueryParamML[] {
                                                                new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                                                                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                                                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                                                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                                                new QueryParamML(ParamTypeML.Guid, rate_master.master_id),
                                                                new QueryParamML(ParamTypeML.String, rate_master.description, 50),
                                                                new QueryParamML(ParamTypeML.Guid, rate_master.price_category_id),
                                                                new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                                                                new QueryParamML(ParamTypeML.Date, rate_master.effective_from),
                                                                new QueryParamML(ParamTypeML.Guid, detail.item_id),
                                                                new QueryParamML(ParamTypeML.Decimal, detail.rate),
                                                                new QueryParamML(ParamTypeML.Decimal, detail.mrp),
                                                                new QueryParamML(ParamTypeML.Decimal, detail.misc1),
                                                                new QueryParamML(ParamTypeML.Decimal, detail.misc2),
                                                                new QueryParamML(ParamTypeML.Decimal, detail.misc3),
                                                                new QueryParamML(ParamTypeML.Decimal, detail.min_rate),
                                                                new QueryParamML(ParamTypeML.Guid, rate_master.brand_id),
                                                                new QueryParamML(ParamTypeML.Guid, detail.subitem_id),
                                                                new QueryParamML(ParamTypeML.Decimal, detail.wholesale_rate),
                                                                new QueryParamML(ParamTypeML.Decimal, detail.dealer_rate),
                                                                new QueryParamML(ParamTypeML.Guid, rate_master.location_id)
                    }));

                    // misc runs 1, 2 and 3 to pick misc1_slab, misc2_slab or misc3_slab in turn.
                    // The same counter is stored in each slab row as a Decimal, which records
                    // which of the three charges the slab belongs to.
                    for (int misc = 1; misc <= 3; misc++)
                    {
                        List<AbSlabInfo> misc_slab = null;
                        if (misc == 1)
                        {
                            misc_slab = detail.misc1_slab;
                        }
                        else if (misc == 2)
                        {
                            misc_slab = detail.misc2_slab;
                        }
                        else if (misc == 3)
                        {
                            misc_slab = detail.misc3_slab;
                        }

                        // Unlike the Count test above, this check does allow a null list, which it
                        // simply skips.
                        if (misc_slab != null && misc_slab.Count > 0)
                        {
                            foreach (AbSlabInfo slab in misc_slab)
                            {
                                // A slab with upto 0 is skipped. For misc2_slab holding {upto 100,
                                // value 5} and {upto 0, value 3}, only the first is queued, as a
                                // row with upto 100, value 5 and misc 2.
                                if (slab.upto != 0)
                                {
                                    // Slab rows are keyed by master_id, type number, item and
                                    // subitem but not by the detail row's Guid. They are tied to
                                    // their rate row only through those shared keys.
                                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.Save_RateSlab_Master, new QueryParamML[] {
                                                                    new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                                                                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                                                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                                                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                                                    new QueryParamML(ParamTypeML.Guid, rate_master.master_id),
                                                                    new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                                                                    new QueryParamML(ParamTypeML.Guid, detail.item_id),
                                                                    new QueryParamML(ParamTypeML.Decimal, slab.upto),
                                                                    new QueryParamML(ParamTypeML.Decimal, slab.value),
                                                                    new QueryParamML(ParamTypeML.Decimal, misc),
                                                                    new QueryParamML(ParamTypeML.Guid, detail.subitem_id)
                                    }));
                                }
                            }
                        }
                    }

                    // This loop does the same for the option lists, storing misc as 1, 2 or 3 in
                    // the same way. Option rows have no upto column, only a value.
                    for (int misc = 1; misc <= 3; misc++)
                    {
                        List<AbSlabInfo> misc_slab = null;
                        if (misc == 1)
                        {
                            misc_slab = detail.misc1_options;
                        }
                        else if (misc == 2)
                        {
                            misc_slab = detail.misc2_options;
                        }
                        else if (misc == 3)
                        {
                            misc_slab = detail.misc3_options;
                        }

                        if (misc_slab != null && misc_slab.Count > 0)
                        {
                            foreach (AbSlabInfo slab in misc_slab)
                            {
                                // An option is skipped when its value is 0. For misc3_options
                                // holding values 0 and 12.5, only one option row is queued, with
                                // value 12.5 and misc 3.
                                if (slab.value != 0)
                                {
                                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.Save_RateOption_Master, new QueryParamML[] {
                                                                    new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                                                                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                                                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                                                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                                                    new QueryParamML(ParamTypeML.Guid, rate_master.master_id),
                                                                    new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                                                                    new QueryParamML(ParamTypeML.Guid, detail.item_id),
                                                                    new QueryParamML(ParamTypeML.Decimal, slab.value),
                                                                    new QueryParamML(ParamTypeML.Decimal, misc),
                                                                    new QueryParamML(ParamTypeML.Guid, detail.subitem_id)
                                    }));
                                }
                            }
                        }
                    }
                }
            }

            // OK here only means the steps were queued; any database failure surfaces later, when
            // the caller runs the list.
            return new ABServiceRetObject(APIReturnCode.OK, "");
        }

        /// <summary>
        /// Queues a replacement of one party-wise charges master: a delete by master_id and type,
        /// then one row per party with three item-level and three document-level misc amounts. The
        /// caller runs the list. info is read with no null check.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_PartywiseCharges(APIExtendedData apiData, bool is_new_mode, AbMenuMaster master_type, AbPartywiseChargesMaster info, List<SetDataInfo> lstSetData)
        {
            ABMasterCodeConfig masterCodeConfig = null;
            AbApprovalStatus approval_status = AbApprovalStatus.PENDING;
            var getRowStatus = DataValidationMaster(apiData, master_type, is_new_mode, info, ref masterCodeConfig, ref approval_status, info.master_id, info.description, null, lstSetData);
            if (getRowStatus.ReturnCode != APIReturnCode.OK)
            {
                return getRowStatus;
            }

            // This delete, like the one in the rate saver, is queued before any insert so that a
            // re-save replaces the rows. It matches on enterprise, company, master_id and the type
            // number.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeletePartywiseCharges, new QueryParamML[] {
                                                            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                                            new QueryParamML(ParamTypeML.String, info.master_id),
                                                            new QueryParamML(ParamTypeML.Int, master_type.GetHashCode())
            }));

            // There is no zero test here, unlike in the rate saver. Every detail writes a row,
            // even one whose six amounts are all 0.
            foreach (AbPartywiseChargesMasterDetail detail in info.detail)
            {
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.Save_PartywiseCharges, new QueryParamML[] {
                                                                new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                                                                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                                                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                                                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                                                new QueryParamML(ParamTypeML.Guid, info.master_id),
                                                                new QueryParamML(ParamTypeML.String, info.description, 50),
                                                                new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                                                                new QueryParamML(ParamTypeML.Date, info.effective_from),
                                                                new QueryParamML(ParamTypeML.Guid, detail.party_id),
                                                                new QueryParamML(ParamTypeML.Decimal, detail.misc1_item),
                                                                new QueryParamML(ParamTypeML.Decimal, detail.misc2_item),
                                                                new QueryParamML(ParamTypeML.Decimal, detail.misc3_item),
                                                                new QueryParamML(ParamTypeML.Decimal, detail.misc1_doc),
                                                                new QueryParamML(ParamTypeML.Decimal, detail.misc2_doc),
                                                                new QueryParamML(ParamTypeML.Decimal, detail.misc3_doc)
                }));
            }

            return new ABServiceRetObject(APIReturnCode.OK, "");
        }

        /// <summary>
        /// Queues a replacement of one brand-wise charges master in the same shape as the
        /// party-wise saver, with brand_id in place of party_id. The caller runs the list.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_BrandwiseCharges(APIExtendedData apiData, bool is_new_mode, AbMenuMaster master_type, AbBrandwiseChargesMaster info, List<SetDataInfo> lstSetData)
        {
            ABMasterCodeConfig masterCodeConfig = null;
            AbApprovalStatus approval_status = AbApprovalStatus.PENDING;
            var getRowStatus = DataValidationMaster(apiData, master_type, is_new_mode, info, ref masterCodeConfig, ref approval_status, info.master_id, info.description, null, lstSetData);
            if (getRowStatus.ReturnCode != APIReturnCode.OK)
            {
                return getRowStatus;
            }

            // The delete step here uses the DeletePartywiseCharges subtype, with enterprise,
            // company, master_id and the type number as its keys. Those four keys, and master_type
            // in particular, are the only thing that tells this delete apart from the one queued
            // by the party-wise saver.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeletePartywiseCharges, new QueryParamML[] {
                                                            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                                            new QueryParamML(ParamTypeML.String, info.master_id),
                                                            new QueryParamML(ParamTypeML.Int, master_type.GetHashCode())
            }));

            foreach (AbBrandwiseChargesMasterDetail detail in info.detail)
            {
                // Each brand row holds nine amounts: misc1 to misc3 for the item, then for
                // wholesale, then for dealer. They are queued in that order, charge by charge
                // within each price level.
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.Save_BrandwiseCharges, new QueryParamML[] {
                                                                new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                                                                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                                                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                                                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                                                new QueryParamML(ParamTypeML.Guid, info.master_id),
                                                                new QueryParamML(ParamTypeML.String, info.description, 50),
                                                                new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                                                                new QueryParamML(ParamTypeML.Date, info.effective_from),
                                                                new QueryParamML(ParamTypeML.Guid, detail.brand_id),
                                                                new QueryParamML(ParamTypeML.Decimal, detail.misc1_item),
                                                                new QueryParamML(ParamTypeML.Decimal, detail.misc2_item),
                                                                new QueryParamML(ParamTypeML.Decimal, detail.misc3_item),
                                                                new QueryParamML(ParamTypeML.Decimal, detail.misc1_item_wholesales),
                                                                new QueryParamML(ParamTypeML.Decimal, detail.misc2_item_wholesales),
                                                                new QueryParamML(ParamTypeML.Decimal, detail.misc3_item_wholesales),
                                                                new QueryParamML(ParamTypeML.Decimal, detail.misc1_item_dealer),
                                                                new QueryParamML(ParamTypeML.Decimal, detail.misc2_item_dealer),
                                                                new QueryParamML(ParamTypeML.Decimal, detail.misc3_item_dealer)
                }));
            }

            return new ABServiceRetObject(APIReturnCode.OK, "");
        }

        /// <summary>
        /// Queues a replacement of one charges master whose details are party and brand pairs, with
        /// three misc amounts for each pair. It uses the same validate, delete, then insert order
        /// as the other charge savers.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_PartyBrandwiseCharges(APIExtendedData apiData, bool is_new_mode, AbMenuMaster master_type, AbPartyBrandwiseChargesMaster info, List<SetDataInfo> lstSetData)
        {
            ABMasterCodeConfig masterCodeConfig = null;
            AbApprovalStatus approval_status = AbApprovalStatus.PENDING;
            var getRowStatus = DataValidationMaster(apiData, master_type, is_new_mode, info, ref masterCodeConfig, ref approval_status, info.master_id, info.description, null, lstSetData);
            if (getRowStatus.ReturnCode != APIReturnCode.OK)
            {
                return getRowStatus;
            }

            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeletePartywiseCharges, new QueryParamML[] {
                                                            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                                            new QueryParamML(ParamTypeML.String, info.master_id),
                                                            new QueryParamML(ParamTypeML.Int, master_type.GetHashCode())
            }));

            foreach (AbPartyBrandwiseChargesMasterDetail detail in info.detail)
            {
                // Each row carries both party_id and brand_id, so the same party can appear once
                // for each brand.
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.Save_PartyBrandwiseCharges, new QueryParamML[] {
                                                                new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                                                                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                                                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                                                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                                                new QueryParamML(ParamTypeML.Guid, info.master_id),
                                                                new QueryParamML(ParamTypeML.String, info.description, 50),
                                                                new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                                                                new QueryParamML(ParamTypeML.Date, info.effective_from),
                                                                new QueryParamML(ParamTypeML.Guid, detail.party_id),
                                                                new QueryParamML(ParamTypeML.Guid, detail.brand_id),
                                                                new QueryParamML(ParamTypeML.Decimal, detail.misc1_item),
                                                                new QueryParamML(ParamTypeML.Decimal, detail.misc2_item),
                                                                new QueryParamML(ParamTypeML.Decimal, detail.misc3_item)
                }));
            }

            return new ABServiceRetObject(APIReturnCode.OK, "");
        }

        /// <summary>
        /// Queues a replacement of the currency conversion rates under one master. It does not call
        /// DataValidationMaster; instead it runs its own checks in a fixed order: null input, then
        /// subscription, then permission, then cleaning and IsValid. The first failing check
        /// returns its status and nothing is queued. The caller runs the list.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_CurrencyConversionRate(APIExtendedData apiData, bool is_new_mode, AbCurrencyConversionRate rate_master, List<SetDataInfo> lstSetData)
        {
            if (rate_master == null)
            {
                return new ABServiceRetObject(APIReturnCode.INVALID_INPUT, "Invalid Input : rate_maste");
            }
            // The subscription check comes before the permission lookup, so an expired
            // subscription reports SUBSCRIPTION_EXPIRED even for a user who also lacks the
            // permission.
            if (IsSubscriptionExpired(apiData))
            {
                return new ABServiceRetObject(APIReturnCode.SUBSCRIPTION_EXPIRED, "SubscriptionExpired");
            }

            // New mode asks for the SAVE right and edit mode for the MODIFY right on the
            // CurrencyConversionRate menu, so a user may be able to create rates but not change
            // them, or the other way round.
            ABServiceRetObject retObject = FABConfigurationService.CheckForUserPermission(apiData, AbMenuMaster.CurrencyConversionRate, is_new_mode ? AbDocumentRightBasedAction.SAVE : AbDocumentRightBasedAction.MODIFY);
            if (retObject.ReturnCode != APIReturnCode.OK)
            {
                return retObject;
            }

            // Defaults are applied before IsValid so that validation judges the cleaned data and
            // not the raw input.
            rate_master.SetDefaultValuesAndCleanData();

            retObject = rate_master.IsValid(AbMenuMaster.CurrencyConversionRate, false);
            if (retObject.ReturnCode != APIReturnCode.OK)
            {
                return retObject;
            }

            // This delete has no type number, unlike the rate and charge deletes; it matches only
            // on enterprise, company and master_id.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteCurrencyConversionRate, new QueryParamML[] {
                                                            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                                            new QueryParamML(ParamTypeML.String, rate_master.master_id)
            }));

            // There is one row per currency_code under the master, each with the master's
            // description (length 50) and effective_from repeated. The code is given a length of
            // 10.
            foreach (AbCurrencyConversionRateDetail detail in rate_master.rate_detail)
            {
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.Save_CurrencyConversionRate, new QueryParamML[] {
                                                                new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                                                                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                                                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                                                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                                                new QueryParamML(ParamTypeML.Guid, rate_master.master_id),
                                                                new QueryParamML(ParamTypeML.String, rate_master.description, 50),
                                                                new QueryParamML(ParamTypeML.Date, rate_master.effective_from),
                                                                new QueryParamML(ParamTypeML.String, detail.currency_code, 10),
                                                                new QueryParamML(ParamTypeML.Decimal, detail.rate)
                }));
            }

            return new ABServiceRetObject(APIReturnCode.OK, "");
        }

        /// <summary>
        /// Queues a replacement of one metal rate record, which holds a gold rate and a silver rate
        /// for an effective date. It uses the same four-step check sequence as the conversion-rate
        /// saver, against the MetalRate menu. The caller runs the list.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_MetalRate(APIExtendedData apiData, bool is_new_mode, AbMetalRate rate_master, List<SetDataInfo> lstSetData)
        {
            if (rate_master == null)
            {
                return new ABServiceRetObject(APIReturnCode.INVALID_INPUT, "Invalid Input : rate_maste");
            }

            if (IsSubscriptionExpired(apiData))
            {
                return new ABServiceRetObject(APIReturnCode.SUBSCRIPTION_EXPIRED, "SubscriptionExpired");
            }

            ABServiceRetObject retObject = FABConfigurationService.CheckForUserPermission(apiData, AbMenuMaster.MetalRate, is_new_mode ? AbDocumentRightBasedAction.SAVE : AbDocumentRightBasedAction.MODIFY);
            if (retObject.ReturnCode != APIReturnCode.OK)
            {
                return retObject;
            }

            rate_master.SetDefaultValuesAndCleanData();

            retObject = rate_master.IsValid(AbMenuMaster.MetalRate, false);
            if (retObject.ReturnCode != APIReturnCode.OK)
            {
                return retObject;
            }

            // The delete matches on rate_master.id, which is also the key of the row inserted
            // below.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteMetalRate, new QueryParamML[] {
                                                            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                                            new QueryParamML(ParamTypeML.String, rate_master.id)
            }));

            // Unlike the rate and charge savers, the insert reuses rate_master.id and does not
            // create a new Guid. Re-saving the same record therefore keeps its id, and there is at
            // most this one row for it after the delete.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.Save_MetalRate, new QueryParamML[] {
                                                                new QueryParamML(ParamTypeML.Guid, rate_master.id),
                                                                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                                                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                                                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                                                new QueryParamML(ParamTypeML.Date, rate_master.effective_from),
                                                                new QueryParamML(ParamTypeML.Decimal, rate_master.gold_rate),
                                                                new QueryParamML(ParamTypeML.Decimal, rate_master.silver_rate)
            }));

            return new ABServiceRetObject(APIReturnCode.OK, "");
        }

        /// <summary>
        /// Adds one currency to the company's applicable currencies, or refreshes it, and writes
        /// the change at once through its own list. decimal_digit 0 means keep the decimal places
        /// taken from the currency lookup. A null code is rejected, but an empty string is not.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_Currency(APIExtendedData apiData, bool is_new_mode, string code, int decimal_digit)
        {
            // This placeholder is always replaced by the permission result before it is read.
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.BAD_CONDITION, "Error");

            if (code == null)
            {
                return new ABServiceRetObject(APIReturnCode.INVALID_INPUT, "Invalid Input : code");
            }

            if (IsSubscriptionExpired(apiData))
            {
                return new ABServiceRetObject(APIReturnCode.SUBSCRIPTION_EXPIRED, "SubscriptionExpired");
            }

            retObject = FABConfigurationService.CheckForUserPermission(apiData, AbMenuMaster.CurrencySetup, is_new_mode ? AbDocumentRightBasedAction.SAVE : AbDocumentRightBasedAction.MODIFY);
            if (retObject.ReturnCode != APIReturnCode.OK)
            {
                return retObject;
            }

            // This list is local, so all the steps queued here are run by the SetData call below
            // and not by a caller.
            List<SetDataInfo> lstSetData = new List<SetDataInfo>();

            // The currency's existing applicable-currency row is deleted by code whether or not
            // the save below happens.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteApplicableCurrencies, new QueryParamML[] {
                                                            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                                            new QueryParamML(ParamTypeML.String, code)
            }));

            // The symbol, name and default decimal places come from the lookup, not from the
            // caller. For example, if the lookup gives 2 decimal places and the caller passes 3,
            // the row stores 3; if the caller passes 0, it stores 2.
            AbCurrency currency = GetCurrencyDetailFromEnterprise(retObject, code);
            if (decimal_digit != 0)
            {
                currency.decimal_digit = decimal_digit;
            }
            // If the lookup returns a blank code, only the delete runs. The call then still
            // reports success, and the currency is left out of the company's applicable list.
            if (!string.IsNullOrWhiteSpace(currency.code))
            {
                // The new row id is passed as a Guid string, and the code, symbol and name are
                // given lengths of 100, 20 and 100.
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveApplicableCurrencies, new QueryParamML[] {
                                                                new QueryParamML(ParamTypeML.Guid, Guid.NewGuid().ToString()),
                                                                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                                                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                                                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                                                new QueryParamML(ParamTypeML.String, currency.code, 100),
                                                                new QueryParamML(ParamTypeML.String, currency.currency_symbol, 20),
                                                                new QueryParamML(ParamTypeML.String, currency.name, 100),
                                                                new QueryParamML(ParamTypeML.Int, currency.decimal_digit)
                }));
            }
            // A failed write returns the SetData status as it is. Because the delete and the save
            // go to SetData in one call, both are handled in the same SetData run.
            retObject = DataAccess.SetData(apiData, lstSetData);
            if (retObject.ReturnCode != APIReturnCode.OK)
            {
                return retObject;
            }

            // Success is reported through ReturnOK, wrapping the SetData result.
            return ABGeneral.AbGeneralFunction.ReturnOK(retObject);
        }

        /// <summary>
        /// Validates an item specification type with the shared master validation and then writes
        /// it at once. It is stored under its own id with its parent's id and its input type.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_ItemSpecificationType(APIExtendedData apiData, bool is_new_mode, ABIItemSpecificationType master)
        {
            List<SetDataInfo> lstSetData = new List<SetDataInfo>();

            ABMasterCodeConfig masterCodeConfig = null;
            AbApprovalStatus approval_status = AbApprovalStatus.PENDING;
            // The validation is keyed on master.id and master.name for the ItemSpecificationType
            // menu. It may add steps to the local list, which then run together with the save
            // below.
            var getRowStatus = DataValidationMaster(apiData, AbMenuMaster.ItemSpecificationType, is_new_mode, master, ref masterCodeConfig, ref approval_status, master.id, master.name, null, lstSetData);
            if (getRowStatus.ReturnCode != APIReturnCode.OK)
            {
                return getRowStatus;
            }

            // No delete is queued first. The row is keyed by master.id in both new and edit mode,
            // and master.parent must be non-null because its id is read. The name is given a
            // length of 50.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveItemSpecificationType, new QueryParamML[] {
                                                                        new QueryParamML(ParamTypeML.Guid, master.id),
                                                                        new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                                                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                                                        new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                                                        new QueryParamML(ParamTypeML.String, master.name, 50),
                                                                        new QueryParamML(ParamTypeML.Int, AbMenuMaster.ItemSpecificationType.GetHashCode()),
                                                                        new QueryParamML(ParamTypeML.Guid, master.parent.id),
                                                                        new QueryParamML(ParamTypeML.Int, master.input_type.GetHashCode()),
            }));

            // The SetData result is returned unchanged, so a failed write reaches the caller with
            // its own code and message.
            return DataAccess.SetData(apiData, lstSetData);
        }

        /// <summary>
        /// Validates a complaint master and writes it at once, with a parent id just like the
        /// specification type but with no input type.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_ComplaintMaster(APIExtendedData apiData, bool is_new_mode, ABIComplaintMaster master)
        {
            List<SetDataInfo> lstSetData = new List<SetDataInfo>();

            ABMasterCodeConfig masterCodeConfig = null;
            AbApprovalStatus approval_status = AbApprovalStatus.PENDING;
            // As with the other masters, any steps that validation adds to the local list are
            // written in the same SetData call as the save.
            var getRowStatus = DataValidationMaster(apiData, AbMenuMaster.ComplaintMaster, is_new_mode, master, ref masterCodeConfig, ref approval_status, master.id, master.name, null, lstSetData);
            if (getRowStatus.ReturnCode != APIReturnCode.OK)
            {
                return getRowStatus;
            }

            // master.parent is dereferenced here, so a complaint master must always arrive with a
            // parent object, even if that object's id is empty.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveComplaintMaster, new QueryParamML[] {
                                                                        new QueryParamML(ParamTypeML.Guid, master.id),
                                                                        new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                                                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                                                        new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                                                        new QueryParamML(ParamTypeML.String, master.name, 50),
                                                                        new QueryParamML(ParamTypeML.Int, AbMenuMaster.ComplaintMaster.GetHashCode()),
                                                                        new QueryParamML(ParamTypeML.Guid, master.parent.id),
            }));

            return DataAccess.SetData(apiData, lstSetData);
        }

        /// <summary>
        /// Writes one customer complaint straight away as a single save step, with no
        /// DataValidationMaster, subscription or permission check before it. customer, category,
        /// sub_category and status are all read, so the first three must be non-null objects.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_CustomerComplaint(APIExtendedData apiData, bool is_new_mode, ABCustomerComplaint master)
        {
            List<SetDataInfo> lstSetData = new List<SetDataInfo>();

            // The row is keyed by master.vid. It stores the voucher number (length 20), its
            // numeric part, the date, the linked order's id and number (length 20), a remark
            // (length 200) and the status as a number.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveUpdate_CustomerComplaint, new QueryParamML[] {
                                                                new QueryParamML(ParamTypeML.Guid, master.vid),
                                                                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                                                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                                                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                                                new QueryParamML(ParamTypeML.String, master.vno, 20),
                                                                new QueryParamML(ParamTypeML.Int, master.num),
                                                                new QueryParamML(ParamTypeML.Date, master.vdate),
                                                                new QueryParamML(ParamTypeML.Int, AbMenuMaster.CustomerComplaint.GetHashCode()),
                                                                new QueryParamML(ParamTypeML.Guid, master.customer.id),
                                                                new QueryParamML(ParamTypeML.Guid, master.order_id),
                                                                new QueryParamML(ParamTypeML.String, master.order_no, 20),
                                                                new QueryParamML(ParamTypeML.Guid, master.category.id),
                                                                new QueryParamML(ParamTypeML.Guid, master.sub_category.id),
                                                                new QueryParamML(ParamTypeML.String, master.remark, 200),
                                                                new QueryParamML(ParamTypeML.Int, master.status.GetHashCode()),
            }));

            return DataAccess.SetData(apiData, lstSetData);
        }

        /// <summary>
        /// Validates an item specification group and writes it at once. It takes only an id and a
        /// name, with no parent or input type, so groups are stored flat.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_ItemSpecificationGroup(APIExtendedData apiData, bool is_new_mode, ABIItemSpecificationGroup master)
        {
            List<SetDataInfo> lstSetData = new List<SetDataInfo>();

            ABMasterCodeConfig masterCodeConfig = null;
            AbApprovalStatus approval_status = AbApprovalStatus.PENDING;
            // Validation runs for the ItemSpecificationGroup menu, so it checks that menu's rights
            // and rules, not those of the specification type.
            var getRowStatus = DataValidationMaster(apiData, AbMenuMaster.ItemSpecificationGroup, is_new_mode, master, ref masterCodeConfig, ref approval_status, master.id, master.name, null, lstSetData);
            if (getRowStatus.ReturnCode != APIReturnCode.OK)
            {
                return getRowStatus;
            }

            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveItemSpecificationGroup, new QueryParamML[] {
                                                                        new QueryParamML(ParamTypeML.Guid, master.id),
                                                                        new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                                                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                                                        new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                                                        new QueryParamML(ParamTypeML.String, master.name, 50),
                                                                        new QueryParamML(ParamTypeML.Int, AbMenuMaster.ItemSpecificationGroup.GetHashCode())
            }));

            return DataAccess.SetData(apiData, lstSetData);
        }

        /// <summary>
        /// Validates a complaint category and writes it at once. It uses the same flat id-and-name
        /// row as the specification group, under the ComplaintCategory type number.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_ComplaintCategory(APIExtendedData apiData, bool is_new_mode, ABIComplaintCategory master)
        {
            List<SetDataInfo> lstSetData = new List<SetDataInfo>();

            ABMasterCodeConfig masterCodeConfig = null;
            AbApprovalStatus approval_status = AbApprovalStatus.PENDING;
            // Any steps that validation appends run in the same SetData call as the category save
            // below.
            var getRowStatus = DataValidationMaster(apiData, AbMenuMaster.ComplaintCategory, is_new_mode, master, ref masterCodeConfig, ref approval_status, master.id, master.name, null, lstSetData);
            if (getRowStatus.ReturnCode != APIReturnCode.OK)
            {
                return getRowStatus;
            }

            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveComplaintCategory, new QueryParamML[] {
                                                                        new QueryParamML(ParamTypeML.Guid, master.id),
                                                                        new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                                                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                                                        new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                                                        new QueryParamML(ParamTypeML.String, master.name, 50),
                                                                        new QueryParamML(ParamTypeML.Int, AbMenuMaster.ComplaintCategory.GetHashCode())
            }));

            return DataAccess.SetData(apiData, lstSetData);
        }
    }
}
