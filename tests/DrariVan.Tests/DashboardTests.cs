/*
 * Checks the dashboard endpoints against orders seeded for a fresh customer id in each test
 * instance, so rows from other tests never match. The seed covers each case the queries separate.
 * Sent flags Y and N count as submitted while P does not, one line has a null product type, and
 * one order lies outside the twelve-month window.
 */
using System;
using System.Collections.Generic;
using System.Net.Http.Json;
using System.Threading.Tasks;
using DrariVan.Models;

namespace DrariVan.Tests
{
    [Collection("api")]
    public class DashboardTests
    {
        private readonly ApiFixture api;
        private readonly string customer = ApiFixture.NewId("C");

        // Submitted orders this month, last month, 2 months ago with no product type and 14 months ago, a pending one, and two out-of-stock lines
        public DashboardTests(ApiFixture api)
        {
            this.api = api;
            string order = ApiFixture.NewId("O");
            int client = api.Customer(customer);
            api.Order(client, order + "A", "Y", DateTime.Now, ("PIP1", 1, "Generic"), ("PIP2", 1, "PI"), ("PIP3", 1, "OTC"));
            api.Order(client, order + "B", "N", DateTime.Now.AddMonths(-1), ("PIP4", 1, "Generic"), ("PIP5", 1, "Generic"));
            api.Order(client, order + "C", "P", DateTime.Now, ("PIP6", 1, "PI"));
            api.Order(client, order + "E", "Y", DateTime.Now.AddMonths(-2), ("PIP10", 1, null));
            api.Order(client, order + "D", "Y", DateTime.Now.AddMonths(-14), ("PIP7", 1, "PI"));
            foreach (string alias in new[] { "PIP8", "PIP9" })
                api.Exec("insert into `jaltavo-yshi-data`.yshio_out_stock_lines (yshiocl_customer_id, yshiocl_alias) values (@p0, @p1)", customer, alias);
        }

        [Fact]
        public async Task CountTotalRecord_CountsTheSubmittedOrdersTheirLinesAndTheOutOfStockLines()
        {
            var count = await api.Client.GetFromJsonAsync<DashboardCount>($"api/Dashboard/CountTotalRecord?customer_id={customer}");

            // Orders A, B, E and D are submitted (4), with 3 + 2 + 1 + 1 = 7 lines. The pending C
            // and its line are left out, and the two out-of-stock rows give 2.
            Assert.Equal((4, 7, 2), (count.OrderSubmitted, count.ProductSubmitted, count.OutOfStockLines));
        }

        [Fact]
        public async Task GetMonthlyAmchart_CountsTheSubmittedLinesOfTheLast12MonthsByType()
        {
            var months = await api.Client.GetFromJsonAsync<List<GraphModels>>($"api/Dashboard/GetMonthlyAmchart?customer_id={customer}");

            // Expected oldest first. Two months ago, the untyped line counts as other. Last month
            // has two Generic lines. This month has one Generic, one PI and one OTC line; the
            // pending order and the 14-month-old order add nothing.
            Assert.Collection(months,
                m => Assert.Equal((DateTime.Now.AddMonths(-2).ToString("yyyy-MM"), 0, 0, 1, 1), (m.created_date, m.generic_product, m.pi_product, m.other_product, m.totalProduct)),
                m => Assert.Equal((DateTime.Now.AddMonths(-1).ToString("yyyy-MM"), 2, 0, 0, 2), (m.created_date, m.generic_product, m.pi_product, m.other_product, m.totalProduct)),
                m => Assert.Equal((DateTime.Now.ToString("yyyy-MM"), 1, 1, 1, 3), (m.created_date, m.generic_product, m.pi_product, m.other_product, m.totalProduct)));
        }
    }
}
