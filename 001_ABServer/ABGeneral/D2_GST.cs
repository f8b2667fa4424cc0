using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;

namespace ABGeneral
{
    [DataContract]
    public class GSTR3BData
    {
        [DataMember]
        public List<GSTR3BInterSupplyDet> InterSupplyDet = new List<GSTR3BInterSupplyDet>();
        [DataMember]
        public GSTR3BTaxDet _31A;
        [DataMember]
        public GSTR3BTaxDet _31B;
        [DataMember]
        public GSTR3BTaxDet _31C;
        [DataMember]
        public GSTR3BTaxDet _31D;
        [DataMember]
        public GSTR3BTaxDet _31E;
        [DataMember]
        public GSTR3BTaxDet _4A1;
        [DataMember]
        public GSTR3BTaxDet _4A2;
        [DataMember]
        public GSTR3BTaxDet _4A3;
        [DataMember]
        public GSTR3BTaxDet _4A4;
        [DataMember]
        public GSTR3BTaxDet _4A5;
        [DataMember]
        public GSTR3BTaxDet _4B1;
        [DataMember]
        public GSTR3BTaxDet _4B2;
        [DataMember]
        public GSTR3BTaxDet _4C;
        [DataMember]
        public GSTR3BTaxDet _4D1;
        [DataMember]
        public GSTR3BTaxDet _4D2;
        [DataMember]
        public double _5A_InterState;
        [DataMember]
        public double _5A_IntraState;
        [DataMember]
        public double _5B_InterState;
        [DataMember]
        public double _5B_IntraState;
        [DataMember]
        public string gst_no = "";
        [DataMember]
        public List<GSTR3BOffSetDet> offset_detail = new List<GSTR3BOffSetDet>();
        [DataMember]
        public string to_date = "";
    }

    [DataContract]
    public class GSTR3BInterSupplyDet
    {
        [DataMember]
        public string state_code = "";
        [DataMember]
        public GSTR3BInterSupplyMadeTo supplies_mode_to;
        [DataMember]
        public double tax;
        [DataMember]
        public double taxable;
    }

    [DataContract]
    public class GSTR3BOffSetDet
    {
        [DataMember]
        public double interest;
        [DataMember]
        public double itc_central_tax;
        [DataMember]
        public double itc_cess;
        [DataMember]
        public double itc_integrated_tax;
        [DataMember]
        public double itc_state_tax;
        [DataMember]
        public double late_fee;
        [DataMember]
        public double paid_in_cash;
        [DataMember]
        public string trans_typ = "";
    }

    [DataContract]
    public class GSTR3BOutput
    {
        [DataMember]
        public GSTR3BData data_off = new GSTR3BData();
        [DataMember]
        public GSTR3BData data_save = new GSTR3BData();
    }

    [DataContract]
    public class GSTR4_b2b
    {
        [DataMember]
        public string ctin = "";
        [DataMember]
        public List<GSTR4_b2b_inv> inv = new List<GSTR4_b2b_inv>();

        [DataContract]
        public class GSTR4_b2b_inv
        {
            [DataMember]
            public string flag = "";
            [DataMember]
            public string idt = "";
            [DataMember]
            public string inum = "";
            [DataMember]
            public string inv_typ = "";
            [DataMember]
            public List<GSTR4_itm> itms = new List<GSTR4_itm>();
            [DataMember]
            public string pos = "";
            [DataMember]
            public string rchrg = "";
            [DataMember]
            public double val;
        }
    }

    [DataContract]
    public class GSTR4_b2bur
    {
        [DataMember]
        public string flag = "";
        [DataMember]
        public string idt = "";
        [DataMember]
        public string inum = "";
        [DataMember]
        public List<GSTR4_itm> itms = new List<GSTR4_itm>();
        [DataMember]
        public string pos = "";
        [DataMember]
        public string sply_ty = "";
        [DataMember]
        public double val;
    }

    [DataContract]
    public class GSTR4_cdnr
    {
        [DataMember]
        public string ctin = "";
        [DataMember]
        public List<GSTR4_cdnr_nt> nt = new List<GSTR4_cdnr_nt>();

