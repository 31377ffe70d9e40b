/*
 * Runs end-to-end checks of the link checker: each test opens a real Form1, sets its options and
 * clicks its buttons through reflection, then pumps the message loop until the run ends. Sites are
 * HttpListener instances on free loopback ports, and Boxes answers the save dialog and records and
 * closes the message boxes the form raises. Parallel runs are turned off because the tests share
 * the exe configuration file, Application.OpenForms and the test thread's synchronization context.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Timer = System.Windows.Forms.Timer;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SiteLinkChecker.Tests {
    /// <summary>
    /// Drives a shown Form1 as Program starts it, against sites served on 127.0.0.1.
    /// Form1's members are private, so its controls and handlers are reached by reflection.
    /// </summary>
    public class Form1Tests {
        /// <summary>
        /// NonPublic is included so private fields and methods of Form1 and frmInfo can be read,
        /// written and invoked.
        /// </summary>
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        /// <summary>
        /// Installs a WindowsFormsSynchronizationContext on the test thread, so anything posted to
        /// the current context is delivered by this thread's message loop, which Pump and DoEvents
        /// drive. Show raises Load, and DoEvents then handles the queued messages before a test
        /// reads the controls.
        /// </summary>
        static Form1 Open() {
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            Form1 f = new Form1();
            f.Show();
            Application.DoEvents();
            return f;
        }

        /// <summary>
        /// GetField returns null for an unknown name, so a misspelt field fails with
        /// NullReferenceException, and a field of the wrong type fails with InvalidCastException.
        /// </summary>
        static T Get<T>(object o, string name) => (T)o.GetType().GetField(name, Members).GetValue(o);

        /// <summary>
        /// Polls the condition, handling pending messages between checks, and fails the test once
        /// 30 seconds have passed; the 10 ms sleep keeps the loop from spinning.
        /// </summary>
        static void Pump(Func<bool> done) {
            DateTime limit = DateTime.Now.AddSeconds(30);
            while (!done()) {
                Assert.True(DateTime.Now < limit, "timed out");
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Treats btnStart being enabled again as the end of a run, whether it finished, was
        /// cancelled or stopped on an error.
        /// </summary>
        static void Check(Form1 f, string url) {
            Get<TextBox>(f, "txtURL").Text = url;
            Get<Button>(f, "btnStart").PerformClick();
            Pump(() => Get<Button>(f, "btnStart").Enabled);
        }

        static DataGridView Grid(Form1 f) => Get<DataGridView>(f, "dataGridView1");

        /// <summary>Each row as result|status|outSite|original|convert|page.</summary>
        static List<string> Rows(Form1 f) => Grid(f).Rows.Cast<DataGridViewRow>().Select(r =>
            string.Join("|", new[] { "result", "statusCode", "outSite", "original", "convert", "page" }.Select(c => r.Cells[c].Value))).ToList();

        /// <summary>
        /// The url key must already exist in the exe config, otherwise the indexer returns null and
        /// the assignment throws; the value is saved before Open so that it is in place when the
        /// form loads.
        /// </summary>
        [Fact]
        public void StartLoadsTheConfiguredUrl() {
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            config.AppSettings.Settings["url"].Value = "http://localhost/from-config";
            config.Save();
            using Form1 f = Open();
            Assert.Equal("http://localhost/from-config", Get<TextBox>(f, "txtURL").Text);
        }

        /// <summary>
        /// Single fails unless exactly one frmInfo is open, so the click must open one window,
        /// owned by the main form and not shown modally.
        /// </summary>
        [Fact]
        public void InfoOpensAnOwnedModelessWindowWithTheVersion() {
            using Form1 f = Open();
            Get<Button>(f, "btnInfo").PerformClick();
            using frmInfo info = Application.OpenForms.OfType<frmInfo>().Single();
            Assert.Same(f, info.Owner);
            Assert.False(info.Modal);
            string version = typeof(Form1).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion;
            Assert.Equal("SiteLinkChecker " + version, Get<Label>(info, "lblProduct").Text);
        }

        /// <summary>
        /// The root page has links in double, single and no quotes, a link inside an HTML comment,
        /// a frame source, a mailto link and a subfolder whose page links back with .. and a single
        /// dot.
        /// </summary>
        [Fact]
        public void CheckListsEveryLinkWithItsResult() {
            using Site site = new Site(new Dictionary<string, string> {
                ["/"] = "<a href=\"good.html\">g</a><a href='missing.html'>m</a><a href=doc.pdf>p</a><a href=\"img.png\">i</a>" +
                        "<!-- <a href=\"hidden.html\">h</a> --><frameset><frame src=\"framed.html\"></frameset>" +
                        "<a href=\"mailto:a@b.c\">@</a><a href=\"sub/\">s</a>",
                ["/good.html"] = "ok", ["/doc.pdf"] = "pdf", ["/img.png"] = "png", ["/framed.html"] = "ok",
                ["/sub/"] = "<a href=\"..\">u</a><a href=\".\">d</a>",
            });
            using Form1 f = Open();
            // Without this option only error rows are shown, as the filter test demonstrates.
            Get<RadioButton>(f, "rbShowAll").Checked = true;
            Check(f, site.Root);
            // The label holds the completion text once the run ends.
            Assert.Equal("終了", Get<Label>(f, "lblCurrentURL").Text);
            string r = site.Root;
            // Both sides are sorted because the order of the rows is not fixed. The hidden and
            // mailto links are expected to produce no rows. From page {r}sub/, .. resolves to {r}
            // and . resolves to {r}sub/. The 404 link gets ×, the pdf F, the png G, and the
            // remaining links ○, with the outSite column empty because every link is on the same
            // host.
            Assert.Equal(new[] {
                $"×|404||missing.html|{r}missing.html|{r}",
                $"○|200||framed.html|{r}framed.html|{r}",
                $"○|200||good.html|{r}good.html|{r}",
                $"F|200||doc.pdf|{r}doc.pdf|{r}",
                $"G|200||img.png|{r}img.png|{r}",
                $"○|200||sub/|{r}sub/|{r}",
                $"○|200||..|{r}|{r}sub/",
                $"○|200||.|{r}sub/|{r}sub/",
            }.OrderBy(x => x), Rows(f).OrderBy(x => x));
            // After a run, the URL that was checked is expected to be written back to the url
            // setting.
            Assert.Equal(site.Root, ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings.Settings["url"].Value);
        }

        /// <summary>
        /// With the box ticked, the link to the other host is requested and marked ○ in the outSite
        /// column, but the link on that page is not followed, so there is exactly one row. With the
        /// box cleared, the external link is expected to produce no row at all.
        /// </summary>
        [Fact]
        public void OtherHostsAreCheckedOnlyWhenTicked() {
            using Site other = new Site(new Dictionary<string, string> { ["/ext.html"] = "<a href=\"more.html\">m</a>" });
            using Site site = new Site(new Dictionary<string, string> { ["/"] = $"<a href=\"{other.Root}ext.html\">e</a>" });
            using Form1 f = Open();
            Get<RadioButton>(f, "rbShowAll").Checked = true;
            Get<CheckBox>(f, "ckbExternalSiteLink").Checked = true;
            Check(f, site.Root);
            Assert.Equal(new[] { $"○|200|○|{other.Root}ext.html|{other.Root}ext.html|{site.Root}" }, Rows(f));
            Get<CheckBox>(f, "ckbExternalSiteLink").Checked = false;
            Check(f, site.Root);
            Assert.Empty(Rows(f));
        }

        /// <summary>
        /// The default filter shows only the 404 row. Choosing show-all fills in all four rows
        /// without a new run. Sorting by convert in descending order gives missing, img, good, doc,
        /// and the colours are checked again after each change.
        /// </summary>
        [Fact]
        public void ErrorsOnlyAndAllFilterAndColourTheRows() {
            using Site site = new Site(new Dictionary<string, string> {
                ["/"] = "<a href=\"good.html\">g</a><a href=\"missing.html\">m</a><a href=\"doc.pdf\">p</a><a href=\"img.png\">i</a>",
                ["/good.html"] = "ok", ["/doc.pdf"] = "pdf", ["/img.png"] = "png",
            });
            using Form1 f = Open();
            Check(f, site.Root);
            Assert.Equal(new[] { "×" }, Grid(f).Rows.Cast<DataGridViewRow>().Select(x => x.Cells["result"].Value));
            AssertColours(f);
            Get<RadioButton>(f, "rbShowAll").Checked = true;
            Assert.Equal(4, Grid(f).Rows.Count);
            AssertColours(f);
            Grid(f).Sort(Grid(f).Columns["convert"], System.ComponentModel.ListSortDirection.Descending);
            Assert.Equal(site.Root + "missing.html", Grid(f).Rows[0].Cells["convert"].Value);
            AssertColours(f);
        }

        /// <summary>
        /// Every cell, not only the row, must carry the colour for its result: pink for ×, aqua for
        /// F, light green for G and no colour for ○. A result outside these four throws
        /// KeyNotFoundException.
        /// </summary>
        static void AssertColours(Form1 f) {
            var colours = new Dictionary<string, Color> { ["×"] = Color.Pink, ["F"] = Color.Aqua, ["G"] = Color.LightGreen, ["○"] = Color.Empty };
            foreach (DataGridViewRow row in Grid(f).Rows) {
                Color expected = colours[(string)row.Cells["result"].Value];
                Assert.All(row.Cells.Cast<DataGridViewCell>(), c => Assert.Equal(expected, c.Style.BackColor));
            }
        }

        /// <summary>
        /// Twenty pages, each answered after a 200 ms delay, keep the run going long enough to
        /// cancel it. The test waits until the label shows a page URL, so the run is past the root
        /// page before Cancel is clicked.
        /// </summary>
        [Fact]
        public void CancelStopsTheCheckAndShowsNothing() {
            var pages = Enumerable.Range(1, 20).ToDictionary(i => $"/p{i}.html", i => "ok");
            pages["/"] = string.Concat(pages.Keys.Select(p => $"<a href=\"{p}\">x</a>"));
            using Site site = new Site(pages, delayMs: 200);
            using Form1 f = Open();
            Get<RadioButton>(f, "rbShowAll").Checked = true;
            Get<TextBox>(f, "txtURL").Text = site.Root;
            Get<Button>(f, "btnStart").PerformClick();
            Pump(() => Get<Label>(f, "lblCurrentURL").Text.EndsWith(".html"));
            Get<Button>(f, "btnCancel").PerformClick();
            Pump(() => Get<Button>(f, "btnStart").Enabled);
            // After a cancel the grid is expected to be empty, the cancel message shown, Start and
            // the URL box enabled and Cancel disabled.
            Assert.Equal("キャンセルされました。", Get<Label>(f, "lblCurrentURL").Text);
            Assert.True(Get<Button>(f, "btnStart").Enabled && Get<TextBox>(f, "txtURL").Enabled);
            Assert.False(Get<Button>(f, "btnCancel").Enabled);
            Assert.Equal(0, Grid(f).Rows.Count);
        }

        /// <summary>
        /// The single-quoted href contains a double quote, and the expected convert value {r}q
        /// shows the link being cut at that quote. Because of the default filter only the 404 row
        /// is written. The file begins with a UTF-8 byte order mark, every field is quoted,
        /// embedded quotes are doubled and the header row comes first.
        /// </summary>
        [Fact]
        public void SaveCsvWritesTheShownRowsQuoted() {
            using Site site = new Site(new Dictionary<string, string> {
                ["/"] = "<a href=\"good.html\">g</a><a href='q\"x.html'>q</a>", ["/good.html"] = "ok",
            });
            // A GUID file name keeps runs from colliding in the temp folder.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".csv");
            using Form1 f = Open();
            Check(f, site.Root);
            using (Boxes boxes = new Boxes(path)) {
                // The click returns only after the save dialog closes; the WinForms timer in Boxes
                // still ticks inside the dialog's modal loop and accepts it.
                Get<Button>(f, "btnSaveCSV").PerformClick();
            }
            string r = site.Root;
            Assert.Equal("\uFEFF\"結果\",\"status\",\"外部\",\"エラー\",\"元々のURL\",\"解釈したURL\",\"ページ\"" + Environment.NewLine +
                         $"\"×\",\"404\",\"\",\"\",\"q\"\"x.html\",\"{r}q\",\"{r}\"" + Environment.NewLine, Encoding.UTF8.GetString(File.ReadAllBytes(path)));
            File.Delete(path);

            // A page without links gives no rows, so saving must show a no-data message and write
            // no file.
            Check(f, r + "good.html");
            using (Boxes boxes = new Boxes(path)) {
                Get<Button>(f, "btnSaveCSV").PerformClick();
                Pump(() => boxes.Seen.Count > 0);
                Assert.Contains("データがありません。", boxes.Seen[0]);
            }
            Assert.False(File.Exists(path));
        }

        [Fact]
        public void BadInputShowsAnErrorAndEnablesTheInputsAgain() {
            // The port was free a moment ago and has nothing listening, so requesting it is
            // expected to fail with a connection error.
            int closedPort = Site.FreePort();
            var cases = new Dictionary<string, string> {
                ["ftp://localhost/x"] = "FTPには対応していません。",
                ["not a url"] = "URLのフォーマットが不正です。",
                [$"http://127.0.0.1:{closedPort}/"] = $"http://127.0.0.1:{closedPort}のエラーです",
            };
            using Form1 f = Open();
            foreach (var c in cases) {
                using Boxes boxes = new Boxes(null);
                Check(f, c.Key);
                Assert.Contains(c.Value, boxes.Seen[0]);
                Assert.True(Get<TextBox>(f, "txtURL").Enabled && !Get<Button>(f, "btnCancel").Enabled);
            }
        }

        /// <summary>
        /// The private fields are set directly, so calcURL runs without any request being made.
        /// Each call receives a Match with a url group plus the page the link came from. The
        /// expected keys show fragments removed, query strings kept, and ./, ../ and leading /
        /// resolved against the page's folder.
        /// </summary>
        [Fact]
        public void CalcUrlResolvesLinksAgainstTheCurrentPage() {
            using Form1 f = Open();
            FieldInfo current = typeof(Form1).GetField("_strCurrentURL", Members);
            typeof(Form1).GetField("_Host", Members).SetValue(f, "http://h");
            MethodInfo calc = typeof(Form1).GetMethod("calcURL", Members);
            void Link(string url, string page) => calc.Invoke(f, new object[] { Regex.Match(url, "(?<url>.+)"), page });

            current.SetValue(f, "http://h/a/b/page.html");
            foreach (string link in new[] { "./dot.html", "../up.html", "../../top.html", "/root.html", "plain.html?q=1#f", "http://h/abs.html#f" }) {
                Link(link, "http://h/a/b/page.html");
            }
            current.SetValue(f, "http://h/a/b/");
            Link("../up2.html", "http://h/a/b/");
            Link("plain2.html", "http://h/a/b/");
            Link("./dot.html", "http://h/a/b/page.html");
            Link("./dot.html", "http://h/a/b/");

            IDictionary urls = Get<IDictionary>(f, "_URLs");
            Assert.Equal(new[] {
                "http://h/a/b/dot.html", "http://h/a/up.html", "http://h/top.html", "http://h/root.html",
                "http://h/a/b/plain.html?q=1", "http://h/abs.html", "http://h/a/up2.html", "http://h/a/b/plain2.html",
            }.OrderBy(x => x), urls.Keys.Cast<string>().OrderBy(x => x));
            // Three calls resolve to dot.html, and two of them use the same link from the same
            // page, so the test expects two LinkInfo entries.
            object dot = urls["http://h/a/b/dot.html"];
            Assert.Equal(2, ((IList)dot.GetType().GetProperty("LinkInfo").GetValue(dot)).Count);
        }

        [Fact]
        public void MyUriEncodeEscapesOnce() {
            using Form1 f = Open();
            // A space becomes %20, and an existing %20 is left as it is rather than becoming
            // %2520.
            Assert.Equal("http://h/a%20b.html", f.myUriEncode("http://h/a b.html"));
            Assert.Equal("http://h/a%20b.html", f.myUriEncode("http://h/a%20b.html"));
        }

        /// <summary>
        /// Answers every modal box while it lives: a save dialog gets the path and is accepted,
        /// any other box has its text recorded and is closed.
        /// </summary>
        sealed class Boxes : IDisposable {
            public readonly List<string> Seen = new List<string>();
            /// <summary>
            /// This WinForms timer ticks on the UI thread, including inside modal loops, which is
            /// what lets it answer boxes opened during PerformClick.
            /// </summary>
            readonly Timer _timer = new Timer { Interval = 50 };

            public Boxes(string savePath) {
                _timer.Tick += (s, e) => {
                    // The list is copied first because closing a box changes Application.OpenForms
                    // while it is being enumerated.
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(x => x.Modal).ToList()) {
                        // A save dialog is recognised by a combo box whose text ends in .csv.
                        ComboBox name = All(box).OfType<ComboBox>().FirstOrDefault(c => c.Text.EndsWith(".csv"));
                        if (name != null && savePath != null) {
                            name.Text = savePath;
                            ((Button)box.AcceptButton).PerformClick();
                            continue;
                        }
                        // The box's string fields, private ones included, are joined with | so
                        // that tests can search them for the message text.
                        Seen.Add(string.Join("|", box.GetType().GetFields(Members).Where(x => x.FieldType == typeof(string)).Select(x => x.GetValue(box))));
                        box.Close();
                    }
                };
                _timer.Start();
            }

            /// <summary>
            /// Visits every descendant depth first, each control before its own children.
            /// </summary>
            static IEnumerable<Control> All(Control c) => c.Controls.Cast<Control>().SelectMany(x => All(x).Prepend(x));

            /// <summary>
            /// Disposing stops the timer, so boxes opened after the using block are no longer
            /// answered.
            /// </summary>
            public void Dispose() => _timer.Dispose();
        }

        /// <summary>A small site on 127.0.0.1: path to body; other paths answer 404. Only paths
        /// ending in / or .html are sent as HTML.</summary>
        sealed class Site : IDisposable {
            /// <summary>
            /// Ends with a slash, so page paths can be appended directly.
            /// </summary>
            public readonly string Root;
            readonly HttpListener _listener = new HttpListener();

            /// <summary>
            /// A background thread accepts requests, and each request is answered on the thread
            /// pool after delayMs, so slow responses do not block the next accept. Unknown paths
            /// get status 404 with the body not found.
            /// </summary>
            public Site(Dictionary<string, string> pages, int delayMs = 0) {
                Root = $"http://127.0.0.1:{FreePort()}/";
                _listener.Prefixes.Add(Root);
                _listener.Start();
                new Thread(() => {
                    while (true) {
                        HttpListenerContext ctx;
                        // GetContext throws once Dispose closes the listener, which ends the
                        // accept loop.
                        try { ctx = _listener.GetContext(); } catch { return; }
                        ThreadPool.QueueUserWorkItem(_ => {
                            Thread.Sleep(delayMs);
                            string path = ctx.Request.Url.AbsolutePath;
                            bool found = pages.TryGetValue(path, out string body);
                            byte[] bytes = Encoding.UTF8.GetBytes(body ?? "not found");
                            ctx.Response.StatusCode = found ? 200 : 404;
                            if (path.EndsWith("/") || path.EndsWith(".html")) ctx.Response.ContentType = "text/html; charset=utf-8";
                            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                            ctx.Response.Close();
                        });
                    }
                }) { IsBackground = true }.Start();
            }

            /// <summary>
            /// Binding port 0 lets the system pick a free port, which is released again at once;
            /// another process could take it before it is used.
            /// </summary>
            public static int FreePort() {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                return port;
            }

            public void Dispose() => _listener.Close();
        }
    }
}
