// One class under several names: the files that use these names read a value of the class on
// the right (ServerStatic.GetCompanyBasicSetup, GetCompanyGeneralSetup, GetCompanyInventorySetup,
// GetCompanySalesSetup).
global using AbICompanyBasicSetup = ABGeneral.AbICompanyBasicInformation;
global using AbICompanyBasicInfo = ABGeneral.AbICompanyBasicInformation;
global using AbCompanyGeneralSetup = ABGeneral.AbICompanyGeneralSetup;
global using AbICompanyInventorySetup = ABGeneral.AbIInventorySetup;
global using AbICompanySalesSetup = ABGeneral.AbISalesSetup;
using System.Runtime.Serialization;

namespace ABGeneral
{
    /// <summary>Kind of an audit remark (stored as its number in r.type).</summary>
    public enum ABAuditRemarkType
    {
        None = 0,
        Remark = 1,
        Query = 2,
    }

    /// <summary>Blood group of an employee (mst_employee.blood_group; reports show the names).</summary>
    public enum ABBloodGroup
    {
        None = 0,
        A_Positive = 1,
        A_Negative = 2,
        B_Positive = 3,
        B_Negative = 4,
        AB_Positive = 5,
        AB_Negative = 6,
        O_Positive = 7,
        O_Negative = 8,
    }

    /// <summary>Class of the city an employee lives in (mst_employee.city_type), as allowances tell them apart.</summary>
    public enum AbCityType
    {
        None = 0,
        Metro = 1,
        NonMetro = 2,
    }

    /// <summary>
    /// What a CRM communication was made from: its number is the menu type of the source
    /// (callers compare (int)source_type with (int)AbMenuMaster.Lead, .Task, .Appointment).
    /// </summary>
    public enum ABCRMCommunicationSourceType
    {
        None = 0,
        Lead = (int)AbMenuMaster.Lead,
        Contact = (int)AbMenuMaster.Contact,
        Task = (int)AbMenuMaster.Task,
        Appointment = (int)AbMenuMaster.Appointment,
    }

    /// <summary>
    /// The module of a voucher type under the name one file gives it
    /// (ABConvertBusiness.ToModuleType); converts to and from AbModules.
    /// </summary>
    [DataContract]
    public struct AbClauseOperations
    {
        [DataMember]
        public AbModules module;

        public static implicit operator AbClauseOperations(AbModules module)
        {
            return new AbClauseOperations { module = module };
        }

        public static implicit operator AbModules(AbClauseOperations value)
        {
            return value.module;
        }
    }

    /// <summary>Imported with "using static" by ABUtilityService; no file reads a constant of it.</summary>
    public static class ABConstant
    {
    }

    /// <summary>Imported with "using static" by the customer complaint service; no file reads a member of it.</summary>
    public static class AbCRMPipelineKanbanViewInfo
    {
    }
}
