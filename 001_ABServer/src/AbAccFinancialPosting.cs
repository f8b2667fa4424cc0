/*
 * Holds one ledger posting line and one outstanding-bill line, and turns a signed amount into a
 * positive value plus a debit or credit side. AbIFinancialPosting is filled field by field. It
 * gets project dimensions through SetProjectAttribute and amounts through SetAmount. It can be
 * matched against another posting on its account dimensions through Equals, or overwritten from
 * one through CopyFrom. AbIBillOutstanding applies the same sign and rate rule to its foreign and
 * local amounts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ABGeneral;




namespace ABServer

{
    public class AbIFinancialPosting
    {
        public AbIIDValue gl;
        public string detail_id;
        public string party_id;
        public string location_id;
        public string pos_party_id;
        public double amount;
        public AbDebitCredit debit_credit;
        public string remark;
        public string currency_code;
        /// <summary>
        /// Positional attribute slots; the constructor creates five, and Equals matches them by
        /// index.
        /// </summary>
        public List<AbIIDValue> attributes;
        public string cheque_no;
        public string clearing_date;
        public string bank_statement_id;
        public string project_id;
        public string work_order_id;
        public string site_id;
        public string project_activity_id;
        public bool inventory_item;
        public string bank_ref;
        public string beneficiary;
        /// <summary>
        /// Set together by SetAmount: cur_amount is in the posting currency, amount is cur_amount
        /// times conv_rate, and both are kept non-negative.
        /// </summary>
        public double conv_rate;
        public double cur_amount;
        public string contra_glid;
        public string contra_party_id;
        public string ref_doc_no;
        public string ref_doc_date;
        public string vdate;
        public bool always_seperate_row;

        /// <summary>
        /// Creates the gl holder and five empty attribute slots, so attributes[0] to attributes[4]
        /// can be indexed without adding them first.
        /// </summary>
        public AbIFinancialPosting()
        {

            gl = new AbIIDValue();
            attributes = new List<AbIIDValue>();
            attributes.Add(new AbIIDValue());
            attributes.Add(new AbIIDValue());
            attributes.Add(new AbIIDValue());
            attributes.Add(new AbIIDValue());
            attributes.Add(new AbIIDValue());

        }

        /// <summary>
        /// Copies the project, work order, site and activity ids from an item line and flags the
        /// posting as an inventory item; a null detail leaves the posting unchanged.
        /// </summary>
        public void SetProjectAttribute(AbItemDetail det)
        {
            if (det != null)
            {
                this.project_id = det.project.id;
                this.work_order_id = det.work_order.id;
                this.site_id = det.site.id;
                this.project_activity_id = det.project_activity.id;
                inventory_item = true;
            }
        }

        /// <summary>
        /// Same copy for a ledger line, except that inventory_item is not touched and keeps
        /// whatever value it had.
        /// </summary>
        public void SetProjectAttribute(AbLedgerDetail det)
        {
            if (det != null)
            {

                this.project_id = det.project.id;
                this.work_order_id = det.work_order.id;
                this.site_id = det.site.id;
                this.project_activity_id = det.project_activity.id;

            }
        }

        /// <summary>
        /// A rate of zero is treated as 1. A negative product flips the given side and stores
        /// absolute values: -100 at rate 2 as debit gives amount 200, cur_amount 100 and the
        /// reversed side.
        /// </summary>
        public void SetAmount(double _cur_amount, double _conv_rate, AbDebitCredit _debit_credit, string _currency_code)
        {
            if (_conv_rate == 0)
            {
                _conv_rate = 1;
            }

            cur_amount = _cur_amount; amount = _cur_amount * _conv_rate; currency_code = _currency_code; conv_rate = _conv_rate;

            if (amount < 0)
            {
                debit_credit = ABConvertBusiness.ReverseDebitCredit(_debit_credit);
                amount = Math.Abs(amount);
                cur_amount = Math.Abs(cur_amount);
            }
            else
            {
                debit_credit = _debit_credit;
            }
        }
        /// <summary>
        /// Matches two postings on the dimensions that identify a ledger row: GL, party, currency,
        /// contra GL and party, POS party, location, project fields and attributes. Amounts, side,
        /// remarks and bank details are not compared. Ids are compared after ABConvert.ToGuid, and
        /// currency after ABConvert.ToString.
        /// </summary>
        public bool Equals(object obj)
        {
            AbIFinancialPosting be = obj as AbIFinancialPosting;
            if (be == null)
            {
                return false;
            }

            if (ABConvert.ToGuid(this.gl.id) != ABConvert.ToGuid(be.gl.id))
                return false;


            if (ABConvert.ToGuid(this.party_id) != ABConvert.ToGuid(be.party_id))
                return false;

            if (ABConvert.ToString(this.currency_code) != ABConvert.ToString(be.currency_code))
                return false;



            if (ABConvert.ToGuid(contra_glid) != ABConvert.ToGuid(be.contra_glid))
                return false;

            if (ABConvert.ToGuid(contra_party_id) != ABConvert.ToGuid(be.contra_party_id))
                return false;

            if (ABConvert.ToGuid(pos_party_id) != ABConvert.ToGuid(be.pos_party_id))
                return false;

            if (ABConvert.ToGuid(location_id) != ABConvert.ToGuid(be.location_id))
                return false;

            if (ABConvert.ToGuid(project_id) != ABConvert.ToGuid(be.project_id))
                return false;

            if (ABConvert.ToGuid(work_order_id) != ABConvert.ToGuid(be.work_order_id))
                return false;

            if (ABConvert.ToGuid(site_id) != ABConvert.ToGuid(be.site_id))
                return false;

            if (ABConvert.ToGuid(project_activity_id) != ABConvert.ToGuid(be.project_activity_id))
                return false;

            // Slots are matched by index over this posting's list; the other posting fails if it
            // has fewer slots, and any extra slots it has are ignored.
            for (int i = 0; i < attributes.Count; i++)
            {
                if (be.attributes.Count < i + 1)
                {
                    return false;
                }
                if (ABConvert.ToGuid(attributes[i].id) != ABConvert.ToGuid(be.attributes[i].id))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// gl is updated in place through SetValue, but attributes takes the other posting's list
        /// reference, so both postings then share one list. inventory_item, vdate and
        /// always_seperate_row are not copied.
        /// </summary>
        public void CopyFrom(AbIFinancialPosting copyfrom)
        {
            gl.SetValue(copyfrom.gl);
            detail_id = copyfrom.detail_id;
            party_id = copyfrom.party_id;
            location_id = copyfrom.location_id;
            amount = copyfrom.amount;
            debit_credit = copyfrom.debit_credit;
            remark = copyfrom.remark;
            currency_code = copyfrom.currency_code;
            attributes = copyfrom.attributes;
            cheque_no = copyfrom.cheque_no;
            clearing_date = copyfrom.clearing_date;
            bank_statement_id = copyfrom.bank_statement_id;
            bank_ref = copyfrom.bank_ref;
            beneficiary = copyfrom.beneficiary;
            conv_rate = copyfrom.conv_rate;
            cur_amount = copyfrom.cur_amount;
            contra_glid = copyfrom.contra_glid;
            contra_party_id = copyfrom.contra_party_id;
            ref_doc_no = copyfrom.ref_doc_no;
            ref_doc_date = copyfrom.ref_doc_date;

            pos_party_id = copyfrom.pos_party_id;
            project_id = copyfrom.project_id;
            work_order_id = copyfrom.work_order_id;
            site_id = copyfrom.site_id;
            project_activity_id = copyfrom.project_activity_id;
        }
    }



    /// <summary>
    /// An open bill amount for a party, held in foreign (amount_fc) and local (amount_lc) currency.
    /// </summary>
    public class AbIBillOutstanding
    {
        public string detail_id;
        public string bill_id;
        public string bill_no;
        public string bill_date;
        public string party_id;
        public string sub_party_id;
        public AbDebitCredit debit_credit;
        public string currency_code;
        public double conversion_rate;
        public double amount_lc;
        public double amount_fc;
        public double cash_discount;
        public AbBillOutstandingType outstanding_type;
        public double fluctuation;
        public string remark;
        public string salesman_id;
        public string due_date;
        public string vid;
        public string vno;
        public string vdate;
        public string location_id;

        /// <summary>
        /// Same rule as AbIFinancialPosting.SetAmount: -50 at rate 3 as credit gives amount_lc 150,
        /// amount_fc 50 and the reversed side.
        /// </summary>
        public void SetAmount(double _amount_fc, double _conv_rate, AbDebitCredit _debit_credit)
        {
            if (_conv_rate == 0)
            {
                _conv_rate = 1;
            }

            amount_fc = _amount_fc; amount_lc = _amount_fc * _conv_rate;  conversion_rate = _conv_rate;

            if (amount_lc < 0)
            {
                debit_credit = ABConvertBusiness.ReverseDebitCredit(_debit_credit);
                amount_lc = Math.Abs(amount_lc);
                amount_fc = Math.Abs(amount_fc);
            }
            else
            {
                debit_credit = _debit_credit;
            }
        }

    }
}
