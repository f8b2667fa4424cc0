/*
 * Recomputes an invoice's three document-level miscellaneous charges and its final bill amount
 * from the company's billing setup. CalculateBill loads the document-wise and item-wise setup
 * lists into static fields, then processes charge slots 1, 2 and 3 in order. Each slot's value
 * comes from a base chosen by its setup, such as the bill value, the taxable total, quantities or
 * a running amount. After each slot, the later slots are recomputed, because a running base
 * includes earlier charges, and the bill amount is totalled again. The value left after slot 3 is
 * the final one.
 */
using System;
using System.Collections.Generic;
using MySql.Data.MySqlClient;
using ABGeneral;

namespace ABServer
{
    internal static class BillCalulation
    {
        /// <summary>
        /// Filled by CalculateBill on each call and read by every helper, so they must be loaded
        /// before any helper runs. Indexes 0 to 2 are used, so each list needs at least three
        /// entries.
        /// </summary>
        internal static List<ABBillingSetup> billing_setup_document_wise;
        internal static List<ABBillingSetup> billing_setup_item_wise;

        internal static void CalculateBill(APIExtendedData apiData, AbIInvoice inv)
        {
            billing_setup_document_wise = ServerStatic.GetCompanySalesSetup(apiData).billing_setup_document_wise;
            billing_setup_item_wise = ServerStatic.GetCompanySalesSetup(apiData).billing_setup_item_wise;
            // Slots run in order because the running-amount bases for slots 2 and 3 include the
            // values of the earlier slots.
            CalculateBillMiscCharges(inv, 1, inv.document_billing_charges.misc1_rate);
            CalculateBillMiscCharges(inv, 2, inv.document_billing_charges.misc2_rate);
            CalculateBillMiscCharges(inv, 3, inv.document_billing_charges.misc3_rate);
        }

        /// <summary>
        /// Sets one slot's value unless its setup is inactive or a fixed amount, in which case the
        /// existing value stays. The value is base times rate passed through GetAmount, so a
        /// deducting setup stores a negative number on a positive bill.
        /// </summary>
        private static void CalculateBillMiscCharges(AbIInvoice inv, int curSequence, double misc_rate)
        {
            if (curSequence > 0)
            {
                ABBillingSetup docSetup = billing_setup_document_wise[curSequence - 1];
                // if document setup is applicable & calculation type is amount then donot change the value of the misc charges
                if (docSetup.is_applicable == true && docSetup.calculation_type != ABBillingSetupCalculationType.amount)
                {
                    double calculate_on = GetCalculateOn(inv, curSequence);
                    double value = GetAmount(inv, docSetup, calculate_on * misc_rate);
                    if (curSequence == 1)
                        inv.document_billing_charges.misc1_value = value;
                    else if (curSequence == 2)
                        inv.document_billing_charges.misc2_value = value;
                    else if (curSequence == 3)
                        inv.document_billing_charges.misc3_value = value;
                }
            }

            ChangeDependentMiscValue(inv, curSequence);
        }

        /// <summary>
        /// Returns the base that the rate multiplies. Percentage bases are divided by 100: a bill
        /// value of 5000 with rate 2 gives 50 × 2 = 100. Quantity bases are plain sums over the
        /// item lines, so a total qty of 10 with rate 3 gives 30. Any calculate_on value not listed
        /// returns 0.
        /// </summary>
        private static double GetCalculateOn(AbIInvoice inv, int curSeq)
        {
            ABBillingSetup docSetup = billing_setup_document_wise[curSeq - 1];
            ABBillingSetupCalculateOn calculate_on = docSetup.calculate_on;
            double calculateOn = 0;
            if (calculate_on == ABBillingSetupCalculateOn.bill)
            {
                calculateOn = inv.document_billing_charges.bill_value / 100;
            }
            else if(calculate_on==ABBillingSetupCalculateOn.taxable_total)
            {
                calculateOn = inv.document_billing_charges.taxable_total / 100;
            }
            else if (calculate_on == ABBillingSetupCalculateOn.qty)
            {
                double qty = 0;
                foreach (AbItemDetail det in inv.item_detail)
                {
                    qty += det.qty;
                }
                calculateOn = qty;
            }
            else if (calculate_on == ABBillingSetupCalculateOn.pack_qty)
            {
                double pack_qty = 0;
                foreach (AbItemDetail det in inv.item_detail)
                {
                    pack_qty += det.pack_qty;
                }

                calculateOn = pack_qty;
            }
            else if (calculate_on == ABBillingSetupCalculateOn.grand_pack_qty)
            {
                double grand_pack_qty = 0;
                foreach (AbItemDetail det in inv.item_detail)
                {
                    grand_pack_qty += det.grand_pack_qty;
                }

                calculateOn = grand_pack_qty;
            }
            else if (calculate_on == ABBillingSetupCalculateOn.under_advalaorum || calculate_on == ABBillingSetupCalculateOn.item_wise_amount)
            {
                // Running base: the bill value, less the promo discount, plus the item-level
                // charges signed by their setup, plus the earlier document charges. For example,
                // bill 1000, promo 50, item misc1 20 added and slot 1 value 30 added give 1000.
                // Slot 2 at rate 5 then gets a base of 10, giving 50 before its own add or deduct
                // rule.
                calculateOn += inv.document_billing_charges.bill_value;

                calculateOn += -1 * Math.Abs(inv.document_billing_charges.item_PromoDiscount_total);
                calculateOn += GetAmount(inv, billing_setup_item_wise[0], inv.document_billing_charges.item_misc1_total);
                calculateOn += GetAmount(inv, billing_setup_item_wise[1], inv.document_billing_charges.item_misc2_total);
                calculateOn += GetAmount(inv, billing_setup_item_wise[2], inv.document_billing_charges.item_misc3_total);

                if (calculate_on == ABBillingSetupCalculateOn.under_advalaorum && docSetup.tax_behaviour == ABTaxBehaviourType.plus)
                {
                    // Tax is added only for an ad valorem base on a plus-behaviour setup when the
                    // tax style is exclusive. tax_style holds the enum's integer value, which is
                    // what GetHashCode returns for an enum.
                    if (inv.tax_style == ABTaxStyle.Exclusive.GetHashCode())
                        calculateOn += inv.document_billing_charges.tax_amount_total;
                }

                for (int i = 1; i < curSeq; i++)
                {
                    double misc_value = 0;
                    if (i == 1) misc_value = inv.document_billing_charges.misc1_value;
                    else if (i == 2) misc_value = inv.document_billing_charges.misc2_value;
                    else if (i == 3) misc_value = inv.document_billing_charges.misc3_value;

                    calculateOn += GetAmount(inv, billing_setup_document_wise[i - 1], misc_value);
                }

                calculateOn = calculateOn / 100;
            }
            return calculateOn;
        }

