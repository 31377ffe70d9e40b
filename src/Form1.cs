/*
 * Crawls a website from the URL typed by the user, checks the HTTP status of every link found on
 * its pages, and shows one row per link and referring page in a filterable, colour-coded grid that
 * can be saved as CSV. btnStart_Click drives the crawl: it fetches a page, pulls href and frame
 * src values out of the HTML with regular expressions, and hands each one to calcURL, which
 * resolves it against _Host and _strCurrentURL and records it in _URLs. _URLs is both the result
 * store and the work queue: an entry whose Result is still null has not been fetched, and the loop
 * keeps picking such entries until none is left. Only pages on the starting host are parsed for
 * more links, and other hosts are fetched only for their status. When the crawl ends, _URLs is
 * flattened into _dt and shown through _dv, and showResult and Completed apply the filter and the
 * row colours, which are applied again after each sort or filter change.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Security.Authentication;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace SiteLinkChecker {
    public partial class Form1 : Form {
        /// <summary>
        /// Column names of _dt. They must equal the DataPropertyName of the grid columns set in the
        /// designer, because the grid binds by those names and the click handler compares column
        /// names with CONST_DATATABLE_CONVERT and CONST_DATATABLE_PAGE.
        /// </summary>
        private readonly string CONST_DATATABLE_RESULT = "result";
        private readonly string CONST_DATATABLE_STATUSCODE = "statusCode";
        private readonly string CONST_DATATABLE_ORIGINAL = "original";
        private readonly string CONST_DATATABLE_CONVERT = "convert";
        private readonly string CONST_DATATABLE_PAGE = "page";
        private readonly string CONST_DATATABLE_OUTSITE = "outSite";
        private readonly string CONST_DATATABLE_ERROR_MESSAGE = "errorMessage";
        /// <summary>
        /// Lower-case suffixes checked by NoExt. A target that returned OK and ends with one of
        /// them is shown with the CONST_GAZO mark instead of CONST_OK.
        /// </summary>
        private string[] _noExt = { ".bmp", ".tiff", ".png", ".jpg", ".jpeg", ".gif", ".tif" };
        /// <summary>
        /// Suffixes checked by OkExt. An OK target ending with one of them is shown with
        /// CONST_FILE. The test is a plain suffix match, so "report.pdf?v=1" does not match.
        /// </summary>
        private string[] _okExt = { ".pdf", ".xml", ".txt", ".csv", ".zip", ".doc", ".xls", ".docx", ".dotx", ".docm", ".dotm", ".xlsx", ".xltx", ".xlsm", ".xltm", ".ppt", ".lzh", ".exe", ".mdb", ".swf", ".dll", ".accdb" };
        /// <summary>
        /// URL of the page being parsed. calcURL resolves relative links against its directory, so
        /// it must be set before that page's links are passed in. For the start page it is the part
        /// up to the last slash, and for later pages it is the URL up to any ? or #.
        /// </summary>
        private string _strCurrentURL = string.Empty;
        /// <summary>
        /// Exact key in _URLs of the URL being fetched or parsed. The crawl loop sets it to empty
        /// when no unfetched entry is left, and that ends the run.
        /// </summary>
        private string _strCurrentPath = string.Empty;
        private string _Host = string.Empty;
        /// <summary>
        /// Completed also matches these marks for colouring, and showResult filters on CONST_BAD.
        /// </summary>
        private const string CONST_OK = "○";
        private const string CONST_BAD = "×";
        private const string CONST_HATENA = "△";
        private const string CONST_GAZO = "G";
        private const string CONST_FILE = "F";
        private const Int32 CONST_TIMEOUT_PERIOD = 10000; // 10secs
        /// <summary>
        /// One handler shared by every HttpClient made in btnStart_Click. Its TLS setting is
        /// applied in Form1_Load, before any request goes through it.
        /// </summary>
        private HttpClientHandler _handler = new HttpClientHandler();
        /// <summary>
        /// Every URL found so far, keyed by its resolved form without fragment. Each run replaces
        /// it with a case-insensitive dictionary.
        /// </summary>
        private Dictionary<string, LinkURLUnit> _URLs = new Dictionary<string, LinkURLUnit>();
        /// <summary>
        /// Results table, filled once a crawl ends. _dv is its default view, which the grid is
        /// bound to and which showResult filters.
        /// </summary>
        private DataTable _dt = new DataTable();
        private DataView _dv = new DataView();
        /// <summary>
        /// Set by the Cancel button. The crawl loop reads it only after a request that returned a
        /// status below 400.
        /// </summary>
        private bool _cancel;

        /// <summary>
        /// State of one target URL. A null Result marks an entry not yet fetched, which is what the
        /// crawl loop looks for. StatusCode stays 0 when no response came back, and ErrorMessage
        /// holds the exception text of a failed request.
        /// </summary>
        private class LinkURLUnit {
            ResultType? result = null;
            int statusCode = 0;
            bool outSite = false;
            /// <summary>
            /// One record per page that links to this target. AlreadyStoredPageURL keeps it to a
            /// single record per page.
            /// </summary>
            List<MyLink> linkInfo = new List<MyLink>();
            string errorMessage = string.Empty;

            public LinkURLUnit() { }
            public LinkURLUnit(ResultType result) {
                this.Result = result;
            }

            //スプレッドにでるやつ
            public List<MyLink> LinkInfo {
                get { return this.linkInfo; }
                set { this.linkInfo = value; }
            }

            public int StatusCode {
                get { return this.statusCode; }
                set { this.statusCode = value; }
            }
            public ResultType? Result {
                get { return this.result; }
                set { this.result = value; }
            }
            public bool OutSite {
                get { return this.outSite; }
                set { this.outSite = value; }
            }
            public string ErrorMessage {
                get { return this.errorMessage; }
                set { this.errorMessage = value; }
            }

        }
        /// <summary>
        /// Outcome of a target. The row builder turns each value into a mark in the result column,
        /// and an OK target whose URL ends with a listed file or image suffix gets the CONST_FILE
        /// or CONST_GAZO mark instead.
        /// </summary>
        private enum ResultType {
            UNKNOWN,
            OK,
            BAD,
            NOEXT,
            OKEXT
        }

        /// <summary>
        /// Where a target was seen: the href or src text as written, that text passed through
        /// myUriEncode, and the page that contains it.
        /// </summary>
        private struct MyLink {
            public string originalLink;     //<a title="(.+)" href="(.+)"> の cap 2
            public string recognizedLink;   //2 return myUriEncode(2)
            public string pageURL;          //PageのURL
        }

        public Form1() {
            InitializeComponent();
        }

        //----------------------
        // 関数
        //----------------------
        /// <summary>
        /// コンフィグファイルより、URLを取得する
        /// </summary>
        /// <returns></returns>
        private bool loadConfig() {
            // A missing "url" setting makes the indexer give null, so reading Value throws and the
            // catch shows the message. An empty value leaves the textbox text set in the designer.
            try {
                Configuration configFile = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

                if (!string.IsNullOrEmpty(configFile.AppSettings.Settings["url"].Value)) {
                    txtURL.Text = configFile.AppSettings.Settings["url"].Value;
                }
                return true;
            }
            catch (Exception exp) {
                showErrorMessage(exp.Message);
                return false;
            }
        }

        /// <summary>
        /// コンフィグファイルへ、URLを保存する
        /// </summary>
        /// <returns></returns>
        private bool saveConfig() {
            try {
                Configuration configFile = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                // The typed text is stored before its format is checked, so the next start shows
                // it even when this run is refused.
                configFile.AppSettings.Settings["url"].Value = txtURL.Text;
                configFile.Save();
                return true;
            }
            catch (Exception exp) {
                showErrorMessage(exp.Message);
                return false;
            }
        }

        /// <summary>
        /// The match is unanchored and ignores case, so "text/html; charset=utf-8" matches. The
        /// caller passes an empty string when there is no Content-Type, and that does not match.
        /// </summary>
        private bool CheckType(string contentType) {
            Regex checkRegex = new Regex("text/html", RegexOptions.IgnoreCase);
            return checkRegex.IsMatch(contentType);
        }

        /// <summary>
        /// スプレッドにすでに追加をしている(していれば、でなければ、しない物)
        /// </summary>
        /// <param name="strPageURL"></param>
        /// <param name="info"></param>
        /// <returns></returns>
        private bool AlreadyStoredPageURL(string strPageURL, List<MyLink> info) {
            // Case-insensitive linear search over the pages already recorded for one target.
            // calcURL uses it so that a page linking to the same target several times leaves only
            // its first link in the list.
            foreach (MyLink link in info) {
                if (strPageURL.ToLower() == link.pageURL.ToLower()) return true;
            }

            return false;
        }

        /// <summary>
        /// Resolves one href or src match found on page strURL into an absolute URL, strips any
        /// fragment, and records it in _URLs, either as a new unfetched entry or as one more
        /// referring page of an existing entry. Absolute links on another host are kept only when
        /// the external-link box is ticked, and they are flagged OutSite. Relative links are
        /// resolved with plain string work against _strCurrentURL and _Host, not with Uri.
        /// </summary>
        private void calcURL(Match mURL, string strURL) {
            string strURIstring = string.Empty;
            string strTmp = string.Empty;
            string strOriginal = string.Empty;
            Regex regHost = new Regex("^(?<host>https?://[^/]+)", RegexOptions.IgnoreCase);
            Regex regHttp = new Regex("(?<url>https?://[^#\"'\\s]+)", RegexOptions.IgnoreCase);
            // Matches any leading scheme such as "mailto:", so that such links can be left out.
            Regex regScheme = new Regex("^[a-z][a-z0-9+.-]*:", RegexOptions.IgnoreCase);
            Match mHost;

            if (mURL.Success) {
                //# 対象URLが有効データならば
                strURIstring = mURL.Groups["url"].Value;
                strOriginal = strURIstring;
                // A protocol-relative link "//host/path" takes the scheme of _Host.
                if (strURIstring.StartsWith("//")) {
                    strURIstring = _Host.Remove(_Host.IndexOf("//")) + strURIstring;
                }
                mHost = regHost.Match(strURIstring);
                if (mHost.Success) {
                    //絶対パス記述
                    //## 対象ドメインのURLならば
                    if (mHost.Groups["host"].Value.ToLower() == _Host.ToLower()) {
                        strURIstring = regHttp.Match(strURIstring).Groups["url"].Value;
                        LinkURLUnit value = null;
                        if (_URLs.TryGetValue(strURIstring, out value)) {
                            //### まだ記録していなければ
                            if (!AlreadyStoredPageURL(strURL, value.LinkInfo)) {
                                MyLink link = new MyLink {
                                    originalLink = strOriginal,
                                    recognizedLink = myUriEncode(strOriginal),
                                    pageURL = strURL
                                };
                                value.LinkInfo.Add(link);
                            }
                        }
                        else {
                            //### 初回登録なら
                            _URLs.Add(strURIstring, new LinkURLUnit());
                            MyLink link = new MyLink {
                                originalLink = strOriginal,
                                recognizedLink = myUriEncode(strOriginal),
                                pageURL = strURL
                            };
                            _URLs[strURIstring].LinkInfo.Add(link);
                        }
                    }
                    //## 対象でない外部ドメインを調べるならば
                    else if (ckbExternalSiteLink.Checked) {
                        strURIstring = regHttp.Match(strURIstring).Groups["url"].Value;
                        // Keeps an empty match from being stored as a key.
                        if (strURIstring.Length > 0) {
                            LinkURLUnit value = null;
                            // An entry found again as an external link is flagged OutSite, even if
                            // another branch stored it first.
                            if (_URLs.TryGetValue(strURIstring, out value)) {
                                //### 外部サイト用に印づいていない追加
                                _URLs[strURIstring].OutSite = true;
                                //### １ページに1回だけリンク切れを付加
                                if (!AlreadyStoredPageURL(strURL, value.LinkInfo)) {
                                    MyLink link = new MyLink {
                                        originalLink = strOriginal,
                                        recognizedLink = myUriEncode(strOriginal),
                                        pageURL = strURL
                                    };
                                    _URLs[strURIstring].LinkInfo.Add(link);
                                }
                            }
                            else {
                                //### 初回登録なら
                                _URLs.Add(strURIstring, new LinkURLUnit());
                                MyLink link = new MyLink {
                                    originalLink = strOriginal,
                                    recognizedLink = myUriEncode(strOriginal),
                                    pageURL = strURL
                                };
                                _URLs[strURIstring].LinkInfo.Add(link);
                                _URLs[strURIstring].OutSite = true;
                            }
                        }
                    }
                }
                //相対パス
                else if (strURIstring.StartsWith(".")) {
                    // up counts the ".." segments, and a leading "./" is removed.
                    int up = 0;
                    MyLink linkInfo = new MyLink {
                        originalLink = strOriginal,
                        recognizedLink = myUriEncode(strOriginal),
                        pageURL = strURL
                    };
                    string[] tmp = strURIstring.Split('/');
                    for (int i = 0; i < tmp.Length; i++) {
                        if (tmp[i] == "..") {
                            up++;
                        }
                        else if (i == 0 && tmp[i] == ".") {
                            // Only a leading "./" is removed. i is 0 here, so the first two
                            // characters go, or the one of a lone ".".
                            strURIstring = strURIstring.Remove(i, Math.Min(2, strURIstring.Length));
                        }
                    }

                    strTmp = _strCurrentURL;
                    if (strTmp.EndsWith("/")) {
                        strTmp = strTmp.Remove(strTmp.Length - 1);
                    }
                    else {
                        int fIndex = strTmp.LastIndexOf("/");
                        if (fIndex > 7) {
                            strTmp = strTmp.Remove(fIndex);
                        }
                        else {
                            strTmp = _Host;
                        }
                    }

                    if (up > 0) {
                        // Each "../" is three characters, so this cuts the leading ones. For
                        // "../../img/x.png" up is 2, so 6 characters go and "img/x.png" is left.
                        // A last ".." without its slash leaves nothing. It assumes every ".."
                        // segment comes first.
                        strURIstring = strURIstring.Remove(0, Math.Min(up * 3, strURIstring.Length));
                        for (int i = 0; i < up; i++) {
                            int fIndex = strTmp.LastIndexOf("/");
                            if (fIndex > 7) {
                                strTmp = strTmp.Remove(fIndex);
                            }
                            else {
                                strTmp = _Host;
                                break;
                            }
                        }
                        if (!strTmp.EndsWith("/")) {
                            strTmp += "/";
                        }

                        if (strURIstring.StartsWith("/")) {
                            strURIstring = strURIstring.Substring(1);
                        }

                        strURIstring = strTmp + strURIstring;
                    }
                    else {
                        if (strTmp.EndsWith("/")) {
                            strURIstring = strTmp + strURIstring;
                        }
                        else {
                            strURIstring = strTmp + "/" + strURIstring;
                        }
                    }

                    // Cuts any fragment, then records the target once per referring page, in the
                    // same way as the absolute branch.
                    strURIstring = regHttp.Match(strURIstring).Groups["url"].Value;
                    if (_URLs.TryGetValue(strURIstring, out LinkURLUnit value)) {
                        //## １ページに一回だけ記録
                        if (!AlreadyStoredPageURL(strURL, value.LinkInfo)) {
                            value.LinkInfo.Add(linkInfo);
                        }
                    }
                    else {
                        LinkURLUnit info = new LinkURLUnit();
                        info.LinkInfo.Add(linkInfo);
                        _URLs.Add(strURIstring, info);
                    }
                }
                else if (strURIstring.StartsWith("/")) {
                    //絶対パスで書かれているが、HTMLフォルダでの記載
                    MyLink linkInfo = new MyLink {
                        originalLink = strOriginal,
                        recognizedLink = myUriEncode(strOriginal),
                        pageURL = strURL
                    };
                    if (_Host.EndsWith("/")) {
                        strURIstring = _Host + strURIstring.Substring(1);
                    }
                    else {
                        strURIstring = _Host + strURIstring;
                    }

                    strURIstring = regHttp.Match(strURIstring).Groups["url"].Value;
                    if (_URLs.TryGetValue(strURIstring, out LinkURLUnit value)) {
                        //## １ページに一回だけ記録
                        if (!AlreadyStoredPageURL(strURL, value.LinkInfo)) {
                            value.LinkInfo.Add(linkInfo);
                        }
                    }
                    else {
                        LinkURLUnit info = new LinkURLUnit();
                        info.LinkInfo.Add(linkInfo);
                        _URLs.Add(strURIstring, info);
                    }
                }
                // Links with another scheme, such as mailto:, tel: or javascript:, are not checked.
                else if (!regScheme.IsMatch(strURIstring)) {
                    MyLink linkInfo = new MyLink {
                        originalLink = strOriginal,
                        recognizedLink = myUriEncode(strOriginal),
                        pageURL = strURL
                    };
                    string afterConcat;
                    if (_strCurrentURL.EndsWith("/")) {
                        afterConcat = _strCurrentURL.Remove(_strCurrentURL.Length - 1);
                    }
                    else {
                        afterConcat = _strCurrentURL;
                        int fIndex = afterConcat.LastIndexOf("/");
                        if (fIndex > 7) {
                            afterConcat = afterConcat.Remove(fIndex);
                        }
                        else {
                            afterConcat = _Host;
                        }
                    }

                    if (afterConcat.EndsWith("/")) {
                        strURIstring = afterConcat + strURIstring;
                    }
                    else {
                        strURIstring = afterConcat + "/" + strURIstring;
                    }

                    strURIstring = regHttp.Match(strURIstring).Groups["url"].Value;
                    if (_URLs.TryGetValue(strURIstring, out LinkURLUnit value)) {
                        //## １ページに一回だけ記録
                        if (!AlreadyStoredPageURL(strURL, value.LinkInfo)) {
                            value.LinkInfo.Add(linkInfo);
                        }
                    }
                    else {
                        LinkURLUnit info = new LinkURLUnit();
                        info.LinkInfo.Add(linkInfo);
                        _URLs.Add(strURIstring, info);
                    }
                }
            }
        }

        /// <summary>
        /// Colours whole grid rows by the mark in the first cell, which is the result column: pink
        /// for CONST_BAD, light yellow for CONST_HATENA, light green for CONST_GAZO and aqua for
        /// CONST_FILE, while other rows keep their style. The styles live on the grid rows, not in
        /// _dt, so they are applied again after binding, after sorting and after each filter
        /// change.
        /// </summary>
        private void Completed() {
            for (int i = 0; i < dataGridView1.Rows.Count; i++) {
                if (dataGridView1.Rows[i].Cells[0].Value != null && dataGridView1.Rows[i].Cells[0].Value.ToString() == CONST_BAD) {
                    for (int j = 0; j < dataGridView1.Columns.Count; j++) {
                        dataGridView1.Rows[i].Cells[j].Style.BackColor = Color.Pink;
                    }
                }
                else if (dataGridView1.Rows[i].Cells[0].Value != null && dataGridView1.Rows[i].Cells[0].Value.ToString() == CONST_HATENA) {
                    for (int j = 0; j < dataGridView1.Columns.Count; j++) {
                        dataGridView1.Rows[i].Cells[j].Style.BackColor = Color.LightYellow;
                    }
                }
                else if (dataGridView1.Rows[i].Cells[0].Value != null && dataGridView1.Rows[i].Cells[0].Value.ToString() == CONST_GAZO) {
                    for (int j = 0; j < dataGridView1.Columns.Count; j++) {
                        dataGridView1.Rows[i].Cells[j].Style.BackColor = Color.LightGreen;
                    }
                }
                else if (dataGridView1.Rows[i].Cells[0].Value != null && dataGridView1.Rows[i].Cells[0].Value.ToString() == CONST_FILE) {
                    for (int j = 0; j < dataGridView1.Columns.Count; j++) {
                        dataGridView1.Rows[i].Cells[j].Style.BackColor = Color.Aqua;
                    }
                }
            }
        }
        /// <summary>
        /// Writes the rows now in the grid, so only those passing the current filter, to a file
        /// picked in a save dialog. Columns are written in on-screen order: for each display
        /// position, the inner loop finds the column whose DisplayIndex equals it. When quote is
        /// set, each quote inside a value is replaced by replace, so with the arguments from
        /// btnSaveCSV_Click the value a"b is written as "a""b".
        /// </summary>
        private void SaveToCSV(DataTable dt, bool hasHeader, string separator,
                              string quote, string replace) {
            int endRow = dataGridView1.Rows.Count;
            int endCol = dataGridView1.Columns.Count;

            int targetColumn;

            string writeData;
            string domainStr = "mySite";
            Regex regHost = new Regex("https?://(?<name>[^/]+)");
            Match mHost = regHost.Match(_Host);
            if (mHost.Success) {
                domainStr = mHost.Groups["name"].Value;
            }

            SaveFileDialog saveFileDialog1 = new SaveFileDialog {
                // デフォルトファイル名
                FileName = domainStr + ".csv",
                // ダイアログの表示
                Filter = "CSVファイル(*.csv)|*.csv|全てのファイル(*.*)|*.*",
                // ダイアログのタイトル
                Title = "CSVファイルの保存先ファイルを選択してください",
                RestoreDirectory = true
            };

            if (saveFileDialog1.ShowDialog() == DialogResult.OK) {
                // false overwrites an existing file, and Encoding.UTF8 writes a byte order mark at
                // the start.
                StreamWriter stream = new StreamWriter(saveFileDialog1.FileName, false, Encoding.UTF8);
                if (hasHeader) {
                    for (int j = 0; j < endCol; j++) {
                        for (targetColumn = 0; targetColumn < endCol; targetColumn++) {
                            if (dataGridView1.Columns[targetColumn].DisplayIndex == j) {
                                break;
                            }
                        }
                        if (quote != "") {
                            writeData = dataGridView1.Columns[targetColumn].HeaderText.Replace(quote, replace);
                        }
                        else {
                            writeData = dataGridView1.Columns[targetColumn].HeaderText;
                        }
                        if (j != endCol - 1) {
                            stream.Write(quote + writeData + quote + separator);
                        }
                        else {
                            stream.WriteLine(quote + writeData + quote);
                        }
                    }
                }

                for (int j = 0; j < endRow; j++) {
                    for (int i = 0; i < endCol; i++) {
                        for (targetColumn = 0; targetColumn < endCol; targetColumn++) {
                            if (dataGridView1.Columns[targetColumn].DisplayIndex == i) {
                                break;
                            }
                        }
                        if (quote != "") {
                            // A null cell value becomes an empty field.
                            if (dataGridView1.Rows[j].Cells[targetColumn].Value == null) {
                                writeData = "";
                            }
                            else {
                                writeData = dataGridView1.Rows[j].Cells[targetColumn].Value.ToString().Replace(quote, replace);
                            }
                        }
                        else {
                            if (dataGridView1.Rows[j].Cells[targetColumn].Value == null) {
                                writeData = "";
                            }
                            else {
                                writeData = dataGridView1.Rows[j].Cells[targetColumn].Value.ToString();
                            }
                        }
                        if (i != endCol - 1) {
                            stream.Write(quote + writeData + quote + separator);
                        }
                        else {
                            stream.WriteLine(quote + writeData + quote);
                        }
                    }
                }
                stream.Close();
            }
        }

        /// <summary>
        /// Returns true when the lower-cased path ends with one of the image suffixes in _noExt. It
        /// is applied only to OK results when rows are built.
        /// </summary>
        private bool NoExt(string path) {
            for (int i = 0; i < _noExt.Length; i++) {
                if (path.ToLower().EndsWith(_noExt[i])) return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true when the lower-cased path ends with one of the file suffixes in _okExt. It
        /// is tested before NoExt when rows are built.
        /// </summary>
        private bool OkExt(string path) {
            for (int i = 0; i < _okExt.Length; i++) {
                if (path.ToLower().EndsWith(_okExt[i])) return true;
            }
            return false;
        }
        /// <summary>
        /// true puts the form back to idle and false to running, and Cancel is always the opposite
        /// of the rest. Disabling Start keeps a second run from starting while DoEvents lets clicks
        /// through during a crawl.
        /// </summary>
        private void ExitProceed(bool enabled) {
            txtURL.Enabled = enabled;
            btnStart.Enabled = enabled;
            btnCancel.Enabled = !enabled;
            btnSaveCSV.Enabled = enabled;
            ckbExternalSiteLink.Enabled = enabled;
        }

        //メッセージ----------------------------------------
        private void showErrorMessage(string msg, string title = "エラー") {
            MessageBox.Show(msg, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        private void showInfoMessage(string msg, string title = "情報") {
            MessageBox.Show(msg, title, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        //----------------------
        // イベント
        //----------------------
        private void Form1_Load(object sender, EventArgs e) {
            loadConfig();
            // These column names match the grid's DataPropertyName values. Their order here
            // differs from the grid's, which binding by name allows.
            DataColumn resultColumn = new DataColumn(CONST_DATATABLE_RESULT) { DataType = typeof(string) };
            DataColumn statusCodeColumn = new DataColumn(CONST_DATATABLE_STATUSCODE) { DataType = typeof(int) };
            DataColumn originalColumn = new DataColumn(CONST_DATATABLE_ORIGINAL) { DataType = typeof(string) };
            DataColumn convertColumn = new DataColumn(CONST_DATATABLE_CONVERT) { DataType = typeof(string) };
            DataColumn pageColumn = new DataColumn(CONST_DATATABLE_PAGE) { DataType = typeof(string) };
            DataColumn outSiteColumn = new DataColumn(CONST_DATATABLE_OUTSITE) { DataType = typeof(string) };
            DataColumn errorMessageColumn = new DataColumn(CONST_DATATABLE_ERROR_MESSAGE) { DataType = typeof(string) };
            _dt.Columns.Add(resultColumn);
            _dt.Columns.Add(statusCodeColumn);
            _dt.Columns.Add(originalColumn);
            _dt.Columns.Add(convertColumn);
            _dt.Columns.Add(pageColumn);
            _dt.Columns.Add(outSiteColumn);
            _dt.Columns.Add(errorMessageColumn);

            // Set once, before any request, because a handler rejects such changes after its first
            // request.
            _handler.SslProtocols = SslProtocols.Tls12 | SslProtocols.Tls13;
        }

        /// <summary>
        /// チェック開始ボタン
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void btnStart_Click(object sender, EventArgs e) {
            // Controls are locked first, because the method yields at each await and at each
            // DoEvents call while the form stays live.
            ExitProceed(false);
            _URLs.Clear();
            // Rows are cleared in place, so the table the grid is already bound to is emptied.
            _dt.Rows.Clear();
            _cancel = false;
            saveConfig();
            // The typed text is the starting page. Below, it is validated and _Host is cut down to
            // scheme and host.
            _Host = txtURL.Text;

            Regex regHost = new Regex("(?<host>https?://[^/\"]+)", RegexOptions.IgnoreCase);
            // regPATH takes the URL up to its last slash before any ? or #, which is the directory
            // of the start page. regHttp takes the URL up to any ? or #, and that is also how a
            // picked key becomes _strCurrentURL.
            Regex regPATH = new Regex("(?<path>https?://[^?#\"]+/)", RegexOptions.IgnoreCase);
            Regex regHttp = new Regex("(?<http>https?://[^?#\"]+)", RegexOptions.IgnoreCase); //80も拾う。hrefないと効かないので注意。Mon Jun 22 13:12:14 JST 2020
            Regex regFtp = new Regex("ftp://[^?#]+", RegexOptions.IgnoreCase);
            // regA takes the attribute text of each <a> tag. regURL and regSRC take an href or src
            // value, whether in double quotes, single quotes or unquoted, into the url group that
            // calcURL reads.
            Regex regA = new Regex(@"<a\b(?<attr>[^>]+)>", RegexOptions.IgnoreCase);
            Regex regURL = new Regex(@"\bhref\s*=\s*(?:""(?<url>[^""]*)""|'(?<url>[^']*)'|(?<url>[^'"">\s]+))", RegexOptions.IgnorePatternWhitespace | RegexOptions.IgnoreCase);
            // Frame tags are looked for only on pages that contain a frameset tag.
            Regex regFrameset = new Regex(@"(?<frameset><\s*frameset\b.*?>)", RegexOptions.IgnorePatternWhitespace | RegexOptions.IgnoreCase);
            Regex regFrame = new Regex(@"(?<frame><\s*frame\b.*?>)", RegexOptions.IgnorePatternWhitespace | RegexOptions.IgnoreCase);
            Regex regSRC = new Regex(@"\bsrc\s*=\s*(?:""(?<url>[^""]*)""|'(?<url>[^']*)'|(?<url>[^'"">\s]+))", RegexOptions.IgnorePatternWhitespace | RegexOptions.IgnoreCase);
            // Singleline lets a comment span several lines, and links inside comments are not
            // checked.
            Regex regNoComments = new Regex("<!--.*?-->", RegexOptions.Singleline);

            _strCurrentPath = _Host;
            HttpClient client = new HttpClient(_handler);

            Match mPATH = regPATH.Match(_strCurrentPath);
            if (mPATH.Success) {
                _strCurrentURL = mPATH.Groups["path"].Value;
            }
            else {
                _strCurrentPath = _strCurrentPath + "/";
                _strCurrentURL = _strCurrentPath;
            }

            // A new case-insensitive dictionary, so URLs that differ only in letter case share one
            // entry.
            _URLs = new Dictionary<string, LinkURLUnit>(StringComparer.CurrentCultureIgnoreCase);
            if (!regHttp.IsMatch(_strCurrentPath)) {
                if (regFtp.IsMatch(_strCurrentPath)) {
                    showErrorMessage("FTPには対応していません。");
                    ExitProceed(true);
                    return;
                }
                else {
                    showErrorMessage("URLのフォーマットが不正です。");
                    ExitProceed(true);
                    return;
                }
            }

            // _Host is cut to scheme and host here, and root-relative links and host checks use
            // that value.
            Match mHost = regHost.Match(_strCurrentPath);
            _Host = mHost.Groups["host"].Value;

            LinkURLUnit info;

            if (_Host.Trim() == "") {
                showErrorMessage("サイトのURLがありません。");
                ExitProceed(true);
                return;
            }

            string shtml = "";

            HttpResponseMessage res;
            try {
                // The start page must answer. A thrown exception ends the run here, while an error
                // status is recorded below.
                res = await client.GetAsync(_strCurrentPath);
            }
            catch {
                showErrorMessage($"{_Host}のエラーです");
                ExitProceed(true);
                return;
            }
            // The start page gets an entry with no links, so it has no row unless some page links
            // to it.
            _URLs.Add(_strCurrentPath, new LinkURLUnit());
            Stream sm = null;
            StreamReader reader = null;
            // Each pass handles the response in res for _strCurrentPath, then fetches the next
            // unfetched entry. The loop ends when none is left.
            while (true) {
                _URLs[_strCurrentPath].StatusCode = (int)res.StatusCode;
                // Runs at most once, because every path breaks. It only gives the status, content
                // and host checks a block to leave.
                while ((int)res.StatusCode < 400) {
                    _URLs[_strCurrentPath].Result = ResultType.OK;
                    // Only HTML is parsed for links. Other content with a good status is just
                    // marked OK.
                    if (CheckType(res.Content.Headers.ContentType?.ToString() ?? "")) {
                        // The host after any redirects is compared with _Host, so pages on other
                        // hosts, whether linked externally or reached by a redirect, are checked
                        // but never crawled.
                        if (regHost.Match(res.RequestMessage.RequestUri.AbsoluteUri).Groups["host"].Value != _Host) {
                            _URLs[_strCurrentPath].Result = ResultType.OK;
                            break;
                        }

                        //URLを取得
                        //Mon Jun 22 13:12:14 JST 2020
                        int tryCount;
                        // Tries up to 99 times to get a body stream. If none comes, the page stays
                        // OK but is not parsed.
                        for (tryCount = 1; tryCount < 100; tryCount++) {
                            sm = await res.Content.ReadAsStreamAsync();
                            if (sm != null) {
                                reader = new StreamReader(sm);
                                if (reader != null) break;
                            }
                        }
                        if (tryCount >= 100) { break; }

                        shtml = reader.ReadToEnd();

                        //コメントアウト内を除去
                        shtml = regNoComments.Replace(shtml, "");

                        // Frame src values are resolved and recorded like links, so frame pages
                        // are crawled too.
                        if (regFrameset.IsMatch(shtml)) { //20210224 fix MatchCollection
                            MatchCollection frameCollection = regFrame.Matches(shtml);
                            int i;
                            for (i = 0; i < frameCollection.Count; i++) {
                                Match mframe = regSRC.Match(frameCollection[i].Groups["frame"].Value);
                                if (mframe.Success) {
                                    calcURL(mframe, _strCurrentPath);
                                }
                            }
                        }

                        //_URLsへ記録
                        _URLs.TryGetValue(_strCurrentPath, out info);

                        // Each <a> tag's href is resolved against _strCurrentURL, which was set
                        // for this page before its request.
                        MatchCollection mc = regA.Matches(shtml);
                        //URLを抽出して登録
                        for (int i = 0; i < mc.Count; i++) {
                            // Removing backslashes turns an escaped attribute such as
                            // href=\"a.html\" into href="a.html", which regURL can then read.
                            string attr = mc[i].Groups["attr"].Value.Replace("\\", ""); //ここで\で区切られてしまう
                            Match m = regURL.Match(attr);
                            if (m.Success) {
                                calcURL(m, _strCurrentPath);
                            }
                        }

                        break;
                    }
                    else {
                        _URLs[_strCurrentPath].Result = ResultType.OK;
                        break;
                    }
                }

                // Only the start page can still have an error status here. Later URLs with an
                // error status are handled in the fetch loop and never come back to this point.
                if ((int)res.StatusCode >= 400) {
                    _URLs[_strCurrentPath].Result = ResultType.BAD;
                    _URLs[_strCurrentPath].StatusCode = (int)res.StatusCode;
                }

                // The reader and stream of the parsed page are closed before the next request.
                if (reader != null) {
                    reader.Close();
                    reader.Dispose();
                }
                if (sm != null) {
                    sm.Close();
                    sm.Dispose();
                }

                // Picks and fetches the next entry. The scan starts over from the first key each
                // time and takes the first key with a null Result. Failed requests and error
                // statuses are recorded and the scan goes on, while the first response below 400
                // leaves this loop so the outer loop can parse it.
                while (true) {
                    //Mon Jan 04 12:45:20 JST 2021 処理をシンプル化
                    foreach (string str in _URLs.Keys) {
                        //# 初回以外は初めてチェックするものを抽出
                        //! if_1
                        if (str != string.Empty) {
                            //# 未処理の物があればそれをチェック開始とする
                            if (_URLs[str] != null && _URLs[str].Result == null ||
                                _URLs[str] == null)
                            {
                                _strCurrentPath = str;
                                //Mon Feb 15 15:10:32 JST 2021
                                Match mHttp = regHttp.Match(_strCurrentPath);
                                // Later pages use their URL up to any ? or # as the base, and
                                // calcURL cuts it at its last slash.
                                _strCurrentURL = mHttp.Groups["http"].Value;
                                lblCurrentURL.Text = _strCurrentPath;
                                // DoEvents shows the label and lets Cancel and other clicks run
                                // while the crawl goes on.
                                System.Windows.Forms.Application.DoEvents();
                                break;
                            }
                        }
                        // Reached for each key that is not picked. After a full scan with no pick
                        // it leaves the path empty, and that ends both loops.
                        _strCurrentPath = string.Empty;
                    }

                    if (_strCurrentPath == string.Empty) break;

                    //httpから始まらなければ
                    if (!regHttp.IsMatch(_strCurrentPath)) {
                        // A key that does not start with http or https is marked BAD without a
                        // request.
                        _URLs[_strCurrentPath].Result = ResultType.BAD;
                        continue;
                    }

                    try {
                        res = await client.GetAsync(_strCurrentPath);
                        if ((int)res.StatusCode >= 400) {
                            _URLs[_strCurrentPath].Result = ResultType.BAD;
                            _URLs[_strCurrentPath].StatusCode = (int)res.StatusCode;
                            continue;
                        }

                        // A cancel is seen only here, after a good response, and the method
                        // returns before any rows are built.
                        if (_cancel) {
                            ExitProceed(true);
                            lblCurrentURL.Text = "キャンセルされました。";
                            return;
                        }
                        //再描画してCPU使用率を下げる。
                        Invalidate();
                        System.Windows.Forms.Application.DoEvents();
                    }
                    catch (Exception ex) {
                        // A request that throws, for example on a timeout or a name lookup
                        // failure, keeps the exception text and a status of 0.
                        _URLs[_strCurrentPath].ErrorMessage = ex.Message;
                        _URLs[_strCurrentPath].Result = ResultType.BAD;
                        continue;
                    }
                    break;
                }

                if (_strCurrentPath == string.Empty) break;
            }

            // Flattens _URLs into _dt with one row per target and referring page. A target linked
            // from three pages gives three rows, and a target with no referring page, like the
            // start page, gives none.
            foreach (string key in _URLs.Keys) {
                LinkURLUnit value = _URLs[key];
                foreach (MyLink link in value.LinkInfo) {
                    DataRow dr = _dt.NewRow();
                    if (value.Result is not null) {
                        switch (value.Result) {
                            case ResultType.OK:
                                dr[CONST_DATATABLE_RESULT] = CONST_OK;
                                break;
                            case ResultType.BAD:
                                dr[CONST_DATATABLE_RESULT] = CONST_BAD;
                                break;
                            case ResultType.UNKNOWN:
                                dr[CONST_DATATABLE_RESULT] = CONST_HATENA;
                                break;
                            case ResultType.NOEXT:
                                dr[CONST_DATATABLE_RESULT] = CONST_GAZO;
                                break;
                            case ResultType.OKEXT:
                                dr[CONST_DATATABLE_RESULT] = CONST_FILE;
                                break;
                            default:
                                break;
                        }
                    }

                    // An OK target with a listed suffix is shown as a file or an image, and OkExt
                    // is tested first.
                    if ((value.Result == ResultType.OK && OkExt(key))) {
                        dr[CONST_DATATABLE_RESULT] = CONST_FILE;
                    }
                    else if ((value.Result == ResultType.OK && NoExt(key))) {
                        dr[CONST_DATATABLE_RESULT] = CONST_GAZO;
                    }

                    dr[CONST_DATATABLE_ERROR_MESSAGE] = value.ErrorMessage;
                    dr[CONST_DATATABLE_STATUSCODE] = value.StatusCode;
                    dr[CONST_DATATABLE_ORIGINAL] = link.originalLink;
                    dr[CONST_DATATABLE_CONVERT] = key;
                    dr[CONST_DATATABLE_PAGE] = link.pageURL;
                    // outSite holds CONST_OK for external targets and stays empty otherwise.
                    if (value.OutSite) {
                        dr[CONST_DATATABLE_OUTSITE] = CONST_OK;
                    }
                    _dt.Rows.Add(dr);
                }
            }

            lblCurrentURL.Text = "終了";

            // showResult filters the view before it is bound, and Completed runs again after
            // binding so the new rows are coloured.
            _dv = _dt.DefaultView;
            showResult();
            dataGridView1.DataSource = _dv;
            Completed();
            ExitProceed(true);
        }

        private void btnCancel_Click(object sender, EventArgs e) {
            // Only sets a flag. The crawl stops at its next check after a good response.
            _cancel = true;
        }

        private void btnInfo_Click(object sender, EventArgs e) {
            // The info form is owned by this form and shown modeless.
            frmInfo f = new frmInfo() { Owner = this };
            f.Show();
        }

        /// <summary>
        /// Clicking a URL in the convert or page column opens it through the shell, which hands it
        /// to the default browser. A RowIndex of -1 is the header row.
        /// </summary>
        private void dataGridView1_CellContentClick(object sender, DataGridViewCellEventArgs e) {
            DataGridViewColumn col = dataGridView1.Columns[e.ColumnIndex];

            if (e.RowIndex >= 0 && (col.Name == CONST_DATATABLE_CONVERT ||
                col.Name == CONST_DATATABLE_PAGE)) {
                ProcessStartInfo psi = new ProcessStartInfo(dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString()) {
                    UseShellExecute = true
                };
                Process.Start(psi);
            }
        }

        /// <summary>
        /// Sorting rebuilds the displayed rows, so the colours are applied again.
        /// </summary>
        private void dataGridView1_Sorted(object sender, EventArgs e) {
            Completed();
        }

        private void btnSaveCSV_Click(object sender, EventArgs e) {
            // Counts grid rows, so with the error-only filter and no errors this shows the message
            // even when _dt has rows.
            if (dataGridView1.Rows.Count == 0) {
                showErrorMessage("データがありません。");
                return;
            }
            // Writes a header, uses a comma as separator, and puts every field in double quotes
            // with inner quotes doubled.
            SaveToCSV(_dt, true, ",", "\"", "\"\"");
        }

        /// <summary>
        /// URL文字列をエスケープする
        /// </summary>
        /// <remarks>
        /// 引数がすでにエスケープ文字列を含む場合は、二重にエスケープしないよう
        /// 引数をそのまま返す。
        /// </remarks>
        /// <param name="data">URL文字列</param>
        /// <returns>自動エスケープされたURL文字列</returns>
        public string myUriEncode(String data) {
            // Escapes characters such as spaces unless decoding would change the input. "a b.html"
            // becomes "a%20b.html", while "a%20b.html" decodes to something different and is
            // returned unchanged. WebUtility.UrlDecode also turns "+" into a space, so text with a
            // plus sign is returned as is too.
            string e = Uri.EscapeUriString(data);
            string unescaped = System.Net.WebUtility.UrlDecode(data);
            if (data != unescaped) {
                //  デコードで変化する(エスケープ済み、又は偽エスケープ文字列の)場合は
                //  オリジナルの data を返すことにする
                return data;
            }
            return e;
        }

        /// <summary>
        /// Switching the filter fires this event on both radio buttons, so showResult runs twice
        /// and ends in the same state.
        /// </summary>
        private void rbShowErrors_CheckedChanged(object sender, EventArgs e) {
            showResult();
        }

        private void rbShowAll_CheckedChanged(object sender, EventArgs e) {
            showResult();
        }

        /// <summary>
        /// Sets the row filter on _dv: no filter when showing all, otherwise only rows whose result
        /// equals CONST_BAD. It then colours the rows again, because filtering rebuilds the grid
        /// rows.
        /// </summary>
        private void showResult() {
            if (rbShowAll.Checked) {
                _dv.RowFilter = "";
            }
            else {
                _dv.RowFilter = $"{CONST_DATATABLE_RESULT} = '{CONST_BAD}'";
            }
            Completed();
        }
    }
}
