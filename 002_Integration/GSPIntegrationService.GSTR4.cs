/*
 * Describes the GSTR4 return as the portal receives it and provides the two calls that move it
 * there. UploadGSTR4 saves a prepared JSON text for a period through SaveReturn.
 * SubmitAndFileGSTR4 files what was saved through FileReturn. That call reads the portal's summary
 * first and stops with an error when nothing is saved, so an upload for the same period has to
 * come before it. Both calls turn to_date into the month-year period with ReturnPeriod and pass
 * the caller's session token and portal user name through unchanged.
 */
using System.Collections.Generic;

namespace Integration
{
    public static partial class GSPIntegrationService
    {
        public static partial class TaxPro
        {
            /// <summary>
            /// The return of a composition dealer: its inward supplies and the tax on its
            /// turnover.
            /// </summary>
            public static class GSTR4
            {
                /// <summary>
                /// The GSTR4 file as the portal takes it; a section with no rows stays null.
                /// </summary>
                public class GSTR4Json
                {
                    public string gstin;
                    public string fp;
                    /// <summary>
                    /// These top-level sections have no initializer. The lists inside each row
                    /// start empty instead.
                    /// </summary>
                    public List<GSTR4_b2b> b2b;
                    public List<GSTR4_b2bur> b2bur;
                    public List<GSTR4_imp_s> imp_s;
                    public List<GSTR4_cdnr> cdnr;
                    public List<GSTR4_cdnur> cdnur;
                    public GSTR4_txos txos;

                    /// <summary>
                    /// This one amount line per rate is shared by the items of the b2b, b2bur,
                    /// imp_s, cdnr and cdnur sections.
                    /// </summary>
                    public class GSTR4_itm_det
                    {
                        public double rt;
                        public double txval;
                        public double iamt;
                        public double camt;
                        public double samt;
                        public double csamt;
                    }

                    public class GSTR4_itm
                    {
                        public int num;
                        /// <summary>
                        /// itm_det is created along with its item, so a caller can set amounts on a
                        /// new item without a null check.
                        /// </summary>
                        public GSTR4_itm_det itm_det = new GSTR4_itm_det();
                    }

                    public class GSTR4_b2b
                    {
                        public string ctin;
                        public List<GSTR4_b2b_inv> inv = new List<GSTR4_b2b_inv>();

                        public class GSTR4_b2b_inv
                        {
                            public string inum;
                            public string idt;
                            public double val;
                            public string pos;
                            public string rchrg;
                            public string inv_typ;
                            public string flag;
                            public List<GSTR4_itm> itms = new List<GSTR4_itm>();
                        }
                    }

                    public class GSTR4_b2bur
                    {
                        public string inum;
                        public string idt;
                        public double val;
                        public string pos;
                        public string sply_ty;
                        public string flag;
                        public List<GSTR4_itm> itms = new List<GSTR4_itm>();
                    }

                    public class GSTR4_imp_s
                    {
                        public string inum;
                        public string idt;
                        public double val;
                        public string pos;
                        public string flag;
                        public List<GSTR4_imp_s_itm> itms = new List<GSTR4_imp_s_itm>();

                        /// <summary>
                        /// This type has the same fields as GSTR4_itm but is declared separately
                        /// for the imp_s section.
                        /// </summary>
                        public class GSTR4_imp_s_itm
                        {
                            public int num;
                            public GSTR4_itm_det itm_det = new GSTR4_itm_det();
                        }
                    }

                    public class GSTR4_cdnr
                    {
                        public string ctin;
                        public List<GSTR4_cdnr_nt> nt = new List<GSTR4_cdnr_nt>();

                        public class GSTR4_cdnr_nt
                        {
                            public string nt_num;
                            public string nt_dt;
                            public string inum;
                            public string idt;
                            public string ntty;
                            public string sply_ty;
                            public string rchrg;
                            public double val;
                            public string flag;
                            public List<GSTR4_itm> itms = new List<GSTR4_itm>();
                        }
                    }

                    public class GSTR4_cdnur
                    {
                        public string nt_num;
                        public string nt_dt;
                        public string inum;
                        public string idt;
                        public string ntty;
                        public string sply_ty;
                        public string typ;
                        public double val;
                        public string flag;
                        public List<GSTR4_itm> itms = new List<GSTR4_itm>();
                    }

                    /// <summary>
                    /// txos is a single object rather than a list of rows, and its items hold a
                    /// turnover with only camt and samt.
                    /// </summary>
                    public class GSTR4_txos
                    {
                        public List<GSTR4_txos_itm> itms = new List<GSTR4_txos_itm>();

                        public class GSTR4_txos_itm
                        {
                            public double rt;
                            public double trnovr;
                            public double camt;
                            public double samt;
                        }
                    }
                }

                /// <summary>
                /// Uploads the GSTR4 JSON of the period that ends on to_date.
                /// </summary>
                public static IntegrationRetObject UploadGSTR4(string gstin, string token, string to_date, string otp, string gstn_user_name, string json)
                {
                    // A null gstin becomes "" and single quotes are stripped before it goes into
                    // the query and headers. A to_date in March 2024 gives the period "032024".
                    // SaveReturn returns an error without calling the portal when json is blank.
                    // Its result can still be an error after a successful save, if the portal's
                    // status check reports ER or PE.
                    return SaveReturn("gstr4", (gstin ?? "").Replace("'", ""), token, ReturnPeriod(to_date), gstn_user_name, json);
                }

                /// <summary>
                /// Files the saved GSTR4 of the period with the EVC OTP.
                /// </summary>
                public static IntegrationRetObject SubmitAndFileGSTR4(string gstin, string token, string to_date, string otp, string gstn_user_name)
                {
                    // FileReturn sends the portal's own RETSUM summary back as the filing body,
                    // not any local data. On success, JsonDataTable holds the acknowledgement
                    // number.
                    return FileReturn("gstr4", (gstin ?? "").Replace("'", ""), token, ReturnPeriod(to_date), otp, gstn_user_name);
                }
            }
        }
    }
}
