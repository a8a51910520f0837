/*
 * Checks the orderpad endpoints: listing, editing and deleting pending order lines, submitting
 * pending orders, working with out-of-stock lines and listing blocked lines. Each test instance
 * creates a fresh customer in `jaltavo-yshi-data` and a fresh order id, so its seeded rows are the
 * only ones its calls can match. Effects are checked in the answers and directly in the database
 * through the fixture's Scalar queries. Calls that go out to the PHP API are read back from the
 * log files it records under stubs/run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Json;
using System.Threading.Tasks;
using DrariVan.Models;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace DrariVan.Tests
{
    [Collection("api")]
    public class OrderpadTests
    {
        private readonly ApiFixture api;
        private readonly string customer = ApiFixture.NewId("C");
        private readonly string order = ApiFixture.NewId("O");
        private readonly int client;

        public OrderpadTests(ApiFixture api)
        {
            this.api = api;
            client = api.Customer(customer);
        }

        /// <summary>
        /// Prefixes the controller route, so each test names only the action and query string.
        /// </summary>
        private Task<T> Get<T>(string url) => api.Client.GetFromJsonAsync<T>("api/Orderpad/" + url);

        /// <summary>
        /// Inserts an out-of-stock line positionally. The last value, 1, is what the listing test
        /// expects back as qty_received.
        /// </summary>
        private void OutOfStock(string alias, int qty) =>
            api.Exec("insert into `jaltavo-yshi-data`.yshio_out_stock_lines values (@p0, @p1, now(), @p2, @p3, @p4, 1)", order, customer, alias, "Product " + alias, qty);

        /// <summary>
        /// Scalar answers null when no row matches, which the delete tests use to show a row is
        /// gone.
        /// </summary>
        private object OutOfStockQty(string alias) =>
            api.Scalar("select yshiocl_qty_requested from `jaltavo-yshi-data`.yshio_out_stock_lines where yshiocl_customer_id = @p0 and yshiocl_alias = @p1", customer, alias);

        private object LineQty(int line) =>
            api.Scalar("select yshioorl_quantity from `jaltavo-yshi-data`.yshio_order_request_lines where yshioorl_seqno = @p0", line);

        [Fact]
        public async Task BindPendingOrders_PagesTheCustomersPendingLinesSorted()
        {
            api.Order(client, order + "P", "P", DateTime.Now, ("PIP1", 3, "Generic"), ("PIP2", 7, "PI"));
            api.Order(client, order + "N", "N", DateTime.Now, ("PIP3", 5, "Generic"));
            api.Order(client, order + "O", "P", DateTime.Now.AddDays(-10), ("PIP4", 1, "Generic"));
            string days = $"StartDate={DateTime.Now.AddDays(-12):yyyy-MM-dd}&EndDate={DateTime.Now.AddDays(-8):yyyy-MM-dd}";

            // start=1 with length=1 skips the first row of a descending quantity sort. PIP2 (7)
            // comes first, so PIP1 (3) is returned, and the expected total of 2 counts only those
            // two lines of today's pending order.
            var lines = await Get<List<OrdersModels>>($"BindPendingOrders?start=1&length=1&StartDate=&EndDate=&sortColumn=required_qty&sortColumnDirection=desc&customer_id={customer}");
            // A window from 12 to 8 days ago holds only the ten-day-old pending order.
            var older = await Get<List<OrdersModels>>($"BindPendingOrders?start=0&length=10&{days}&sortColumn=order_id&sortColumnDirection=asc&customer_id={customer}");

            var line = Assert.Single(lines);
            Assert.Equal(("PIP1", "3", "Pending", "Product PIP1"), (line.pipcode, line.required_qty, line.order_status, line.product_description));
            Assert.Equal(2, line.recordsTotal);
            Assert.Equal("PIP4", Assert.Single(older).pipcode);
        }

        [Fact]
        public async Task UpdateOrderLine_SetsTheQuantityOfTheCustomersLineOnly()
        {
            int line = api.Order(client, order, "P", DateTime.Now, ("PIP1", 3, "Generic"))[0];
            string other = ApiFixture.NewId("C");
            int othersLine = api.Order(api.Customer(other), order + "X", "P", DateTime.Now, ("PIP2", 4, "Generic"))[0];

            // The second call names another customer's line, so it answers 0 and leaves that
            // line's quantity at 4.
            Assert.Equal(1, await Get<int>($"UpdateOrderLine?Seq_no={line}&Required_qty=9&customer_id={customer}"));
            Assert.Equal(0, await Get<int>($"UpdateOrderLine?Seq_no={othersLine}&Required_qty=9&customer_id={customer}"));
            Assert.Equal(9, LineQty(line));
            Assert.Equal(4, LineQty(othersLine));
        }

        [Fact]
        public async Task Deleteorderline_RemovesTheLine()
        {
            int[] lines = api.Order(client, order, "P", DateTime.Now, ("PIP1", 3, "Generic"), ("PIP2", 4, "Generic"));

            Assert.Equal(1, await Get<int>($"Deleteorderline?Seq_no={lines[0]}"));
            Assert.Null(LineQty(lines[0]));
            Assert.Equal(4, LineQty(lines[1]));
        }

        [Fact]
        public async Task SubmitOrder_PassesEachPendingOrderOn()
        {
            api.Order(client, order + "A", "P", DateTime.Now, ("PIP1", 3, "Generic"), ("PIP2", 1, "Generic"));
            api.Order(client, order + "B", "P", DateTime.Now, ("PIP3", 2, "Generic"));
            api.Order(client, order + "N", "N", DateTime.Now, ("PIP4", 2, "Generic"));

            Assert.Equal(1, await Get<int>($"SubmitOrder?customer_id={customer}"));
            Assert.Equal(order + "A", api.Recorded("cascade.log", order + "A"));
            Assert.Equal(order + "B", api.Recorded("cascade.log", order + "B"));
            // Every order id in this test contains the shared prefix. This list therefore shows
            // that the N order was not passed on and that neither pending order was passed twice.
            Assert.Equal(new[] { order + "A", order + "B" }, api.Recorded("cascade.log", order).Split('\n').Order());
        }

        [Fact]
        public async Task SubmitOrder_NothingPendingOrTheOrderingApiFailing_Answers0()
        {
            api.Order(client, order, "Y", DateTime.Now, ("PIP1", 3, "Generic"));
            // Only a sent (Y) order exists at this point, so nothing is pending to submit.
            Assert.Equal(0, await Get<int>($"SubmitOrder?customer_id={customer}"));

            api.Order(client, order + "P", "P", DateTime.Now, ("PIP2", 3, "Generic"));
            string missing = api.Services.GetRequiredService<IConfiguration>()["PHP_API:PHP_APIPath"] + "missing/";
            // A derived factory with the PHP API path pointed at a subpath the service does not
            // answer. The shared fixture client keeps the configured path.
            using var failing = api.WithWebHostBuilder(b => b.UseSetting("PHP_API:PHP_APIPath", missing));
            Assert.Equal(0, await failing.CreateClient().GetFromJsonAsync<int>($"api/Orderpad/SubmitOrder?customer_id={customer}"));
        }

        [Fact]
        public async Task BindOutofStockOrders_ListsTheCustomersLinesSorted()
        {
            OutOfStock("PIPA", 8);
            OutOfStock("PIPB", 2);

            var lines = await Get<List<OrdersModels>>($"BindOutofStockOrders?start=0&length=10&sortColumn=qty_requested&sortColumnDirection=asc&customer_id={customer}");

            // Ascending by requested quantity puts PIPB (2) before PIPA (8). Every line shows
            // Completed, the stored received count of 1 and the seeded order id.
            Assert.Equal(new[] { "PIPB", "PIPA" }, lines.Select(l => l.pipcode));
            Assert.Equal(new[] { "2", "8" }, lines.Select(l => l.required_qty));
            Assert.All(lines, l => Assert.Equal(("Completed", "1", order), (l.order_status, l.qty_received, l.order_id)));
            Assert.Equal(2, lines[0].recordsTotal);
        }

        [Fact]
        public async Task DeleteOutofstockOrderLines_RemovesTheAliasOnly()
        {
            OutOfStock("PIPA", 8);
            OutOfStock("PIPB", 2);

            // Deleting by alias touches only that alias; an alias with no row answers 0.
            Assert.Equal(1, await Get<int>($"DeleteOutofstockOrderLines?alias=PIPA&customer_id={customer}"));
            Assert.Equal(0, await Get<int>($"DeleteOutofstockOrderLines?alias=PIPZ&customer_id={customer}"));
            Assert.Null(OutOfStockQty("PIPA"));
            Assert.Equal(2, OutOfStockQty("PIPB"));
        }

        [Fact]
        public async Task UpdateOutOfStockOrderLine_SetsTheAliasQuantity()
        {
            OutOfStock("PIPA", 8);

            Assert.Equal(1, await Get<int>($"UpdateOutOfStockOrderLine?Pipcode=PIPA&Required_qty=5&customer_id={customer}"));
            Assert.Equal(0, await Get<int>($"UpdateOutOfStockOrderLine?Pipcode=PIPZ&Required_qty=5&customer_id={customer}"));
            Assert.Equal(5, OutOfStockQty("PIPA"));
        }

        [Fact]
        public async Task AddNewOrders_OrdersTheStoredQuantitiesOfTheOutOfStockLines()
        {
            OutOfStock("PIPA", 8);
            OutOfStock("PIPB", 2);
            // The posted quantities are 1 each. The expected outgoing order instead uses PIPA's
            // stored out-of-stock quantity of 8 and drops PIPZ, which has no out-of-stock line.
            var head = new order_details_head { customer_id = customer, line = new List<pipModel> { new pipModel { Pip_Code = "PIPA", Qty = "1" }, new pipModel { Pip_Code = "PIPZ", Qty = "1" } } };

            var response = await api.Client.PostAsJsonAsync("api/Orderpad/AddNewOrders", head);

            Assert.Equal("Yes", (await response.Content.ReadFromJsonAsync<SendEmailNotification>()).Sendingflag);
            Assert.Equal($"{{\"customer_id\":\"{customer}\",\"line\":[{{\"Pip_Code\":\"PIPA\",\"Qty\":\"8\"}}]}}", api.Recorded("orders.log", customer));
        }

        [Fact]
        public async Task AddNewOrders_NoLineOutOfStock_OrdersNothing()
        {
            var head = new order_details_head { customer_id = customer, line = new List<pipModel> { new pipModel { Pip_Code = "PIPZ", Qty = "1" } } };

            var response = await api.Client.PostAsJsonAsync("api/Orderpad/AddNewOrders", head);

            // No posted line is out of stock, so nothing is ordered and the flag stays "No".
            Assert.Equal("No", (await response.Content.ReadFromJsonAsync<SendEmailNotification>()).Sendingflag);
        }

        [Fact]
        public async Task BlockLines_ListsTheCustomersBlockedLinesOfTheLast30Days()
        {
            foreach (var (product, days) in new[] { ("P1", 0), ("P2", 40) })
            {
                // P1 is blocked today and P2 forty days ago. Each also gets an order record with 5
                // requested and confirmed, the Block supplier and a comment.
                api.Exec("insert into `jaltavo-yshi-data`.yshio_blocked_lines values (@p0, @p1, @p2, 'Blocked product', now() - interval @p3 day)", order, order + product, "PIP" + product, days);
                api.Exec("insert into `jaltavo-node-ops-data`.order_records values (@p0, @p1, @p2, now(), 5, 5, 'Block', 'Discontinued')", order, customer, order + product);
            }

            var lines = await Get<List<BlockLines>>($"BlockLines?start=0&length=10&sortColumn=order_id&sortColumnDirection=asc&customer_id={customer}");

            // Only P1 falls within the last 30 days; its requested quantity and supplier comment
            // come from the order record.
            var line = Assert.Single(lines);
            Assert.Equal((order, "PIPP1", "5", "Discontinued"), (line.order_id, line.pipcode, line.required_qty, line.supplier_comments));
            Assert.Equal(1, line.recordsTotal);
        }
    }
}
