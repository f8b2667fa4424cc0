/*
 * Builds the default SMS templates for one document type. GetDefaultSMSTemplate switches on the
 * AbMenuMaster value, adds one AbIEmailSMSTemplate for each default text that type has, and
 * returns the list. Each entry holds the type, a hyphenated identifier string, a template name,
 * the message body and a long digit string; most entries also pass a trailing bool. Bodies are
 * built by joining ABPlaceHolder members inside angle brackets, so the markers in the final text
 * take those members' values, while <ABDocLink> is written into the body as literal text. Calls
 * share no state: each call builds a new list, and a type with no case gets an empty one.
 */
using ABGeneral;
using System.Web;
using System.Net.Http;
using Newtonsoft.Json;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using RestSharp;
using System.IO.Compression;
using System.Security.Cryptography;
using Integration;

namespace ABServer
{
    internal static partial class FABUtilityService
    {
        #region SMS Template
        /// <summary>
        /// Maps a document type to its default templates. The result is never null. A type without
        /// a case below gets an empty list, so callers should treat an empty result as "no
        /// defaults" rather than as an error. Entries stay in the order they are added, so any
        /// caller that takes the first element gets whichever entry each case adds first.
        /// </summary>
        internal static List<AbIEmailSMSTemplate> GetDefaultSMSTemplate(AbMenuMaster vtype)
        {
            // The list is created fresh on each call, so a caller can add, remove or edit entries
            // without changing what later calls return.
            List<AbIEmailSMSTemplate> ltt = new List<AbIEmailSMSTemplate>();
            // Only the listed enum members produce templates. Any other value, including one added
            // to AbMenuMaster later, falls past every case and returns the empty list. Every case
            // ends in break, so each call fills the list from exactly one branch.
            switch (vtype)
            {
                // Each case adds entries whose first argument repeats the case label. If a new
                // case is copied from an existing one, the first argument must change as well, or
                // the entries will report the wrong document type.
                case AbMenuMaster.JobCard: // Job Card
                    {
                        // The body places ABPlaceHolder.ref_no in two markers, so when the text is
                        // filled in, the JobCard number and the Ref. No. positions get the same
                        // value. There is no sixth argument here, so this entry takes whatever the
                        // constructor uses when the bool is left out.
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.JobCard, "165999e7-ab7c-11ed-81c9-005056a578c5", "AB_JobCard", "<" + ABPlaceHolder.customer_name + "> has generated JobCard No. <" + ABPlaceHolder.ref_no + "> against the Ref. No. <" + ABPlaceHolder.ref_no + ">. https://northwind.example/", "1007398674514647327"));
                        // This _Link variant carries the literal <ABDocLink> marker where the
                        // plain variant carries a fixed web address. Its body uses the Estimate
                        // wording, and it passes false explicitly.
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.JobCard, "1ea9681d-ab7c-11ed-81c9-005056a578c5", "AB_JobCard_Link", "<" + ABPlaceHolder.customer_name + "> generated New Estimate No. <" + ABPlaceHolder.ref_no + "> with Rs. <" + ABPlaceHolder.ref_amount + "> for you. Please download detail from <ABDocLink> northwind.example", "1007471642257294016", false));
                    }
                    // Each break ends the switch, so entries from later cases are never added to
                    // this list.
                    break;
                // The Estimate case follows the usual two-entry shape: a plain body first, with
                // the bool left out, then a _Link body that passes false.
                case AbMenuMaster.Estimate: // Estimate
                    {
                        // The three markers appear in the order customer_name, ref_no, ref_amount,
                        // and this order holds for every amount-bearing body in this method.
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.Estimate, "22754d12-80d0-11eb-ba4e-00505698b97d", "AB_Estimate", "<" + ABPlaceHolder.customer_name + "> generated New Estimate No. <" + ABPlaceHolder.ref_no + "> with Rs. <" + ABPlaceHolder.ref_amount + "> for you. https://northwind.example/", "1007991665490655503"));
                        // This entry's body differs from the plain one only in its tail: the fixed
                        // address is replaced by the download sentence that carries <ABDocLink>.
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.Estimate, "22754d35-80d0-11eb-ba4e-00505698b97d", "AB_Estimate_Link", "<" + ABPlaceHolder.customer_name + "> generated New Estimate No. <" + ABPlaceHolder.ref_no + "> with Rs. <" + ABPlaceHolder.ref_amount + "> for you. Please download detail from <ABDocLink> northwind.example", "1007327452360806685", false));
                    }
                    break;
                // Sales Order uses the same plain-then-_Link order and the same three placeholders
                // as Estimate, with "has confirmed" wording.
                case AbMenuMaster.SalesOrder: // Sales Order
                    {
                        // The identifier strings in this block differ only in their leading hex
                        // group, so each entry stays distinct even though the rest of the string
                        // is shared.
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.SalesOrder, "22754e9c-80d0-11eb-ba4e-00505698b97d", "AB_SalesOrder", "<" + ABPlaceHolder.customer_name + "> has confirmed Sales Order No. <" + ABPlaceHolder.ref_no + "> for Rs. <" + ABPlaceHolder.ref_amount + "> for you. https://northwind.example/", "1007285930460939775"));
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.SalesOrder, "22754ea0-80d0-11eb-ba4e-00505698b97d", "AB_SalesOrder_Link", "<" + ABPlaceHolder.customer_name + "> has confirmed Sales Order No. <" + ABPlaceHolder.ref_no + "> for Rs. <" + ABPlaceHolder.ref_amount + "> for you. Please download detail from <ABDocLink> northwind.example", "1007557316547980241", false));
                    }
                    break;
                // The dispatch texts put ref_no after "via". The markers are the same as in the
                // other cases; only the wording around them changes.
                case AbMenuMaster.DispatchAdvise: // Dispatch Advice
                    {
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.DispatchAdvise, "22754ead-80d0-11eb-ba4e-00505698b97d", "AB_Dispatch", "<" + ABPlaceHolder.customer_name + "> has dispatched material via <" + ABPlaceHolder.ref_no + "> for Rs. <" + ABPlaceHolder.ref_amount + ">. https://northwind.example/", "1007711398581141396"));
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.DispatchAdvise, "22754eae-80d0-11eb-ba4e-00505698b97d", "AB_Dispatch_Link", "<" + ABPlaceHolder.customer_name + "> has dispatched material via <" + ABPlaceHolder.ref_no + "> for Rs. <" + ABPlaceHolder.ref_amount + ">. Please download detail from <ABDocLink> northwind.example", "1007978922696776483", false));
                    }
                    break;
                // Sales is one of the few cases with four entries, in the order AB_Sales_1,
                // AB_Sales_Link_1, AB_Sales_2, AB_Sales_Link_2. For example, index 0 is the
                // "Thanks for shopping" plain text and index 3 is the "has generated" link text.
                case AbMenuMaster.Sales: // Sales
                    {
                        // Only this first Sales entry leaves out the bool. The other three pass
                        // false, so the four entries do not all carry the same value.
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.Sales, "22754eb7-80d0-11eb-ba4e-00505698b97d", "AB_Sales_1", "Thanks for shopping with <" + ABPlaceHolder.customer_name + "> vide Invoice No. <" + ABPlaceHolder.ref_no + "> for Rs. <" + ABPlaceHolder.ref_amount + ">. https://northwind.example/", "1007087637627780965"));
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.Sales, "22754ec8-80d0-11eb-ba4e-00505698b97d", "AB_Sales_Link_1", "Thanks for shopping with <" + ABPlaceHolder.customer_name + "> vide Invoice No. <" + ABPlaceHolder.ref_no + "> for Rs. <" + ABPlaceHolder.ref_amount + ">. Please download detail from <ABDocLink> northwind.example", "1007861967925737931", false));
                        // The second pair switches to "has generated Invoice" wording. It keeps
                        // the same three placeholders, so code that fills the placeholders handles
                        // both pairs the same way.
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.Sales, "22754ec7-80d0-11eb-ba4e-00505698b97d", "AB_Sales_2", "<" + ABPlaceHolder.customer_name + "> has generated Invoice No. <" + ABPlaceHolder.ref_no + "> for Rs. <" + ABPlaceHolder.ref_amount + ">. https://northwind.example/", "1007940664743136996", false));
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.Sales, "22754ec2-80d0-11eb-ba4e-00505698b97d", "AB_Sales_Link_2", "<" + ABPlaceHolder.customer_name + "> has generated Invoice No. <" + ABPlaceHolder.ref_no + "> for Rs. <" + ABPlaceHolder.ref_amount + ">. Please download detail from <ABDocLink> northwind.example", "1007587555742081680", false));
                    }
                    break;
                // Credit Note and Debit Note below differ only in the note name in their bodies,
                // their names and their identifier and digit strings.
                case AbMenuMaster.CreditNote: // Credit Note
                    {
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.CreditNote, "22754ed0-80d0-11eb-ba4e-00505698b97d", "AB_CreditNote", "<" + ABPlaceHolder.customer_name + "> has generated Credit Note <" + ABPlaceHolder.ref_no + "> for Rs. <" + ABPlaceHolder.ref_amount + ">. https://northwind.example/", "1007242640766366992"));
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.CreditNote, "22754ed3-80d0-11eb-ba4e-00505698b97d", "AB_CreditNote_Link", "<" + ABPlaceHolder.customer_name + "> has generated Credit Note <" + ABPlaceHolder.ref_no + "> for Rs. <" + ABPlaceHolder.ref_amount + ">. Please download detail from <ABDocLink> northwind.example", "1007931897508568891", false));
                    }
                    break;
                // Debit Note follows the Credit Note shape: a plain entry with the bool left out,
                // then a _Link entry with false.
                case AbMenuMaster.DebitNote: // Debit Note
                    {
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.DebitNote, "22754ee6-80d0-11eb-ba4e-00505698b97d", "AB_DebitNote", "<" + ABPlaceHolder.customer_name + "> has generated Debit Note <" + ABPlaceHolder.ref_no + "> for Rs. <" + ABPlaceHolder.ref_amount + ">. https://northwind.example/", "1007844867464101058"));
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.DebitNote, "22754ee9-80d0-11eb-ba4e-00505698b97d", "AB_DebitNote_Link", "<" + ABPlaceHolder.customer_name + "> has generated Debit Note <" + ABPlaceHolder.ref_no + "> for Rs. <" + ABPlaceHolder.ref_amount + ">. Please download detail from <ABDocLink> northwind.example", "1007911059404001342", false));
                    }
                    break;
                // Payment Receipt bodies say "for the amount of" instead of "for". Any logic that
                // matches on the surrounding wording, rather than on the markers, has to allow for
                // both forms.
                case AbMenuMaster.PaymentReceipt: // Payment Receipt
                    {
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.PaymentReceipt, "22754eee-80d0-11eb-ba4e-00505698b97d", "AB_PaymentReceipt", "<" + ABPlaceHolder.customer_name + "> has generated Payment Receipt No. <" + ABPlaceHolder.ref_no + "> for the amount of Rs. <" + ABPlaceHolder.ref_amount + ">. https://northwind.example/", "1007079292556521626"));
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.PaymentReceipt, "22754ef1-80d0-11eb-ba4e-00505698b97d", "AB_PaymentReceipt_Link", "<" + ABPlaceHolder.customer_name + "> has generated Payment Receipt No. <" + ABPlaceHolder.ref_no + "> for the amount of Rs. <" + ABPlaceHolder.ref_amount + ">. Please download detail from <ABDocLink> northwind.example", "1007253443355752089", false));
                    }
                    break;
                // Sales Return uses "for amount" wording, again with the usual plain-then-_Link
                // order.
                case AbMenuMaster.SalesReturn: // Sales Return
                    {
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.SalesReturn, "22754ef7-80d0-11eb-ba4e-00505698b97d", "AB_SalesReturn", "<" + ABPlaceHolder.customer_name + "> has generated Sales Return No. <" + ABPlaceHolder.ref_no + "> for amount Rs. <" + ABPlaceHolder.ref_amount + ">. https://northwind.example/", "1007099546470030577"));
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.SalesReturn, "22754f03-80d0-11eb-ba4e-00505698b97d", "AB_SalesReturn_Link", "<" + ABPlaceHolder.customer_name + "> has generated Sales Return No. <" + ABPlaceHolder.ref_no + "> for amount Rs. <" + ABPlaceHolder.ref_amount + ">. Please download detail from <ABDocLink> northwind.example", "1007284995748150411", false));
                    }
                    break;
                // The plain entry says "Payment No." but the _Link entry says "Payment Receipt
                // No.", so the two bodies in this pair are not word-for-word twins apart from
                // their tails.
                case AbMenuMaster.MarketPlacePayment: // Marketplace Payment
                    {
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.MarketPlacePayment, "22754f0b-80d0-11eb-ba4e-00505698b97d", "AB_MarketPlacePayment", "<" + ABPlaceHolder.customer_name + "> has generated Payment No. <" + ABPlaceHolder.ref_no + "> for the amount of Rs. <" + ABPlaceHolder.ref_amount + ">. https://northwind.example/", "1007004968993970957"));
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.MarketPlacePayment, "22754f0c-80d0-11eb-ba4e-00505698b97d", "AB_MarketPlacePayment_Link", "<" + ABPlaceHolder.customer_name + "> has generated Payment Receipt No. <" + ABPlaceHolder.ref_no + "> for the amount of Rs. <" + ABPlaceHolder.ref_amount + ">. Please download detail from <ABDocLink> northwind.example", "1007120410217634946", false));
                    }
                    break;
                // From here on, several cases add the _Link entry first. In those cases the first
                // element of the list is the link text, and that first entry is the one that
                // leaves out the bool.
                case AbMenuMaster.PurchaseRequisition: // Purchase Requisitions
                    {
                        // Purchase Requisition bodies have no ref_amount marker, so only
                        // customer_name and ref_no are filled in for this type.
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.PurchaseRequisition, "22754f10-80d0-11eb-ba4e-00505698b97d", "AB_PurchaseRequisition_Link", "<" + ABPlaceHolder.customer_name + "> has raised Purchase Requisition No. <" + ABPlaceHolder.ref_no + ">. Please download detail from <ABDocLink> northwind.example", "1007117919652019723"));
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.PurchaseRequisition, "22754f0f-80d0-11eb-ba4e-00505698b97d", "AB_PurchaseRequisition", "<" + ABPlaceHolder.customer_name + "> has raised Purchase Requisition No. <" + ABPlaceHolder.ref_no + ">. https://northwind.example/", "1007146105319841138", false));
                    }
                    break;
                // In this case and in Goods Receipt Note and Purchase Debit Note, both entries
                // pass the bool explicitly: false for the plain entry and true for the _Link
                // entry. Here the pair is not split into one entry that leaves the bool out and
                // one that passes false.
                case AbMenuMaster.PurchaseOrder: // Purchase Order
                    {
                        // The plain entry comes first but passes false explicitly instead of
                        // leaving it out.
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.PurchaseOrder, "22754f14-80d0-11eb-ba4e-00505698b97d", "AB_PurchaseOrder", "<" + ABPlaceHolder.customer_name + "> has raised Purchase Order No. <" + ABPlaceHolder.ref_no + "> for amount Rs. <" + ABPlaceHolder.ref_amount + ">. https://northwind.example/", "1007739248661138196", false));
                        // This is one of the few entries in the method that passes true for the
                        // trailing bool.
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.PurchaseOrder, "22754f18-80d0-11eb-ba4e-00505698b97d", "AB_PurchaseOrder_Link", "<" + ABPlaceHolder.customer_name + "> has raised Purchase Order No. <" + ABPlaceHolder.ref_no + "> for amount Rs. <" + ABPlaceHolder.ref_amount + ">. Please download detail from <ABDocLink> northwind.example", "1007033871618863227", true));
                    }
                    break;
                // The GRN pair uses the same false/true arrangement as Purchase Order, with the
                // plain entry first.
                case AbMenuMaster.GoodsReceiptNote: // Goods Receipt Note
                    {
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.GoodsReceiptNote, "22754f25-80d0-11eb-ba4e-00505698b97d", "AB_GoodsReceiptNote", "<" + ABPlaceHolder.customer_name + "> has generated GRN No. <" + ABPlaceHolder.ref_no + "> for amount Rs. <" + ABPlaceHolder.ref_amount + ">. https://northwind.example/", "1007162610462010496", false));
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.GoodsReceiptNote, "22754f26-80d0-11eb-ba4e-00505698b97d", "AB_GoodsReceiptNote_Link", "<" + ABPlaceHolder.customer_name + "> has generated GRN No. <" + ABPlaceHolder.ref_no + "> for amount Rs. <" + ABPlaceHolder.ref_amount + ">. Please download detail from <ABDocLink> northwind.example", "1007925666592594737", true));
                    }
                    break;
                // Purchase Bill adds the _Link entry first, so index 0 is the link text and takes
                // the constructor's default bool.
                case AbMenuMaster.PurchaseBill: // Purchase Bill
                    {
                        //PU INV
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.PurchaseBill, "22754f32-80d0-11eb-ba4e-00505698b97d", "AB_PurchaseBill_Link", "<" + ABPlaceHolder.customer_name + "> has booked Purchase Bill with <" + ABPlaceHolder.ref_no + "> for amount Rs. <" + ABPlaceHolder.ref_amount + ">. Please download detail from <ABDocLink> northwind.example", "1007158952078856839"));
                        // The plain entry comes second here and passes false.
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.PurchaseBill, "22754f2e-80d0-11eb-ba4e-00505698b97d", "AB_PurchaseBill", "<" + ABPlaceHolder.customer_name + "> has booked Purchase Bill with <" + ABPlaceHolder.ref_no + "> for amount Rs. <" + ABPlaceHolder.ref_amount + ">. https://northwind.example/", "1007761829332189403", false));
                    }
                    break;
                // Purchase Credit Note uses the link-first order, and its bodies read "with"
                // before the ref_no marker.
                case AbMenuMaster.PurchaseCreditNote: // Purchase Credit Note
                    {
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.PurchaseCreditNote, "22754f43-80d0-11eb-ba4e-00505698b97d", "AB_PurchaseCreditNote_Link", "<" + ABPlaceHolder.customer_name + "> has generated Purchase Credit Note with <" + ABPlaceHolder.ref_no + "> for amount Rs. <" + ABPlaceHolder.ref_amount + ">. Please download detail from <ABDocLink> northwind.example", "1007115387678224836"));
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.PurchaseCreditNote, "22754f3f-80d0-11eb-ba4e-00505698b97d", "AB_PurchaseCreditNote", "<" + ABPlaceHolder.customer_name + "> has generated Purchase Credit Note with <" + ABPlaceHolder.ref_no + "> for amount Rs. <" + ABPlaceHolder.ref_amount + ">. https://northwind.example/", "1007853683244660600", false));
                    }
                    break;
                // Purchase Debit Note keeps the plain-first order with the false/true bool pair,
                // matching Purchase Order and GRN.
                case AbMenuMaster.PurchaseDebitNote: // Purchase Debit Note
                    {
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.PurchaseDebitNote, "22754f4b-80d0-11eb-ba4e-00505698b97d", "AB_PurchaseDebitNote", "<" + ABPlaceHolder.customer_name + "> has generated Purchase Debit Note with <" + ABPlaceHolder.ref_no + "> for amount Rs. <" + ABPlaceHolder.ref_amount + ">. https://northwind.example/", "1007631370517045189", false));
                        // Passing true here, as at the other two true entries, sets this _Link
                        // entry apart from most _Link entries, which pass false or leave the bool
                        // out.
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.PurchaseDebitNote, "22754f4c-80d0-11eb-ba4e-00505698b97d", "AB_PurchaseDebitNote_Link", "<" + ABPlaceHolder.customer_name + "> has generated Purchase Debit Note with <" + ABPlaceHolder.ref_no + "> for amount Rs. <" + ABPlaceHolder.ref_amount + ">. Please download detail from <ABDocLink> northwind.example", "1007570200748940175", true));
                    }
                    break;
                // Purchase Return has three entries: a link text and a plain text without an
                // amount, then a plain text that adds ref_amount.
                case AbMenuMaster.PurchaseReturn: // Purchase Return
                    {
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.PurchaseReturn, "22754f5d-80d0-11eb-ba4e-00505698b97d", "AB_PurchaseReturn_Link", "<" + ABPlaceHolder.customer_name + "> has generated Purchase Return Document with <" + ABPlaceHolder.ref_no + ">. Please download detail from <ABDocLink> northwind.example", "1007728655202973322"));
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.PurchaseReturn, "22754f5c-80d0-11eb-ba4e-00505698b97d", "AB_PurchaseReturn", "<" + ABPlaceHolder.customer_name + "> has generated Purchase Return Document with <" + ABPlaceHolder.ref_no + ">. https://northwind.example/", "1007996569831211648", false));
                        // Only AB_PurchaseReturn_1 in this case has the ref_amount marker. Code
                        // that picks an entry by name decides whether an amount appears in the
                        // message.
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.PurchaseReturn, "22754f62-80d0-11eb-ba4e-00505698b97d", "AB_PurchaseReturn_1", "<" + ABPlaceHolder.customer_name + "> has generated Purchase Return Document with <" + ABPlaceHolder.ref_no + "> for amount Rs. <" + ABPlaceHolder.ref_amount + ">. https://northwind.example/", "1007258717612977114", false));
                    }
                    break;
                // The Bill Payment bodies and digit strings match the Marketplace Payment entries
                // above, in reverse order, while the names and identifier strings are their own.
                // Editing the text of one pair does not update the other.
                case AbMenuMaster.BillPayment: // Bill Payment
                    {
                        // The link entry comes first and says "Payment Receipt No.", and the plain
                        // entry after it says "Payment No.", the same split as in Marketplace
                        // Payment.
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.BillPayment, "22754f66-80d0-11eb-ba4e-00505698b97d", "AB_BillPayment_Link", "<" + ABPlaceHolder.customer_name + "> has generated Payment Receipt No. <" + ABPlaceHolder.ref_no + "> for the amount of Rs. <" + ABPlaceHolder.ref_amount + ">. Please download detail from <ABDocLink> northwind.example", "1007120410217634946"));
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.BillPayment, "22754f65-80d0-11eb-ba4e-00505698b97d", "AB_BillPayment", "<" + ABPlaceHolder.customer_name + "> has generated Payment No. <" + ABPlaceHolder.ref_no + "> for the amount of Rs. <" + ABPlaceHolder.ref_amount + ">. https://northwind.example/", "1007004968993970957", false));
                    }
                    break;
                // The three inter-branch cases follow the same link-first, amount-free shape and
                // differ only in the document name in their text.
                case AbMenuMaster.InterBranchIssue:
                    {
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.InterBranchIssue, "22754fb7-80d0-11eb-ba4e-00505698b97d", "AB_InterBranchIssue_Link", "<" + ABPlaceHolder.customer_name + "> has generated Inter Branch Issue Document No. <" + ABPlaceHolder.ref_no + ">. Please download detail from <ABDocLink> northwind.example", "1007470395248975227"));
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.InterBranchIssue, "22754fb6-80d0-11eb-ba4e-00505698b97d", "AB_InterBranchIssue", "<" + ABPlaceHolder.customer_name + "> has generated Inter Branch Issue Document No. <" + ABPlaceHolder.ref_no + ">. https://northwind.example/", "1007340581793256739", false));
                    }
                    break;
                // Inter Branch Receipt uses the same two-marker bodies as Inter Branch Issue.
                case AbMenuMaster.InterBranchReceipt:
                    {
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.InterBranchReceipt, "22754fbb-80d0-11eb-ba4e-00505698b97d", "AB_InterBranchReceipt_Link", "<" + ABPlaceHolder.customer_name + "> has generated Inter Branch Receipt Document No. <" + ABPlaceHolder.ref_no + ">. Please download detail from <ABDocLink> northwind.example", "1007191408841749775"));
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.InterBranchReceipt, "22754fba-80d0-11eb-ba4e-00505698b97d", "AB_InterBranchReceipt", "<" + ABPlaceHolder.customer_name + "> has generated Inter Branch Receipt Document No. <" + ABPlaceHolder.ref_no + ">. https://northwind.example/", "1007584086822612236", false));
                    }
                    break;
                // Inter Branch Issue Request completes the inter-branch group with the same
                // link-first order.
                case AbMenuMaster.InterBranchIssueRequest:
                    {
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.InterBranchIssueRequest, "22754fc3-80d0-11eb-ba4e-00505698b97d", "AB_InterBranchIssueRequest_Link", "<" + ABPlaceHolder.customer_name + "> has generated Inter Branch Issue Request Document No. <" + ABPlaceHolder.ref_no + ">. Please download detail from <ABDocLink> northwind.example", "1007738650559798382"));
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.InterBranchIssueRequest, "22754fbf-80d0-11eb-ba4e-00505698b97d", "AB_InterBranchIssueRequest", "<" + ABPlaceHolder.customer_name + "> has generated Inter Branch Issue Request Document No. <" + ABPlaceHolder.ref_no + ">. https://northwind.example/", "1007846700029270293", false));
                    }
                    break;
                // Material Issue has only one entry, the _Link text, so a caller gets no plain
                // variant for this type.
                case AbMenuMaster.MaterialIssue:
                    {
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.MaterialIssue, "22754fc7-80d0-11eb-ba4e-00505698b97d", "AB_MaterialIssue_Link", "<" + ABPlaceHolder.customer_name + "> has generated Material Issue Document No. <" + ABPlaceHolder.ref_no + ">. Please download detail from <ABDocLink> northwind.example", "1007626426163383731"));
                    }
                    break;
                // Material Receipt has both variants, with the link entry first.
                case AbMenuMaster.MaterialReceipt:
                    {
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.MaterialReceipt, "22754fd5-80d0-11eb-ba4e-00505698b97d", "AB_MaterialReceipt_Link", "<" + ABPlaceHolder.customer_name + "> has generated Material Receipt Document No. <" + ABPlaceHolder.ref_no + ">. Please download detail from <ABDocLink> northwind.example", "1007486981898199512"));
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.MaterialReceipt, "22754fd4-80d0-11eb-ba4e-00505698b97d", "AB_MaterialReceipt", "<" + ABPlaceHolder.customer_name + "> has generated Material Receipt Document No. <" + ABPlaceHolder.ref_no + ">. https://northwind.example/", "1007479907928157677", false));
                    }
                    break;
                // This entry has the same name, body and digit string as the Material Issue entry;
                // only its first and second arguments differ. A lookup by name or by the digit
                // string alone would match both.
                case AbMenuMaster.MaterialProcess:
                    {
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.MaterialProcess, "22754fdd-80d0-11eb-ba4e-00505698b97d", "AB_MaterialIssue_Link", "<" + ABPlaceHolder.customer_name + "> has generated Material Issue Document No. <" + ABPlaceHolder.ref_no + ">. Please download detail from <ABDocLink> northwind.example", "1007626426163383731"));
                    }
                    break;
                // The job-work bodies start with fixed text and put customer_name and ref_no after
                // it, so the markers are not at the start of the message here.
                case AbMenuMaster.MaterialReceivedAfterJobWork:
                    {
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.MaterialReceivedAfterJobWork, "22754fe1-80d0-11eb-ba4e-00505698b97d", "AB_MaterialReceivedAfterJobWork_Link", "Material Received After Job Works document has been generated by <" + ABPlaceHolder.customer_name + "> via <" + ABPlaceHolder.ref_no + ">. Please download detail from <ABDocLink> northwind.example", "1007115146092798389"));
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.MaterialReceivedAfterJobWork, "22754fde-80d0-11eb-ba4e-00505698b97d", "AB_MaterialReceivedAfterJobWork", "Material Received After Job Works document has been generated by <" + ABPlaceHolder.customer_name + "> via <" + ABPlaceHolder.ref_no + ">. https://northwind.example/", "1007308719824341772", false));
                    }
                    break;
                // Job Work Outward Invoice uses link-first order and "has booked Invoice" wording,
                // with the amount marker included.
                case AbMenuMaster.JobWorkOutwardInvoice: //Outward Invoice
                    {
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.JobWorkOutwardInvoice, "dd6ab158-80d0-11eb-ba4e-00505698b97d", "AB_JobWorkOutwardInvoice_Link", "<" + ABPlaceHolder.customer_name + "> has booked Invoice <" + ABPlaceHolder.ref_no + "> for amount Rs. <" + ABPlaceHolder.ref_amount + ">. Please download detail from <ABDocLink> northwind.example", "1007141176426232508"));
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.JobWorkOutwardInvoice, "dd6ab143-80d0-11eb-ba4e-00505698b97d", "AB_JobWorkOutwardInvoice", "<" + ABPlaceHolder.customer_name + "> has booked Invoice <" + ABPlaceHolder.ref_no + "> for amount Rs. <" + ABPlaceHolder.ref_amount + ">. https://northwind.example/", "1007601993989410122", false));
                    }
                    break;
                // POS Invoice has nine entries, more than any other case: six named AB_POSInvoice
                // and three named AB_POSInvoice_Link. Only the identifier strings tell them apart.
                case AbMenuMaster.POSInvoice: //POS Invoice
                    {
                        // Only this first POS entry leaves out the bool; the other eight pass
                        // false.
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.POSInvoice, "3b8cf21a-96cb-11eb-ba4e-00505698b97d", "AB_POSInvoice", "<" + ABPlaceHolder.customer_name + "> has generated POS Invoice No. <" + ABPlaceHolder.ref_no + "> for amount Rs. <" + ABPlaceHolder.ref_amount + ">. https://northwind.example/", "1007950068674538143"));
                        // The plain POS entries share one digit string and the link entries share
                        // another. A search by name or by that string matches several entries in
                        // this list, not just one.
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.POSInvoice, "a22e195e-a6fe-11eb-ba4e-00505698b97d", "AB_POSInvoice", "<" + ABPlaceHolder.customer_name + "> has generated POS Invoice No. <" + ABPlaceHolder.ref_no + "> for amount Rs. <" + ABPlaceHolder.ref_amount + ">. https://northwind.example/", "1007950068674538143", false));
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.POSInvoice, "a22e1992-a6fe-11eb-ba4e-00505698b97d", "AB_POSInvoice_Link", "<" + ABPlaceHolder.customer_name + "> has generated POS Invoice No. <" + ABPlaceHolder.ref_no + "> for amount Rs. <" + ABPlaceHolder.ref_amount + ">. Please download detail from <ABDocLink> northwind.example", "1007312521687343745", false));
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.POSInvoice, "a22e199a-a6fe-11eb-ba4e-00505698b97d", "AB_POSInvoice", "<" + ABPlaceHolder.customer_name + "> has generated POS Invoice No. <" + ABPlaceHolder.ref_no + "> for amount Rs. <" + ABPlaceHolder.ref_amount + ">. https://northwind.example/", "1007950068674538143", false));
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.POSInvoice, "dd6ab1d8-80d0-11eb-ba4e-00505698b97d", "AB_POSInvoice", "<" + ABPlaceHolder.customer_name + "> has generated POS Invoice No. <" + ABPlaceHolder.ref_no + "> for amount Rs. <" + ABPlaceHolder.ref_amount + ">. https://northwind.example/", "1007950068674538143", false));
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.POSInvoice, "dd6ab1d9-80d0-11eb-ba4e-00505698b97d", "AB_POSInvoice", "<" + ABPlaceHolder.customer_name + "> has generated POS Invoice No. <" + ABPlaceHolder.ref_no + "> for amount Rs. <" + ABPlaceHolder.ref_amount + ">. https://northwind.example/", "1007950068674538143", false));
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.POSInvoice, "dd6ab1dd-80d0-11eb-ba4e-00505698b97d", "AB_POSInvoice_Link", "<" + ABPlaceHolder.customer_name + "> has generated POS Invoice No. <" + ABPlaceHolder.ref_no + "> for amount Rs. <" + ABPlaceHolder.ref_amount + ">. Please download detail from <ABDocLink> northwind.example", "1007312521687343745", false));
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.POSInvoice, "dd6ab1de-80d0-11eb-ba4e-00505698b97d", "AB_POSInvoice_Link", "<" + ABPlaceHolder.customer_name + "> has generated POS Invoice No. <" + ABPlaceHolder.ref_no + "> for amount Rs. <" + ABPlaceHolder.ref_amount + ">. Please download detail from <ABDocLink> northwind.example", "1007312521687343745", false));
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.POSInvoice, "dd6ab1e1-80d0-11eb-ba4e-00505698b97d", "AB_POSInvoice", "<" + ABPlaceHolder.customer_name + "> has generated POS Invoice No. <" + ABPlaceHolder.ref_no + "> for amount Rs. <" + ABPlaceHolder.ref_amount + ">. https://northwind.example/", "1007950068674538143", false));
                    }
                    break;
                // Expense entries use party_name rather than customer_name, so whatever fills the
                // text has to supply that placeholder for this type.
                case AbMenuMaster.Expense: // Expenses
                    {
                        // This body carries the literal <ABDocLink> marker but its name has the
                        // space-separated form used only by the Expense entries.
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.Expense, "dd6ab194-80d0-11eb-ba4e-00505698b97d", "CalveRia Expense Claim_1_Link", "Dear <" + ABPlaceHolder.party_name + ">, ExpenseClaim No. <" + ABPlaceHolder.ref_no + "> generated. download detail from <ABDocLink> northwind.example", "1007806662415845207"));
                        // This is the only body that uses the v_date marker. It also has no
                        // <ABDocLink> marker and no address, and ends with fixed closing text.
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.Expense, "9a6b4112-fb0e-11ef-a4c4-0050569823ac", "CalveRia Expense Claim 2", "Dear <" + ABPlaceHolder.party_name + "> Your expense claim has been successfully submitted. Detail: Total Amount: <" + ABPlaceHolder.ref_amount + "> Submission Date : <" + ABPlaceHolder.v_date + "> For any query please contact to HR department. Northwind Traders", "1007436402945409509", false));
                    }
                    break;
                // POS Orders add the _Link entry first and use "has confirmed Order No." wording.
                case AbMenuMaster.POSOrder: // POS Orders
                    {
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.POSOrder, "dd6ab1d5-80d0-11eb-ba4e-00505698b97d", "AB_POSOrder_Link", "<" + ABPlaceHolder.customer_name + "> has confirmed Order No. <" + ABPlaceHolder.ref_no + "> for Rs. <" + ABPlaceHolder.ref_amount + "> for you. Please download detail from <ABDocLink> northwind.example", "1007026774454525504"));
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.POSOrder, "dd6ab1d4-80d0-11eb-ba4e-00505698b97d", "AB_POSOrder", "<" + ABPlaceHolder.customer_name + "> has confirmed Order No. <" + ABPlaceHolder.ref_no + "> for Rs. <" + ABPlaceHolder.ref_amount + "> for you. https://northwind.example/", "1007418299185836719", false));
                    }
                    break;
                // POS Alteration Order follows the POS Order shape, including the link-first
                // order.
                case AbMenuMaster.POSAlterationOrder: // POS Alteration Orders
                    {
                        // Like the other _Link bodies, this one ends with the download sentence;
                        // the fixed address after <ABDocLink> is part of the literal text.
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.POSAlterationOrder, "dd6ab1ee-80d0-11eb-ba4e-00505698b97d", "AB_POSAlterationOrder_Link", "<" + ABPlaceHolder.customer_name + "> has confirmed POS Alteration Order No. <" + ABPlaceHolder.ref_no + "> for Rs. <" + ABPlaceHolder.ref_amount + "> for you. Please download detail from <ABDocLink>  northwind.example", "1007579569074484006"));
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.POSAlterationOrder, "dd6ab1e5-80d0-11eb-ba4e-00505698b97d", "AB_POSAlterationOrder", "<" + ABPlaceHolder.customer_name + "> has confirmed POS Alteration Order No. <" + ABPlaceHolder.ref_no + "> for Rs. <" + ABPlaceHolder.ref_amount + "> for you. https://northwind.example/", "1007019088433337568", false));
                    }
                    break;
                // The next four cases each add a single entry that uses party_name and ref_no and
                // ends in the bare <ABDocLink> marker, with no address after it.
                case AbMenuMaster.POSAlterationDelivery: // POS Alteration Deliverys
                    {
                        // The body writes the document name as one joined word, the same style as
                        // the names used in the next three cases.
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.POSAlterationDelivery, "dd6ab1f2-80d0-11eb-ba4e-00505698b97d", "CalveRiaPOSAlterationDelivery_1_Link", "Dear <" + ABPlaceHolder.party_name + ">, POSAlterationDelivery No. <" + ABPlaceHolder.ref_no + "> generated. <ABDocLink>", "1007799963972882918"));
                    }
                    break;
                // POS Customer Complaint has one entry and the same short "Dear ... generated"
                // shape.
                case AbMenuMaster.POSCustomerComplaint: // POS Customer Complaint
                    {
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.POSCustomerComplaint, "dd6ab1fc-80d0-11eb-ba4e-00505698b97d", "CalveRiaPOSCustomerComplaint_1_Link", "Dear <" + ABPlaceHolder.party_name + ">, POSCustomerComplaint No. <" + ABPlaceHolder.ref_no + "> generated. <ABDocLink>", "1007733863282301769"));
                    }
                    break;
                // POS Payment Receipt has one entry, again without an amount marker, even though
                // the document is a receipt.
                case AbMenuMaster.POSPaymentReceipt: // POS Payment Receipt
                    {
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.POSPaymentReceipt, "dd6ab200-80d0-11eb-ba4e-00505698b97d", "CalveRiaPOSPaymentReceipt_1_Link", "Dear <" + ABPlaceHolder.party_name + ">, POSPaymentReceipt No. <" + ABPlaceHolder.ref_no + "> generated. <ABDocLink>", "1007972064623152467"));
                    }
                    break;
                // Asset Transfer has one short-form entry; no plain variant is added.
                case AbMenuMaster.AssetTransfer:
                    {
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.AssetTransfer, "dd6ab215-80d0-11eb-ba4e-00505698b97d", "CalveRiaAssetTransfer_1_Link", "Dear <" + ABPlaceHolder.party_name + ">, AssetTransfer No. <" + ABPlaceHolder.ref_no + "> generated. <ABDocLink>", "1007140176736650300"));
                    }
                    break;
                // Received For Job Work uses link-first order and the fixed-opening wording seen
                // in the other job-work cases.
                case AbMenuMaster.ReceivedForJobWork:
                    {
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.ReceivedForJobWork, "dd6ab219-80d0-11eb-ba4e-00505698b97d", "AB_ReceivedForJobWork_Link", "Material Received For Job Work document has been generated by <" + ABPlaceHolder.customer_name + "> via <" + ABPlaceHolder.ref_no + ">. Please download detail from <ABDocLink> northwind.example", "1007062621851173546"));
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.ReceivedForJobWork, "dd6ab218-80d0-11eb-ba4e-00505698b97d", "AB_ReceivedForJobWork", "Material Received For Job Work document has been generated by <" + ABPlaceHolder.customer_name + "> via <" + ABPlaceHolder.ref_no + ">. https://northwind.example/", "1007388547178876387", false));

                    }
                    break;
                // Material Issue After Job Work repeats that wording with its own names and
                // identifier strings.
                case AbMenuMaster.MaterialIssueAfterJobWork:
                    {
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.MaterialIssueAfterJobWork, "dd6ab221-80d0-11eb-ba4e-00505698b97d", "AB_MaterialIssueAfterJobWork_Link", "Material Issue After Job Works document has been generated by <" + ABPlaceHolder.customer_name + "> via <" + ABPlaceHolder.ref_no + ">. Please download detail from <ABDocLink> northwind.example", "1007199858264763353"));
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.MaterialIssueAfterJobWork, "dd6ab21d-80d0-11eb-ba4e-00505698b97d", "AB_MaterialIssueAfterJobWork", "Material Issue After Job Works document has been generated by <" + ABPlaceHolder.customer_name + "> via <" + ABPlaceHolder.ref_no + ">. https://northwind.example/", "1007537250510222982", false));
                    }
                    break;
                // Job Work Inward Invoice includes the ref_amount marker, unlike the other
                // job-work material documents.
                case AbMenuMaster.JobWorkInwardInvoice:
                    {
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.JobWorkInwardInvoice, "dd6ab22a-80d0-11eb-ba4e-00505698b97d", "AB_JobWorkInwardInvoice_Link", "<" + ABPlaceHolder.customer_name + "> has generated Inward Invoice No. <" + ABPlaceHolder.ref_no + "> for Rs. <" + ABPlaceHolder.ref_amount + ">. Please download detail from <ABDocLink> northwind.example", "1007235032982108283"));
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.JobWorkInwardInvoice, "dd6ab222-80d0-11eb-ba4e-00505698b97d", "AB_JobWorkInwardInvoice", "<" + ABPlaceHolder.customer_name + "> has generated Inward Invoice No. <" + ABPlaceHolder.ref_no + "> for Rs. <" + ABPlaceHolder.ref_amount + ">. https://northwind.example/", "1007284600300325302", false));
                    }
                    break;
                // The Appointment bodies have no amount marker and end "for you" before the
                // download sentence or the address.
                case AbMenuMaster.Appointment:
                    {
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.Appointment, "dd6ab284-80d0-11eb-ba4e-00505698b97d", "AB_CRM_Appointment_Link", "<" + ABPlaceHolder.customer_name + "> has booked appointment no. <" + ABPlaceHolder.ref_no + "> for you. Please download detail from <ABDocLink> northwind.example", "1007098548750624441"));
                        ltt.Add(new AbIEmailSMSTemplate(AbMenuMaster.Appointment, "dd6ab283-80d0-11eb-ba4e-00505698b97d", "AB_CRM_Appointment", "<" + ABPlaceHolder.customer_name + "> has booked appointment no. <" + ABPlaceHolder.ref_no + "> for you. https://northwind.example/", "1007231467847010792", false));
                    }
                    // This last break leaves the switch. Enum values not named in any case reach
                    // the return below with the list still empty.
                    break;
            }
            // The list is returned as built, with no sorting or removal of duplicates, so callers
            // see entries in the order they were added.
            return ltt;
        }
        #endregion SMS Template
    }
}
