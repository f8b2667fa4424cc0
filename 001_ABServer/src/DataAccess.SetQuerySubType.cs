/*
 * Declares SetQuerySubType, an int-backed enum nested in DataAccess. Only the last twenty names
 * carry written values; every other member takes its number from its place in the list. None is 0,
 * and the implicit run climbs by exactly one per member up to UpdateWhatsAppRegisterInfo at 870,
 * so every integer from 0 to 870 has at least one name. The closing twenty names are aliases set
 * equal to earlier members: they add names but add no new numbers. Any integer stored, sent or
 * compared for these subtypes depends on this exact order. Adding a member without a value is only
 * safe directly after UpdateWhatsAppRegisterInfo, where it becomes 871 without shifting anything.
 */
using System;
using System.Data;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Dynamic;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using System.Web;
using Newtonsoft.Json;
using System.IO;
using System.Xml.Serialization;
using System.Security.Principal;
using Microsoft.Win32;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.ServiceModel.Description;
using MySql.Data.MySqlClient;
using RestSharp;
using System.ServiceModel.Security;


namespace ABServer
{
    /// <summary>
    /// This class will be used to anything with query
    /// </summary>
    partial class DataAccess
    {
        
        #region [SQL SECTION]

            /// <summary>
            /// SQL QUERY SUBTYPE
            /// Do not change the sequence
            /// </summary>              
            [SmartAssembly.Attributes.DoNotObfuscate]
            [SmartAssembly.Attributes.DoNotObfuscateType]
            internal enum SetQuerySubType
            {
                /// <summary>
                /// Members have no explicit values, so each one's number is its position in this
                /// list, counted from zero. None is 0, which is also the default for an unset field
                /// of this type, so a stored 0 means no subtype was chosen. Inserting, removing or
                /// reordering any entry shifts the number of every member after it. Values already
                /// stored would then map to a different operation.
                /// </summary>
                None,                                                                   //None
                /// <summary>
                /// This is value 1. Add new members after the last entry, not beside related ones
                /// here, because placing them here would renumber everything below.
                /// </summary>
                Delete_map_user_company,                                                //Delete Map User Company (new)
                /// <summary>
                /// Value 2. From here through DeleteRosterHolidaysForMonthWeekday, each entry is
                /// exactly one more than the one before it, so the run covers 2 to 95. Traced
                /// through: DeleteShopifyOrder two entries down is 4, DeleteBillingSetup is 37 and
                /// the run ends at 95. The entries follow no sorting by name or by area, so a
                /// numeric range taken from this run cannot be read as meaning one kind of
                /// operation.
                /// </summary>
                Delete_GhanaTaxcodeMapping,                                             //Delete Ghana Taxcode Mapping
                DeleteReportFromFavourite,                                              //Delete Report In Favourite
                /// <summary>
                /// Value 4, and its ByIDs variant below is 5. They are separate numbers, so any
                /// mapping from subtype to query has to cover both. Code that wants them handled
                /// alike has to name both values rather than rely on one.
                /// </summary>
                DeleteShopifyOrder,                                                     //Shopify Sales Order
                DeleteShopifyOrderByIDs,                                                //Shopify Sales Order By IDs
                /// <summary>
                /// Value 6. Here the ByIDs variant comes before the plain DeleteVinculumInvoice,
                /// which is 7, so the order is the reverse of the Shopify pair just above. The
                /// WooCommerce pair sits further apart, with DeleteWooCommerceOrder at 8 and
                /// DeleteWooCommerceOrderByIDs at 14. Neither member of such a pair can be worked
                /// out from the other by adding or subtracting one.
                /// </summary>
                DeleteVinculumInvoiceByIDs,                                             //Vinculum Sales Invoice By IDs
                DeleteVinculumInvoice,                                                  //Vinculum Sales Invoice
                DeleteWooCommerceOrder,                                                 //WooCommerce Order
                DeleteUserEmployeeMapping,                                              //User Employee Mapping
                /// <summary>
                /// Value 10. UpdatePOSDispatch is far away in the save area at 721, so a delete and
                /// its matching update have no fixed distance between their numbers.
                /// </summary>
                DeletePOSDispatch,                                                      //POS Dispatch
                DeleteEtStockBalanceForCompany,                                         //Delete stock balance based on company
                DeleteProgressMilestonePaymentDetail,                                   //Progress Milestone Payment Detail
                DeleteUserSalesmanMapping,                                              //User Salesman Mapping
                /// <summary>
                /// Value 14, six places after DeleteWooCommerceOrder at 8. The entries in between
                /// concern unrelated records, so these two WooCommerce subtypes share a name stem
                /// but not a block of numbers.
                /// </summary>
                DeleteWooCommerceOrderByIDs,                                            //Woo Commerce Order By IDs
                DeleteCustomReports,                                                    //Custom Reports
                DeleteGSTClassificationDetail,                                          //GST Classification Detail
                DeleteEtLeaveTransaction,                                               //Leave Transaction
                DeleteDashboardConfig,                                                  //Dashboard Config
                Delete_ExcelColumnMapping,                                              //-
                DeleteConWABA_CampaignDetail,                                           //WABA_CampaignDetail
                DeleteMasterApproval,                                                   //Master Approval
                DeleteAuthorizationWorkflow,                                            //Autorizasion Workflow
                Delete_AuthScope,                                                       //AuthScope
                DeletePartyContactPerson,                                               //Party Contact Person
                DeleteAuthorizationOverride,                                            //Autorizasion Override
                /// <summary>
                /// Value 26. It sits among delete entries but its name has no Delete prefix.
                /// RollBackEnterprise at 98 and UpdateDefaultPrintFormat at 284 sit the same way. A
                /// test on the name prefix and a test on a numeric range would therefore disagree
                /// for these members. Any grouping of subtypes into kinds is more reliable when the
                /// members are listed explicitly.
                /// </summary>
                UndoAdhoc,                                                              //Undo Adhoc
                Delete_AmazonInvoice,                                                   //Amazon Invoice
                Delete_AmazonMarketPlacePaymentVoucher,                                 //Amazon MarketPlace PaymentVoucher
                DeleteMapCommon,                                                        //map_common
                DeleteChildCompanyVsCustomerMapping,                                    //Child CompanyVsCustomerMapping
                DeleteWithholdTaxCertificate,                                           //Withhold Tax Certificate
                DeleteAuthoriseCompanyToPullData,                                       //Authorise Company To Pull Data
                DeleteOpeningLeave,                                                     //Delete Opening Leave
                DeleteAdhocPosting,                                                     //Delete Adhoc Posting
                DeleteTargetAllocation,                                                 //Target Allocation
                DeletePrintFormat,                                                      //PrintFormat
                /// <summary>
                /// Value 37. DeleteAllBillingSetup near the end of the enum is declared equal to
                /// this member, so it always carries whatever number this entry has. If this entry
                /// moved, both names would move together, while any 37 already stored would then
                /// mean a different operation. Because the two names share 37, a switch over this
                /// enum cannot have them as two separate case labels; the compiler rejects the
                /// repeated constant.
                /// </summary>
                DeleteBillingSetup,                                                     //Billing Set Up
                /// <summary>
                /// Value 38. This is the number an unvalued member would get if it were written
                /// directly after DeleteAllBillingSetup = DeleteBillingSetup at the end. The
                /// implicit count would resume from 37 and silently collide with this entry.
                /// </summary>
                Delete_RangeLevelMatrixDetail,                                          //Range Level Matrix Detail
                Delete_AuthLevelMatrixDetail,                                           //AuthLevel Matrix Detail
                Delete_AuthCriteriaMapping,                                             //AuthCriteria Mapping   
                Delete_AuthUserScopeMatrixDetail,                                       //AuthUserScope Matrix Detail
                Delete_ChequeReturnSecondary,                                           //ChequeReturn Secondary
                DeleteProcessIssueRequest,                                              //Process Issue Request
                Delete_ApprovalAdvancement,                                             //Aproval Advancement
                DeleteEtStock,                                                          //Stock
                /// <summary>
                /// Value 46. SaveEtAttendenceProcess, its save counterpart, is 525, and
                /// SaveAttendenceProcess with a different stem is 523. Both spellings exist side by
                /// side.
                /// </summary>
                DeleteEtAttendenceProcess,                                              //Attendence Process                                                                                           
                /// <summary>
                /// Value 47. DeleteAutoAccrualLeave_OnAttendance right below is 48, so the two
                /// accrual deletes are distinct subtypes that callers pick between by number.
                /// </summary>
                DeleteAutoAccrualLeave,                                                 //Auto Accrual Leave
                DeleteAutoAccrualLeave_OnAttendance,                                    //Auto Accrual Leave - On Attendance
                DeleteEtLoyaltyPoints,                                                  //Loyalty Points
                DeletePOSCustomerOpening,                                               //POSCustomerOpening
                DeleteEtMultiDetail,                                                    //Multi Detail
                DeleteEtMultiDetailRange,                                               //Multi Detail Range
                DeleteEtMultiDetailWastage,                                             //Multi Detail Wastage
                DeleteTrBatchDetail,                                                    //TrBactch Detail
                DeleteEtDimensionDetail,                                                //DimensionDetail
                DeleteEtOpticalDetail,                                                  //OpticalDetail
                DeleteEtCashewDetail,                                                   //Cashew Detail
                DeleteEtEMIDetail,                                                      //EMIDetail
                DeleteEtJwelleryDetail,                                                 //Jwellery Detail
                /// <summary>
                /// Value 60. Names here mix Delete_ with an underscore and Delete without one.
                /// Enum.Parse matches the exact name and is case-sensitive unless told otherwise,
                /// so the text "DeleteWebnairsRegistration" does not resolve to this member and
                /// throws instead.
                /// </summary>
                Delete_WebnairsRegistration,                                            //WebnairsRegistration
                DeleteEtJobberConsumptionDetail,                                        //Jobber ConsumptionDetail
                DeleteEtInvoiceMainItem,                                                //MainItem
                DeleteMPOfferForTheDay,                                                 //MPOfferForTheDay
                DeleteUserMenuRights,                                                   //UserMenuRights
                DeleteEtBarcode,                                                        //Barcode
                DeleteOrderRM,                                                          //Order RM
                DeleteCollaborators,                                                    //Project Collaborator
                /// <summary>
                /// Value 68. SaveEtBillOutstanding, at 533, has two alias names at the end,
                /// SaveBillOutstanding and SaveEtBillOfstg. This delete entry has none.
                /// </summary>
                DeleteEtBillOutstanding,                                                //Bill Outstanding
                DeleteVoucherConfigPrefixMapping,                                       //Voucher Config Prefix Mapping
                DeleteEtTDSPosting,                                                     //TDS Posting
                DeleteEtFinancialPosting,                                               //Financial Posting
                DeleteCustomFields,                                                     //Custom fields
                DeleteHRPayrollSalary,                                                  //PayrollSalary
                DeleteAssetHandPosition,                                                //Asset Handposition
                DeletePrintConfiguration,                                               //PrintConfiguration
                DeleteScheduleConfiguration,                                            //ScheduleConfiguration
                DeleteTaxproGSTR2A,                                                     //GSTR2A
                DeleteTaxproGSTR2B,                                                     //GSTR2B
                DeleteJobworkRate,                                                      //Jobwork Rate
                DeleteGSTReturnFileFigure,                                              //GSTR File Statistics
                DeletePromotionMasterItem,                                              //Promotion MasterItem
                DeleteApplicableCountry,                                                //Applicable Country
                DeleteApplicableCurrencies,                                             //Applicable Currency
                DeleteRateMaster,                                                       //Rate Master
                DeletePhysicalStockTaking,                                              //Physical Stock Taking
                DeleteChequeReturn,                                                     //ChequeReturn
                DeleteMstUserRole,                                                      //UserRole
                DeleteMstTargetTemplate,                                                //TargetTemplate
                DeletePartywiseCharges,                                                 //Partywise Charges
                DeleteCurrencyConversionRate,                                           //Currency Conversion Rate
                DeleteMetalRate,                                                        //Metal Rate
                DeletePortMaster,                                                       //Port of Loading and Discharge
                /// <summary>
                /// Value 93, followed by the month and weekday variants at 94 and 95. SaveHolidays
                /// (514), SaveRosterHolidays (515) and SaveHolidays_detail (542) are far from these
                /// deletes and far from each other.
                /// </summary>
                DeleteHolidaysForYear,                                                  //Delete holidays for year
                DeleteRosterHolidaysForMonth,                                           //Delete holidays for month
                /// <summary>
                /// Value 95, the last member of the run that began at Delete_GhanaTaxcodeMapping.
                /// </summary>
                DeleteRosterHolidaysForMonthWeekday,                                    //Delete holidays by weekday
                /// <summary>
                /// This is value 96. Blank lines and comments do not count toward the numbering;
                /// only member declarations do.
                /// </summary>
                Delete_ItemSpecification,                                              //Item Specification
                /// <summary>
                /// Value 97. Its save counterpart SaveUserPermissionDataSkip is 516, 419 higher.
                /// Other pairs have other gaps, such as Delete_ItemSpecification at 96 against
                /// Save_ItemSpecification at 377, so no offset formula turns a delete subtype into
                /// its save subtype.
                /// </summary>
                DeleteUserPermissionDataSkip,                                            //User Permission Data Skip
                /// <summary>
                /// This is value 98. Its position is fixed, even though it sits among unrelated
                /// delete entries.
                /// </summary>
                RollBackEnterprise,                                                     //RollBack Enterprise
                /// <summary>
                /// Value 99. From here through MstAddNewLink the entries are consecutive, 99 to
                /// 296, which is 198 members with no gaps. A number in that range can be found by
                /// counting down from this entry.
                /// </summary>
                DeleteCompany,                                                          //Company
                DeleteFLNames,                                                          //FLNames
                /// <summary>
                /// Value 101. DeleteLedgerGroup is a separate subtype at 109. The two names differ
                /// only by the All_ part, so choosing the wrong one sends a different integer and
                /// selects a different operation.
                /// </summary>
                DeleteAll_LedgerGroup,                                                     //-
                DeleteDashboardConfiguration,                                           //DashboardConfiguration
                DeleteBankStatement,                                                    //BankStatement
                DeleteUserAction,                                                       //UserACtion
                /// <summary>
                /// Value 105, and DeleteUserFromEnterprise directly below is 106. Removing a user
                /// and removing a user from an enterprise are separate subtypes, so each needs its
                /// own case wherever the subtype is switched on.
                /// </summary>
                DeleteUser,                                                             //User
                DeleteUserFromEnterprise,                                               //User remove from Enterprise 
                DeleteParty,                                                            //Party
                DeleteEmployeeLateEarlyRule,                                            //Employee Late Early Rule
                DeleteLedgerGroup,                                                      //Ledger Group
                /// <summary>
                /// Value 110. The same record also has SaveUpdate_Brand at 640 (aliased as
                /// SaveBrand) and MergeMaster_Brand at 417, three numbers in three areas of the
                /// enum.
                /// </summary>
                DeleteBrand,                                                            //Brand
                DeletePickPack,                                                           //Pick_Pack
                DeleteItemSpecificationType,                                            //Item Specification Type
                DeleteCustomerComplaint,                                                //CustomerComplaint
                DeleteComplaintMaster,                                                  //ComplaintMaster Master
                DeleteItemSpecificationGroup,                                           //Item Specification Group
                DeleteComplaintCategory,                                                //Complaint Category
                DeleteItemSpecificationTemplate,                                        //Item Specification Template
                DeleteFreeItemTemplate,                                                 //Free Item Template
                DeleteSuggestedItemTemplate,                                            //Suggested Item Template
                DeleteSimilarItemTemplate,                                              //Similar Item Template
                DeleteItemSetTemplate,                                                  //Item Set Template
                DeleteItemSpecificationValues,                                          //Item Specification Values
                DeleteItemGroup,                                                        //ItemGroup
                DeleteSubItem,                                                          //SubItem
                DeleteItem,                                                             //Item
                DeleteSingleLineMaster,                                                 //-
                DeleteApproval,                                                         //Approval
                Delete_Territory,                                                       //Territory
                DeleteShortcutKeys,                                                     //Shortcut Keys
                Delete_PriceCategory,                                                   //Price Category
                Delete_DocumentCategory,                                                //Document Category
                /// <summary>
                /// Value 132, with Delete_CommonMasterCustomerCareTicketStatus at 133.
                /// DeleteCommon, added near the end, is 848 and is its own member, not an alias of
                /// either of these.
                /// </summary>
                Delete_CommonMaster,                                                    //-
                Delete_CommonMasterCustomerCareTicketStatus,                            //-
                Delete_LedgerAttribute,                                                 //Ledger Attribute
                Delete_PartyCategory,                                                   //Party Category
                /// <summary>
                /// Value 136. The save side, SaveItemUnit, is 566 and is also reachable through the
                /// alias SaveUnitType, so 566 has two names while 136 has one.
                /// </summary>
                Delete_ItemUnit,                                                        //Item Unit
                Delete_ItemAttribute,                                                   //Item Attribute
                Delete_TimesheetAttribute,                                              //Timesheet Attribute
                Delete_FixedAssetAttribute,                                             //Fixed Asset Attribute
                Delete_ItemMasterAttribute,                                             //ItemMaster Attribute
                Delete_SubItemMasterAttribute,                                          //SubItemMaster Attribute
                Delete_ItemCategory,                                                    //Item Category
                Delete_ProductionFloor,                                                 //Production Floor
                Delete_SkillSet,                                                        //Skill Set
                Delete_EmployeeDesignation,                                             //Employee Designation
                Delete_EmployeeDepartment,                                              //Employee Department
                Delete_EmployeeCategory,                                                //Employee Category
                /// <summary>
                /// Value 148. The same record appears as MergeMaster_EmployeeMaster at 442 and
                /// SaveEmployeeMaster at 591. All three are needed separately in any table that
                /// maps subtypes to handlers.
                /// </summary>
                Delete_EmployeeMaster,                                                  //EmployeeMaster
                Delete_Location,                                                        //-
                Delete_PartyPayment,                                                    //-
                Delete_Warehouse,                                                       //-
                Delete_DispatchFrom,                                                    //Dispatch From
                Delete_TransactionTable,                                                //-
                Delete_GSTClassification,                                               //-
                DeletePaymentTerms,                                                     //PaymentTerms
                DeletePaymentStage,                                                     //PaymentStage
                DeleteProgressMilestonePayment,                                         //ProgressMilestonePayment
                /// <summary>
                /// Value 158. SaveTaxCode is 541 and has the alias SaveTax, so text holding
                /// "SaveTax" parses to 541, not to anything near this entry.
                /// </summary>
                DeleteTaxCode,                                                          //TaxCode
                DeleteGeneralAttachment,                                                //-
                /// <summary>
                /// Value 160. Delete_Invoice is 224, SaveEtInvoice 643 and SaveEtInvoiceDetail 649.
                /// Header and detail operations for invoices therefore sit in four unrelated
                /// positions.
                /// </summary>
                DeleteEtInvoiceDetail,                                                  //-
                DeleteEtDocumentExtinDetail,                                            //-
                DeleteTaskFromInstallation,                                             //-
                DeleteExtraCost,                                                        //-
                DeleteEtMarketPlacePaymentDetail,                                       //-
                DeleteEtDailyAttendence,                                                //-
                DeleteEtMonthlyAttendence,                                              //-
                DeleteEtMaterialAdjustmentDetail,                                       //-
                DeleteEtMaterialSiteDetail,                                             //-
                DeleteEtProjectMaterialBOQDetail,                                       //-
                DeleteEtJobworkDetail,                                                  //-
                DeleteEtJobcardDetail,                                                  //-
                DeleteEtJobcardMaterialDetail,                                          //-
                DeleteEtLeaveApplicationDetail,                                         //-
                /// <summary>
                /// Value 174. The save form SaveEtLeaveApplication is 665. The leave encashment and
                /// adjustment deletes follow here at 175 and 176.
                /// </summary>
                Delete_LeaveApplication,                                                //Leave Application
                Delete_LeaveEncashment,                                                 //Leave Encashment
                Delete_LeaveAdjustment,                                                 //Leave Adjustment
                Delete_EmployeeRemark,                                                  //Employee Remarks
                Delete_EndOfService,                                                    //EndOfService
                DeleteEtProductionFloorMaterialDetail,                                  //-
                DeletePOSTenderSettlementDetail,                                        //-
                DeleteEtRequisitionDetail,                                              //-
                DeleteEtBOMBasedProductionDetail,                                       //-
                DeleteEtInterBranchDetail,                                              //-
                DeleteEtPaymentVoucherDetail,                                           //-
                DeleteEtJournalVoucherDetail,                                           //-
                DeleteEtSPJournalDetail,                                                //-
                DeleteEtMYMAdjEntryDetail,                                              //-
                DeleteEtGSTITCReverseVoucher,                                           //-
                DeleteClosingJV,                                                        //-
                DeleteMstEmployeeExtentions,                                            //-
                DeleteESSUser,                                                          //ESS User
                DeleteMstEmployeePosting,                                               //Employee Posting
                DeleteEtExpenseJournalVoucherDetail,                                    //-
                DeleteDocumentAttachmentforVoucher,                                     //-
                Delete_AttachmentMobile,                                                //Attachment Mobile
                DeleteEtDeliveryDetail,                                                 //-
                DeleteABCRMLeadDetail,                                                  //-
                DeleteEtEstimateDetail,                                                 //-
                DeleteEtOrderDetail,                                                    //-
                DeleteEtOpeningBillsOutstanding,                                        //-
                DeleteLogTallyImport,                                                   //LogTallyImport
                /// <summary>
                /// Value 202. The On-Delete-API variant directly below is 203. DeleteEtOpeningStock
                /// is 204 and DeleteFinancialOfOpeningStock is 206, so the opening-balance deletes
                /// are close together but not in a single block.
                /// </summary>
                DeleteEtOpeningFinancial,                                               //Opening Financial
                DeleteEtOpeningFinancial_OnDeleteAPI,                                   //Opening Financial - On Delete API
                DeleteEtOpeningStock,                                                   //Opening Stock
                DeleteBudgetAllocation,                                                 //Delete Budget Allocation
                /// <summary>
                /// Value 206, two places after DeleteEtOpeningStock at 204. The names differ in
                /// wording, but the trailing notes give the same description for both, so the name
                /// is what tells them apart.
                /// </summary>
                DeleteFinancialOfOpeningStock,                                          //Opening Stock
                DeleteEtBarcodeOpeningStock,                                            //Barcode Opening Stock
                DeleteEtFixedAssetOpeningStock,                                         //FixedAsset Opening Stock
                DeleteEtBillOfMaterial,                                                 //BOM Material
                DeleteMstItemBundle,                                                    //Item Bundle
                DeleteItemMappingCode,                                                  //-
                DeleteAgent,                                                            //-
                DeleteJobcardServiceItem,                                               //-
                DeleteEmployeeShift,                                                    //EmployeeShift
                DeletePOSCustomer,                                                      //-
                DeletePOSCounter,                                                       //POS Counter
                DeleteTenderType,                                                       //Tender Type
                DeleteLoyaltyCard,                                                      //Loyalty Card
                DeletePromotion,                                                        //-
                DeleteLeaveMaster,                                                      //-
                /// <summary>
                /// Value 221. Delete_SalesExecutive follows at 222. SaveMstLedger on the save side
                /// is 735.
                /// </summary>
                Delete_Ledger,                                                          //Ledger
                Delete_SalesExecutive,                                                  //Sales Executive
                Delete_Transporter,                                                     //-
                Delete_Invoice,                                                         //-
                Delete_DocumentExtin,                                                   //-
                Delete_MarketPlacePayment,                                              //-
                Delete_MaterialAdjustment,                                              //-
                Delete_MaterialSite,                                                    //-
                Delete_ProjectMaterialBOQ,                                              //-
                Delete_Jobwork,                                                         //-
                Delete_Jobcard,                                                         //-
                Delete_IssueReceivedAgainstJobcard,                                     //-
                Delete_BOMBasedProduction,                                              //-
                /// <summary>
                /// Value 234, the first of six cashew production deletes (234 to 239). The matching
                /// saves run from 696 to 701 in the same stage order, 462 higher here. That spacing
                /// holds for this block only.
                /// </summary>
                Delete_CashewProductionPlanning,                                        //-
                Delete_CashewProductionBoiling,                                         //-
                Delete_CashewProductionCutting,                                         //-
                Delete_CashewProductionHumidityBorma,                                   //-
                Delete_CashewProductionPeeling,                                         //-
                Delete_CashewProductionNanoGrading,                                     //-
                Delete_ProductionFloorMaterial,                                         //-
                /// <summary>
                /// Value 241. Delete_InventoryToAsset_OnSave below is 242, so a delete run as part
                /// of a save uses its own subtype number.
                /// </summary>
                Delete_InventoryToAsset,                                                //Inventory To Asset
                Delete_InventoryToAsset_OnSave,                                         //-
                Delete_AssetToInventory,                                                //Asset To Inventory
                Delete_Timesheet,                                                       //Timesheet
                Delete_ExpenseClaim,                                                    //Expense Claim
                Delete_PDC,                                                             //Post Dated Cheque
                Delete_GSTAdjustmentVoucher,                                            //GSTAdjustment Voucher
                Delete_AssetTransfer,                                                   //Asset Transfer
                Delete_PaymentVoucher,                                                  //Payment Voucher
                Delete_EmployeeTour,                                                    //Employee Tour
                Delete_JournalVoucher,                                                  //Journal Voucher
                Delete_MYMAdjustmentEntry,                                              //MYMAdjustment Entry
                Delete_ExpenseJournalVoucher,                                           //Expense Journal Voucher
                Delete_TransferJournalVoucher,                                          //Transfer Journal Voucher
                Delete_InterBranchFundTransfer,                                         //InterBranch FundTransfer
                Delete_Delivery,                                                        //Delivery
                Delete_ABCRM_Lead,                                                      //-
                Delete_ABCRM_CustomerCareTicket,                                        //-
                Delete_ABCRM_Task,                                                      //-
                Delete_ABCRM_Appointment,                                               //-
                Delete_Order,                                                           //-
                Delete_Requisition,                                                     //-
                Delete_POSPaymentReceipt,                                               //-
                Delete_POSTenderSettlement,                                             //-
                Delete_POSAlterationOrder,                                              //-
                Delete_POSAlterationDelivery,                                           //-
                /// <summary>
                /// Value 267. DeleteCity right after it is 268 and has no Delete_City form. On the
                /// save side, SaveCityMaster is 603 and SaveCity is a separate member at 855, not
                /// an alias.
                /// </summary>
                Delete_Estimate,                                                        //-
                DeleteCity,                                                             //-
                DeleteABCRM_Contact,                                                    //-
                DeleteABCRM_ProspectCustomer,                                           //-
                DeleteInvestmentMaster,                                                 //-
                DeleteCoupon,                                                           //-
                DeleteBankRef,                                                          //-
                DeleteWorkProject,                                                      //WorkProject
                DeleteWorkProjectStage,                                                 //ProjectStage
                DeleteWorkActivity,                                                     //WorkActivity
                DeleteProjectRevenueCategory,                                           //ProjectRevenueCategory
                DeleteWorkSite,                                                         //Work Site
                DeleteExpenseHeadMaster,                                                //-
                DeletePartyPaymentReceiptBillOS,                                        //-
                DeleteState,                                                            //-
                /// <summary>
                /// Value 282. SaveMappingCodeMaster is 560, with SaveMappingCode as its alias, so
                /// both save names give 560.
                /// </summary>
                DeleteMappingCode,                                                      //-
                DeleteFavouriteMenu,                                                    //-
                /// <summary>
                /// Value 284. It is an update placed within the delete run, so a value under 297
                /// does not guarantee a delete.
                /// </summary>
                UpdateDefaultPrintFormat,                                               //Update Default PrintFormat
                DeleteTenderDetail,                                                     //-
                DeleteUserReportView,                                                   //UserReportView
                DeleteUserReportCalculativeColumns,                                     //UserReportCalculativeColumns
                DeleteReportFilter,                                                     //ReportFilter
                DeleteEtTimesheetDetail,                                                //-
                DeleteEtExpenseClaimDetail,                                             //-
                DeleteEtPDCDetail,                                                      //-
                DeleteEtGSTAdjustmentDetail,                                            //-
                DeleteEtEmployeeTourDetail,                                             //-
                DeleteDocumentTemplate,                                                 //DocumentTemplate
                DeleteDocumentDraft,                                                    //DocumentDraft
                /// <summary>
                /// Value 296, the last of the consecutive run that began at DeleteCompany. The two
                /// MstAddNewSubscribingUser entries are elsewhere, at 328 and 346, so the MstAdd
                /// names do not form a block.
                /// </summary>
                MstAddNewLink,                                                          //MstAddNewLink
                /// <summary>
                /// This is value 297. The blank lines that follow leave the numbering unchanged, so
                /// the next member is 298.
                /// </summary>
                SaveUserInDataDB,                                                       //User In DataDB - used to register default user (console user) on automation

