using System;
using System.Data;

namespace ABGeneral
{
    /// <summary>
    /// Checks of input and of query results. IsValidGUID also guards the ids that callers paste
    /// into SQL text, so it takes only the exact 36-character "D" form.
    /// </summary>
    public static class AbValidateData
    {
        /// <summary>True when there is no data set, no table, or the first table has no row.</summary>
        public static bool IsNotValidDataSet(DataSet ds)
        {
            return ABConvert.IsEmptyDataSet(ds);
        }

        /// <summary>True for an id in the "D" form (xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx) other than the empty Guid.</summary>
        public static bool IsValidGUID(object value)
        {
            if (value == null || value == DBNull.Value) return false;
            if (value is Guid) return (Guid)value != Guid.Empty;
            string s = value as string ?? Convert.ToString(value);
            Guid g;
            return s.Length == 36 && Guid.TryParseExact(s, "D", out g) && g != Guid.Empty;
        }

        /// <summary>True for a value with some text other than white space.</summary>
        public static bool IsValidString(object value)
        {
            return !string.IsNullOrWhiteSpace(ABConvert.ToString(value));
        }
    }

    /// <summary>
    /// The checks written as extension methods (ds.IsNotValidDataSet(), id.IsValidGUID()); kept
    /// apart so that "using static ABGeneral.AbValidateData" still reaches the plain methods.
    /// </summary>
    public static class AbValidateDataExtensions
    {
        public static bool IsNotValidDataSet(this DataSet ds)
        {
            return AbValidateData.IsNotValidDataSet(ds);
        }

        public static bool IsValidGUID(this object value)
        {
            return AbValidateData.IsValidGUID(value);
        }
    }
}
