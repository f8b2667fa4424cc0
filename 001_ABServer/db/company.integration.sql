-- The company database, integration area: payment links and what was paid through them, the
-- payouts made through Razorpay, and the orders and reports pulled from marketplaces and shops.
-- Written from DataAccess.Queries.Integration.cs and the integration files' inline SQL.

-- A payment link or QR code made for a bill (payment_link_type: AbPaymentLink); resp_ref_no is
-- the gateway's id of the link, payment_received_id its payment once paid.
CREATE TABLE log_payment_link (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  company_id char(36) NULL,
  vtype int NOT NULL DEFAULT 0,
  payment_link_type int NOT NULL DEFAULT 0,
  vid char(36) NULL,
  vno varchar(100) NULL,
  amount decimal(20,6) NOT NULL DEFAULT 0,
  customer_id char(36) NULL,
  resp_ref_no varchar(100) NULL,
  req_ref_no varchar(100) NULL,
  payment_link varchar(250) NULL,
  payment_received int NOT NULL DEFAULT 0,
  payment_received_id varchar(100) NULL,
  payment_received_at datetime NULL,
  sync_state int NOT NULL DEFAULT 0,
  KEY ix_log_payment_link_vid (company_id, vid),
  KEY ix_log_payment_link_ref (resp_ref_no)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- A payout made through RazorpayX to a vendor against a bill (payout_id: Razorpay's).
CREATE TABLE log_razorpay_contact (
  id char(36) NOT NULL PRIMARY KEY,
  updated_at datetime NULL,
  enterprise_id char(36) NULL,
  company_id char(36) NULL,
  party_id char(36) NULL,
  bill_id char(36) NULL,
  amount decimal(20,6) NOT NULL DEFAULT 0,
  payout_id varchar(50) NULL,
  sync_state int NOT NULL DEFAULT 0,
  KEY ix_log_razorpay_contact_party (company_id, party_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
