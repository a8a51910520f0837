/*
 * Supplies the customer dashboard. CountTotalRecord returns totals of submitted orders, their
 * lines and out-of-stock lines, and GetMonthlyAmchart returns per-month line counts split by
 * product type. Both build their SQL from the shared SubmittedOrders join and Submitted filter.
 * They then run it through CustomerRows, which binds the customer id and fills a DataTable. Errors
 * are logged, and the caller gets a zeroed or empty result instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Options;
using MySql.Data.MySqlClient;
using DrariVan.Models;

namespace DrariVan.Services
{
    public class DashboardService
    {
        private readonly IHostingEnvironment _env;
        public static string LogicProcessorNode;

        //The customer's orders that are no longer pending, with their order lines
        private const string SubmittedOrders = " from `jaltavo-yshi-data`.yshio_order_output oo join `jaltavo-yshi-data`.yshio_order_requests orq on orq.yshioor_id = oo.yshiooo_yshioor_id "
            + " join `jaltavo-yshi-data`.yshio_order_request_clients orc on orc.yshioorc_yshioor_seqno = orq.yshioor_seqno "
            + " join `jaltavo-yshi-data`.yshid_client_headers ch on orc.yshioorc_yshich_seqno = ch.yshich_seqno and ch.yshich_id = @customer_id ";
        /// <summary>
        /// The &lt;&gt; comparison drops pending ('P') outputs and, under SQL null rules, also rows
        /// whose sent flag is null.
        /// </summary>
        private const string Submitted = " where oo.yshiooo_output_sent <> 'P' ";

        public DashboardService(IHostingEnvironment env, IOptions<ConnectionStringModels> connection)
        {
            _env = env;
            LogicProcessorNode = connection.Value.LogicProcessorNode;
        }

        public async Task<DashboardCount> CountTotalRecord(string customer_id)
        {
            DashboardCount Result = new DashboardCount();
            try
            {
                string CountQuery = string.Empty;
                CountQuery += " select count(distinct oo.yshiooo_yshioor_id) as OrderSubmitted, count(orl.yshioorl_seqno) as ProductSubmitted, ";
                // The subquery counts out-of-stock lines by customer id alone, whatever the
                // orders. The single @customer_id parameter serves both it and the join.
                CountQuery += " (select count(*) from `jaltavo-yshi-data`.yshio_out_stock_lines where yshiocl_customer_id = @customer_id) as OutOfStockLines " + SubmittedOrders;
                // The left join keeps orders that have no lines, and count(orl.yshioorl_seqno)
                // skips the null it yields. Such orders therefore add to OrderSubmitted but not to
                // ProductSubmitted. Distinct stops an order with three lines from counting three
                // times.
                CountQuery += " left join `jaltavo-yshi-data`.yshio_order_request_lines orl on orl.yshioorl_yshioor_seqno = orq.yshioor_seqno " + Submitted;

                // An aggregate with no group by returns exactly one row, so the loop assigns once.
                foreach (DataRow dr in (await CustomerRows(CountQuery, customer_id)).Rows)
                {
                    Result.OrderSubmitted = Convert.ToInt32(dr["OrderSubmitted"]);
                    Result.ProductSubmitted = Convert.ToInt32(dr["ProductSubmitted"]);
                    Result.OutOfStockLines = Convert.ToInt32(dr["OutOfStockLines"]);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogErrorToLogFile(_env, "CountTotalRecord()", ex.ToString());
            }
            return Result;
        }

        public async Task<List<GraphModels>> GetMonthlyAmchart(string customer_id)
        {
            List<GraphModels> GraphList = new List<GraphModels>();
            try
            {
                string GraphQuery = string.Empty;
                // The <=> comparison yields 1 or 0 even for a null type, so each sum counts
                // matching lines. Ifnull maps a null type to '', which puts it in other_product. A
                // month with lines typed Generic, PI and OTC gives 1, 1, 1 and a total of 3.
                GraphQuery += " select date_format(oo.yshiooo_created_date, '%Y-%m') as created_date, sum(ph.yshiph_product_type <=> 'Generic') as generic_product, ";
                GraphQuery += " sum(ph.yshiph_product_type <=> 'PI') as pi_product, sum(ifnull(ph.yshiph_product_type, '') not in ('Generic', 'PI')) as other_product, count(*) as totalProduct " + SubmittedOrders;
                GraphQuery += " join `jaltavo-yshi-data`.yshio_order_request_lines orl on orl.yshioorl_yshioor_seqno = orq.yshioor_seqno ";
                GraphQuery += " join `jaltavo-yshi-data`.yshid_product_headers ph on orl.yshioorl_yshiph_seqno = ph.yshiph_seqno " + Submitted;
                // The cutoff is the first day of the month eleven months back, so the current
                // month and the eleven before it count. Months without submitted lines produce no
                // row. Grouping by the 'YYYY-MM' text sorts months oldest first.
                GraphQuery += " and oo.yshiooo_created_date >= date_format(curdate() - interval 11 month, '%Y-%m-01') group by 1 order by 1 ";

                foreach (DataRow dr in (await CustomerRows(GraphQuery, customer_id)).Rows)
                {
                    GraphModels graph = new GraphModels();
                    graph.created_date = Convert.ToString(dr["created_date"]);
                    graph.generic_product = Convert.ToInt32(dr["generic_product"]);
                    graph.pi_product = Convert.ToInt32(dr["pi_product"]);
                    graph.other_product = Convert.ToInt32(dr["other_product"]);
                    graph.totalProduct = Convert.ToInt32(dr["totalProduct"]);
                    GraphList.Add(graph);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogErrorToLogFile(_env, "GetMonthlyAmchart()", ex.ToString());
            }
            return GraphList;
        }

        //Runs a query on the customer's rows
        private async Task<DataTable> CustomerRows(string query, string customer_id)
        {
            DataTable dt = new DataTable();
            using (MySqlConnection conn = new MySqlConnection(LogicProcessorNode))
            {
                // Exceptions are not caught here; they reach the calling method's catch, which
                // logs them.
                conn.Open();
                using (MySqlDataAdapter da = new MySqlDataAdapter(query, conn))
                {
                    da.SelectCommand.Parameters.AddWithValue("@customer_id", customer_id);
                    await da.FillAsync(dt);
                }
            }
            return dt;
        }
    }
}
