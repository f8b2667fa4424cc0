-- The sample grocery store that CreateGroceryStore copies into a company (ABDataService.GroceryStore.cs reads it from the
-- database BDump006, enterprise 51c6b80a-..., company 17c84956-...): item groups, brands, units and items, with the
-- master types the server saves them under (2200 unit, 2169 item group, 2165 brand, 2178 item).
SET @e = '51c6b80a-2256-4f11-aab7-d08f83bd0978', @c = '17c84956-ae4f-434e-a02a-0a8a677e0550';
INSERT INTO mst_item_unit (id, master_type, enterprise_id, company_id, name, code, code_no, uqc, decimal_digit) VALUES
  ('7a1c0001-0000-4000-8000-000000000001', 2200, @e, @c, 'NOS', '1', 1, 'NOS', 0),
  ('7a1c0001-0000-4000-8000-000000000002', 2200, @e, @c, 'KGS', '2', 2, 'KGS', 3);
INSERT INTO mst_item_group (id, master_type, enterprise_id, company_id, name, code, code_no, parent_id, description, print_name) VALUES
  ('7a1c0002-0000-4000-8000-000000000001', 2169, @e, @c, 'Grocery', '1', 1, NULL, 'Staples and packed food', 'Grocery'),
  ('7a1c0002-0000-4000-8000-000000000002', 2169, @e, @c, 'Pulses', '2', 2, '7a1c0002-0000-4000-8000-000000000001', 'Dals and beans', 'Pulses'),
  ('7a1c0002-0000-4000-8000-000000000003', 2169, @e, @c, 'Beverages', '3', 3, NULL, 'Tea, coffee and drinks', 'Beverages');
INSERT INTO mst_brand (id, master_type, enterprise_id, company_id, name, code, code_no) VALUES
  ('7a1c0003-0000-4000-8000-000000000001', 2165, @e, @c, 'Farm Fresh', '1', 1),
  ('7a1c0003-0000-4000-8000-000000000002', 2165, @e, @c, 'Hill Estate', '2', 2);
INSERT INTO mst_item (id, master_type, enterprise_id, company_id, name, code, code_no, group_id, brand_id, stock_unit_id, stock_vs_pack, rate_per, sales_rate, purchase_rate, mrp) VALUES
  ('7a1c0004-0000-4000-8000-000000000001', 2178, @e, @c, 'Basmati Rice 5 kg', '1', 1, '7a1c0002-0000-4000-8000-000000000001', '7a1c0003-0000-4000-8000-000000000001', '7a1c0001-0000-4000-8000-000000000001', 1, 1, 650, 560, 699),
  ('7a1c0004-0000-4000-8000-000000000002', 2178, @e, @c, 'Toor Dal', '2', 2, '7a1c0002-0000-4000-8000-000000000002', '7a1c0003-0000-4000-8000-000000000001', '7a1c0001-0000-4000-8000-000000000002', 1, 1, 140, 118, 150),
  ('7a1c0004-0000-4000-8000-000000000003', 2178, @e, @c, 'Assam Tea 250 g', '3', 3, '7a1c0002-0000-4000-8000-000000000003', '7a1c0003-0000-4000-8000-000000000002', '7a1c0001-0000-4000-8000-000000000001', 1, 1, 160, 132, 175);
