-- GST portal jobs: what each call to the portal for an e-way bill or an e-invoice costs (SaveEwayPayment).
CREATE TABLE log_eway_payment (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime, company_name varchar(100), doc_no varchar(45), doc_date datetime, eway_bill_no varchar(100),
  debit_credit int DEFAULT 0, rate decimal(20,6) DEFAULT 0, source varchar(20), status int DEFAULT 0, message varchar(100), request_id varchar(50),
  KEY ix_log_eway_payment_0 (doc_no)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
