namespace ABServer
{
    /// <summary>
    /// The e-way bill job (ABGSPIntegrationService.TaxPro.EWay): the documents as GetEWayBills
    /// reads them and the charge kept for each bill the portal was asked for.
    /// </summary>
    partial class DataAccess
    {
        static void PopulateGetGSTJob()
        {
            // The invoices and deliveries (@2: quoted ids), one row per line, as GetEWayBills reads
            // them: the seller's location (company_state_code: the state of the company's GSTIN),
            // the buyer with his billing and shipping addresses, the voucher's own ship-to address
            // (the dispatch/shipping address master it names), the receiving branch of a transfer,
            // the port, the transporter and the line's HSN, unit (its UQC) and tax split. No
            // document holds a dispatch-from address of the seller, so the dispfrom_ columns are
            // empty and the location is the place of dispatch.
            m_ListGetSubQuery.Add(GetQuerySubType.DownloadEWayBillJson, new Query(
                "select v.id, v.vtype, v.vno, v.vdate, v.gst_type, v.bill_amount, v.eway_bill_no, v.eway_cancel_date, " +
                " l.gst_no as location_gst_no, l.address as location_address, lc.name as location_city_name, l.pin as location_pin, ls.code_no as location_state_code, " +
                " ifnull(nullif(left(c.vat_gst_no, 2), ''), ls.code_no) as company_state_code, '' as dispfrom_address, '' as dispfrom_state_name, " +
                " '' as dispfrom_city_name, '' as dispfrom_pin, '' as dispfrom_state_code, ifnull(nullif(v.party_gst_no, ''), p.party_gst_no) as party_gst_no, p.name as party_name, " +
                " ifnull(nullif(v.billing_address, ''), p.billing_address) as billing_address, p.billing_pin, pbs.code_no as party_billing_state_code, p.billing_country, " +
                " p.shipping_address as party_shipping_address, p.shipping_pin as party_shipping_pin, pss.code_no as party_shipping_state_code, " +
                " pss.name as party_shipping_state_name, p.shipping_country as party_shipping_country, vs.address as voucher_shipping_address, vs.pin as voucher_shipping_pin, " +
                " vss.code_no as voucher_shipping_state_code, vss.name as voucher_shipping_state_name, vs.gst_no as voucher_shipping_gstn, vs.name as voucher_shipping_legal_name, " +
                " tl.name as to_branch_name, tl.address as to_branch_address, tl.pin as to_branch_pin, tls.code_no as to_branch_state_code, tl.gst_no as to_branch_gst_no, " +
                " po.pin as port_pin, pos.code_no as port_state_code, v.destination, v.shipping_mode, v.distance, t.name as transporter_name, t.gst_no as transporter_id, " +
                " v.shipping_tracking_no, v.shipping_date, v.vehicle_no, d.sr_no as sequence, it.name as item_name, d.print_description as item_description, g.name as hsn_code, " +
                " d.qty, ifnull(nullif(u.uqc, ''), u.name) as unit_name, d.taxable, d.cgst_tax_rate, d.cgst_tax_amount, d.sgst_tax_rate, d.sgst_tax_amount, " +
                " d.igst_tax_rate, d.igst_tax_amount, d.cess_amount, d.tax_amount " +
                " from (select id, enterprise_id, company_id, vtype, vno, vdate, branch_id, party_id, gst_type, bill_amount, eway_bill_no, eway_cancel_date, party_gst_no, " +
                "  billing_address, shipping_address_id, to_location_id, port_id, destination, shipping_mode, distance, shipping_company_id, shipping_tracking_no, shipping_date, vehicle_no " +
                "  from tr_invoice union all select id, enterprise_id, company_id, vtype, vno, vdate, branch_id, party_id, gst_type, bill_amount, eway_bill_no, eway_cancel_date, " +
                "  party_gst_no, billing_address, shipping_address_id, null, port_id, destination, shipping_mode, distance, shipping_company_id, shipping_tracking_no, shipping_date, " +
                "  vehicle_no from tr_delivery) v " +
                " inner join (select vid, sr_no, item_id, unit_id, qty, taxable, print_description, cgst_tax_rate, cgst_tax_amount, sgst_tax_rate, sgst_tax_amount, igst_tax_rate, " +
                "  igst_tax_amount, cess_amount, tax_amount from tr_invoice_detail union all select vid, sr_no, item_id, unit_id, qty, taxable, print_description, cgst_tax_rate, " +
                "  cgst_tax_amount, sgst_tax_rate, sgst_tax_amount, igst_tax_rate, igst_tax_amount, cess_amount, tax_amount from tr_delivery_detail) d on d.vid = v.id " +
                " left outer join ent_company c on c.id = v.company_id left outer join mst_location l on l.id = v.branch_id left outer join mst_city lc on lc.id = l.city_id " +
                " left outer join mst_state ls on ls.id = l.state_id left outer join mst_party p on p.id = v.party_id left outer join mst_state pbs on pbs.id = p.billing_state_id " +
                " left outer join mst_state pss on pss.id = p.shipping_state_id left outer join mst_dispatch_from vs on vs.id = v.shipping_address_id " +
                " left outer join mst_state vss on vss.id = vs.state left outer join mst_location tl on tl.id = v.to_location_id left outer join mst_state tls on tls.id = tl.state_id " +
                " left outer join mst_port po on po.id = v.port_id left outer join mst_state pos on pos.id = po.state_id left outer join mst_transporter t on t.id = v.shipping_company_id " +
                " left outer join mst_item it on it.id = d.item_id left outer join mst_gst_classification g on g.id = it.gst_classification_id left outer join mst_item_unit u on u.id = d.unit_id " +
                " where v.enterprise_id = @0 and v.company_id = @1 and v.id in (@2) order by v.vdate, v.vno, d.sr_no"));
        }

        static void PopulateSetGSTJob()
        {
            // What a call to the portal costs (one row per e-way bill or e-invoice asked for, with
            // the portal's status and message): id, updated_at, company_name, doc_no, doc_date,
            // eway_bill_no (the IRN of an e-invoice), debit_credit, rate, source (AB or LANRERIA),
            // status, message, request_id.
            m_ListSetSubQuery.Add(SetQuerySubType.SaveEwayPayment, new Query(
                "insert into log_eway_payment (id, updated_at, company_name, doc_no, doc_date, eway_bill_no, debit_credit, rate, source, status, message, request_id) " +
                " values (@0, @1, @2, @3, @4, @5, @6, @7, @8, @9, @10, @11)"));
        }
    }
}
