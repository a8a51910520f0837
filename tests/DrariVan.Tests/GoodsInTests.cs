/*
 * Checks the goods-in endpoints against rows seeded in the `lxmco-yshi-data` and
 * `lxmco-node-ops-data` databases, with a fresh customer and order id per test instance. Each test
 * seeds only what its endpoint reads. It then asserts the rows, their order, the displayed status
 * text and the recordsTotal carried on the first row. The upload tests also look for the sent mail
 * in the SMTP server's Maildir through the shared fixture.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http.Json;
using System.Threading.Tasks;
using DrariVan.Models;

namespace DrariVan.Tests
{
    [Collection("api")]
    public class GoodsInTests
    {
        private const string Lxmco = "lxmco-yshi-data";
        private readonly ApiFixture api;
        private readonly string customer = ApiFixture.NewId("C");
        private readonly string order = ApiFixture.NewId("O");

        public GoodsInTests(ApiFixture api)
        {
            this.api = api;
        }

        /// <summary>
        /// Every goods-in endpoint here answers a JSON list, so one helper deserialises them all.
        /// </summary>
        private Task<List<T>> Get<T>(string url) => api.Client.GetFromJsonAsync<List<T>>(url);

        // Three orders of the customer in `lxmco-yshi-data`: completed and processing today, pending five days ago
        private void ThreeOrders()
        {
            int client = api.Customer(customer, Lxmco);
            api.OrderHead(Lxmco, client, order + "A", "Y", DateTime.Now);
            api.OrderHead(Lxmco, client, order + "B", "N", DateTime.Now);
            api.OrderHead(Lxmco, client, order + "C", "P", DateTime.Now.AddDays(-5));
        }

        [Fact]
        public async Task FirstGoodsInOrders_ListsTheCustomersOrdersOfTheDates()
        {
            ThreeOrders();
            string today = DateTime.Now.ToString("yyyy-MM-dd");

            // Both dates are today, so order C from five days ago falls outside the range. Sorting
            // order_status descending puts B's Processing before A's Completed.
            var orders = await Get<OrdersModels>($"api/GoodsIn/FirstGoodsInOrders?start=0&length=10&StartDate={today}&EndDate={today}&SearchText=&sortColumn=order_status&sortColumnDirection=desc&customer_id={customer}");

            Assert.Equal(new[] { order + "B", order + "A" }, orders.Select(o => o.order_id));
            Assert.Equal(new[] { "Processing", "Completed" }, orders.Select(o => o.order_status));
            Assert.Equal(2, orders[0].recordsTotal);
        }

        [Fact]
        public async Task FirstGoodsInOrders_SearchesTheOrderIdThenTheStatus()
        {
            ThreeOrders();
            string url = $"api/GoodsIn/FirstGoodsInOrders?start=0&length=10&sortColumn=order_id&sortColumnDirection=asc&customer_id={customer}&SearchText=";

            // No dates are passed. The same search text parameter matches an order id in one call
            // and a status word in another, and the lowercase "completed" still finds A's
            // Completed status.
            var byId = await Get<OrdersModels>(url + order + "B");
            var byStatus = await Get<OrdersModels>(url + "completed");
            var neither = await Get<OrdersModels>(url + "zzz");

            Assert.Equal(order + "B", Assert.Single(byId).order_id);
            Assert.Equal(order + "A", Assert.Single(byStatus).order_id);
            Assert.Empty(neither);
        }

        [Fact]
        public async Task GetGoodsIn_ListsUnfulfilledThenSuppliedThenBlockedLines()
        {
            api.Exec("insert into `lxmco-yshi-data`.yshio_order_output values (@p0, now(), 'Y')", order);
            int request = api.Exec("insert into `lxmco-yshi-data`.order_requests_view (orq_id) values (@p0)", order);
            // Three lines on one order: A has nothing confirmed and an awaiting reply, B has 2
            // confirmed by a supplier, and C has the Block supplier and a comment.
            foreach (var (product, confirmed, supplier, rsp, comments) in new[] { ("A", 0, "", "Awaiting", ""), ("B", 2, "SupX", "Success", ""), ("C", 4, "Block", "Blocked", "Not supplied to you") })
            {
                int seqno = api.Exec("insert into `lxmco-yshi-data`.product_view (product_id, product_description) values (@p0, @p1)", order + product, "Product " + product);
                api.Exec("insert into `lxmco-yshi-data`.order_requests_lins_view values (@p0, @p1, @p2)", request, seqno, "PIP" + product);
                api.Exec("insert into `lxmco-node-ops-data`.order_records_view (order_id, product_id, alias, created_date, qty_requested, qty_confirmed, supplier, rsp_message, supplier_comments) values (@p0, @p1, @p2, now(), 4, @p3, @p4, @p5, @p6)",
                    order, order + product, "PIP" + product, confirmed, supplier, rsp, comments);
            }

            var lines = await Get<GoodsInModels>($"api/GoodsIn/GetGoodsIn?start=0&length=10&Order_id={order}&sortColumn=orderflag&sortColumnDirection=asc");

            Assert.Equal(new[] { "1", "2", "3" }, lines.Select(l => l.orderflag));
            Assert.Equal(new[] { "PIPA", "PIPB", "PIPC" }, lines.Select(l => l.alias));
            Assert.Equal(new[] { "Not Fulfillied", "Completed", "Not supplied to you" }, lines.Select(l => l.status));
            Assert.Equal(new[] { "0", "2", "0" }, lines.Select(l => l.qty_confirmed));
            Assert.Equal(3, lines[0].recordsTotal);
        }

        [Fact]
        public async Task GetOrdersHistory_ListsTheLinesRecordThenTheProductsOthers()
        {
            api.Exec("insert into `lxmco-yshi-data`.yshio_order_output values (@p0, now(), 'Y')", order);
            api.Exec("insert into `lxmco-yshi-data`.product_view (product_id, product_description) values (@p0, 'Aspirin')", order + "P");
            string insert = "insert into `lxmco-node-ops-data`.order_records_view (order_id, product_id, alias, created_date, qty_requested, qty_confirmed, supplier, rsp_message) values (@p0, @p1, 'PIPH', now(), 2, @p2, @p3, @p4)";
            // Two records for the same order and product; the first one's id is passed as
            // Order_Seq.
            int first = api.Exec(insert, order, order + "P", 0, "SupA", "Out of stock");
            api.Exec(insert, order, order + "P", 2, "SupB", "Success");

            var lines = await Get<GoodsInModels>($"api/GoodsIn/GetOrdersHistory?start=0&length=10&Order_id={order}&Product_Id={order}P&Order_Seq={first}&sortColumn=order_id&sortColumnDirection=asc");

            Assert.Equal(new[] { "SupA", "SupB" }, lines.Select(l => l.supplier));
            // The Success reply is shown as Completed, while other replies pass through as
            // written.
            Assert.Equal(new[] { "Out of stock", "Completed" }, lines.Select(l => l.status));
            Assert.Equal(2, lines[0].recordsTotal);
        }

        [Fact]
        public async Task Uploadfiles_MailsThePriceListToTheCategorysAddress()
        {
            string address = ApiFixture.NewId("prices") + "@example.com";
            string file = Path.Combine(Path.GetTempPath(), ApiFixture.NewId("pricelist") + ".csv");
            File.WriteAllText(file, "PIP,Price\nPIP1,2.50\n");
            // Removing any rows for the category first leaves this test's address as the only one
            // the lookup can find.
            api.Exec("delete from `lxmco-yshi-data`.yshid_category_email where yshice_category = 'OrderpadPriceList'");
            api.Exec("insert into `lxmco-yshi-data`.yshid_category_email values ('OrderpadPriceList', @p0)", address);

            // FilePath points at the temporary file, whose name the mail is expected to mention.
            var result = await Get<SendEmailNotification>($"api/GoodsIn/Uploadfiles?Type=OrderpadPriceList&FilePath={file}");

            Assert.Equal("Y", Assert.Single(result).Sendingflag);
            string mail = api.Mail(address);
            Assert.Contains("Subject: PRIVAREL - Price List", mail);
            Assert.Contains(Path.GetFileName(file), mail);
        }

        [Fact]
        public async Task Uploadfiles_TypeWithNoAddress_SendsNothing()
        {
            // A random order id used as the type has no address row, so the answer is an empty
            // list and not a "No" flag.
            Assert.Empty(await Get<SendEmailNotification>($"api/GoodsIn/Uploadfiles?Type={order}&FilePath="));
        }
    }
}
