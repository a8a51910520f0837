/*
 * Serves paged order and goods-in listings read from a MySQL database, and mails a price list file
 * to the address stored for a category. Each public query method opens its own connection from the
 * shared connection string and fills DataTables. It then sorts and slices the rows into one page
 * and maps them to model lists. The count of rows before paging is written only onto the first
 * item of the list it returns. Errors are logged through ErrorLog with the hosting environment and
 * swallowed, so callers get an empty or partial list instead of an exception. The constructor must
 * run before any method, because it copies the connection string and mail settings into static
 * fields.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Options;
using MySql.Data.MySqlClient;
using DrariVan.Models;

namespace DrariVan.Services
{
    /// <summary>
    /// The private helpers log and rethrow, so every exception reaches the catch block of the
    /// public method that called them, where it is logged a second time and turned into the empty
    /// result.
    /// </summary>
    public class GoodsInService
    {
        /// <summary>
        /// Passed to ErrorLog on every failure so the log file can be written for this environment.
        /// </summary>
        private readonly IHostingEnvironment _env;
        /// <summary>
        /// These fields are static, so all instances share them and each new instance overwrites
        /// them with its injected options; they stay null until the first instance is built.
        /// </summary>
        public static string LogicProcessorNode;
        public static string EmailFrom;
        public static string E_Username;
        public static string E_Password;
        public static string E_Host;
        public static string E_Port;

        /// <summary>
        /// Copies the injected connection string and mail settings into the static fields that the
        /// query and mail methods read.
        /// </summary>
        public GoodsInService(IHostingEnvironment env, IOptions<ConnectionStringModels> connection, IOptions<Email_ConfigurationModels> Email_Config)
        {
            _env = env;
            LogicProcessorNode = connection.Value.LogicProcessorNode;
            EmailFrom = Email_Config.Value.EmailFrom;
            E_Username = Email_Config.Value.Username;
            E_Password = Email_Config.Value.Password;
            E_Host = Email_Config.Value.Host;
            E_Port = Email_Config.Value.Port;
        }

        //Get order list for GoodsIn From Client End
        public async Task<List<OrdersModels>> FirstGoodsInOrders(string start, string length, string StartDate, string EndDate, string SearchText, string sortColumn, string sortColumnDirection, string customer_id)
        {
            // Clearing the sort column leaves rows in the query's own order, newest created date
            // first, instead of re-sorting by order id.
            if (sortColumn == "order_id")
            {
                sortColumn = "";
            }
            // Paging values arrive as strings; for example start "20" and length "10" skip 20 rows
            // and take the next 10.
            int rows = Convert.ToInt32(length);
            int totalRecords = 0;
            int skip = Convert.ToInt32(start);
            List<OrdersModels> goodsin = new List<OrdersModels>();
            DateTime dateStart = new DateTime();
            DateTime dateEnd = new DateTime();
            // With no start date the window opens one day before now, and with no end date it
            // closes now.
            if (String.IsNullOrEmpty(StartDate))
                dateStart = DateTime.Now.AddDays(-1);
            else
                dateStart = Convert.ToDateTime(StartDate);

            if (String.IsNullOrEmpty(EndDate))
                dateEnd = DateTime.Now;
            else
                dateEnd = Convert.ToDateTime(EndDate);

            // Only the date part is sent, and the queries compare date(created_date) against both
            // bounds, so whole days at both ends are included.
            string dateFrom = dateStart.ToString("yyyy-MM-dd");
            string dateTo = dateEnd.ToString("yyyy-MM-dd");
            try
            {
                int searched = 0;
                // First search pass: matches the search text anywhere inside the order id for this
                // customer's orders in the date window.
                if (goodsin.Count == 0 && !String.IsNullOrEmpty(SearchText))
                {
                    string Query = string.Empty;
                    // The order_status column maps the output-sent flag 'Y' to Completed, 'N' to
                    // Processing and any other value to Pending.
                    Query = @" select oo.yshiooo_yshioor_id as 'order_id', oo.yshiooo_created_date as 'order_date',  if(oo.yshiooo_output_sent = 'Y', 'Completed', if(oo.yshiooo_output_sent = 'N', 'Processing', 'Pending')) as 'order_status' ";
                    Query += " from `lxmco-yshi-data`.yshio_order_output oo, `lxmco-yshi-data`.yshio_order_requests orq,`lxmco-yshi-data`.yshio_order_request_clients orc, `lxmco-yshi-data`.yshid_client_headers ch ";
                    Query += " where orc.yshioorc_yshioor_seqno = orq.yshioor_seqno and orc.yshioorc_yshich_seqno = ch.yshich_seqno and orq.yshioor_id = oo.yshiooo_yshioor_id and ch.yshich_id = @customer_id ";
                    Query += " and date(oo.yshiooo_created_date) >= @dateFrom and date(oo.yshiooo_created_date) <= @dateTo and oo.yshiooo_yshioor_id like concat('%', @SearchText, '%')  order by oo.yshiooo_created_date desc ";

                    DataTable node1dt = new DataTable();
                    using (MySqlConnection node1 = new MySqlConnection(LogicProcessorNode))
                    {
                        node1.Open();
                        MySqlDataAdapter da;
                        using (da = new MySqlDataAdapter(Query, node1))
                        {
                            da.SelectCommand.Parameters.AddWithValue("@customer_id", customer_id);
                            da.SelectCommand.Parameters.AddWithValue("@dateFrom", dateFrom);
                            da.SelectCommand.Parameters.AddWithValue("@dateTo", dateTo);
                            da.SelectCommand.Parameters.AddWithValue("@SearchText", SearchText);
                            await da.FillAsync(node1dt);
                            // totalRecords is the full match count before paging and is later
                            // reported as both total and filtered counts.
                            totalRecords = node1dt.Rows.Count;
                            if (totalRecords > 0)
                            {
                                // A page that starts past the last row makes CopyToDataTable throw
                                // inside the helper, which lands in this method's catch and
                                // returns an empty list.
                                goodsin = GetOrdersDt2List(node1dt, skip, rows, sortColumn, sortColumnDirection);
                            }
                        }
                        node1.Close();
                    }
                    // Records that a search ran, so the unfiltered query below is not used for a
                    // search that found nothing.
                    searched = 1;

                }
                // Second search pass, used only when the order id search found no rows: the text
                // is read as a status word instead.
                if (goodsin.Count == 0 && !String.IsNullOrEmpty(SearchText))
                {
                    string OrderStatus = string.Empty;
                    // Checks are case-insensitive substring tests, so "completed orders" maps to
                    // 'Y'; text with neither word leaves the filter empty, which matches only rows
                    // whose flag equals the empty string.
                    if (SearchText.ToLower().Contains("completed"))
                    {
                        OrderStatus = "Y";
                    }
                    else if (SearchText.ToLower().Contains("processing"))
                    {
                        OrderStatus = "N";
                    }
                    string Query1 = string.Empty;
                    Query1 += " select oo.yshiooo_yshioor_id as 'order_id', oo.yshiooo_created_date as 'order_date',if(oo.yshiooo_output_sent = 'Y', 'Completed', if(oo.yshiooo_output_sent = 'N', 'Processing', 'Pending')) as 'order_status' ";
                    Query1 += " from `lxmco-yshi-data`.yshio_order_output oo, `lxmco-yshi-data`.yshio_order_requests orq,`lxmco-yshi-data`.yshio_order_request_clients orc, `lxmco-yshi-data`.yshid_client_headers ch ";
                    Query1 += " where orc.yshioorc_yshioor_seqno = orq.yshioor_seqno and orc.yshioorc_yshich_seqno = ch.yshich_seqno and orq.yshioor_id = oo.yshiooo_yshioor_id and ch.yshich_id = @customer_id ";
                    Query1 += " and date(oo.yshiooo_created_date) >= @dateFrom and date(oo.yshiooo_created_date) <= @dateTo and oo.yshiooo_output_sent = @OrderStatus  order by oo.yshiooo_created_date desc ";
                    DataTable node1dt = new DataTable();
                    using (MySqlConnection node1 = new MySqlConnection(LogicProcessorNode))
                    {
                        node1.Open();
                        MySqlDataAdapter da;
                        using (da = new MySqlDataAdapter(Query1, node1))
                        {
                            da.SelectCommand.Parameters.AddWithValue("@customer_id", customer_id);
                            da.SelectCommand.Parameters.AddWithValue("@dateFrom", dateFrom);
                            da.SelectCommand.Parameters.AddWithValue("@dateTo", dateTo);
                            da.SelectCommand.Parameters.AddWithValue("@OrderStatus", OrderStatus);
                            await da.FillAsync(node1dt);
                            // This overwrites the count from the first pass, which found nothing
                            // when this branch runs.
                            totalRecords = node1dt.Rows.Count;
                            if (totalRecords > 0)
                            {
                                goodsin = GetOrdersDt2List(node1dt, skip, rows, sortColumn, sortColumnDirection);
                            }
                        }
                        node1.Close();
                    }
                    searched = 1;
                }

                // Unfiltered listing of the customer's orders in the date window, used only when
                // no search text was given.
                if (goodsin.Count == 0 && String.IsNullOrEmpty(SearchText) && searched == 0)
                {
                    string query = string.Empty;
                    query += " select oo.yshiooo_yshioor_id as 'order_id', oo.yshiooo_created_date as 'order_date', if(oo.yshiooo_output_sent = 'Y', 'Completed', if(oo.yshiooo_output_sent = 'N', 'Processing', 'Pending')) as 'order_status' ";
                    query += " from `lxmco-yshi-data`.yshio_order_output oo, `lxmco-yshi-data`.yshio_order_requests orq,`lxmco-yshi-data`.yshio_order_request_clients orc, `lxmco-yshi-data`.yshid_client_headers ch ";
                    query += " where orc.yshioorc_yshioor_seqno = orq.yshioor_seqno and orc.yshioorc_yshich_seqno = ch.yshich_seqno and orq.yshioor_id = oo.yshiooo_yshioor_id and ch.yshich_id = @customer_id ";
                    query += " and date(oo.yshiooo_created_date) >= @dateFrom and date(oo.yshiooo_created_date) <= @dateTo order by oo.yshiooo_created_date desc ";

                    DataTable node1dt = new DataTable();
                    using (MySqlConnection node1 = new MySqlConnection(LogicProcessorNode))
                    {
                        node1.Open();
                        MySqlDataAdapter da;
                        using (da = new MySqlDataAdapter(query, node1))
                        {
                            da.SelectCommand.Parameters.AddWithValue("@customer_id", customer_id);
                            da.SelectCommand.Parameters.AddWithValue("@dateFrom", dateFrom);
                            da.SelectCommand.Parameters.AddWithValue("@dateTo", dateTo);
                            await da.FillAsync(node1dt);
                            totalRecords = node1dt.Rows.Count;
                            if (totalRecords > 0)
                            {
                                goodsin = GetOrdersDt2List(node1dt, skip, rows, sortColumn, sortColumnDirection);
                            }
                        }
                        node1.Close();
                    }
                }

                // The totals ride on the first item only, so an empty page carries no counts.
                if (goodsin.Count > 0)
                {
                    goodsin[0].recordsTotal = totalRecords;
                    goodsin[0].recordsFiltered = totalRecords;
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one rethrown by GetOrdersDt2List, ends here and the
                // method returns whatever goodsin holds, usually an empty list.
                ErrorLog.LogErrorToLogFile(_env, "FirstGoodsInOrders()", ex.ToString());
            }
            return goodsin;
        }

        //Get list of Goods in orders frm LinK
        public async Task<List<GoodsInModels>> GetGoodsInFromLogicProcessor(string start, string length, string Order_id, string sortColumn, string sortColumnDirection)
        {
            // Both the orderflag sort and a null sort column fall back to the merged order: flag 1
            // rows, then flag 2, then flag 3.
            if (sortColumn == "orderflag" || sortColumn == null)
            {
                sortColumn = "";
            }

            int rows = Convert.ToInt32(length);
            int totalRecords = 0;
            int skip = Convert.ToInt32(start);
            DataTable FinalDT = new DataTable();
            List<GoodsInModels> goodsin = new List<GoodsInModels>();
            try
            {
                DataTable page = new DataTable();
                // goodsin was just created empty, so this block always runs.
                if (goodsin.Count == 0)
                {
                    string Query = string.Empty;
                    string Query2 = string.Empty;
                    string Query3 = string.Empty;
                    // Group 1: products of the order with no record whose confirmed quantity is
                    // above zero, one row per product, with an empty supplier and a fixed
                    // unfulfilled message.
                    Query += " select orv.order_id, orv.created_date, (orlv.orl_alias) as alias, pv.product_description, orv.qty_requested,  ";
                    Query += " orv.qty_confirmed, if(oo.yshiooo_output_sent = 'Y', 'Completed', 'Processing') as 'status', ";
                    Query += " ''as supplier, 'Not Fulfillied'as rsp_message, orv.product_id, orv.orr_seqno from `lxmco-node-ops-data`.order_records_view orv,  ";
                    Query += " `lxmco-yshi-data`.product_view pv, `lxmco-yshi-data`.yshio_order_output oo, ";
                    Query += " `lxmco-yshi-data`.order_requests_lins_view orlv, `lxmco-yshi-data`.order_requests_view orqv ";
                    Query += " where orv.order_id = @Order_id and pv.product_id = orv.product_id and ";
                    Query += "  oo.yshiooo_yshioor_id = orv.order_id and orv.product_id not in (select product_id from `lxmco-node-ops-data`.order_records_view ";
                    Query += " where order_id = @Order_id and qty_confirmed > 0) and pv.product_seqno = orlv.orl_ph_seqno and orv.order_id = orqv.orq_id and ";
                    Query += " orqv.orq_seqno = orlv.orl_orq_seqno group by orv.product_id order by pv.product_description ";

                    // Group 2: for each product with a confirmed quantity above zero, joins back
                    // to the records whose confirmed quantity equals that product's maximum,
                    // skipping supplier 'Block' rows, sorted by supplier then description.
                    Query2 += " select u.* from ( select orv.order_id, orv.created_date, orv.alias, pv.product_description, orv.qty_requested, ";
                    Query2 += " max(orv.qty_confirmed) qty_confirmed, if(oo.yshiooo_output_sent = 'Y', 'Completed', 'Processing') as 'status', ";
                    Query2 += " orv.supplier, orv.rsp_message from `lxmco-node-ops-data`.order_records_view orv, ";
                    Query2 += " `lxmco-yshi-data`.product_view pv, `lxmco-yshi-data`.yshio_order_output oo  where orv.order_id = @Order_id ";
                    Query2 += " and pv.product_id = orv.product_id and oo.yshiooo_yshioor_id = orv.order_id and orv.qty_confirmed > 0 ";
                    Query2 += " group by orv.order_id, pv.product_description ) t  , ( select orv.order_id, orv.created_date, orv.alias, pv.product_description, orv.qty_requested, ";
                    Query2 += " (orv.qty_confirmed), if(oo.yshiooo_output_sent = 'Y', 'Completed', 'Processing') as 'status',orv.supplier, orv.rsp_message, orv.product_id, orv.orr_seqno ";
                    Query2 += " from `lxmco-node-ops-data`.order_records_view orv, `lxmco-yshi-data`.product_view pv, `lxmco-yshi-data`.yshio_order_output oo ";
                    Query2 += " where orv.order_id = @Order_id and pv.product_id = orv.product_id and oo.yshiooo_yshioor_id = orv.order_id ) u ";
                    Query2 += " where t.order_id=u.order_id and t.product_description =u.product_description ";
                    Query2 += " and t.qty_confirmed=u.qty_confirmed and u.supplier <> 'Block' order by u.supplier, u.product_description ";

                    // Group 3: records whose supplier is 'Block', with confirmed quantity forced
                    // to 0 and the supplier comments shown as the response message.
                    Query3 += " select orv.order_id, orv.created_date, (orlv.orl_alias) as alias, pv.product_description, orv.qty_requested, ";
                    Query3 += " (0) as qty_confirmed, if(oo.yshiooo_output_sent = 'Y', 'Completed', 'Processing') as 'status', ";
                    Query3 += " '' as supplier, (orv.supplier_comments) as rsp_message, orv.product_id,orv.orr_seqno from `lxmco-node-ops-data`.order_records_view orv, ";
                    Query3 += " `lxmco-yshi-data`.product_view pv, `lxmco-yshi-data`.yshio_order_output oo, ";
                    Query3 += " `lxmco-yshi-data`.order_requests_lins_view orlv, `lxmco-yshi-data`.order_requests_view orqv ";
                    Query3 += " where orv.order_id = @Order_id and pv.product_id = orv.product_id and ";
                    Query3 += "  oo.yshiooo_yshioor_id = orv.order_id and orv.supplier = 'Block' and pv.product_seqno = orlv.orl_ph_seqno ";
                    Query3 += " and orv.order_id = orqv.orq_id and orqv.orq_seqno = orlv.orl_orq_seqno order by pv.product_description ";

                    using (MySqlConnection node = new MySqlConnection(LogicProcessorNode))
                    {
                        node.Open();
                        // FinalDT starts with only the orderflag column; each Merge adds the
                        // columns it lacks, using its default schema handling.
                        FinalDT.TableName = "FinalDT";
                        FinalDT.Columns.Add("orderflag", typeof(string));
                        // i is the running row index into FinalDT; it works because Merge appends
                        // the incoming rows after the rows already there, in the order they
                        // arrive.
                        int i = 0;
                        MySqlDataAdapter da;
                        using (da = new MySqlDataAdapter(Query, node))
                        {
                            da.SelectCommand.Parameters.AddWithValue("@Order_id", Order_id);
                            DataTable dt1 = new DataTable();
                            dt1.TableName = "Unfulfill";
                            await da.FillAsync(dt1);
                            totalRecords += dt1.Rows.Count;
                            if (dt1.Rows.Count > 0)
                            {
                                FinalDT.Merge(dt1);
                                foreach (DataRow dt in dt1.Rows)
                                {
                                    // Tags each row appended from group 1 with flag "1"; groups 2
                                    // and 3 use "2" and "3".
                                    FinalDT.Rows[i]["orderflag"] = "1";
                                    i++;
                                }
                            }
                        }
                        using (da = new MySqlDataAdapter(Query2, node))
                        {
                            da.SelectCommand.Parameters.AddWithValue("@Order_id", Order_id);
                            DataTable dt1 = new DataTable();
                            dt1.TableName = "Supplier";
                            await da.FillAsync(dt1);
                            totalRecords += dt1.Rows.Count;
                            if (dt1.Rows.Count > 0)
                            {
                                FinalDT.Merge(dt1);
                                foreach (DataRow dt in dt1.Rows)
                                {
                                    FinalDT.Rows[i]["orderflag"] = "2";
                                    i++;
                                }
                            }
                        }
                        using (da = new MySqlDataAdapter(Query3, node))
                        {
                            da.SelectCommand.Parameters.AddWithValue("@Order_id", Order_id);
                            DataTable dt1 = new DataTable();
                            dt1.TableName = "Blocked";
                            await da.FillAsync(dt1);
                            // The clone copies only the schema, so qty_confirmed can be retyped to
                            // Int32 before any row is imported; Merge fails when a column's type
                            // differs from the same column already in FinalDT.
                            DataTable dtCloned = dt1.Clone();
                            dtCloned.Columns["qty_confirmed"].DataType = typeof(Int32);
                            foreach (DataRow dr in dt1.Rows)
                            {
                                dtCloned.ImportRow(dr);
                            }
                            // totalRecords sums the three groups, so it equals FinalDT's row
                            // count.
                            totalRecords += dt1.Rows.Count;
                            if (dtCloned.Rows.Count > 0)
                            {
                                FinalDT.Merge(dtCloned);
                                foreach (DataRow dt in dtCloned.Rows)
                                {
                                    FinalDT.Rows[i]["orderflag"] = "3";
                                    i++;
                                }
                            }
                        }
                        node.Close();
                    }
                }
                // The sort column name from the caller goes straight into DataView.Sort; an
                // unknown name throws and is logged by the catch below.
                page = new DataTable();
                if (sortColumn != "")
                {
                    if (sortColumnDirection == "asc")
                    {
                        FinalDT.DefaultView.Sort = sortColumn + " asc";
                        FinalDT = FinalDT.DefaultView.ToTable();
                        // An empty FinalDT, or a skip at or past its row count, makes
                        // CopyToDataTable throw, and the caller gets an empty list.
                        page = FinalDT.AsEnumerable().Skip(skip).Take(rows).CopyToDataTable();
                    }
                    else
                    {
                        FinalDT.DefaultView.Sort = sortColumn + " desc";
                        FinalDT = FinalDT.DefaultView.ToTable();
                        page = FinalDT.AsEnumerable().Skip(skip).Take(rows).CopyToDataTable();
                    }
                }
                else
                {
                    page = FinalDT.AsEnumerable().Skip(skip).Take(rows).CopyToDataTable();

                }
                // The converter needs the product_id, orderflag and orr_seqno columns, which all
                // three groups supply.
                goodsin = ConvertDataTabletoList(page);
                if (goodsin.Count > 0)
                {
                    goodsin[0].recordsTotal = totalRecords;
                    goodsin[0].recordsFiltered = totalRecords;
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogErrorToLogFile(_env, "GetGoodsIn()", ex.ToString());
            }
            return goodsin;
        }

        //Get Product Order History
        public async Task<List<GoodsInModels>> GetOrdersHistory(string start, string length, string order_id, string product_Id, string order_Seq, string sortColumn, string sortColumnDirection)
        {
            // Clearing the sort column keeps the order of the two queries: the chosen record
            // first, then the others by sequence number.
            if (sortColumn == "order_id" || sortColumn == null)
            {
                sortColumn = "";
            }

            int rows = Convert.ToInt32(length);
            int totalRecords = 0;
            int skip = Convert.ToInt32(start);
            DataTable FinalDT = new DataTable();
            List<GoodsInModels> goodsin = new List<GoodsInModels>();
            try
            {
                DataTable page = new DataTable();
                if (goodsin.Count == 0)
                {
                    string Query = string.Empty;
                    string Query2 = string.Empty;
                    // Returns the records for this order and product whose sequence number equals
                    // order_Seq.
                    Query += " select orv.order_id, orv.created_date, orv.alias, pv.product_description, orv.qty_requested,  ";
                    Query += " orv.qty_confirmed, if(oo.yshiooo_output_sent = 'Y', 'Completed', 'Processing') as 'status', ";
                    Query += " orv.supplier, orv.rsp_message from `lxmco-node-ops-data`.order_records_view orv,`lxmco-yshi-data`.product_view pv,  ";
                    Query += " `lxmco-yshi-data`.yshio_order_output oo where orv.order_id = @order_id and pv.product_id = orv.product_id and ";
                    Query += " oo.yshiooo_yshioor_id = orv.order_id and orv.product_id = @product_Id and orv.orr_seqno = @order_Seq order by orv.orr_seqno ";

                    // Returns the other records for the same order and product, so the list shows
                    // the chosen record followed by the rest of its history.
                    Query2 += " select orv.order_id, orv.created_date, orv.alias, pv.product_description, orv.qty_requested, orv.qty_confirmed, ";
                    Query2 += " if(oo.yshiooo_output_sent = 'Y', 'Completed', 'Processing') as 'status',orv.supplier, orv.rsp_message from `lxmco-node-ops-data`.order_records_view orv, ";
                    Query2 += " `lxmco-yshi-data`.product_view pv, `lxmco-yshi-data`.yshio_order_output oo where orv.order_id = @order_id and pv.product_id = orv.product_id and ";
                    Query2 += " oo.yshiooo_yshioor_id = orv.order_id and orv.product_id = @product_Id and orv.orr_seqno <> @order_Seq order by orv.orr_seqno ";

                    using (MySqlConnection node = new MySqlConnection(LogicProcessorNode))
                    {
                        node.Open();
                        FinalDT.TableName = "FinalDT";
                        MySqlDataAdapter da;
                        using (da = new MySqlDataAdapter(Query, node))
                        {
                            da.SelectCommand.Parameters.AddWithValue("@order_id", order_id);
                            da.SelectCommand.Parameters.AddWithValue("@product_Id", product_Id);
                            da.SelectCommand.Parameters.AddWithValue("@order_Seq", order_Seq);
                            DataTable dt1 = new DataTable();
                            dt1.TableName = "Unfulfill";
                            await da.FillAsync(dt1);
                            // totalRecords sums both queries and is put onto the first item after
                            // paging.
                            totalRecords += dt1.Rows.Count;
                            if (dt1.Rows.Count > 0)
                            {
                                // The first Merge copies dt1's schema into the empty FinalDT; the
                                // second appends rows after these.
                                FinalDT.Merge(dt1);
                            }
                        }
                        using (da = new MySqlDataAdapter(Query2, node))
                        {
                            da.SelectCommand.Parameters.AddWithValue("@order_id", order_id);
                            da.SelectCommand.Parameters.AddWithValue("@product_Id", product_Id);
                            da.SelectCommand.Parameters.AddWithValue("@order_Seq", order_Seq);
                            DataTable dt1 = new DataTable();
                            dt1.TableName = "Supplier";
                            await da.FillAsync(dt1);
                            totalRecords += dt1.Rows.Count;
                            if (dt1.Rows.Count > 0)
                            {
                                FinalDT.Merge(dt1);
                            }
                        }
                        node.Close();
                    }
                }
                page = new DataTable();
                if (sortColumn != "")
                {
                    if (sortColumnDirection == "asc")
                    {
                        FinalDT.DefaultView.Sort = sortColumn + " asc";
                        FinalDT = FinalDT.DefaultView.ToTable();
                        page = FinalDT.AsEnumerable().Skip(skip).Take(rows).CopyToDataTable();
                    }
                    else
                    {
                        FinalDT.DefaultView.Sort = sortColumn + " desc";
                        FinalDT = FinalDT.DefaultView.ToTable();
                        page = FinalDT.AsEnumerable().Skip(skip).Take(rows).CopyToDataTable();
                    }
                }
                else
                {
                    page = FinalDT.AsEnumerable().Skip(skip).Take(rows).CopyToDataTable();
                }
                // The history converter reads no product_id, orderflag or orr_seqno, which these
                // queries do not select.
                goodsin = ConvertDataTabletoListHistory(page);
                if (goodsin.Count > 0)
                {
                    goodsin[0].recordsTotal = totalRecords;
                    goodsin[0].recordsFiltered = totalRecords;
                }
            }
            catch (Exception ex)
            {
                // A null or empty result, an unknown sort column or a page past the end all end
                // here with an empty list returned.
                ErrorLog.LogErrorToLogFile(_env, "GetOrdersHistory()", ex.ToString());
            }
            return goodsin;
        }


        //Send the price list file by e-mail to the address registered for the category
        public List<SendEmailNotification> Uploadfiles(string type, string filePath)
        {
            List<SendEmailNotification> sendEmailNotifications = new List<SendEmailNotification>();
            try
            {
                string email = string.Empty;
                using (MySqlConnection node = new MySqlConnection(LogicProcessorNode))
                {
                    node.Open();
                    string query = string.Empty;
                    // Looks up the address registered for the category given in type.
                    query = "select  yshice_email_address as email from `lxmco-yshi-data`.yshid_category_email where yshice_category=@type ";
                    MySqlCommand cmd1 = new MySqlCommand(query, node);
                    cmd1.Parameters.AddWithValue("@type", type);
                    MySqlDataAdapter da = new MySqlDataAdapter(cmd1);
                    DataTable dtCount = new DataTable();
                    da.Fill(dtCount);
                    if (dtCount.Rows.Count > 0)
                    {
                        // When several rows match, each overwrites email, so the last row's
                        // address is the one used.
                        foreach (DataRow dt in dtCount.Rows)
                        {
                            email = Convert.ToString(dt["email"]);
                        }
                        // The connection is closed here only when rows were found; otherwise the
                        // using block closes it on exit.
                        node.Close();
                    }
                    using MailMessage mail = new MailMessage();
                    // With no matching row email is still empty, and adding an empty string makes
                    // MailAddressCollection throw, so no mail is sent and the error is logged.
                    mail.To.Add(email);
                    mail.Bcc.Add("archive@mailhost.example");
                    mail.From = new MailAddress(EmailFrom, "PRIVAREL Service", System.Text.Encoding.UTF8);
                    mail.IsBodyHtml = true;
                    // Only these two type values, compared case-insensitively after trimming
                    // trailing spaces, get a subject line; other types send with no subject.
                    if (type.ToLower().TrimEnd() == "orderpadpricelist" || type.ToLower().TrimEnd() == "orderhistorypricelist")
                    {
                        mail.Subject = " PRIVAREL - Price List " + DateTime.Now;
                    }
                    // The file is attached only when a path is given; a path that cannot be opened
                    // throws here.
                    if (!String.IsNullOrEmpty(filePath))
                    {
                        //Create  the new attachment and add it to the message
                        Attachment attachment = new Attachment(filePath);
                        mail.Attachments.Add(attachment);
                    }
                    // The body is wrapped in a pre tag and sent as HTML, so the line breaks from
                    // AppendLine show as written.
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine($@"<pre>Dear Team,");
                    sb.AppendLine($@" ");
                    sb.AppendLine($@" Please find the attachment with price list . ");
                    sb.AppendLine($@" ");
                    sb.AppendLine($@"-- ");
                    sb.AppendLine($@"Thanks,");
                    sb.AppendLine($@" ");
                    mail.Body = sb.ToString();
                    mail.BodyEncoding = Encoding.UTF8;
                    mail.Priority = MailPriority.High;
                    // Server settings come from the static mail fields; the port string must parse
                    // as an integer, and the connection uses SSL.
                    using var smtp = new SmtpClient();

                    smtp.Credentials = new NetworkCredential(E_Username, E_Password);
                    smtp.Host = E_Host;
                    smtp.Port = Convert.ToInt32(E_Port);
                    smtp.EnableSsl = true;

                    smtp.Send(mail);
                    SendEmailNotification sendEmailNotification = new SendEmailNotification();
                    sendEmailNotification.Userid = 1;
                    sendEmailNotification.Sendingflag = "Y";
                    sendEmailNotifications.Add(sendEmailNotification);
                }
            }
            catch (Exception ex)
            {
                // Lookup, attachment and SMTP failures all land here and return the empty list.
                ErrorLog.LogErrorToLogFile(_env, "Uploadfiles()", ex.ToString());
            }
            return sendEmailNotifications;
        }
        #region<helpers>

        /// <summary>
        /// Maps a goods-in page to models; the table must contain every column read below, or the
        /// lookup throws and is logged and rethrown.
        /// </summary>
        private List<GoodsInModels> ConvertDataTabletoList(DataTable dt_Final)
        {
            List<GoodsInModels> item = new List<GoodsInModels>();
            try
            {
                if (dt_Final.Rows.Count > 0)
                {
                    foreach (DataRow dataRow in dt_Final.Rows)
                    {
                        GoodsInModels dm = new GoodsInModels();
                        dm.alias = Convert.ToString(dataRow["alias"]);
                        dm.created_date = Convert.ToString(dataRow["created_date"]);
                        dm.order_id = Convert.ToString(dataRow["order_id"]);
                        dm.product_description = Convert.ToString(dataRow["product_description"]);
                        dm.product_id = Convert.ToString(dataRow["product_id"]);
                        dm.qty_confirmed = Convert.ToString(dataRow["qty_confirmed"]);
                        dm.qty_requested = Convert.ToString(dataRow["qty_requested"]);
                        dm.supplier = Convert.ToString(dataRow["supplier"]);
                        dm.rsp_message = Convert.ToString(dataRow["rsp_message"]);
                        // Status rule: when the response message contains "Success"
                        // (case-sensitive) the row's status column is kept; otherwise the message
                        // itself becomes the status, e.g. group 1 rows show "Not Fulfillied".
                        string rsp = Convert.ToString(dataRow["rsp_message"]);
                        if (rsp.Contains("Success"))
                        {
                            dm.status = Convert.ToString(dataRow["status"]);
                        }
                        else
                        {
                            dm.status = Convert.ToString(dataRow["rsp_message"]);
                        }
                        // orderflag tells the caller which group the row came from: "1", "2" or
                        // "3".
                        dm.orderflag = Convert.ToString(dataRow["orderflag"]);
                        dm.orr_seqno = Convert.ToString(dataRow["orr_seqno"]);
                        item.Add(dm);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogErrorToLogFile(_env, "ConvertDataTabletoList()", ex.ToString());
                throw (ex);
            }
            return item;

        }

        /// <summary>
        /// Same mapping as ConvertDataTabletoList, but without product_id, orderflag and orr_seqno,
        /// which the history queries do not return.
        /// </summary>
        private List<GoodsInModels> ConvertDataTabletoListHistory(DataTable dt_Final)
        {
            List<GoodsInModels> item = new List<GoodsInModels>();
            try
            {
                if (dt_Final.Rows.Count > 0)
                {
                    foreach (DataRow dataRow in dt_Final.Rows)
                    {
                        GoodsInModels dm = new GoodsInModels();
                        dm.alias = Convert.ToString(dataRow["alias"]);
                        dm.created_date = Convert.ToString(dataRow["created_date"]);
                        dm.order_id = Convert.ToString(dataRow["order_id"]);
                        dm.product_description = Convert.ToString(dataRow["product_description"]);
                        dm.qty_confirmed = Convert.ToString(dataRow["qty_confirmed"]);
                        dm.qty_requested = Convert.ToString(dataRow["qty_requested"]);
                        dm.supplier = Convert.ToString(dataRow["supplier"]);
                        dm.rsp_message = Convert.ToString(dataRow["rsp_message"]);
                        // The same status rule applies: a response without "Success" replaces the
                        // status text.
                        string rsp = Convert.ToString(dataRow["rsp_message"]);
                        if (rsp.Contains("Success"))
                        {
                            dm.status = Convert.ToString(dataRow["status"]);
                        }
                        else
                        {
                            dm.status = Convert.ToString(dataRow["rsp_message"]);
                        }
                        item.Add(dm);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogErrorToLogFile(_env, "ConvertDataTabletoListHistory()", ex.ToString());
                throw (ex);
            }
            return item;

        }

        /// <summary>
        /// Takes one page of rows and, for each one, looks up the product description and the
        /// order's sent flag on the caller's open connection.
        /// </summary>
        private List<GoodsInModels> GetProcessLogicDt(DataTable dt, int skip, int rows, MySqlConnection node)
        {
            List<GoodsInModels> dmList = new List<GoodsInModels>();
            try
            {
                DataTable dtFinal = new DataTable();
                // The skip and take happen before any ordering, so the page holds rows in the
                // table's existing order.
                dtFinal = dt.AsEnumerable().Skip(skip).Take(rows).CopyToDataTable();
                dtFinal.Select("", "created_date desc");

                if (dtFinal.Rows.Count > 0)
                {
                    DataTable dtNew = new DataTable();
                    dtNew.TableName = "FinalTable";
                    // Copy replaces the table made on the line above, so it keeps dtFinal's name
                    // instead of "FinalTable".
                    dtNew = dtFinal.Copy();
                    dtNew.Columns.Add("product_description", typeof(string));
                    dtNew.Columns.Add("status", typeof(string));
                    int j = 0;
                    foreach (DataRow dataRow in dtNew.Rows)
                    {
                        string product_Id = Convert.ToString(dataRow["product_id"]);
                        string proUomdesc_Query = @"SELECT product_description FROM `lxmco-yshi-data`.product_view where product_id = @product_Id ";
                        MySqlCommand cmd12 = new MySqlCommand();
                        cmd12.Connection = node;
                        cmd12.CommandType = CommandType.Text;
                        cmd12.CommandText = proUomdesc_Query;
                        cmd12.Parameters.AddWithValue("@product_Id", product_Id);
                        // ExecuteScalar returns null when no product matches, which
                        // Convert.ToString turns into an empty description.
                        string prod_desc = Convert.ToString(cmd12.ExecuteScalar());
                        string order_id = Convert.ToString(dataRow["order_id"]);
                        string Query1 = " select yshiooo_output_sent from `lxmco-yshi-data`.yshio_order_output where yshiooo_yshioor_id = @order_id ";
                        MySqlCommand cmd13 = new MySqlCommand();
                        cmd13.Connection = node;
                        cmd13.CommandType = CommandType.Text;
                        cmd13.CommandText = Query1;
                        cmd13.Parameters.AddWithValue("@order_id", order_id);
                        string sent = Convert.ToString(cmd13.ExecuteScalar());
                        string Status = string.Empty;
                        // 'N' becomes "Waiting for Response" and 'Y' becomes "Confirmed"; any
                        // other flag, or a missing order row, leaves the status empty.
                        if (sent == "N")
                        {
                            Status = "Waiting for Response";
                        }
                        else if (sent == "Y")
                        {
                            Status = "Confirmed";
                        }
                        // j moves with the foreach, so each looked-up value is written back to the
                        // row it came from.
                        dtNew.Rows[j]["product_description"] = prod_desc;
                        dtNew.Rows[j]["status"] = Status;
                        j++;
                    }

                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogErrorToLogFile(_env, "GetProcessLogicDt()", ex.ToString());
                throw (ex);
            }
            return dmList;
        }

        /// <summary>
        /// Sorts the order rows if a column is named, takes one page and maps each row to an
        /// OrdersModels with id, date and status text.
        /// </summary>
        private List<OrdersModels> GetOrdersDt2List(DataTable dt, int skip, int rows, string sortColumn, string sortColumnDirection)
        {
            List<OrdersModels> dmList = new List<OrdersModels>();
            try
            {
                DataTable dtFinal = new DataTable();
                // An empty sort column keeps the query's own newest-first order.
                if (sortColumn != "")
                {
                    if (sortColumnDirection == "asc")
                    {
                        dt.DefaultView.Sort = sortColumn + " asc";
                        // ToTable builds a new table in the view's sorted order, so paging happens
                        // after sorting; e.g. skip 10 and rows 10 give sorted rows 11 to 20.
                        dt = dt.DefaultView.ToTable();
                        dtFinal = dt.AsEnumerable().Skip(skip).Take(rows).CopyToDataTable();
                    }
                    else
                    {
                        dt.DefaultView.Sort = sortColumn + " desc";
                        dt = dt.DefaultView.ToTable();
                        dtFinal = dt.AsEnumerable().Skip(skip).Take(rows).CopyToDataTable();
                    }
                }
                else
                {
                    // Throws when the slice holds no rows, such as a skip at or past the row
                    // count; the catch logs and rethrows it.
                    dtFinal = dt.AsEnumerable().Skip(skip).Take(rows).CopyToDataTable();

                }

                // The dates and status come across as text through Convert.ToString, so their
                // format follows the current culture's default conversion.
                foreach (DataRow dataRow in dtFinal.Rows)
                {
                    OrdersModels dm = new OrdersModels();
                    dm.order_id = Convert.ToString(dataRow["order_id"]);
                    dm.order_date = Convert.ToString(dataRow["order_date"]);
                    dm.order_status = Convert.ToString(dataRow["order_status"]);
                    dmList.Add(dm);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogErrorToLogFile(_env, "GetOrdersDt2List()", ex.ToString());
                throw (ex);
            }
            return dmList;
        }
        #endregion
    }
}