        /// <summary>
        /// Add returns the value as given. Deduct returns minus its magnitude, and any other
        /// setting returns its magnitude; both are flipped when bill_value is negative, so on a
        /// bill of -500 a deducted 20 becomes +20.
        /// </summary>
        private static double GetAmount(AbIInvoice inv, ABBillingSetup setup, double amount)
        {
            double sign = 1;
            if (inv.document_billing_charges.bill_value < 0)
                sign = -1;
            if (setup.add_deduct == ABBillSetupAddDeduct.add)
            {
                return amount;
            }
            else if (setup.add_deduct == ABBillSetupAddDeduct.deduct)
            {
                return -1 * Math.Abs(amount) * sign;
            }
            else
            {
                return Math.Abs(amount) * sign;
            }
        }

        /// <summary>
        /// Recomputes the slots after curSequence with the same applicability check, storing base
        /// times rate directly without GetAmount. The slot 1 branch only runs if curSequence is 0
        /// or below, which CalculateBill never passes.
        /// </summary>
        private static void ChangeDependentMiscValue(AbIInvoice inv, int curSequence)
        {
            for (int i = curSequence + 1; i <= 3; i++)
            {
                ABBillingSetup setup = billing_setup_document_wise[i - 1];
                // if document setup is applicable & calculation type is amount then donot change the value of the misc charges
                if (setup.is_applicable == true && setup.calculation_type != ABBillingSetupCalculationType.amount)
                {
                    double calculateOn = GetCalculateOn(inv, i);
                    if (i == 1) inv.document_billing_charges.misc1_value = calculateOn * inv.document_billing_charges.misc1_rate;
                    else if (i == 2) inv.document_billing_charges.misc2_value = calculateOn * inv.document_billing_charges.misc2_rate;
                    else if (i == 3) inv.document_billing_charges.misc3_value = calculateOn * inv.document_billing_charges.misc3_rate;
                }
            }

            CalculateBillAmount(inv);
        }

        private static void CalculateBillAmount(AbIInvoice inv)
        {
            double bill_amount = inv.document_billing_charges.bill_value;

            bill_amount += -1 * Math.Abs(inv.document_billing_charges.item_PromoDiscount_total);
            bill_amount += inv.document_billing_charges.item_misc1_total;
            bill_amount += inv.document_billing_charges.item_misc2_total;
            bill_amount += inv.document_billing_charges.item_misc3_total;

            bill_amount += GetAmount(inv, billing_setup_document_wise[0], inv.document_billing_charges.misc1_value);
            bill_amount += GetAmount(inv, billing_setup_document_wise[1], inv.document_billing_charges.misc2_value);
            bill_amount += GetAmount(inv, billing_setup_document_wise[2], inv.document_billing_charges.misc3_value);

            if (inv.tax_style != ABTaxStyle.Exempted.GetHashCode())
            {
                if (inv.gst_type != AbSalesGSTType.SEZ_UNIT.GetHashCode())
                {
                    bill_amount += ABConvert.ToDocumentCurrency(inv.document_billing_charges.tax_amount_total, inv.conversion_rate);
                    bill_amount += ABConvert.ToDocumentCurrency(inv.document_billing_charges.cess_amount_total, inv.conversion_rate);
                    bill_amount += ABConvert.ToDocumentCurrency(inv.document_billing_charges.state_cess_amount_total, inv.conversion_rate);
                    bill_amount += ABConvert.ToDocumentCurrency(inv.document_billing_charges.other_cess_amount_total, inv.conversion_rate);
                }
            }

            inv.document_billing_charges.bill_amount = bill_amount;
        }
    }
}