                /// <summary>
                /// This is value 298.
                /// </summary>
                UpdatePaymentLinkStatus,                                                //Update Payment Link Status - used in adprint            

                /// <summary>
                /// This is value 299.
                /// </summary>
                UpdateUserInDataDB,                                                     //Update User In DataDB - used to set RLMID

                /// <summary>
                /// This is value 300. From here to the end of the list, a member's value is 49 less
                /// than its line position in this file as laid out now.
                /// </summary>
                UpdateForceCloseQty,                                                    //Update Force Close Qty
                /// <summary>
                /// Value 301. From UpdateForceCloseQty at 300 through Update_PaymentStatus at 359,
                /// the entries are consecutive, 60 members. Delete_Prefix then takes 360.
                /// </summary>
                ClosePendingJobcard,                                                    //Close Pending Jobcard
                UpdateBarcodeRate,                                                      //Update Barcode Rate
                UpdateWithholdTaxCertificate,                                           //Update Withhold Tax Certificate
                SaveProcessIssueRequest,                                                //SaveProcessIssueRequest
                LogBarcodeRate,                                                         //LogBarcodeRate
                SaveCustomReports,                                                      //SaveCustomReports
                SaveEtLeaveTransaction,                                                 //Save Leave Transaction
                SaveCRMDataCollection,                                                  //Save CRM Data Collection
                SaveDashboardWidget,                                                    //Save DashboardWidget
                SaveDashboardKeyFigures,                                                //Save DashboardKeyFigures
                SaveTargetAllocation,                                                   //Save Target Allocation
                /// <summary>
                /// Value 312, with LogMisc at 313 and SaveFailLog at 314. Lower-case logging names
                /// such as log_url (458) and log_otp (460) sit elsewhere. Their exact lower-case
                /// spelling is what ToString returns and what a case-sensitive parse needs.
                /// </summary>
                LogPrint,                                                               //LogPrint
                LogMisc,                                                                //LogMisc
                SaveFailLog,                                                            //SaveFailLog
                SaveChatbotInfo,                                                        //Save Chatbot Info
                SaveCurrencyRateInEnterprise,                                           //Save Currency Rate In Enterprise
                /// <summary>
                /// Value 317, with the Out form at 318. Similar attendance time updates exist twice
                /// more: UpdateAttendenceInTime and OutTime at 380 and 381, and the Admin variants
                /// at 867 and 868. That makes six distinct numbers spelled two ways, and each needs
                /// its own handling.
                /// </summary>
                UpdateAttendanceInfo_In,                                                //Update Attendance In Info
                UpdateAttendanceInfo_Out,                                               //Update Attendance Out Info
                UpdatePartyInactiveGSTN,                                                //UpdatePartyInactiveGSTN
                LogWhatsAppPurchase,                                                    //Log WhatsApp Purchase
                UpdateUserInEnterpriseDB,                                               //Update User In Enterprise DB
                SaveMapCommon,                                                          //SaveMapCommon
                SaveUserEmployeeMapping,                                                //User Employee Mapping
                SaveUserSalesmanMapping,                                                //User Salesman Mapping
                SaveAuthoriseCompanyToPullData,                                         //SaveAuthoriseCompanyToPullData
                SaveUnmappedItemAccrossCompany,                                         //SaveUnmappedItemAccrossCompany
                SaveTDSReturnID,                                                        //SaveTDSReturnID
                /// <summary>
                /// Value 328. Its companion MstAddNewSubscribingUser_map_user_company is 346,
                /// eighteen places later. They share a name prefix but not neighbouring numbers.
                /// </summary>
                MstAddNewSubscribingUser_UserAction,                                    //MstAddNewSubscribingUser - UserAction
                Save_ExcelColumnMapping,                                                //-
                /// <summary>
                /// Value 330, followed by Update_Survey2 to Update_Survey4 at 331, 332 and 333. The
                /// digit in each name is not its enum value.
                /// </summary>
                Save_Survey1,                                                           //-
                Update_Survey2,                                                         //-
                Update_Survey3,                                                         //-
                Update_Survey4,                                                          //-
                SaveShopifyOrder,                                                       //-
                SaveIVRLog,                                                             //-
                SaveWooCommerceOrder,                                                   //-
                SaveVinculumHeader,                                                     //-
                SaveVinculumDetail,                                                     //-
                SaveWanting,                                                            //-
                Save_PartnerPurchaseCouponTransaction,                                  //-
                ProcessWanting,                                                         //-
                CreateOfflineLoginLog,                                                  //Create Offline Login Log
                UserPermission_others,                                                  //User Permission others
                /// <summary>
                /// Value 344. It is a distinct subtype among the user entries, separate from
                /// UserPermission_others at 343 just above.
                /// </summary>
                SaveUserPassword,                                                       //SaveUserPassword
                SaveCustomerRemark,                                                     //Save Customer Remark
                MstAddNewSubscribingUser_map_user_company,                              //MstAddNewSubscribingUser - map_user_company    
                SaveReportUICrash,                                                      //Save Report UI Crash
                SaveUserInEnterprise,                                                   //Save User In Enterprise
                /// <summary>
                /// Value 349, with the guest form at 350. Both are plain implicit members, so their
                /// values depend only on how many entries precede them.
                /// </summary>
                Accept_Reg_Confirmation,                                                //Accept Reg Confirmation
                Accept_Guest_Reg_Confirmation,                                          //Accept Guest Reg Confirmation
                SaveGSTReturnFileFigure,                                                //Save GST Return File Figure
                UpdateABAccountsStatus,                                                 //Update ABAccounts Status after clicking qualify
                SaveLogPaymentLink,                                                     //Save Log Edit Payment Link. Used for online payment transaction using edit payment link
                UpdateABAccountsSchDate,                                                //Update ABAccounts ScheduledDate
                UpdateABAccountsProbability,                                            //Update ABAccounts Probability
                UpdateOrderReceivingDetail,                                             //Order Receiving Detail
                SaveMPOfferForTheDay,                                                   //MPOffer For The Day
                SavePOSCustomerOpening,                                                 //-
                /// <summary>
                /// Value 359, the last of the run that started at UpdateForceCloseQty.
                /// </summary>
                Update_PaymentStatus,                                                   //-
                /// <summary>
                /// This is value 360. It is a delete operation placed among save and update
                /// entries, and it must stay here to keep its number.
                /// </summary>
                Delete_Prefix,                                                          //-
                /// <summary>
                /// Value 361. From here through Save_GridConfig the entries are consecutive, 361 to
                /// 405, which is 45 members.
                /// </summary>
                Update_PaymentUTR,                                                      //-
                SaveTaxproGSTR2A,                                                       //-
                SaveTaxproGSTR2B,                                                       //-
                SaveEtInvoiceMainItem,                                                  //-
                SavePOSOrderCancellationPayment,                                        //-
                SavePOSOrderCancellationPickBack,                                       //-
                /// <summary>
                /// Value 367. It lies inside the run that began at Update_PaymentUTR, so its number
                /// follows from counting on from 361.
                /// </summary>
                SaveZohoMapping,                                                        //-
                SaveEwayPayment,                                                        //-
                SaveGSTRFiling,                                                         //-
                SaveAmazonReportRequest,                                                //-
                SaveAmazonReportSettlement,                                             //-
                InsertFeedbackSchedule,                                                 //-
                InsertSupportLogMisc,                                                   //-
                UpdateAccountsTaskStatus,                                               //-
                UpdateDefaultCashTenderGL,                                              //-
                UpdateDefaultPartyGL,                                                   //-
                /// <summary>
                /// Value 377. Delete_ItemSpecification is 96, so the two item specification
                /// subtypes are 281 apart.
                /// </summary>
                Save_ItemSpecification,                                                  //-
                SaveLicenseManager,                                                     //-
                UpdateLicenseManager,                                                   //-
                UpdateAttendenceInTime,                                                 //-
                UpdateAttendenceOutTime,                                                //-
                SaveEtLoyaltyPoints,                                                    //-
                UpdateDefaultTaxGL,                                                     //-
                UpdateIsParentTagInLedger,                                              //-
                /// <summary>
                /// Value 385. The brand and item status updates follow at 386 and 387, three
                /// consecutive numbers that a caller can rely on only while none are inserted
                /// between them.
                /// </summary>
                UpdateItemGroupStatus,                                                  //-
                UpdateItemBrandStatus,                                                  //-
                UpdateItemStatus,                                                       //-
                /// <summary>
                /// Value 388. UpdatePOSOrderStatus is 389 and SavePOSOrderStatus is 390. Managing,
                /// updating and saving POS order status are three separate subtypes.
                /// </summary>
                ManagePOSOrderStatus,                                                   //-
                UpdatePOSOrderStatus,                                                   //-
                SavePOSOrderStatus,                                                     //-
                UpdatePrentLedgerInTransaction,                                         //-
                UpdatePrentPartyInTransaction,                                          //-
                UpdatePartyForConnectToCVSS,                                            //-
                /// <summary>
                /// Value 394, with the e-way cancel at 395. The e-invoice cancel comes before the
                /// e-invoice update: cancel is 396 and update is 397.
                /// </summary>
                UpdateEWayBillInfo,                                                     //-
                UpdateEWayCancelBillInfo,                                               //-
                UpdateEInvoiceCancelBillInfo,                                           //-
                UpdateEInvoiceInfo,                                                     //-
                UpdatePOSCourierDispatchStatus,                                         //-
                UpdateDefaultSalaryGL,                                                  //-                
                /// <summary>
                /// Value 400. UpdateOpeningFinUnSyncIDToServer is 401.
                /// UpdateOpeningStockUnSyncIDToServer was appended near the end at 869 and is not
                /// next to them.
                /// </summary>
                UpdateUnSyncIDToServer,                                                 //-
                UpdateOpeningFinUnSyncIDToServer,                                       //-
                LogImportTally,                                                          //LogImportTally
                UpdateCommonTagForParty,                                                //-
                SaveAuditRemark,                                                        //-
                /// <summary>
                /// Value 405, the last of the run from Update_PaymentUTR. Its delete partner
                /// follows directly at 406.
                /// </summary>
                Save_GridConfig,                                                        //-
                /// <summary>
                /// This is value 406. It is kept next to its save counterpart and apart from the
                /// other delete entries. Moving it would change its value.
                /// </summary>
                Delete_GridConfig,                                                      //-
                /// <summary>
                /// Value 407. The entries stay consecutive through Save_EmailSMSTemplate at 410,
                /// after which the merge entries begin at 411.
                /// </summary>
                Save_UserTracking,                                                      //-
                SaveAuditRemarkAction,                                                  //-
                UpdateAuditRemarkStatus,                                                //-
                Save_EmailSMSTemplate,                                                  //-
                /// <summary>
                /// This is value 411, the first of the merge entries, which run contiguously
                /// through value 447. Casting an integer outside the defined range to this enum
                /// does not throw, so numbers read from storage need an Enum.IsDefined check if
                /// they might be out of range.
                /// </summary>
                MergeMaster_GSTClassification,                                          //MergeMaster - GST Classification
                /// <summary>
                /// Value 412. The MergeMaster_ entries fill 411 to 446 with no other member between
                /// them, 36 in all. So a test of 411 to 446 inclusive selects exactly these.
                /// MergeMasterLog at 447 falls outside that test even though its name starts the
                /// same way.
                /// </summary>
                MergeMaster_ItemCategory,                                               //MergeMaster - Item Category
                MergeMaster_PartyCategory,                                              //MergeMaster - Party Category
                MergeMaster_PriceCategory,                                              //MergeMaster - Price Category
                MergeMaster_DocumentCategory,                                           //MergeMaster - Document Category
                MergeMaster_UnitOfMeasurement,                                          //MergeMaster - Unit of Measurement
                MergeMaster_Brand,                                                      //MergeMaster - Brand
                MergeMaster_Territory,                                                  //MergeMaster - Territory
                MergeMaster_PaymentTerms,                                               //MergeMaster - PaymentTerms
                MergeMaster_Transporter,                                                //MergeMaster - Transporter
                MergeMaster_City,                                                       //MergeMaster - City
                MergeMaster_SalesExecutive,                                             //MergeMaster - SalesExecutive
                MergeMaster_Agent_Broker,                                               //MergeMaster - Agent_Broker
                MergeMaster_JobcardServiceItem,                                         //MergeMaster - JobcardServiceItem
                MergeMaster_COAGroups,                                                  //MergeMaster - COAGroups
                MergeMaster_Country,                                                    //MergeMaster - Country
                MergeMaster_Currency,                                                   //MergeMaster - Currency
                MergeMaster_State,                                                      //MergeMaster - State
                MergeMaster_ItemGroup,                                                  //MergeMaster - ItemGroup
                /// <summary>
                /// Value 430. MergeMaster_Locations is 431. The trailing notes pair Warehouse with
                /// Location and Locations with Address, so the member name and the note describe
                /// the record differently.
                /// </summary>
                MergeMaster_Warehouse,                                                  //MergeMaster - Location
                MergeMaster_Locations,                                                  //MergeMaster - Address
                MergeMaster_BankRef,                                                    //MergeMaster - BankRef
                MergeMaster_LeaveMaster,                                                //MergeMaster - LeaveMaster
                MergeMaster_TaxCodeMaster,                                              //MergeMaster - TaxCodeMaster
                MergeMaster_POSCounterMaster,                                           //MergeMaster - POSCounterMaster
                MergeMaster_SkillSet,                                                   //MergeMaster - SkillSet
                MergeMaster_EmployeeDesignation,                                        //MergeMaster - EmployeeDesignation
                MergeMaster_EmployeeDepartment,                                         //MergeMaster - EmployeeDepartment
                MergeMaster_EmployeeCategory,                                           //MergeMaster - EmployeeCategory
                MergeMaster_ProductionFloor,                                            //MergeMaster - ProductionFloor
                MergeMaster_LedgerAttributes,                                           //MergeMaster - LedgerAttributes
                MergeMaster_EmployeeMaster,                                             //MergeMaster - EmployeeMaster
                MergeMaster_POSCustomerMaster,                                          //MergeMaster - POSCustomerMaster
                MergeMaster_TenderTypeMaster,                                           //MergeMaster - TenderTypeMaster
                MergeMaster_SubItem,                                                    //MergeMaster - SubItem
                MergeMaster_Batch,                                                      //MergeMaster - Batch
                /// <summary>
                /// This is value 447, the last merge-related entry.
                /// </summary>
                MergeMasterLog,                                                         //MergeMasterLog
                /// <summary>
                /// Value 448. From here through SaveConCompanyFinanceSetupDeperciation the entries
                /// are consecutive, 448 to 495, which is 48 members.
                /// </summary>
                SaveEntCompanyInEnterpriseDB,                                           //SaveEntCompanyInEnterpriseDB
                /// <summary>
                /// Value 449. The name is all lower case, so ToString gives "ent_enterprise".
                /// Enum.Parse without ignoreCase needs that exact casing.
                /// </summary>
                ent_enterprise,                                                         //ent_enterprise
                SaveSubscription,                                                       //SaveSubscription
                UpdateSubscription,                                                     //UpdateSubscription
                UpdateSubscriptionForRenewal,                                           //UpdateSubscriptionForRenewal
                UpdateSubscriptionOffline,                                              //UpdateSubscriptionOffline
                UpdateEnterpriseRegisterFor,                                            //UpdateEnterpriseRegisterFor
                UpdateEnterpriseAMCUpto,                                                //UpdateEnterpriseAMCUpto
                UpgradeSubscription,                                                    //UpgradeSubscription
                UpgradeSubscription_Topup,                                              //UpgradeSubscription_Topup
                /// <summary>
                /// Value 458, with log_url_transaction at 459 and log_otp at 460. update_log_url is
                /// 463. These four lower-case names are ordinary members and count in the numbering
                /// like any other.
                /// </summary>
                log_url,                                                                //log_url
                log_url_transaction,                                                    //log_url_transaction
                log_otp,                                                                //log_otp
                SaveSMSLog,                                                             //-
                UpdateSMSCount,                                                         //-
                update_log_url,                                                         //-
                SaveBankReconciliation,                                                 //-
                SaveBankReconciliationByStatement,                                      //-
                UnClearBankReconciliationByStatement,                                   //-
                SaveCompanyBasicInformation,                                            //-
                /// <summary>
                /// Value 468. The alias SaveUpdateConIntegrationGeneralConfig at the end equals
                /// this member. The _Without_bank form below is a different subtype at 469.
                /// SaveUpdateConIntegrationBankAccount, appended at 865, is its own member and not
                /// an alias.
                /// </summary>
                SaveUpdate_Integration_Config,                                          //-
                SaveUpdate_Integration_Config_Without_bank,                             //-
                /// <summary>
                /// Value 470. The spelling Razropay is part of the member name, so parsing the text
                /// "Razorpay" in its place throws. SaveRazorpayContact follows at 471.
                /// </summary>
                SaveUpdate_Integration_Razropay,                                        //Update_Integration_Razropay
                SaveRazorpayContact,                                                    //SaveRazorpayContact
                Update_Integration_ConfigStatus,                                        //-
                UpdateCompanyBasicInformationInEnterprise,                              //-
                UpdateCompanyBasicInformationInABAccount,                               //-
                SavePartyInformation,                                                   //-
                SaveABCRM_ProspectCustomer,                                             //-
                UpdateGroupNatureForTally,                                              //-
                UpdateLedgerForPartyInTransaction,                                      //-
                SavePartyContactDetail,                                                 //-
                SaveConCompanyGeneralSetup,                                             //-
                SaveConWABA_CampaignDetail,                                             //-
                /// <summary>
                /// Value 482. The authorisation save and update entries follow at 483 to 488. The
                /// matching deletes, such as Delete_RangeLevelMatrixDetail at 38, are in the first
                /// run.
                /// </summary>
                SaveUpdate_RangeLevelMatrix,                                            //-
                SaveUpdate_AuthScope,                                                   //-
                SaveUpdate_AuthRangeLevelMatrixDetail,                                  //-
                SaveUpdate_AuthLevelUserGroupMatrix,                                    //-
                SaveUpdate_AuthOverride,                                                //-
                SaveUpdate_AuthUserScopeMatrixDetail,                                   //-
                SaveUpdate_AuthRuleMappingDetail,                                       //-
                UpdateShowSampleCompany,                                                //-
                UpdateCompanyGeneralSetupLockUpto,                                      //-
                Save_DigitalSignatureSetup,                                             //-
                /// <summary>
                /// Value 492, with its default ledger, default ledger group and depreciation saves
                /// at 493, 494 and 495. The three finance-setup deletes right after take 496 to
                /// 498.
                /// </summary>
                SaveConCompanyFinanceSetup,                                             //-
                SaveConCompanyFinanceSetupDefaultLedger,                                //-
                SaveConCompanyFinanceSetupDefaultLedgerGroup,                           //-
                SaveConCompanyFinanceSetupDeperciation,                                 //-
                /// <summary>
                /// This is value 496. These finance-setup deletes sit among save entries and keep
                /// their numbers only by staying at this position.
                /// </summary>
                DeleteConCompanyFinanceSetupDefaultLedger,                              //-
                DeleteConCompanyFinanceSetupDepericiationDetail,                        //-
                DeleteConCompanyFinanceSetupDefaultProjectExpGroup,                     //-
                /// <summary>
                /// Value 499, with Update_CompanyInventorySetup2 at 500. From
                /// DeleteConCompanyFinanceSetupDepericiationDetail at 497 through SaveItemWeighment
                /// at 535, the entries are consecutive.
                /// </summary>
                Update_CompanyInventorySetup,                                           //-
                Update_CompanyInventorySetup2,                                          //-
                SaveConCompanyPurchaseSetup,                                            //-
                SaveConCompanySalesSetup,                                               //-
                SaveHRPayrollStatutory,                                                 //-
                SaveHRPayrollOverTime,                                                  //-
                SaveHRPayrollOthers,                                                    //-
                SaveCustomFieldsConfiguration,                                          //-
                SaveBillingSetup,                                                       //-
                SaveAccountCommunication,                                               //-
                CRMTrn_SaveTrainingFeedback,                                            //-
                CRMTrn_SaveTrainingFeedbackTopic,                                       //-
                SaveAccountTaskAction,                                                  //-
                SaveAccountRemarkFromAccountCreation,                                   //-
                SaveHRPayrollSalary,                                                    //-
                /// <summary>
                /// Value 514, with SaveRosterHolidays at 515. SaveHolidays_detail is 542, so the
                /// holiday header and detail subtypes are 28 apart.
                /// </summary>
                SaveHolidays,                                                           //-
                SaveRosterHolidays,                                                     //-
                SaveUserPermissionDataSkip,                                             //- 
                /// <summary>
                /// Value 517, aliased by SaveAccount. The UniqueEmail form below is 518 and aliased
                /// by SaveAccountWithEmail. Each of these numbers answers to two names, and a
                /// Dictionary keyed by this enum treats the two names as one key.
                /// </summary>
                SaveAB_Accounts,                                                        //-
                SaveAB_AccountsUniqueEmail,                                             //-
                SaveCommunicationLog,                                                   //-
                SaveLocation,                                                           //-
                SavePort,                                                               //-
                /// <summary>
                /// Value 522, then SaveAttendenceProcess 523, SaveEtMonthlyAttendence 524 and
                /// SaveEtAttendenceProcess 525. The two process saves differ only by Et in the
                /// name, yet they have different numbers.
                /// </summary>
                SaveEtDailyAttendence,                                                  //-
                SaveAttendenceProcess,                                                  //-
                SaveEtMonthlyAttendence,                                                //-
                SaveEtAttendenceProcess,                                                //-
                SaveWarehouse,                                                          //-
                SaveDispatchFrom,                                                       //-
                SaveBudgetAllocation,                                                   //-
                SavePaymentTerms,                                                       //-
                SavePaymentStage,                                                       //-
                SaveProgressMilestonePayment,                                           //-
                SaveProgressMilestonePaymentDetail,                                     //-
                /// <summary>
                /// Value 533. Two aliases point here, SaveBillOutstanding and SaveEtBillOfstg, so
                /// 533 has three names. ToString on 533 returns one of them, and the enum does not
                /// fix which one. Code that compares names instead of values can therefore fail.
                /// </summary>
                SaveEtBillOutstanding,                                                  //-
                SaveAdhocAdjustmentSelectedBill,                                        //-
                SaveItemWeighment,                                                      //-
                /// <summary>
                /// This is value 536.
                /// </summary>
                DeleteAllOutstanding,                                                   //-
                /// <summary>
                /// Value 537. The two outstanding transfers take 538 and 539, and SaveEtTDSPosting
                /// takes 540.
                /// </summary>
                DeleteAllOutstandingAfterPeriod,                                        //-
                TransferTransactionInOutstanding,                                       //-
                TransferTransactionInOutstandingForPeriod,                              //-
                SaveEtTDSPosting,                                                       //-
                /// <summary>
                /// This is value 541. Members without a trailing comment are still counted in the
                /// numbering like any other member.
                /// </summary>
                SaveTaxCode,
                /// <summary>
                /// Value 542. From here through SavePriceCategory the entries are consecutive, 542
                /// to 561.
                /// </summary>
                SaveHolidays_detail,
                SaveApplicableCountries,
                SaveEtOpeningBillsOutstanding,
                /// <summary>
                /// Value 545. PlainQuery, appended later, is a different member at 852, so these
                /// two similarly general-sounding subtypes do not share a number.
                /// </summary>
                ExecuteMisc,
                SaveApplicableCurrencies,
                SaveFLNames,
                SaveDocumentCategory,                                                   //DocumentCategory
                SavePartnerExtendedInfo,                                                //-
                SaveLicenseOrder,                                                       //-
                SaveLicenseOrderDetail,                                                 //-
                SaveLicenseOrderUpgradeDetail,                                          //LicenseOrderUpgradeDetail
                SavePartnerTransaction,                                                 //-
                UpdateLicenseOrder,                                                     //LicenseOrder
                SaveEditLog,                                                            //EditLog
                SaveEditLogDetail,                                                      //-
                SaveLogBackupRequest,                                                  //-
                /// <summary>
                /// Value 558, aliased by UpdateLogBackupRequestStatus. SaveLogBackupRequest just
                /// above is 557.
                /// </summary>
                UpdateLogBackupRequest,                                                 //-
                SaveTerritory,                                                          //-
                /// <summary>
                /// Value 560, aliased by SaveMappingCode. SaveTerritory just above is 559. That is
                /// the number an unvalued member would collide with if it were written after the
                /// final alias.
                /// </summary>
                SaveMappingCodeMaster,                                                  //-
                SavePriceCategory,                                                      //-
                /// <summary>
                /// This is value 562.
                /// </summary>
                DeleteEtPayrollProcess,                                                 //-
                /// <summary>
                /// Value 563. From here to SaveDocumentDraft at 846 the entries run without a gap.
                /// That is the longest consecutive stretch, 284 members.
                /// </summary>
                Delete_SalaryReview,                                                    //-
                SaveEtPayrollProcess,                                                   //-
                SaveLedgerAttribute,                                                    //Ledger Attribute
                /// <summary>
                /// Value 566, aliased by SaveUnitType.
                /// </summary>
                SaveItemUnit,                                                           //Item Unit
                SaveItemAttribute,                                                      //Item Attribute
                SaveFixedAssetAttribute,                                                //Fixed Asset Attribute
                SaveItemMasterAttribute,                                                //Item Master Attribute
                SaveTimesheetAttribute,                                                 //Timesheet Attribute
                SaveSubItemMasterAttribute,                                             //SubItem Master Attribute
                SaveEtPaymentVoucher,                                                   //-
                /// <summary>
                /// Value 573. SaveEtJournalVoucherDetail is 581, eight places later, with other
                /// voucher headers in between. Header and detail numbers here are not adjacent.
                /// </summary>
                SaveEtJournalVoucher,                                                   //-
                SaveEtSPJournal,                                                        //-
                SaveEtMYMAdjEntry,                                                      //-
                SaveEtGSTITCReversalVoucher,                                            //-
                SaveEtExpenseJournalVoucher,                                            //-
                SaveEtExpenseJournalVoucherDetail,                                      //-
                SaveEtTransferJournalVoucher,                                           //-
                SaveUpdate_InterBranchFundTransfer,                                     //-
                SaveEtJournalVoucherDetail,                                             //-
                SaveEtSPJournalDetail,                                                  //-
                SaveEtMYMAdjEntryDetail,                                                //-
                SaveItemCategory,                                                       //Item Category
                SaveCommonMaster,                                                       //-
                SaveProductionFloor,                                                    //Production Floor
                SaveSkillSet,                                                           //Skill Set                
                /// <summary>
                /// Value 588, aliased by SaveDesignation. Delete_EmployeeDesignation is 145 and
                /// MergeMaster_EmployeeDesignation is 437.
                /// </summary>
                SaveEmployeeDesignation,                                                //Employee Designation
                SaveEmployeeDepartment,                                                 //Employee Department
                SaveEmployeeCategory,                                                   //Employee Category                     
                SaveEmployeeMaster,                                                     //Employee Master
                SaveESSUser,                                                            //ESS User                
                SaveEmployeeMasterExperience,                                           //Employee Experience
                SaveEmployeeMasterQualification,                                        //Employee Qualification 
                SaveEmployeeLeave,                                                      //Employee Leave
                SaveEmployeeSalary,                                                     //Employee Salary
                SaveEmployeePosting,                                                    //Employee Posting        
                SaveGSTClassification,                                                  //GST Classification
                SaveGSTClassificationDetail,                                            //-
                SavePartyCategory,                                                      //Party Category
                /// <summary>
                /// Value 601, aliased by SaveState. SaveCityMaster is 603 but has no alias.
                /// SaveCity is a separate member at 855, so the state and city names do not follow
                /// the same pattern.
                /// </summary>
                SaveStateMaster,                                                        //-            
                SaveReportInFavourite,                                                  //Save Report In Favourite
                SaveCityMaster,                                                         //-
                SaveExpenseHeadMaster,                                                  //-
                SaveInvestmentMaster,                                                   //-
                SaveABCRM_Contact,                                                      //-
                ABCRM_Add_Communication,                                                //-
                ABCRM_Add_TaskAction,                                                   //-
                ABCRM_AddCustomerCareTicket_Action,                                     //-
                SaveItemSpecificationType,                                              //-
                SaveComplaintMaster,                                                    //-
                SaveUpdate_CustomerComplaint,                                           //-
                SaveItemSpecificationGroup,                                             //-
                SaveComplaintCategory,                                                  //-
                SaveItemSpecificationTemplate,                                          //-
                SaveFreeItemTemplate,                                                   //-
                SaveSuggestedItemTemplate,                                              //-
                SaveSimilarItemTemplate,                                                //-
                SaveItemSetTemplate,                                                    //-
                SaveItemSpecificationValues,                                            //-                
                SaveCouponMaster,                                                       //-
                SaveBankMaster,                                                         //-
                SaveUserRole,                                                           //-
                SaveWorkProject,                                                        //WorkProject
                SaveWorkProjectStage,                                                   //ProjectStage
                UpdateProjectActivityCompletion,                                        //-
                SaveWorkActivity,                                                       //-
                SaveUpdate_ProjectRevenueCategory,                                      //-
                SaveWorkSite,                                                           //WorkSite
                SaveSupportTicket,                                                      //-
                SaveSupportTicketAction,                                                //-
                SaveMstItem,                                                            //-
                SaveMstItemBundle,                                                      //-
                SaveMstItemMappingCode,                                                 //-
                SaveMstLedgerGroup,                                                     //-
                UpdateBlogReadCounter,                                                  //-
                UpdateBlogApprovalStatus,                                               //-
                SaveMstItemGroup,                                                       //-
                SaveMstSubItem,                                                         //-
                /// <summary>
                /// Value 640, aliased by SaveBrand. SaveUpdate_PickPack directly below is 641.
                /// </summary>
                SaveUpdate_Brand,                                                       //Brand
                SaveUpdate_PickPack,                                                      //Pack_Pick
                SaveBankStatement,                                                      //-
                /// <summary>
                /// Value 643. SaveEtPOSInvoice is 648 and SaveEtInvoiceDetail is 649. The POS
                /// header sits between the general header and its detail.
                /// </summary>
                SaveEtInvoice,                                                          //-
                SaveEtDocumentExtin,                                                    //-
                SaveEtDocumentExtinDetail,                                              //-
                SaveExtraCost,                                                          //-
                SaveEtMarketPlacePayment,                                               //-
                SaveEtPOSInvoice,                                                       //-
                SaveEtInvoiceDetail,                                                    //-
                SaveEtMarketPlacePaymentDetail,                                         //-
                SaveEtMaterialAdjustmentDetail,                                         //-
                SaveEtMaterialSiteDetail,                                               //-
                SaveEtProjectMaterialBOQDetail,                                         //-
                SaveEtJobworkDetail,                                                    //-
                SaveEtJobcardDetail,                                                    //-
                SaveEtJobcardMaterialDetail,                                            //-
                SaveEtLeaveApplicationDetail,                                           //-
                SaveEtLeaveApplicationSummary,                                          //-
                SaveEtMaterialAdjustment,                                               //-
                SaveEtMaterialSite,                                                     //-
                SaveEtProjectMaterialBOQ,                                               //-
                SaveEtJobwork,                                                          //-
                SaveEtJobcard,                                                          //-
                SaveEtJobcardMaterial,                                                  //-
                /// <summary>
                /// Value 665. The encashment, adjustment, remark and end-of-service saves follow at
                /// 666 to 669.
                /// </summary>
                SaveEtLeaveApplication,                                                 //-
                SaveEtLeaveEncashment,                                                  //-
                SaveEtLeaveAdjustment,                                                  //-
                SaveEtEmployeeRemark,                                                   //-
                SaveEtEndOfService,                                                     //-
                UpdateReleavingDateInEmployee,                                          //-
                SaveEtProductionFloorMaterial,                                          //-
                SavePOSTenderSettlement,                                                //-
                SaveEtRequisition,                                                      //-
                SaveEtInventoryToAsset,                                                 //-
                SaveEtTimesheet,                                                        //-
                SaveEtTimesheetDetail,                                                  //-
                SaveEtExpenseClaim,                                                     //-
                SaveEtExpenseClaimDetail,                                               //-
                SaveEtPDC,                                                              //-
                SaveEtPDCDetail,                                                        //-
                UpdateExpenseClaimProcessDetail,                                        //-
                SaveEtGSTAdjustment,                                                    //-
                SaveEtGSTAdjustmentDetail,                                              //-
                UpdateExpenseClaimProcess,                                              //-
                SaveEtInventoryToAssetDetail,                                           //-
                SaveEtAssetTransfer,                                                    //-
                SaveEtAssetToInventory,                                                 //-
                SaveEtAssetDetail,                                                      //-
                SaveEtAssetHandPosition,                                                //-
                SaveEtAssetDepreciation,                                                //-                
                SaveEtProductionFloorMaterialDetail,                                    //-
                SavePOSTenderSettlementDetail,                                          //-
                SaveEtRequisitionDetail,                                                //-
                SaveEtBOMBasedProduction,                                               //-
                SaveEtBOMBasedProductionDetail,                                         //-
                /// <summary>
                /// Value 696, the first of six cashew production saves, 696 to 701. They keep the
                /// same stage order as the deletes at 234 to 239.
                /// </summary>
                SaveEtCashewProductionPlanning,                                         //-
                SaveEtCashewProductionBoiling,                                          //-
                SaveEtCashewProductionCutting,                                          //-
                SaveEtCashewProductionHumidityBorma,                                    //-
                SaveEtCashewProductionPeeling,                                          //-
                SaveEtCashewProductionNanoGrading,                                      //-
                SaveJobworkRateDetail,                                                  //-
                /// <summary>
                /// Value 703. The report column, calculative column and filter saves take 704 to
                /// 706, and SetAsDefaultView takes 707.
                /// </summary>
                SaveUserReportView,                                                     //UserReportView
                SaveUserReportColumn,                                                   //UserReportColumn
                SaveUserReportCalculativeColumns,                                       //UserReportCalculativeColumns
                SaveReportFilter,                                                       //ReportFilter
                SetAsDefaultView,                                                       //SetAsDefaultView
                SaveEtInterBranch,                                                      //-
                SaveEtPaymentVoucherDetail,                                             //-
                SaveEtAdvancePaymentDetail,                                             //-
                SaveEtInvestmentDetail,                                                 //-
                SaveTenderDetail,                                                       //-
                SaveEtPartyPayment,                                                     //-
                SaveEtDeliveryDetail,                                                   //-
                SaveEtDelivery,                                                         //-
                SaveEtABCRMLead,                                                        //-
                SaveEtABCRMCustomerCareTicket,                                           //-
                SaveEtABCRMTask,                                                        //-
                SaveEtABCRMAppointment,                                                 //-
                SaveCollaborators,                                                       //-
                /// <summary>
                /// Value 721. DeletePOSDispatch is 10, so the dispatch subtypes are 711 apart.
                /// </summary>
                UpdatePOSDispatch,                                                      //Save POS Dispatch
                SaveEtABCRMLeadDetail,                                                  //-
                SaveEtEstimate,                                                         //-
                SaveEtEstimateDetail,                                                  //-
                SaveEtOrder,                                                           //-
                SaveEtPOSOrder,                                                         //-
                SaveEtPOSPaymentReceipt,                                                //-
                SaveEtCoupon,                                                           //-
                SaveEtPOSAlterationOrder,                                               //-
                SaveEtPOSAlterationDelivery,                                            //-
                SavePOSDayStartClose,                                                   //-
                SaveLogDashboardData,                                                   //-
                SavePOSDayStartClosetenderSales,                                        //-
                SaveEtOrderDetail,                                                     //-
                /// <summary>
                /// Value 735, with SaveMstLedgerExtention at 736. Delete_Ledger is 221.
                /// </summary>
                SaveMstLedger,                                                          //-
                SaveMstLedgerExtention,                                                 //-
                SaveAgent_Broker,                                                       //-
                SaveUpdate_JobcardServiceItem,                                          //-
                SaveUpdate_TargetTemplate,                                              //-
                SaveUpdate_EmployeeShift,                                               //-
                SaveUpdate_EmployeeLateEarlyRule,                                       //-
                /// <summary>
                /// Value 742. Delete_Prefix is 360, placed among the update entries.
                /// </summary>
                SavePrefix,                                                             //-
                /// <summary>
                /// Value 743, aliased by SaveCustomer. SaveParty, appended at 860, is a separate
                /// member, so customer and party saves have different numbers.
                /// </summary>
                SavePOSCustomer,                                                        //-
                SavePOSCounter,                                                         //Save POS Counter
                SaveTenderTypeMaster,                                                   //Save Tender Type
                SavePromotionMaster,                                                    //-
                SavePromotionMasterItem,                                                //-
                SavePromotionMasterFreeItemMapping,                                     //-
                SavePromotionMasterSkipLocation,                                        //-
                /// <summary>
                /// Value 750, aliased by SaveLeaveType. DeleteLeaveMaster is 220.
                /// </summary>
                SaveLeaveMaster,                                                        //-
                SaveLoyaltyCardMaster,                                                  //-
                SaveDefaultMaster,                                                      //-
                /// <summary>
                /// Value 753. Save_PhysicalStockTaking is 754 and Save_Rate_Master_FromMasterID is
                /// 755, so the two rate master saves are not adjacent.
                /// </summary>
                Save_Rate_Master,                                                       //-
                Save_PhysicalStockTaking,                                              //-
                Save_Rate_Master_FromMasterID,                                          //-
                Save_RateSlab_Master,                                                   //-
                Save_RateOption_Master,                                                 //-
                Save_PartywiseCharges,                                                  //-
                Save_BrandwiseCharges,                                                  //-
                Save_PartyBrandwiseCharges,                                             //-
                Save_CurrencyConversionRate,                                            //-
                Save_MetalRate,                                                         //-
                SaveSalesExecutive,                                                     //-
                SaveTransporter,                                                        //-
                SaveNotification,                                                       //-
                SaveEnquiry,                                                            //-
                SaveQuestion,                                                           //-
                SaveAnswer,                                                             //-
                SaveTrainingRegistration,                                               //-
                UpdateTrainingConfirmation,                                             //-
                SavePostBlog,                                                           //-
                SaveVoucherConfig,                                                      //-
                SaveVoucherConfigPrefixMapping,                                         //-
                SaveDocumentGeneralConfig,                                              //-
                SaveUpdate_AttendanceIntegrationConnection,                             //-
                SaveSetupLog,                                                           //-
                SaveUserMenuRights,                                                     //-
                SavePrintConfiguration,                                                 //-
                SavePrintConfiguration_DigitalSignMapping,                              //-
                SaveScheduleConfiguration,                                              //-
                SaveEmailSMSConfig,                                                     //-
                SaveDocumentApprovalConfiguration,                                      //-
                SaveDocumentMiscConfiguration,                                          //-
                SaveSalaryComponentsPercentage,                                         //-
                Save_ApprovalAdvancement,                                               //-
                Save_MasterApprovalConfiguration,                                       //-
                SaveLogTransaction,                                                     //-
                SaveFavouriteMenu,                                                      //-
                SaveShortcutKeys,                                                       //-
                SavePrintFormat,                                                        //-
                SavePrintFormatInEnterprise,                                            //-
                UpdateDefaultCompany,                                                   //-
                UpdateUserProfile,                                                      //-
                UpdateUserProfileSignature,                                             //-
                UpdateUserProfileInEnterprise,                                          //-
                UpdateEnterpriseContactDetail,                                          //-
                /// <summary>
                /// Value 797, with UpdateLoginCount at 798.
                /// </summary>
                SaveLoginLog,                                                           //-
                UpdateLoginCount,                                                       //-
                MarkRead_Notification,                                                  //-
                SaveAPICallLog,                                                         //-
                /// <summary>
                /// Value 801, aliased by SaveEtTransLinkage.
                /// </summary>
                SaveEtLinkage,                                                          //-
                UpdateMarkupBasedSalesRate,                                             //-
                UpdateMarkupBasedWholeSalesRate,                                        //-
                UpdateMarkupBasedDealerRate,                                            //-
                /// <summary>
                /// Value 805, aliased by SaveBatch. SaveTrBatch is 806 and has no alias.
                /// SaveEtBarcode is 807, aliased by SaveBarcode.
                /// </summary>
                SaveEtBatch,                                                            //-
                SaveTrBatch,                                                            //-
                SaveEtBarcode,                                                          //-
                SaveOrderRM,                                                            //-
                SaveEtDocumentAttachment,                                               //-
                SaveMasterApproval,                                                     //-
                SaveApproval,                                                           //-
                SaveApprovalUser,                                                       //-
                /// <summary>
                /// Value 813. UpdateApprovalStatusMaster through UpdateDocumentStatus follow at 814
                /// to 819, seven approval and status updates in one block.
                /// </summary>
                UpdateApprovalStatus,                                                   //-
                UpdateApprovalStatusMaster,                                             //-
                UpdateScheduleDocumentStatus,                                           //-
                UpdateApprovalStatusInMainTable,                                        //-
                UpdateApprovalStatusInMainTableMaster,                                  //-
                UpdateApprovalStatusInInvoice,                                          //-
                UpdateDocumentStatus,                                                   //-
                RestorePosting,                                                         //-
                /// <summary>
                /// Value 821, aliased by SaveStock. SaveEtStockBalance is 822 with no alias.
                /// SaveEtStockMultiDetail is 823, aliased by SaveStockMultiDetail. SaveStockItem,
                /// appended at 864, is unrelated.
                /// </summary>
                SaveEtStock,                                                            //-
                SaveEtStockBalance,                                                     //-
                SaveEtStockMultiDetail,                                                 //-
                SaveTransactionMaster,                                                  //-
                SaveTestAnswer,                                                         //-
                SaveTestResult,                                                         //-
                SaveEtMultiDetail,                                                      //-
                SaveEtMultiDetailRange,                                                 //-
                SaveEtMultiDetailWastage,                                               //-
                SaveEtDimensionDetail,                                                  //-
                SaveEtOpticalDetail,                                                    //-
                SaveEtCashewDetail,                                                     //-
                SaveEtEMIDetail,                                                        //-
                SaveEtJwelleryDetail,                                                   //-
                SaveEtJwelleryDiamondDetail,                                            //-
                UpdateJwelleryTagImage,                                                 //-
                SaveEtJobberConsumptionDetail,                                          //-
                SaveEtBillOfMaterial,                                                   //-                
                /// <summary>
                /// Value 839. The subscription, closure and demo forms follow at 840, 841 and 842.
                /// </summary>
                UpdateABAccountsAtEnterpriseCreation,                                   //Update ABAccounts
                UpdateABAccountsAtSubscription,                                         //Update ABAccounts when subscription
                UpdateABAccountsAtClosure,                                              //Update ABAccounts when closure
                UpdateABAccountsAtDemo,                                                 //Update ABAccounts when demo
                SaveEtEmployeeTour,                                                     //Save EmployeeTour
                SaveEtEmployeeTourDetail,                                               //Save EmployeeTour Detail
                SaveDocumentTemplate,                                                   //Save DocumentTemplate
                /// <summary>
                /// Value 846, the last member of the run that began at Delete_SalaryReview.
                /// </summary>
                SaveDocumentDraft,                                                      //Save DocumentDraft
                /// <summary>
                /// This is the last member, value 847, which makes 848 members in all. Append new
                /// members after this line. Renaming a member keeps its number, but its ToString
                /// text changes.
                /// </summary>
                SaveUpdate_ChequeReturn,                                                //Save_ChequeReturn              
                // New members first (numbered after the last member above), then other names of members
                // above.
                DeleteCommon,
                /// <summary>
                /// Value 849. DeleteStockItems is unrelated to DeleteEtStock at 45 and has its own
                /// number.
                /// </summary>
                DeleteStockItems,
                InsertInto,
                MakeGSTNActiveInActive,
                /// <summary>
                /// Value 852. ExecuteMisc is a different subtype at 545.
                /// </summary>
                PlainQuery,
                SaveAccountCostCenter,
                /// <summary>
                /// Value 854. SaveCity at 855 and SaveConCompanyBillingChargesSetup at 856 follow
                /// it.
                /// </summary>
                SaveBranch,
                SaveCity,
                SaveConCompanyBillingChargesSetup,
                SaveConCompanySetupBillingSetup,
                SaveCurrency,
                SaveDepartment,
                /// <summary>
                /// Value 860. Delete counterparts such as DeleteParty at 107 were declared much
                /// earlier.
                /// </summary>
                SaveParty,
                SaveProject,
                SaveReceiptType,
                SaveStageMaster,
                SaveStockItem,
                SaveUpdateConIntegrationBankAccount,
                /// <summary>
                /// Value 866. The name is all capitals, so ToString gives "UPDATE". A
                /// case-sensitive parse of "Update" throws, while Enum.Parse with ignoreCase set
                /// finds this member.
                /// </summary>
                UPDATE,
                UpdateAttendenceInTimeAdmin,
                UpdateAttendenceOutTimeAdmin,
                UpdateOpeningStockUnSyncIDToServer,
                /// <summary>
                /// Value 870, the highest number in the enum. A new member without a written value
                /// belongs directly after this one, where it becomes 871. Written after the
                /// aliases, it would instead continue from the last alias's number and collide with
                /// an existing member.
                /// </summary>
                UpdateWhatsAppRegisterInfo,
                /// <summary>
                /// From here on, every name is given an explicit value equal to an earlier member,
                /// so none of them adds a number. This one is 37. A member added without a value
                /// directly after it would become 38, the same as Delete_RangeLevelMatrixDetail.
                /// </summary>
                DeleteAllBillingSetup = DeleteBillingSetup,
                /// <summary>
                /// Equals SaveAB_Accounts, 517. Enum.GetNames lists both names, so a loop over the
                /// names visits 517 twice.
                /// </summary>
                SaveAccount = SaveAB_Accounts,
                /// <summary>
                /// Equals SaveAB_AccountsUniqueEmail, 518.
                /// </summary>
                SaveAccountWithEmail = SaveAB_AccountsUniqueEmail,
                SaveBarcode = SaveEtBarcode,
                SaveBatch = SaveEtBatch,
                /// <summary>
                /// Equals SaveEtBillOutstanding, 533. SaveEtBillOfstg below also equals 533, so all
                /// three names are the same value.
                /// </summary>
                SaveBillOutstanding = SaveEtBillOutstanding,
                SaveBrand = SaveUpdate_Brand,
                /// <summary>
                /// Equals SavePOSCustomer, 743. Casting 743 to this enum and comparing against
                /// either name gives a match, because the comparison is on the value.
                /// </summary>
                SaveCustomer = SavePOSCustomer,
                SaveDesignation = SaveEmployeeDesignation,
                SaveEtBillOfstg = SaveEtBillOutstanding,
                SaveEtTransLinkage = SaveEtLinkage,
                SaveLeaveType = SaveLeaveMaster,
                SaveMappingCode = SaveMappingCodeMaster,
                /// <summary>
                /// Equals SaveStateMaster, 601.
                /// </summary>
                SaveState = SaveStateMaster,
                /// <summary>
                /// Equals SaveEtStock, 821. If SaveEtStock were moved, this alias would follow its
                /// new number, while any 821 already stored would not.
                /// </summary>
                SaveStock = SaveEtStock,
                SaveStockMultiDetail = SaveEtStockMultiDetail,
                /// <summary>
                /// Equals SaveTaxCode, 541.
                /// </summary>
                SaveTax = SaveTaxCode,
                SaveUnitType = SaveItemUnit,
                /// <summary>
                /// Equals SaveUpdate_Integration_Config, 468. It is not linked to
                /// SaveUpdateConIntegrationBankAccount at 865, although the names look alike.
                /// </summary>
                SaveUpdateConIntegrationGeneralConfig = SaveUpdate_Integration_Config,
                /// <summary>
                /// Equals UpdateLogBackupRequest, 558. As the final entry, any unvalued member
                /// written after it would become 559, which is SaveTerritory. The two names would
                /// then share one number without any compiler error.
                /// </summary>
                UpdateLogBackupRequestStatus = UpdateLogBackupRequest
            }

        #endregion

    }    
}
