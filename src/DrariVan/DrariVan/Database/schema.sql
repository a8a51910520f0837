-- The databases, tables and columns that the API's queries use. Loading it again changes nothing.
CREATE DATABASE IF NOT EXISTS `jaltavo-yshi-data`;
CREATE DATABASE IF NOT EXISTS `jaltavo-node-ops-data`;
CREATE DATABASE IF NOT EXISTS `lxmco-yshi-data`;
CREATE DATABASE IF NOT EXISTS `lxmco-node-ops-data`;

USE `jaltavo-yshi-data`;
CREATE TABLE IF NOT EXISTS yshid_client_users (
  yshidcu_user_id VARCHAR(50) PRIMARY KEY,
  yshidcu_password VARCHAR(41),
  yshidcu_email_id VARCHAR(100),
  yshidcu_yshich_id VARCHAR(20),
  yshidcu_last_changed_date DATETIME,
  yshidcu_last_changed_by VARCHAR(50)
);
CREATE TABLE IF NOT EXISTS yshid_client_headers (
  yshich_seqno INT AUTO_INCREMENT PRIMARY KEY,
  yshich_id VARCHAR(20),
  yshich_name VARCHAR(100)
);
CREATE TABLE IF NOT EXISTS yshid_product_headers (
  yshiph_seqno INT AUTO_INCREMENT PRIMARY KEY,
  yshiph_product_description VARCHAR(200),
  yshiph_product_type VARCHAR(20)
);
CREATE TABLE IF NOT EXISTS yshio_order_requests (
  yshioor_seqno INT AUTO_INCREMENT PRIMARY KEY,
  yshioor_id VARCHAR(30)
);
CREATE TABLE IF NOT EXISTS yshio_order_request_clients (
  yshioorc_yshioor_seqno INT,
  yshioorc_yshich_seqno INT
);
CREATE TABLE IF NOT EXISTS yshio_order_request_lines (
  yshioorl_seqno INT AUTO_INCREMENT PRIMARY KEY,
  yshioorl_yshioor_seqno INT,
  yshioorl_yshiph_seqno INT,
  yshioorl_original_alias VARCHAR(30),
  yshioorl_quantity INT
);
CREATE TABLE IF NOT EXISTS yshio_order_output (
  yshiooo_yshioor_id VARCHAR(30),
  yshiooo_created_date DATETIME,
  yshiooo_output_sent CHAR(1)
);
CREATE TABLE IF NOT EXISTS yshio_out_stock_lines (
  yshiocl_order_id VARCHAR(30),
  yshiocl_customer_id VARCHAR(20),
  yshiocl_created_date DATETIME,
  yshiocl_alias VARCHAR(30),
  yshiocl_product_description VARCHAR(200),
  yshiocl_qty_requested INT,
  yshiocl_qty_received INT
);
CREATE TABLE IF NOT EXISTS yshio_blocked_lines (
  yshiobl_order_id VARCHAR(30),
  yshiobl_yshiph_id VARCHAR(30),
  yshiobl_product_alias VARCHAR(30),
  yshiobl_product_description VARCHAR(200),
  yshiobl_created_date DATETIME
);

USE `jaltavo-node-ops-data`;
CREATE TABLE IF NOT EXISTS order_records (
  orr_order_id VARCHAR(30),
  orr_customer_id VARCHAR(20),
  orr_product_id VARCHAR(30),
  orr_created_date DATETIME,
  orr_qty_requested INT,
  orr_qty_confirmed INT,
  orr_supplier VARCHAR(50),
  orr_supplier_comments VARCHAR(200)
);

USE `lxmco-yshi-data`;
CREATE TABLE IF NOT EXISTS yshid_client_headers LIKE `jaltavo-yshi-data`.yshid_client_headers;
CREATE TABLE IF NOT EXISTS yshio_order_requests LIKE `jaltavo-yshi-data`.yshio_order_requests;
CREATE TABLE IF NOT EXISTS yshio_order_request_clients LIKE `jaltavo-yshi-data`.yshio_order_request_clients;
CREATE TABLE IF NOT EXISTS yshio_order_output LIKE `jaltavo-yshi-data`.yshio_order_output;
CREATE TABLE IF NOT EXISTS product_view (
  product_seqno INT AUTO_INCREMENT PRIMARY KEY,
  product_id VARCHAR(30),
  product_description VARCHAR(200)
);
CREATE TABLE IF NOT EXISTS order_requests_view (
  orq_seqno INT AUTO_INCREMENT PRIMARY KEY,
  orq_id VARCHAR(30)
);
CREATE TABLE IF NOT EXISTS order_requests_lins_view (
  orl_orq_seqno INT,
  orl_ph_seqno INT,
  orl_alias VARCHAR(30)
);
CREATE TABLE IF NOT EXISTS yshid_category_email (
  yshice_category VARCHAR(50),
  yshice_email_address VARCHAR(100)
);

USE `lxmco-node-ops-data`;
CREATE TABLE IF NOT EXISTS order_records_view (
  orr_seqno INT AUTO_INCREMENT PRIMARY KEY,
  order_id VARCHAR(30),
  product_id VARCHAR(30),
  alias VARCHAR(30),
  created_date DATETIME,
  qty_requested INT,
  qty_confirmed INT,
  supplier VARCHAR(50),
  rsp_message VARCHAR(200),
  supplier_comments VARCHAR(200)
);