        [DataContract]
        public class GSTR4_cdnr_nt
        {
            [DataMember]
            public string flag = "";
            [DataMember]
            public string idt = "";
            [DataMember]
            public string inum = "";
            [DataMember]
            public List<GSTR4_itm> itms = new List<GSTR4_itm>();
            [DataMember]
            public string nt_dt = "";
            [DataMember]
            public string nt_num = "";
            [DataMember]
            public string ntty = "";
            [DataMember]
            public string rchrg = "";
            [DataMember]
            public string sply_ty = "";
            [DataMember]
            public double val;
        }
    }

    [DataContract]
    public class GSTR4_cdnur
    {
        [DataMember]
        public string flag = "";
        [DataMember]
        public string idt = "";
        [DataMember]
        public string inum = "";
        [DataMember]
        public List<GSTR4_itm> itms = new List<GSTR4_itm>();
        [DataMember]
        public string nt_dt = "";
        [DataMember]
        public string nt_num = "";
        [DataMember]
        public string ntty = "";
        [DataMember]
        public string sply_ty = "";
        [DataMember]
        public string typ = "";
        [DataMember]
        public double val;
    }

    [DataContract]
    public class GSTR4_imp_s
    {
        [DataMember]
        public string flag = "";
        [DataMember]
        public string idt = "";
        [DataMember]
        public string inum = "";
        [DataMember]
        public List<GSTR4_imp_s_itm> itms = new List<GSTR4_imp_s_itm>();
        [DataMember]
        public string pos = "";
        [DataMember]
        public double val;

        [DataContract]
        public class GSTR4_imp_s_itm
        {
            [DataMember]
            public GSTR4_itm_det itm_det;
            [DataMember]
            public int num;
        }
    }

    [DataContract]
    public class GSTR4_itm
    {
        [DataMember]
        public GSTR4_itm_det itm_det;
        [DataMember]
        public int num;
    }

    [DataContract]
    public class GSTR4_txos
    {

        [DataContract]
        public class GSTR4_txos_itm
        {
            [DataMember]
            public double camt;
            [DataMember]
            public double rt;
            [DataMember]
            public double samt;
            [DataMember]
            public double trnovr;
        }
    }

    [DataContract]
    public class GSTRReturnFileFigure
    {
        [DataMember]
        public string from_date = "";
        [DataMember]
        public string gstn = "";
        [DataMember]
        public double input_import_goods_igst;
        [DataMember]
        public double input_import_goods_taxable;
        [DataMember]
        public double input_import_service_igst;
        [DataMember]
        public double input_import_service_taxable;
        [DataMember]
        public double input_rev_cess;
        [DataMember]
        public double input_rev_cgst;
        [DataMember]
        public double input_rev_igst;
        [DataMember]
        public double input_rev_sgst;
        [DataMember]
        public double input_rev_taxable;
        [DataMember]
        public double other_input_cess;
        [DataMember]
        public double other_input_cgst;
        [DataMember]
        public double other_input_igst;
        [DataMember]
        public double other_input_sgst;
        [DataMember]
        public double other_input_taxable;
        [DataMember]
        public double output_cess;
        [DataMember]
        public double output_cgst;
        [DataMember]
        public double output_igst;
        [DataMember]
        public double output_sgst;
        [DataMember]
        public double output_taxable_nil;
        [DataMember]
        public double output_taxable_register;
        [DataMember]
        public double output_taxable_zero_rate;
        [DataMember]
        public string to_date = "";
    }

    /// <summary>Taxable value and taxes of one row of a GSTR-3B table.</summary>
    [DataContract]
    public class GSTR3BTaxDet
    {
        [DataMember]
        public double taxable;
        [DataMember]
        public double igst;
        [DataMember]
        public double cgst;
        [DataMember]
        public double sgst;
        [DataMember]
        public double cess;
    }

    /// <summary>Rate, taxable value and tax amounts of one GSTR-4 item.</summary>
    [DataContract]
    public class GSTR4_itm_det
    {
        [DataMember]
        public double rt;
        [DataMember]
        public double txval;
        [DataMember]
        public double iamt;
        [DataMember]
        public double camt;
        [DataMember]
        public double samt;
        [DataMember]
        public double csamt;
    }
}
