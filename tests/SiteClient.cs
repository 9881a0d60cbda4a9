using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Npgsql;

namespace tests
{
    /// <summary>Drives the running site (scripts/start.sh) as a browser does: one cookie jar, the last page's form.</summary>
    public class SiteClient
    {
        public const string Address = "http://127.0.0.1:8080";
        public const string Database = "Host=127.0.0.1;Port=55432;Username=postgres;Database=pal";
        public const string AdminEmail = "admin@example.com", AdminPassword = "PaletteAdmin#2024";
        public static readonly string MailFolder = Path.Combine(TestDatabase.Root, "site", "App_Data", "mail");
        private readonly HttpClient http;
        /// <summary>The last page; a test may set another client's page to post it back in this client's session.</summary>
        public string Html { get; set; }
        public string Url { get; private set; }
        public HttpStatusCode Status { get; private set; }

        public SiteClient()
        {
            http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = true }) { Timeout = TimeSpan.FromMinutes(3) };
        }

        public string Get(string path)
        {
            return Read(http.GetAsync(Address + path).Result);
        }

        /// <summary>Posts the last page's form back: its current field values, changed by fields, with the button's name
        /// (a submit button) or as __EVENTTARGET (a link button or an auto-postback control).</summary>
        public string Post(Dictionary<string, string> fields, string button = null, string eventTarget = null)
        {
            Dictionary<string, string> form = FormFields();
            foreach (KeyValuePair<string, string> field in fields ?? new Dictionary<string, string>())
                form[Name(field.Key)] = field.Value;
            if (button != null)
                form[Name(button)] = "x";
            if (eventTarget != null)
                form["__EVENTTARGET"] = Name(eventTarget);
            string action = Regex.Match(Html, "<form[^>]*action=\"([^\"]*)\"").Groups[1].Value.Replace("&amp;", "&");
            Uri target = new Uri(new Uri(Url), action == string.Empty ? Url : action);
            // Encoded by hand: Mono's FormUrlEncodedContent refuses values over 65519 characters (a long view state).
            StringContent body = new StringContent(string.Join("&", form.Select(f => WebUtility.UrlEncode(f.Key) + "=" + WebUtility.UrlEncode(f.Value))),
                System.Text.Encoding.UTF8, "application/x-www-form-urlencoded");
            return Read(http.PostAsync(target, body).Result);
        }

        /// <summary>The full name of the form field whose name ends with $id (or is id).</summary>
        public string Name(string id)
        {
            if (id.StartsWith("__")) return id;
            foreach (Match m in Regex.Matches(Html, "name=\"([^\"]+)\""))
            {
                string name = WebUtility.HtmlDecode(m.Groups[1].Value);
                if (name == id || name.EndsWith("$" + id)) return name;
            }
            throw new Exception("no field " + id + " on " + Url);
        }

        public Dictionary<string, string> FormFields()
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(Html, "<input[^>]*>", RegexOptions.IgnoreCase))
            {
                string tag = m.Value;
                string name = Attr(tag, "name"), type = (Attr(tag, "type") ?? "text").ToLower();
                if (name == null || type == "submit" || type == "button" || type == "image" || type == "file") continue;
                if ((type == "checkbox" || type == "radio") && !Regex.IsMatch(tag, "checked", RegexOptions.IgnoreCase)) continue;
                form[name] = Attr(tag, "value") ?? (type == "checkbox" ? "on" : string.Empty);
            }
            foreach (Match m in Regex.Matches(Html, "<textarea[^>]*name=\"([^\"]+)\"[^>]*>(.*?)</textarea>", RegexOptions.Singleline | RegexOptions.IgnoreCase))
                form[WebUtility.HtmlDecode(m.Groups[1].Value)] = WebUtility.HtmlDecode(m.Groups[2].Value);
            foreach (Match m in Regex.Matches(Html, "<select[^>]*name=\"([^\"]+)\"[^>]*>(.*?)</select>", RegexOptions.Singleline | RegexOptions.IgnoreCase))
            {
                Match selected = Regex.Match(m.Groups[2].Value, "<option[^>]*selected[^>]*value=\"([^\"]*)\"|<option[^>]*value=\"([^\"]*)\"[^>]*selected", RegexOptions.IgnoreCase);
                Match first = Regex.Match(m.Groups[2].Value, "<option[^>]*value=\"([^\"]*)\"", RegexOptions.IgnoreCase);
                // As a browser: a list with nothing picked that allows several, or one without options, is not sent.
                if (!selected.Success && (!first.Success || Regex.IsMatch(m.Value.Substring(0, m.Value.IndexOf('>')), "multiple", RegexOptions.IgnoreCase)))
                    continue;
                string value = selected.Success ? selected.Groups[1].Value + selected.Groups[2].Value : first.Groups[1].Value;
                form[WebUtility.HtmlDecode(m.Groups[1].Value)] = WebUtility.HtmlDecode(value);
            }
            form["__EVENTTARGET"] = string.Empty;
            form["__EVENTARGUMENT"] = string.Empty;
            return form;
        }

        private static string Attr(string tag, string name)
        {
            Match m = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"", RegexOptions.IgnoreCase);
            return m.Success ? WebUtility.HtmlDecode(m.Groups[1].Value) : null;
        }

        private string Read(HttpResponseMessage response)
        {
            Status = response.StatusCode;
            Url = response.RequestMessage.RequestUri.ToString();
            Html = response.Content.ReadAsStringAsync().Result;
            return Html;
        }

        /// <summary>Posts back the first link (link button or scheduler link) after the text `after` whose __doPostBack target
        /// is id or ends with $id and whose argument starts with argument, as a click on it does.</summary>
        public string Click(string id, string argument = "", string after = null, Dictionary<string, string> fields = null)
        {
            string[] link = Link(id, argument, after);
            Dictionary<string, string> form = fields ?? new Dictionary<string, string>();
            form["__EVENTTARGET"] = link[0];
            form["__EVENTARGUMENT"] = link[1];
            return Post(form);
        }

        /// <summary>The __doPostBack target and argument of that link; plain '...', JS-escaped \'...\' and &amp;#39; quotes.</summary>
        public string[] Link(string id, string argument = "", string after = null)
        {
            string html = WebUtility.HtmlDecode(Html);
            int from = after == null ? 0 : html.IndexOf(after, StringComparison.Ordinal);
            if (from < 0) throw new Exception(after + " not on " + Url);
            foreach (Match m in new Regex(@"__doPostBack\(\\?'([^'\\]+)\\?',\s*\\?'([^'\\]*)\\?'\)").Matches(html, from))
                if ((m.Groups[1].Value == id || m.Groups[1].Value.EndsWith("$" + id)) && m.Groups[2].Value.StartsWith(argument))
                    return new[] { m.Groups[1].Value, m.Groups[2].Value };
            throw new Exception("no link " + id + " " + argument + " on " + Url);
        }

        /// <summary>The value of the list option whose text is text.</summary>
        public string OptionValue(string text)
        {
            Match m = Regex.Match(Html, "<option[^>]*value=\"([^\"]*)\">" + Regex.Escape(WebUtility.HtmlEncode(text)) + "</option>");
            if (!m.Success) throw new Exception("no option " + text + " on " + Url);
            return m.Groups[1].Value;
        }

        /// <summary>A new client signed in on the administration sign-in /admin (as the administrator unless another account is given).</summary>
        public static SiteClient SignInAsAdministrator(string email = AdminEmail, string password = AdminPassword)
        {
            SiteClient site = new SiteClient();
            site.Get("/admin");
            site.Post(Fields("txtEmail", email, "txtPassword", password), "btnLogin");
            if (site.Html.Contains("Email or password is incorrect")) throw new Exception("sign-in of " + email + " refused");
            return site;
        }

        /// <summary>Form fields from name, value pairs.</summary>
        public static Dictionary<string, string> Fields(params string[] pairs)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            for (int i = 0; i < pairs.Length; i += 2) fields[pairs[i]] = pairs[i + 1];
            return fields;
        }

        /// <summary>The first value of the query's first row on the site's database (null if none), values as @p0, @p1...</summary>
        public static object Scalar(string sql, params object[] values)
        {
            using (NpgsqlConnection connection = new NpgsqlConnection(Database))
            using (NpgsqlCommand command = new NpgsqlCommand(sql, connection))
            {
                connection.Open();
                for (int i = 0; i < values.Length; i++) command.Parameters.AddWithValue("p" + i, values[i]);
                object value = command.ExecuteScalar();
                return value is DBNull ? null : value;
            }
        }

        /// <summary>A name no one has yet (the database is shared and not reset): prefix and 8 hex digits.</summary>
        public static string Unique(string prefix = "")
        {
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        /// <summary>The decoded HTML body of an .eml file (the site's mails are UTF-8 in base64).</summary>
        public static string MailBody(string eml)
        {
            Match b64 = Regex.Match(eml.Replace("\r\n", "\n"), "Content-Transfer-Encoding: base64\n(?:[^\n]+\n)*\n([A-Za-z0-9+/=\n]+)", RegexOptions.IgnoreCase);
            return b64.Success ? Encoding.UTF8.GetString(Convert.FromBase64String(b64.Groups[1].Value.Replace("\n", ""))) : eml;
        }

        /// <summary>The mails written to the pickup folder after the given time, newest last.</summary>
        public static List<string> MailsSince(DateTime since)
        {
            return Directory.GetFiles(MailFolder, "*.eml").Where(f => File.GetLastWriteTimeUtc(f) >= since.ToUniversalTime().AddSeconds(-1))
                .OrderBy(File.GetLastWriteTimeUtc).Select(File.ReadAllText).ToList();
        }
    }
}
