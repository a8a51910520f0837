using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using MySql.Data.MySqlClient;

namespace DrariVan.Tests
{
    // The API as the front end calls it, on the MariaDB, SMTP server and PHP stand-in that stubs/start runs.
    public class ApiFixture : WebApplicationFactory<Program>
    {
        public readonly HttpClient Client;
        public readonly string Run;
        private readonly string connection;

        public ApiFixture()
        {
            // CreateClient starts the in-process host, so Services below resolves the app's own
            // configuration and the tests reach the same database the API uses.
            Client = CreateClient();
            connection = Services.GetRequiredService<IConfiguration>()["ConnectionStrings:LogicProcessorNode"];
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "stubs"))) dir = dir.Parent;
            Run = Path.Combine(dir.FullName, "stubs", "run");
        }

        /// <summary>
        /// Twelve hex characters of a fresh GUID after the prefix, for example "C" plus 12
        /// characters. Tests share one database across runs, so every key they seed must be new.
        /// </summary>
        public static string NewId(string prefix) => prefix + Guid.NewGuid().ToString("N")[..12];

        // Runs one statement with @p0, @p1, ... bound to args; answers the row's auto-increment id
        public int Exec(string sql, params object[] args) => (int)(long)Command(sql, args, c => { c.ExecuteNonQuery(); return c.LastInsertedId; });

        public object Scalar(string sql, params object[] args) => Command(sql, args, c => c.ExecuteScalar());

        private object Command(string sql, object[] args, Func<MySqlCommand, object> run)
        {
            using var conn = new MySqlConnection(connection);
            conn.Open();
            using var cmd = new MySqlCommand(sql, conn);
            for (int i = 0; i < args.Length; i++) cmd.Parameters.AddWithValue("@p" + i, args[i]);
            return run(cmd);
        }

        // A client in `jaltavo-yshi-data` (or the given database) and its seqno
        public int Customer(string customer_id, string db = "jaltavo-yshi-data") =>
            Exec($"insert into `{db}`.yshid_client_headers (yshich_id, yshich_name) values (@p0, 'Test Pharmacy')", customer_id);

        // An order of the customer with its output row; each line is (alias, quantity, product type): answers the lines' seqnos
        public int[] Order(int client_seqno, string order_id, string sent, DateTime created, params (string alias, int qty, string type)[] lines)
        {
            int order = OrderHead("jaltavo-yshi-data", client_seqno, order_id, sent, created);
            // The inner Exec runs first and inserts a new product header for each line. Its seqno
            // becomes @p1 of the line insert.
            return lines.Select(l => Exec("insert into `jaltavo-yshi-data`.yshio_order_request_lines (yshioorl_yshioor_seqno, yshioorl_yshiph_seqno, yshioorl_original_alias, yshioorl_quantity) values (@p0, @p1, @p2, @p3)",
                order, Exec("insert into `jaltavo-yshi-data`.yshid_product_headers (yshiph_product_description, yshiph_product_type) values (@p0, @p1)", "Product " + l.alias, l.type), l.alias, l.qty)).ToArray();
        }

        // An order request of the client with its output row, in the given database: answers the request's seqno
        public int OrderHead(string db, int client_seqno, string order_id, string sent, DateTime created)
        {
            int order = Exec($"insert into `{db}`.yshio_order_requests (yshioor_id) values (@p0)", order_id);
            // Has no column list, so the values follow the table's column order: request seqno,
            // then client seqno.
            Exec($"insert into `{db}`.yshio_order_request_clients values (@p0, @p1)", order, client_seqno);
            // The output row is keyed by the order id rather than the seqno. It carries the
            // creation time and the sent flag (Y, N or P) that the dashboard and lists filter on.
            Exec($"insert into `{db}`.yshio_order_output values (@p0, @p1, @p2)", order_id, created, sent);
            return order;
        }

        // The mail that reached the SMTP server's Maildir for this address, its body decoded when it is one base64 part
        public string Mail(string address)
        {
            // The first file whose headers hold the address wins. Mail from every test lands in
            // the same folder, so each test needs its own address.
            foreach (var file in Directory.GetFiles(Path.Combine(Run, "maildir", "new")))
            {
                string raw = File.ReadAllText(file).Replace("\r\n", "\n");
                // Headers end at the first blank line. CRLF is folded to LF first so that "\n\n"
                // finds it.
                int split = raw.IndexOf("\n\n");
                string head = raw[..split];
                if (!head.Contains(address)) continue;
                // Only a single-part base64 body is decoded. Its line breaks are dropped because
                // MIME wraps base64 text. Multipart mail comes back raw.
                if (head.Contains("base64") && !head.Contains("multipart"))
                    return head + "\n\n" + Encoding.UTF8.GetString(Convert.FromBase64String(raw[split..].Replace("\n", "")));
                return raw;
            }
            // Null when nothing has arrived. Unlike Recorded, this does not wait.
            return null;
        }

        // The lines that a PHP stand-in recorded in stubs/run, once one holds the text (the calls may come after the answer)
        public string Recorded(string file, string text)
        {
            string path = Path.Combine(Run, file), seen = "";
            // Reads at once, then every 200 ms, up to 50 reads (about 10 s). A missing file counts
            // as empty.
            for (int i = 0; i < 50 && !seen.Contains(text); i++, Thread.Sleep(200))
                seen = File.Exists(path) ? File.ReadAllText(path) : "";
            // Only the lines that hold the text, joined with "\n". Empty if the text never showed
            // up.
            return string.Join("\n", seen.Split('\n').Where(l => l.Contains(text)));
        }
    }

    /// <summary>
    /// Every class in the "api" collection shares one ApiFixture, and so one host. xUnit runs those
    /// classes one after another.
    /// </summary>
    [CollectionDefinition("api")]
    public class ApiCollection : ICollectionFixture<ApiFixture> { }
}
