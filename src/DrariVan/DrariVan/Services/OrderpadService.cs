/*
 * Serves a customer's order-pad data from a MySQL database. It lists pending order lines,
 * out-of-stock lines and blocked lines as paged, sortable lists, edits or deletes single lines,
 * and pushes orders to external PHP endpoints. The constructor copies the connection string and
 * API base path into static fields that every method reads, so the most recently constructed
 * instance sets them for all instances. Each list method runs one query and loads the whole result
 * into a DataTable. A private converter then sorts it, takes one page in memory and maps rows to
 * models, and the unpaged count is stored on the first item. Converters log and rethrow, and most
 * public methods log errors and return an empty list or 0.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Options;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using DrariVan.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace DrariVan.Services
{
    public class OrderpadService
    {
        private readonly IHostingEnvironment _env;
        /// <summary>
        /// Static, so every constructor call overwrites it for all instances; it holds the MySQL
        /// connection string that each method opens a fresh connection with.
        /// </summary>
        public static string LogicProcessorNode;
        /// <summary>
        /// Base address of the PHP endpoints. SubmitOrder appends "SOAP/..." by plain string
        /// concatenation, so the value needs a trailing slash for the joined URL to be well formed.
        /// </summary>
        public static string APIString;
        /// <summary>
        /// Only copies configuration values; no connection is opened here, so bad settings surface
        /// on the first query.
        /// </summary>
        public OrderpadService(IHostingEnvironment env, IOptions<ConnectionStringModels> connection, IOptions<PHP_API> config)
        {
            _env = env;
            LogicProcessorNode = connection.Value.LogicProcessorNode;
            APIString = config.Value.PHP_APIPath;
        }

        /// <summary>
        /// Returns one page of the customer's pending lines (output flag 'P') created between
        /// StartDate and EndDate, compared by date only. start, length and the dates are converted
        /// before the try block, so non-numeric or unparsable input throws to the caller instead of
        /// being logged.
        /// </summary>
        public async Task<List<OrdersModels>> BindPendingOrders(string start, string length, string StartDate, string EndDate,string sortColumn, string sortColumnDirection, string customer_id)
        {
            // Sorting by order_id is turned into no sort at all, which keeps the query's own
            // newest-first order by created date.
            if (sortColumn == "order_id")
            {
                sortColumn = "";
            }
            // Example: start "20" and length "10" give skip 20 and take 10, i.e. the third page of
            // ten. A null length converts to 0, which produces an empty page and ends in the
            // logged, empty-list path below.
            int rows = Convert.ToInt32(length);
            int totalRecords = 0;
            int skip = Convert.ToInt32(start);
            List<OrdersModels> PendingOrdersList = new List<OrdersModels>();
            DateTime dtStart = new DateTime();
            DateTime dtEnd = new DateTime();
            // Without a start date the window begins 24 hours ago; since only the date part is
            // compared, the default range covers yesterday and today.
            if (string.IsNullOrEmpty(StartDate))
            {
                dtStart = DateTime.Now.AddDays(-1);
            }
            else
            {
                dtStart = Convert.ToDateTime(StartDate);
            }

            if (string.IsNullOrEmpty(EndDate))
            {
                dtEnd = DateTime.Now;
            }
            else
            {
                dtEnd = Convert.ToDateTime(EndDate);
            }

            // Formatting to yyyy-MM-dd drops the time of day, matching the date() calls in the
            // query, so both ends of the range are inclusive whole days.
            string Start = dtStart.ToString("yyyy-MM-dd");
            string End = dtEnd.ToString("yyyy-MM-dd");

            try
            {
                if (PendingOrdersList.Count == 0)
                {
                    string PendingOrdersselectQuery = string.Empty;
                    // Aliases output columns to the names GetOrdersDt2List reads (order_id,
                    // order_date, pipcode, product_description, required_qty, order_status,
                    // line_seqNo); every row is labelled 'Pending'.
                    PendingOrdersselectQuery += " select oo.yshiooo_yshioor_id as 'order_id', oo.yshiooo_created_date as 'order_date', orl.yshioorl_original_alias as 'pipcode', ";
                    PendingOrdersselectQuery += " ph.yshiph_product_description as 'product_description', orl. yshioorl_quantity as 'required_qty', 'Pending' as 'order_status', orl.yshioorl_seqno as 'line_seqNo' ";
                    PendingOrdersselectQuery += " from `jaltavo-yshi-data`.yshio_order_output oo, `jaltavo-yshi-data`.yshio_order_requests orq,`jaltavo-yshi-data`.yshio_order_request_clients orc, ";
                    PendingOrdersselectQuery += " `jaltavo-yshi-data`.yshid_client_headers ch,`jaltavo-yshi-data`.yshio_order_request_lines orl, `jaltavo-yshi-data`.yshid_product_headers ph ";
                    PendingOrdersselectQuery += " where orc.yshioorc_yshioor_seqno = orq.yshioor_seqno and orl.yshioorl_yshiph_seqno = ph.yshiph_seqno ";
                    PendingOrdersselectQuery += " and orl.yshioorl_yshioor_seqno = orq.yshioor_seqno and orc.yshioorc_yshich_seqno = ch.yshich_seqno ";
                    // Customer id and the two dates are bound as parameters; the rest of the
                    // filter is fixed text.
                    PendingOrdersselectQuery += " and orq.yshioor_id = oo.yshiooo_yshioor_id and ch.yshich_id = @customer_id and oo.yshiooo_output_sent = 'P' and date(oo.yshiooo_created_date) >= @Start and date(oo.yshiooo_created_date) <= @End order by oo.yshiooo_created_date desc ";

                    DataTable PendingOrdersdt = new DataTable();
                    using (MySqlConnection conn = new MySqlConnection(LogicProcessorNode))
                    {
                        conn.Open();
                        using (MySqlDataAdapter da = new MySqlDataAdapter(PendingOrdersselectQuery, conn))
                        {
                            da.SelectCommand.Parameters.AddWithValue("@customer_id", customer_id);
                            da.SelectCommand.Parameters.AddWithValue("@Start", Start);
                            da.SelectCommand.Parameters.AddWithValue("@End", End);
                            // Loads every matching row; paging happens afterwards in memory, so a
                            // wide date range reads all its rows on each call.
                            await da.FillAsync(PendingOrdersdt);
                        }
                        // The count before paging is what gets reported as the total.
                        totalRecords = PendingOrdersdt.Rows.Count;
                        if (totalRecords > 0)
                        {
                            PendingOrdersList = GetOrdersDt2List(PendingOrdersdt, skip, rows, sortColumn, sortColumnDirection);
                        }
                        conn.Close();
                    }
                }
                if (PendingOrdersList.Count > 0)
                {
                    // Totals ride on the first item of the page only; an empty result carries
                    // none. recordsFiltered equals recordsTotal because no search filter is
                    // applied here.
                    PendingOrdersList[0].recordsTotal = totalRecords;
                    PendingOrdersList[0].recordsFiltered = totalRecords;
                }
            }
            catch (Exception ex)
            {
                // Catches errors from the query and from the converter's rethrow alike, logs them
                // and returns the list, which is then still empty.
                ErrorLog.LogErrorToLogFile(_env, "BindPendingOrders()", ex.ToString());
            }
            return PendingOrdersList;
        }

        /// <summary>
        /// Sets the quantity of one request line, but the subquery only matches lines whose request
        /// is linked to the given customer. Returns the number of rows changed, so 0 means the
        /// sequence number was not found for that customer.
        /// </summary>
        public int UpdateOrderLine(string seq_no, string required_qty, string customer_id)
        {
            int i = 0;
            try
            {
                using (MySqlConnection connection = new MySqlConnection(LogicProcessorNode))
                {
                    connection.Open();
                    // required_qty is converted to int before it is joined into the SQL text: "5"
                    // yields "set yshioorl_quantity = 5", non-numeric text throws FormatException
                    // and null becomes 0.
                    string updateorderlineQuery = " update `jaltavo-yshi-data`.yshio_order_request_lines set yshioorl_quantity = " + Convert.ToInt32(required_qty) + " where yshioorl_seqno = @seq_no ";
                    // The customer check goes through request clients and client headers, so a
                    // sequence number belonging to another customer updates nothing.
                    updateorderlineQuery += " and yshioorl_yshioor_seqno in (select yshioorc_yshioor_seqno from `jaltavo-yshi-data`.yshio_order_request_clients, `jaltavo-yshi-data`.yshid_client_headers where yshioorc_yshich_seqno = yshich_seqno and yshich_id = @customer_id) ";
                    MySqlCommand command1 = new MySqlCommand();
                    command1.Connection = connection;
                    command1.CommandType = CommandType.Text;
                    command1.CommandText = updateorderlineQuery;
                    command1.Parameters.AddWithValue("@seq_no", seq_no);
                    command1.Parameters.AddWithValue("@customer_id", customer_id);
                    i = command1.ExecuteNonQuery();
                    connection.Close();
                }
            }
            catch (Exception)
            {
                // Rethrows without logging, unlike the other methods, so the caller receives and
                // must handle the exception.
                throw;
            }
            return i;
        }

        /// <summary>
        /// Deletes the request line whose sequence number matches, with no customer condition;
        /// returns rows deleted, 0 if none matched.
        /// </summary>
        public int Deleteorderline(string Seq_no)
        {
            int i = 0;
            try
            {
                using (MySqlConnection connection = new MySqlConnection(LogicProcessorNode))
                {
                    connection.Open();
                    string deleteorderlineQuery = "delete from `jaltavo-yshi-data`.yshio_order_request_lines where yshioorl_seqno = @seq_no";
                    MySqlCommand command1 = new MySqlCommand();
                    command1.Connection = connection;
                    command1.CommandType = CommandType.Text;
                    command1.CommandText = deleteorderlineQuery;
                    command1.Parameters.AddWithValue("@seq_no", Seq_no);
                    i = command1.ExecuteNonQuery();
                    connection.Close();
                }
            }
            catch (Exception ex)
            {
                // Logs and then rethrows, so failures reach the caller as well as the log file.
                ErrorLog.LogErrorToLogFile(_env, "Deleteorderline()", ex.ToString());
                throw;
            }
            return i;
        }

        /// <summary>
        /// Shared paging step for pending lines: optionally sorts the full table by a result
        /// column, keeps rows skip through skip+rows-1, and maps each to an OrdersModels.
        /// sortColumn must name one of the aliased result columns or setting Sort throws.
        /// </summary>
        private List<OrdersModels> GetOrdersDt2List(DataTable dt, int skip, int rows, string sortColumn, string sortColumnDirection)
        {
            List<OrdersModels> Orderlist = new List<OrdersModels>();
            try
            {
                DataTable dtlist = new DataTable();
                if (!string.IsNullOrEmpty(sortColumn))
                {
                    // Only the exact text "asc" sorts ascending; any other direction, including
                    // null, sorts descending.
                    if (sortColumnDirection == "asc")
                    {
                        dt.DefaultView.Sort = sortColumn + " asc";
                        // ToTable copies the view in its sorted order; enumerating dt directly
                        // would ignore DefaultView.Sort and page the unsorted rows.
                        dt = dt.DefaultView.ToTable();
                        // CopyToDataTable throws on an empty sequence, e.g. when start is past the
                        // last row or length is 0; that goes through the catch below and ends as
                        // an empty list in the caller.
                        dtlist = dt.AsEnumerable().Skip(skip).Take(rows).CopyToDataTable();
                    }
                    else
                    {
                        dt.DefaultView.Sort = sortColumn + " desc";
                        dt = dt.DefaultView.ToTable();
                        dtlist = dt.AsEnumerable().Skip(skip).Take(rows).CopyToDataTable();
                    }
                }
                else
                {
                    // With no sort column the rows keep the query's newest-first order.
                    dtlist = dt.AsEnumerable().Skip(skip).Take(rows).CopyToDataTable();
                }
                foreach (DataRow dr in dtlist.Rows)
                {
                    OrdersModels order = new OrdersModels();
                    // Columns are read by their SQL aliases; Convert.ToString turns a DBNull value
                    // into an empty string.
                    order.order_id = Convert.ToString(dr["order_id"]);
                    order.order_date = Convert.ToString(dr["order_date"]);
                    order.order_status = Convert.ToString(dr["order_status"]);
                    order.line_seqNo = Convert.ToString(dr["line_seqNo"]);
                    order.pipcode = Convert.ToString(dr["pipcode"]);
                    order.product_description = Convert.ToString(dr["product_description"]);
                    order.required_qty = Convert.ToString(dr["required_qty"]);
                    Orderlist.Add(order);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogErrorToLogFile(_env, "Orderpad_GetOrdersDt2List()", ex.ToString());
                // throw ex restarts the stack trace here; the logged ex.ToString() still holds the
                // original one.
                throw ex;
            }
            return Orderlist;
        }

        /// <summary>
        /// Submits every pending ('P') order of the customer, with no date limit, by calling the
        /// cascade endpoint once per distinct order id. Returns 1 if at least one call returned a
        /// body, otherwise 0; errors are logged, not thrown.
        /// </summary>
        public int SubmitOrder(string customer_id)
        {
            int submitOrder = 0;
            try
            {
                string PendingOrdersselectQuery = string.Empty;
                PendingOrdersselectQuery += " select oo.yshiooo_yshioor_id as 'order_id', oo.yshiooo_created_date as 'order_date', orl.yshioorl_original_alias as 'pipcode', ";
                PendingOrdersselectQuery += " ph.yshiph_product_description as 'product_description', orl. yshioorl_quantity as 'required_qty', 'Pending' as 'order_status', orl.yshioorl_seqno as 'line_seqNo' ";
                PendingOrdersselectQuery += " from `jaltavo-yshi-data`.yshio_order_output oo, `jaltavo-yshi-data`.yshio_order_requests orq,`jaltavo-yshi-data`.yshio_order_request_clients orc, ";
                PendingOrdersselectQuery += " `jaltavo-yshi-data`.yshid_client_headers ch,`jaltavo-yshi-data`.yshio_order_request_lines orl, `jaltavo-yshi-data`.yshid_product_headers ph ";
                PendingOrdersselectQuery += " where orc.yshioorc_yshioor_seqno = orq.yshioor_seqno and orl.yshioorl_yshiph_seqno = ph.yshiph_seqno ";
                PendingOrdersselectQuery += " and orl.yshioorl_yshioor_seqno = orq.yshioor_seqno and orc.yshioorc_yshich_seqno = ch.yshich_seqno ";
                // Same query as BindPendingOrders minus the date range, so all pending lines of
                // the customer are read.
                PendingOrdersselectQuery += " and orq.yshioor_id = oo.yshiooo_yshioor_id and ch.yshich_id = @customer_id and oo.yshiooo_output_sent = 'P' order by oo.yshiooo_created_date desc ";

                DataTable PendingOrdersdt = new DataTable();
                using (MySqlConnection conn = new MySqlConnection(LogicProcessorNode))
                {
                    conn.Open();
                    using (MySqlDataAdapter da = new MySqlDataAdapter(PendingOrdersselectQuery, conn))
                    {
                        da.SelectCommand.Parameters.AddWithValue("@customer_id", customer_id);
                        // Synchronous Fill; this method blocks the calling thread for the query
                        // and every HTTP call.
                        da.Fill(PendingOrdersdt);
                    }
                    int cnt = PendingOrdersdt.Rows.Count;
                    if (cnt > 0)
                    {
                        DataView dv = new DataView(PendingOrdersdt);
                        // ToTable(true, "order_id") keeps distinct order ids, so an order with
                        // five lines triggers one call, not five.
                        DataTable dtlist = dv.ToTable(true, "order_id");
                        foreach (DataRow dr in dtlist.Rows)
                        {
                            string order_id = Convert.ToString(dr["order_id"]);

                            // The order id goes into the query string as plain text, appended
                            // after APIString.
                            string webSite = APIString + "SOAP/orderNo_cascade.php?ORDER_NO=" + order_id;
                            Uri siteUri = new Uri(webSite);
                            using WebClient wc = new WebClient();

                            // DownloadString throws on an error HTTP status; that leaves the loop,
                            // skips the remaining orders and returns whatever submitOrder already
                            // reached, e.g. 1 if an earlier order succeeded.
                            var r = wc.DownloadString(siteUri);
                            // The response body is not inspected; any call that completes sets the
                            // result to 1.
                            if (r != null)
                            {
                                submitOrder = 1; // Order submitted successfuly!!
                            }
                        }
                    }
                    conn.Close();
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogErrorToLogFile(_env, "SubmitOrder()", ex.ToString());
            }
            return submitOrder;
        }

        /// <summary>
        /// Returns one page of the customer's out-of-stock lines with no date filter, using the
        /// same paging, sort mapping and first-item totals as BindPendingOrders.
        /// </summary>
        public async Task<List<OrdersModels>> BindOutofStockOrders(string start, string length, string sortColumn, string sortColumnDirection, string customer_id)
        {
            if (sortColumn == "order_id")
            {
                sortColumn = "";
            }
            int rows = Convert.ToInt32(length);
            int totalRecords = 0;
            int skip = Convert.ToInt32(start);
            List<OrdersModels> OutofStockOrdersList = new List<OrdersModels>();
            try
            {
                if (OutofStockOrdersList.Count == 0)
                {
                    string OutofStockOrdersselectQuery = string.Empty;
                    // Columns are aliased created_date, qty_requested, qty_received and status;
                    // the out-of-stock converter maps them to different OrdersModels properties.
                    // Every row is labelled 'Completed'.
                    OutofStockOrdersselectQuery += " select yshiocl_order_id as order_id, yshiocl_created_date as created_date, yshiocl_alias as pipcode, yshiocl_product_description as product_description, yshiocl_qty_requested as qty_requested, ";
                    OutofStockOrdersselectQuery += " yshiocl_qty_received as qty_received, 'Completed' as status from `jaltavo-yshi-data`.yshio_out_stock_lines where yshiocl_customer_id = @customer_id order by yshiocl_created_date desc ";

                    DataTable OutofStockOrdersdt = new DataTable();
                    using (MySqlConnection conn = new MySqlConnection(LogicProcessorNode))
                    {
                        conn.Open();
                        using (MySqlDataAdapter da = new MySqlDataAdapter(OutofStockOrdersselectQuery, conn))
                        {
                            da.SelectCommand.Parameters.AddWithValue("@customer_id", customer_id);
                            await da.FillAsync(OutofStockOrdersdt);
                        }
                        totalRecords = OutofStockOrdersdt.Rows.Count;
                        if (totalRecords > 0)
                        {
                            OutofStockOrdersList = GetOutofStockOrdersDt2List(OutofStockOrdersdt, skip, rows, sortColumn, sortColumnDirection);
                        }
                        conn.Close();
                    }
                }
                if(OutofStockOrdersList.Count > 0)
                {
                    OutofStockOrdersList[0].recordsTotal = totalRecords;
                    OutofStockOrdersList[0].recordsFiltered = totalRecords;
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogErrorToLogFile(_env, "BindOutofStockOrders()", ex.ToString());
            }
            return OutofStockOrdersList;
        }

        /// <summary>
        /// Same sort and paging steps as GetOrdersDt2List. It maps created_date to order_date,
        /// status to order_status and qty_requested to required_qty, and also fills qty_received;
        /// line_seqNo is left unset.
        /// </summary>
        private List<OrdersModels> GetOutofStockOrdersDt2List(DataTable dt, int skip, int rows, string sortColumn, string sortColumnDirection)
        {
            List<OrdersModels> Orderlist = new List<OrdersModels>();
            try
            {
                DataTable dtlist = new DataTable();
                if (!string.IsNullOrEmpty(sortColumn))
                {
                    if (sortColumnDirection == "asc")
                    {
                        dt.DefaultView.Sort = sortColumn + " asc";
                        dt = dt.DefaultView.ToTable();
                        dtlist = dt.AsEnumerable().Skip(skip).Take(rows).CopyToDataTable();
                    }
                    else
                    {
                        dt.DefaultView.Sort = sortColumn + " desc";
                        dt = dt.DefaultView.ToTable();
                        dtlist = dt.AsEnumerable().Skip(skip).Take(rows).CopyToDataTable();
                    }
                }
                else
                {
                    dtlist = dt.AsEnumerable().Skip(skip).Take(rows).CopyToDataTable();
                }
                foreach (DataRow dr in dtlist.Rows)
                {
                    OrdersModels order = new OrdersModels();
                    order.order_id = Convert.ToString(dr["order_id"]);
                    order.order_date = Convert.ToString(dr["created_date"]);
                    order.order_status = Convert.ToString(dr["status"]);                  
                    order.pipcode = Convert.ToString(dr["pipcode"]);
                    order.product_description = Convert.ToString(dr["product_description"]);
                    order.required_qty = Convert.ToString(dr["qty_requested"]);
                    order.qty_received = Convert.ToString(dr["qty_received"]);
                    Orderlist.Add(order);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogErrorToLogFile(_env, "Orderpad_GetOutofStockOrdersDt2List()", ex.ToString());
                throw ex;
            }
            return Orderlist;
        }

        /// <summary>
        /// Deletes every out-of-stock line matching both customer and product alias, so duplicate
        /// rows for the same alias go together. Returns the count deleted; errors are logged and 0
        /// is returned.
        /// </summary>
        public int DeleteOutofstockOrderLines(string alias, string customer_id)
        {
            int i = 0;
            try
            {
                using (MySqlConnection connection = new MySqlConnection(LogicProcessorNode))
                {
                    connection.Open();
                    string deleteorderlineQuery = "delete from `jaltavo-yshi-data`.yshio_out_stock_lines where yshiocl_customer_id = @customer_id and yshiocl_alias = @alias";
                    MySqlCommand command1 = new MySqlCommand();
                    command1.Connection = connection;
                    command1.CommandType = CommandType.Text;
                    command1.CommandText = deleteorderlineQuery;
                    // Null arguments are bound as empty strings rather than DBNull.
                    command1.Parameters.AddWithValue("@customer_id", customer_id ?? "");
                    command1.Parameters.AddWithValue("@alias", alias ?? "");
                    i = command1.ExecuteNonQuery();
                    connection.Close();
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogErrorToLogFile(_env, "DeleteOutofstockOrderLines()", ex.ToString());
            }
            return i;
        }

        /// <summary>
        /// Sets the requested quantity on every out-of-stock line matching customer and alias; the
        /// Pipcode argument is bound as the alias. Returns rows changed, and on any error logs and
        /// returns 0.
        /// </summary>
        public int UpdateOutOfStockOrderLine(string Pipcode, string required_qty, string customer_id)
        {
            int i = 0;
            try
            {
                using (MySqlConnection connection = new MySqlConnection(LogicProcessorNode))
                {
                    connection.Open();
                    // The quantity is converted to int inside the try, so text such as "abc"
                    // throws, is logged, and the method returns 0 without touching the row.
                    string updateorderlineQuery = " update `jaltavo-yshi-data`.yshio_out_stock_lines set yshiocl_qty_requested = " + Convert.ToInt32(required_qty) + " where yshiocl_customer_id = @customer_id and yshiocl_alias = @alias ";
                    MySqlCommand command1 = new MySqlCommand();
                    command1.Connection = connection;
                    command1.CommandType = CommandType.Text;
                    command1.CommandText = updateorderlineQuery;
                    command1.Parameters.AddWithValue("@customer_id", customer_id ?? "");
                    command1.Parameters.AddWithValue("@alias", Pipcode ?? "");
                    i = command1.ExecuteNonQuery();
                    connection.Close();
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogErrorToLogFile(_env, "UpdateOutOfStockOrderLine()", ex.ToString());
            }
            return i;
        }

        /// <summary>
        /// Looks up the stored requested quantities of the customer's out-of-stock lines whose
        /// aliases appear in models.line and sends them to the PHP order endpoint. The quantities
        /// sent come from the database rows, not from the incoming lines; only their Pip_Code
        /// values are used.
        /// </summary>
        public async Task<SendEmailNotification> AddNewOrders(order_details_head models)
        {
            SendEmailNotification Result = new SendEmailNotification();
            // Starts as "No" so every failure path, including exceptions and an empty lookup,
            // returns "No".
            Result.Sendingflag = "No";

            try
            {
                using (MySqlConnection conn = new MySqlConnection(LogicProcessorNode))
                {
                    conn.Open();                  

                    string aliases = string.Empty;
                    List<MySqlParameter> aliasParameters = new List<MySqlParameter>();
                    // models.line must not be null. With an empty list, aliases stays empty and
                    // the clause becomes "in ()", which MySQL rejects, so the error is logged and
                    // "No" returned.
                    if(models.line.Count > 0)
                    {
                        foreach(var item in models.line)
                        {
                            // Each alias gets its own numbered parameter. Three lines give
                            // "@alias0,@alias1,@alias2" inside the IN list, with the values bound
                            // rather than written into the SQL.
                            string aliasParameter = "@alias" + aliasParameters.Count;
                            // A null Pip_Code ends up bound as an empty string.
                            aliasParameters.Add(new MySqlParameter(aliasParameter, Convert.ToString(item.Pip_Code) ?? ""));
                            if (string.IsNullOrEmpty(aliases))
                            {
                                aliases = aliasParameter;
                            }
                            else
                            {
                                aliases = aliases + ',' + aliasParameter;
                            }
                        }
                    }

                    string OutofStockOrdersselectQuery = string.Empty;
                    OutofStockOrdersselectQuery += " select yshiocl_alias as pipcode, yshiocl_qty_requested as qty_requested from `jaltavo-yshi-data`.yshio_out_stock_lines ";
                    OutofStockOrdersselectQuery += "where yshiocl_customer_id = @customer_id and yshiocl_alias in (" + aliases + ")";

                    DataTable OutofStockOrdersdt = new DataTable();
                    
                    using (MySqlDataAdapter da = new MySqlDataAdapter(OutofStockOrdersselectQuery, conn))
                    {
                        da.SelectCommand.Parameters.AddWithValue("@customer_id", models.customer_id);
                        da.SelectCommand.Parameters.AddRange(aliasParameters.ToArray());
                        await da.FillAsync(OutofStockOrdersdt);
                    }
                    // If none of the given aliases are stored for this customer, nothing is sent
                    // and the flag stays "No".
                    if (OutofStockOrdersdt.Rows.Count > 0)
                    {

                        List<pipModel> ordersList = GetNewOrdersDt2List(OutofStockOrdersdt);

                        // Serialises the list of pip code and quantity pairs into one JSON array
                        // string for the request.
                        string json = JsonConvert.SerializeObject(ordersList);

                        //Passing service base url  
                        using HttpClient Client = new HttpClient();
                        // GetAsync resolves its relative path against this base, so a base path
                        // without a trailing slash would lose its last segment.
                        Client.BaseAddress = new Uri(APIString);

                        Client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                        Client.DefaultRequestHeaders.Accept.Clear();
                        // customer_id and the JSON text are concatenated into the query string as
                        // they are, without URL encoding.
                        HttpResponseMessage Res = await Client.GetAsync("SOAP/index_privarel_order.php?customer_id=" + models.customer_id + "&line=" + json + "");
                        if (Res.IsSuccessStatusCode)
                        {
                            string response = await Res.Content.ReadAsStringAsync();
                            // Success needs both a 2xx status and the text SUCCESS anywhere in the
                            // body.
                            if (response.Contains("SUCCESS"))
                            {
                                Result.Sendingflag = "Yes"; //New orders Added Successfully
                            }
                        }
                    }
                    conn.Close();
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogErrorToLogFile(_env, "AddNewOrders()", ex.ToString());
            }
            return Result;
        }

        /// <summary>
        /// Maps each looked-up row's pipcode and qty_requested to a pipModel, keeping the quantity
        /// as text.
        /// </summary>
        private List<pipModel> GetNewOrdersDt2List(DataTable dt)
        {
            List<pipModel> Orderlist = new List<pipModel>();
            try
            {               
                foreach (DataRow dr in dt.Rows)
                {
                    pipModel order = new pipModel();
                    order.Pip_Code = Convert.ToString(dr["pipcode"]);
                    order.Qty = Convert.ToString(dr["qty_requested"]);
                    Orderlist.Add(order);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogErrorToLogFile(_env, "GetNewOrdersDt2List()", ex.ToString());
                throw ex;
            }
            return Orderlist;
        }

        /// <summary>
        /// Returns one page of the customer's blocked lines from the last 30 days, joined to order
        /// records whose supplier is 'Block' and whose confirmed quantity is above 0. Uses the same
        /// paging, sort mapping and first-item totals as the other list methods.
        /// </summary>
        public async Task<List<BlockLines>> BlockLines(string start, string length, string sortColumn, string sortColumnDirection, string customer_id)
        {
            if (sortColumn == "order_id")
            {
                sortColumn = "";
            }
            int rows = Convert.ToInt32(length);
            int totalRecords = 0;
            int skip = Convert.ToInt32(start);
            List<BlockLines> BlockLineList = new List<BlockLines>();
            try
            {
                if (BlockLineList.Count == 0)
                {
                    string BlockLinesselectQuery = string.Empty;
                    BlockLinesselectQuery += " select orr_order_id as order_id, orr_created_date as order_date, yshiobl_product_alias as pipcode, yshiobl_product_description as product_description,  ";
                    BlockLinesselectQuery += "  orr_qty_requested as required_qty, orr_supplier_comments as supplier_comments from `jaltavo-yshi-data`.yshio_blocked_lines, ";
                    // Joins tables from two schemas over one connection, so the configured account
                    // needs read access to both.
                    BlockLinesselectQuery += "  `jaltavo-node-ops-data`.order_records where yshiobl_yshiph_id = orr_product_id and  ";
                    // now() - interval 30 day uses the database server's clock, whereas the
                    // pending list's default dates come from the web server's DateTime.Now.
                    BlockLinesselectQuery += " yshiobl_order_id = orr_order_id and yshiobl_created_date > now() - interval 30 day and ";
                    BlockLinesselectQuery += " orr_supplier = 'Block' and orr_qty_confirmed > 0 and orr_customer_id = @customer_id order by yshiobl_created_date desc ";

                    DataTable BlockLinesdt = new DataTable();
                    using (MySqlConnection conn = new MySqlConnection(LogicProcessorNode))
                    {
                        conn.Open();
                        using (MySqlDataAdapter da = new MySqlDataAdapter(BlockLinesselectQuery, conn))
                        {
                            da.SelectCommand.Parameters.AddWithValue("@customer_id", customer_id ?? "");
                            await da.FillAsync(BlockLinesdt);
                        }
                        totalRecords = BlockLinesdt.Rows.Count;
                        if (totalRecords > 0)
                        {
                            BlockLineList = GetBlockDt2List(BlockLinesdt, skip, rows, sortColumn, sortColumnDirection);
                        }
                        conn.Close();
                    }
                }
                if (BlockLineList.Count > 0)
                {
                    BlockLineList[0].recordsTotal = totalRecords;
                    BlockLineList[0].recordsFiltered = totalRecords;
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogErrorToLogFile(_env, "BlockLines()", ex.ToString());
            }
            return BlockLineList;
        }

        /// <summary>
        /// Same sort and paging steps as GetOrdersDt2List, mapping rows to BlockLines including
        /// supplier_comments.
        /// </summary>
        private List<BlockLines> GetBlockDt2List(DataTable dt, int skip, int rows, string sortColumn, string sortColumnDirection)
        {
            List<BlockLines> Orderlist = new List<BlockLines>();
            try
            {
                DataTable dtlist = new DataTable();
                if (!string.IsNullOrEmpty(sortColumn))
                {
                    if (sortColumnDirection == "asc")
                    {
                        dt.DefaultView.Sort = sortColumn + " asc";
                        dt = dt.DefaultView.ToTable();
                        dtlist = dt.AsEnumerable().Skip(skip).Take(rows).CopyToDataTable();
                    }
                    else
                    {
                        dt.DefaultView.Sort = sortColumn + " desc";
                        dt = dt.DefaultView.ToTable();
                        dtlist = dt.AsEnumerable().Skip(skip).Take(rows).CopyToDataTable();
                    }
                }
                else
                {
                    dtlist = dt.AsEnumerable().Skip(skip).Take(rows).CopyToDataTable();
                }
                foreach (DataRow dr in dtlist.Rows)
                {
                    BlockLines order = new BlockLines();
                    order.order_id = Convert.ToString(dr["order_id"]);
                    order.order_date = Convert.ToString(dr["order_date"]);                
                    order.pipcode = Convert.ToString(dr["pipcode"]);
                    order.product_description = Convert.ToString(dr["product_description"]);
                    order.required_qty = Convert.ToString(dr["required_qty"]);
                    order.supplier_comments = Convert.ToString(dr["supplier_comments"]);
                    Orderlist.Add(order);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogErrorToLogFile(_env, "Orderpad_GetBlockDt2List()", ex.ToString());
                throw ex;
            }
            return Orderlist;
        }
    }
}
