/*
 * Drives the app started by host.sh as a POS client would: one Host is shared as an xUnit
 * collection fixture, started in the constructor and stopped on dispose. Requests are signed in
 * Send from headers plus a content string, which is the sorted query for GET and the raw JSON for
 * POST. Tests read what a request wrote by taking JournalMark before it and JournalSince after it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using Carpa.Web.Ajax;
using Carpa.Web.Script;
using Xunit;

namespace DalvoNia.Tests
{
    /// <summary>
    /// The started app (host.sh) and a POS client for it: signed requests as the POS sends them,
    /// and the SQL Server stand-in's journal.
    /// </summary>
    public class Host : IDisposable
    {
        /// <summary>
        /// Resolved once per test process, and both host.sh and the journal path are located
        /// relative to it.
        /// </summary>
        public static readonly string Root = FindRoot();
        /// <summary>
        /// The port comes from the PORT environment variable and falls back to 8090, so it must
        /// match the port host.sh listens on.
        /// </summary>
        private static readonly string Base = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("PORT") ?? "8090") + "/api/";
        private readonly HttpClient http = new HttpClient();
        /// <summary>
        /// Cached after the first login, so every test in the collection shares one session.
        /// </summary>
        private string token;

        /// <summary>
        /// A freshly started app: the tests change its stand-in's rows (e.g. unbinding POS2).
        /// </summary>
        public Host()
        {
            // A non-zero exit from host.sh throws here, which fails every test in the collection
            // before any request is sent.
            Run("start");
        }

        public void Dispose()
        {
            Run("stop");
        }

        private static string FindRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test binaries until a directory holds the solution file; TrimEnd
            // is needed because GetDirectoryName of a path ending in a slash returns the same
            // directory.
            while (!File.Exists(Path.Combine(dir, "DalvoNia.slnx")))
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            return dir;
        }

        private static void Run(string verb)
        {
            // Blocks until the script ends, so the app is up, or down, before the constructor or
            // Dispose returns.
            var process = Process.Start(new ProcessStartInfo("bash", "host.sh " + verb) { WorkingDirectory = Root, UseShellExecute = false });
            process.WaitForExit();
            if (process.ExitCode != 0)
                throw new Exception("host.sh " + verb + " failed");
        }

        /// <summary>
        /// The token of the seeded operator on the seeded POS1.
        /// </summary>
        public string Token
        {
            // Logs in at most once per Host, on first use.
            get { return token ?? (token = Login("POS1", "123").GetValue<string>("token")); }
        }

        public IHashObject Login(string posName, string password)
        {
            // Passes a null token, which Post turns into an empty signtoken header; the body is
            // built by string concatenation, so the arguments are inserted without JSON escaping.
            return Post("Account/Login", "{\"DbName\":\"POSDB\",\"Etypeid\":\"001\",\"Password\":\"" + password + "\",\"MenID\":\"1\",\"PosName\":\"" + posName + "\"}", null);
        }

        public IHashObject Get(string action, string query = "", string signToken = "", Action<HttpRequestMessage> change = null)
        {
            // Ordinal order makes the signed text independent of the order of the pairs in the
            // query.
            var pairs = new SortedDictionary<string, string>(StringComparer.Ordinal);
            foreach (string pair in query.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] kv = pair.Split('=');
                // Values are signed unescaped while the URL keeps them escaped, and a repeated key
                // keeps its last value.
                pairs[kv[0]] = Uri.UnescapeDataString(kv[1]);
            }
            // For example, query b=2&a=1 is signed as a1b2.
            string content = string.Concat(pairs.Select(p => p.Key + p.Value));
            return Send(new HttpRequestMessage(HttpMethod.Get, Base + action + (query == "" ? "" : "?" + query)), content, signToken, change);
        }

        public IHashObject Post(string action, string json, string signToken = "", Action<HttpRequestMessage> change = null)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, Base + action) { Content = new StringContent(json, Encoding.UTF8, "application/json") };
            return Send(request, json, signToken ?? "", change);
        }

        private IHashObject Send(HttpRequestMessage request, string content, string signToken, Action<HttpRequestMessage> change)
        {
            // Milliseconds since the Unix epoch, in UTC.
            string timestamp = ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds).ToString();
            string nonce = Guid.NewGuid().ToString("N");
            request.Headers.Add("timestamp", timestamp);
            request.Headers.Add("nonce", nonce);
            request.Headers.Add("version", DLL.Utils.AppUtils.Ver_App);
            request.Headers.Add("signtoken", signToken);
            request.Headers.Add("public_test", "1");
            // The trailing "1" matches the public_test header sent above, and the signtoken is
            // part of the signed text, so a token changed after signing breaks the signature.
            request.Headers.Add("signature", Sign(timestamp + nonce + signToken + content + "1"));
            // Runs after the signature is computed, so a test can alter headers or the body of an
            // already signed request.
            change?.Invoke(request);
            // Waits synchronously, and the answer is parsed whatever the HTTP status is, so errors
            // come back as errorcode fields.
            string body = http.SendAsync(request).Result.Content.ReadAsStringAsync().Result;
            return JavaScriptSerializer.CreateInstance().Deserialize<IHashObject>(body);
        }

        public static string Json(object value)
        {
            return JavaScriptSerializer.CreateInstance().Serialize(value);
        }

        /// <summary>
        /// Row i of the list under key in an answer.
        /// </summary>
        public static IHashObject Row(IHashObject answer, string key, int i = 0)
        {
            return (IHashObject)answer.GetValue<object[]>(key)[i];
        }

        /// <summary>
        /// Three rounds of MD5 over the sorted characters, upper-case hex.
        /// </summary>
        public static string Sign(string text)
        {
            for (int i = 0; i < 3; i++)
            {
                // Each round sorts the characters of the previous text, so from the second round
                // on the input is 32 sorted hex characters and the result is always 32 upper-case
                // hex characters.
                byte[] hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(string.Concat(text.OrderBy(c => c))));
                text = string.Concat(hash.Select(b => b.ToString("X2")));
            }
            return text;
        }

        private static string JournalPath
        {
            get { return Path.Combine(Root, "003_DalvoNia", "App_Data", "journal.txt"); }
        }

        /// <summary>
        /// The journal's length now, to read what a request adds.
        /// </summary>
        public long JournalMark()
        {
            // Returns 0 before the journal exists, so JournalSince then reads from its start.
            return File.Exists(JournalPath) ? new FileInfo(JournalPath).Length : 0;
        }

        public string JournalSince(long mark)
        {
            // Shared read and write access is needed because the app may keep the journal open
            // while writing it.
            using (var stream = new FileStream(JournalPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                stream.Position = mark;
                return new StreamReader(stream, Encoding.UTF8).ReadToEnd();
            }
        }
    }

    /// <summary>
    /// Classes marked Collection("host") share one Host and do not run in parallel with each other.
    /// </summary>
    [CollectionDefinition("host")]
    public class HostCollection : ICollectionFixture<Host>
    {
    }
}
