using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.SessionState;
using ClosedXML.Excel;
using framework_business;

namespace framework_library
{
    /// <summary>
    /// General helpers of the site: numbers, dates, South African ID numbers, text, session, files,
    /// images, e-mail templates and .xlsx export and import (ClosedXML).
    /// </summary>
    public static class utils
    {
        #region numbers

        /// <summary>
        /// A decimal from a cell or any value: numbers are converted, text is parsed in the current
        /// culture and then the invariant one (a leading "R" currency sign and spaces are allowed).
        /// Null, DBNull and text that is no number give 0.
        /// </summary>
        public static decimal DecimalParse(object value)
        {
            if (value == null || value == DBNull.Value) return 0m;
            if (value is decimal d) return d;
            if (value is bool b) return b ? 1m : 0m;
            if (value is IConvertible && !(value is string) && !(value is char) && !(value is DateTime))
            {
                try { return Convert.ToDecimal(value, CultureInfo.InvariantCulture); }
                catch (OverflowException) { return 0m; }
            }

            string text = Convert.ToString(value, CultureInfo.InvariantCulture).Trim();
            if (text.StartsWith("R", StringComparison.OrdinalIgnoreCase))
                text = text.Substring(1);
            text = text.Replace(" ", string.Empty).Replace("\u00a0", string.Empty);
            if (text.Length == 0) return 0m;

            const NumberStyles styles = NumberStyles.Number | NumberStyles.AllowCurrencySymbol | NumberStyles.AllowParentheses | NumberStyles.AllowExponent;
            decimal result;
            if (decimal.TryParse(text, styles, CultureInfo.CurrentCulture, out result)) return result;
            if (decimal.TryParse(text, styles, CultureInfo.InvariantCulture, out result)) return result;
            return 0m;
        }

        /// <summary>
        /// The number in the text with two decimals in the current culture, with thousands separators
        /// ("1,234.50") or, when useThousandSeparator is false, without them ("1234.50", as the edit
        /// boxes show it). Text that is no number gives "0.00".
        /// </summary>
        public static string returnFormattedDecimal(string value, bool useThousandSeparator = true)
        {
            decimal number = DecimalParse(value);
            return number.ToString(useThousandSeparator ? "N2" : "F2", CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Adds or removes VAT at vatRate percent. isInclusive false: the amount is without VAT and the
        /// amount with VAT is returned (100 at 15 gives 115). isInclusive true: the amount includes VAT
        /// and the amount without it is returned (115 at 15 gives 100).
        /// </summary>
        public static decimal CalculateVAT(decimal vatRate, decimal amount, bool isInclusive)
        {
            if (isInclusive)
                return amount * 100m / (100m + vatRate);
            return amount * (100m + vatRate) / 100m;
        }

        #endregion

        #region dates and ID numbers

        private static readonly string[] dateFormats =
        {
            "dd/MM/yyyy", "d/M/yyyy", "dd/MM/yyyy HH:mm", "dd/MM/yyyy HH:mm:ss", "d/M/yyyy H:mm", "d/M/yyyy H:mm:ss",
            "dd-MM-yyyy", "d-M-yyyy", "dd-MM-yyyy HH:mm", "dd-MM-yyyy HH:mm:ss",
            "dd.MM.yyyy", "d.M.yyyy",
            "yyyy-MM-dd", "yyyy-M-d", "yyyy-MM-dd HH:mm", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-ddTHH:mm", "yyyy-MM-ddTHH:mm:ss",
            "yyyy/MM/dd", "yyyy/M/d", "yyyy/MM/dd HH:mm", "yyyy/MM/dd HH:mm:ss",
            "dd MMM yyyy", "d MMM yyyy", "dd MMMM yyyy", "d MMMM yyyy"
        };

        /// <summary>
        /// The date of a text as the pages show dates (day first: "31/12/2024", optionally with a time)
        /// or as a date box sends it ("2024-12-31"). Other text is tried in the current culture.
        /// Empty or unparsable text gives DateTime.MinValue.
        /// </summary>
        public static DateTime formatStringToDate(string value)
        {
            if (string.IsNullOrWhiteSpace(value)) return DateTime.MinValue;
            string text = value.Trim();
            DateTime result;
            if (DateTime.TryParseExact(text, dateFormats, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out result))
                return result;
            if (DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.AllowWhiteSpaces, out result))
                return result;
            return DateTime.MinValue;
        }

        /// <summary>The age in whole years on asAt of someone born on birthDate (0 for a later birth date).</summary>
        public static oAge FormatAge(DateTime birthDate, DateTime asAt)
        {
            oAge age = new oAge();
            age.years = WholeYears(birthDate, asAt).ToString(CultureInfo.InvariantCulture);
            return age;
        }

        private static int WholeYears(DateTime birthDate, DateTime asAt)
        {
            int years = asAt.Year - birthDate.Year;
            if (years > 0 && asAt.Date < birthDate.Date.AddYears(years))
                years--;
            return Math.Max(years, 0);
        }

        /// <summary>
        /// Today's age in whole years, from the birth date or, when that is null, from the South African
        /// ID number. 0 when neither gives a date.
        /// </summary>
        public static int CalculateAge(DateTime? birthDate, string idNumber)
        {
            DateTime birth = birthDate ?? FormatBirthdayFromID(idNumber);
            if (birth == DateTime.MinValue) return 0;
            return WholeYears(birth, DateTime.Today);
        }

        /// <summary>The digits of an ID number (spaces and dashes dropped); empty when it has other characters.</summary>
        private static string IdDigits(string idNumber)
        {
            if (string.IsNullOrWhiteSpace(idNumber)) return string.Empty;
            string digits = idNumber.Replace(" ", string.Empty).Replace("-", string.Empty).Trim();
            return digits.All(c => c >= '0' && c <= '9') ? digits : string.Empty;
        }

        /// <summary>
        /// The birth date of a South African ID number (YYMMDD SSSS C A Z): the first six digits. The
        /// century is the latest that does not put the date after today. An ID that does not start with
        /// a valid date gives DateTime.MinValue.
        /// </summary>
        public static DateTime FormatBirthdayFromID(string idNumber)
        {
            string digits = IdDigits(idNumber);
            if (digits.Length < 6) return DateTime.MinValue;
            int yy = int.Parse(digits.Substring(0, 2), CultureInfo.InvariantCulture);
            int mm = int.Parse(digits.Substring(2, 2), CultureInfo.InvariantCulture);
            int dd = int.Parse(digits.Substring(4, 2), CultureInfo.InvariantCulture);
            if (mm < 1 || mm > 12 || dd < 1) return DateTime.MinValue;

            int thisCentury = DateTime.Today.Year / 100 * 100;
            foreach (int century in new[] { thisCentury, thisCentury - 100 })
            {
                int year = century + yy;
                if (dd > DateTime.DaysInMonth(year, mm)) continue;
                DateTime birth = new DateTime(year, mm, dd);
                if (birth <= DateTime.Today) return birth;
            }
            return DateTime.MinValue;
        }

        /// <summary>
        /// "Female" or "Male" from a South African ID number: digits 7 to 10 below 5000 are female,
        /// 5000 and above male. Empty when the number is too short.
        /// </summary>
        public static string formatGenderFromID(string idNumber)
        {
            string digits = IdDigits(idNumber);
            if (digits.Length < 10) return string.Empty;
            int sequence = int.Parse(digits.Substring(6, 4), CultureInfo.InvariantCulture);
            return sequence < 5000 ? "Female" : "Male";
        }

        #endregion

        #region text

        /// <summary>A random text of size letters (A-Z, or a-z when lowerCase), from a cryptographic source.</summary>
        public static string RandomString(int size, bool lowerCase)
        {
            const string letters = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            if (size <= 0) return string.Empty;
            StringBuilder result = new StringBuilder(size);
            byte[] buffer = new byte[1];
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                while (result.Length < size)
                {
                    random.GetBytes(buffer);
                    // 234 is the largest multiple of 26 below 256: taking only bytes under it keeps
                    // every letter equally likely.
                    if (buffer[0] >= 234) continue;
                    result.Append(letters[buffer[0] % 26]);
                }
            }
            return lowerCase ? result.ToString().ToLowerInvariant() : result.ToString();
        }

        /// <summary>
        /// The text with every character other than the letters A-Z/a-z, the digits and spaces left
        /// out ("Client Intake (v2)!" gives "Client Intake v2"); the names built from it are used as
        /// control IDs, field names and file names. Null gives the empty text.
        /// </summary>
        public static string stripCharacters(string value)
        {
            if (string.IsNullOrEmpty(value)) return string.Empty;
            StringBuilder result = new StringBuilder(value.Length);
            foreach (char c in value)
                if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == ' ')
                    result.Append(c);
            return result.ToString();
        }

        private static readonly Regex emailPattern = new Regex(
            @"^[A-Za-z0-9!#$%&'*+/=?^_`{|}~-]+(\.[A-Za-z0-9!#$%&'*+/=?^_`{|}~-]+)*@[A-Za-z0-9]([A-Za-z0-9-]*[A-Za-z0-9])?(\.[A-Za-z0-9]([A-Za-z0-9-]*[A-Za-z0-9])?)+$",
            RegexOptions.Compiled);

        /// <summary>
        /// True when the text (spaces around it ignored) is one e-mail address such as
        /// name@example.co.za: a local part, '@' and a domain with at least one dot.
        /// </summary>
        public static bool validateEmail(string email)
        {
            if (string.IsNullOrWhiteSpace(email)) return false;
            string address = email.Trim();
            if (address.Length > 254 || !emailPattern.IsMatch(address)) return false;
            try
            {
                return new System.Net.Mail.MailAddress(address).Address == address;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        #endregion

        #region session and site

        private static HttpSessionState CurrentSession
        {
            get { return HttpContext.Current == null ? null : HttpContext.Current.Session; }
        }

        /// <summary>True when the session holds a value under the name (an empty text counts as none).</summary>
        public static bool verifySession(string name)
        {
            HttpSessionState session = CurrentSession;
            if (session == null || string.IsNullOrEmpty(name)) return false;
            object value = session[name];
            if (value == null) return false;
            string text = value as string;
            return text == null || text.Length > 0;
        }

        /// <summary>Removes the value of the name from the session.</summary>
        public static void disposeSession(string name)
        {
            HttpSessionState session = CurrentSession;
            if (session != null && !string.IsNullOrEmpty(name))
                session.Remove(name);
        }

        /// <summary>
        /// Signs the visitor in again from the "remember me" cookie: the user of this site whose
        /// cookieId is the request's anonymous ID is put into Session["user"]. Nothing is done when a
        /// user is already in the session, after a log-out, or when no user matches. Returns whether
        /// the session now holds a user.
        /// </summary>
        public static bool loadCookieParameters()
        {
            HttpContext context = HttpContext.Current;
            if (context == null || context.Session == null) return false;
            if (verifySession("user")) return true;
            if (verifySession("logout")) return false;

            string anonymousId = context.Request.AnonymousID;
            if (string.IsNullOrEmpty(anonymousId) || anonymousId.Contains(",")) return false;

            oSetup setup = handler.ReturnSetup(false);
            if (setup.recId == 0 || setup.code.Contains(",")) return false;

            foreach (oUser user in xData.GetTypedByCriteriaSpecific("recId", typeof(oUser), "cookieId,customerCode",
                         anonymousId + "," + setup.code, "", xConstants.palDatabase, true))
            {
                context.Session["user"] = user;
                return true;
            }
            return false;
        }

        /// <summary>
        /// The address of the site without a trailing '/': scheme, the host the browser asked for and
        /// the application path of the current request ("http://127.0.0.1:8080"). Outside a request it
        /// is the WebAddy setting.
        /// </summary>
        public static string BaseSiteUrl
        {
            get
            {
                HttpContext context = HttpContext.Current;
                if (context != null)
                {
                    try
                    {
                        HttpRequest request = context.Request;
                        string host = request.Headers["Host"];
                        if (string.IsNullOrEmpty(host)) host = request.Url.Authority;
                        string scheme = request.IsSecureConnection ? "https" : request.Url.Scheme;
                        return scheme + "://" + host + (request.ApplicationPath ?? string.Empty).TrimEnd('/');
                    }
                    catch (HttpException)
                    {
                        // No request in this context (application start): the setting below.
                    }
                }
                return (ConfigurationManager.AppSettings["WebAddy"] ?? string.Empty).TrimEnd('/');
            }
        }

        /// <summary>Creates the folder (and its parents) when it does not exist; true when it exists afterwards.</summary>
        public static bool validateFolder(string path)
        {
            if (string.IsNullOrWhiteSpace(path)) return false;
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
            return Directory.Exists(path);
        }

        #endregion

        #region objects

        private static readonly MethodInfo memberwiseClone =
            typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>
        /// A copy of the object of the same type with every field copied (a business object's
        /// properties are values and texts, so the copy is independent of the original). Null gives null.
        /// </summary>
        public static object CloneObject(object source)
        {
            if (source == null) return null;
            return memberwiseClone.Invoke(source, null);
        }

        /// <summary>
        /// One object of the type for each row, its properties filled from the columns of the same
        /// name (without case), as xData reads its tables.
        /// </summary>
        public static ArrayList ConvertDataTableToList(DataTable table, Type type)
        {
            if (table == null) return new ArrayList();
            return xData.ToObjects(type, table);
        }

        /// <summary>
        /// The field codes of an object for an e-mail template: "{property}" for each public property
        /// with its value as text (dates as dd/MM/yyyy, with the time when there is one; decimals with
        /// two decimals). htmlEncode encodes the values for HTML.
        /// </summary>
        public static Dictionary<string, string> BuildFieldCodeList(object source, bool htmlEncode)
        {
            Dictionary<string, string> codes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (source == null) return codes;
            foreach (PropertyInfo property in source.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!property.CanRead || property.GetIndexParameters().Length > 0) continue;
                Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                if (!(type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime) || type == typeof(Guid)))
                    continue;
                string text = FieldText(property.GetValue(source, null));
                codes["{" + property.Name + "}"] = htmlEncode ? HttpUtility.HtmlEncode(text) : text;
            }
            return codes;
        }

        private static string FieldText(object value)
        {
            if (value == null) return string.Empty;
            if (value is DateTime date)
            {
                if (date == DateTime.MinValue) return string.Empty;
                return date.TimeOfDay == TimeSpan.Zero ? date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) : date.ToString("dd/MM/yyyy HH:mm", CultureInfo.InvariantCulture);
            }
            if (value is decimal || value is double || value is float)
                return returnFormattedDecimal(Convert.ToString(value, CultureInfo.CurrentCulture));
            if (value is bool flag) return flag ? "Yes" : "No";
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Replaces each field code of the list in the HTML by its value, without regard to case; a code
        /// that an editor escaped inside a link ("%7Bname%7D") is replaced as well.
        /// </summary>
        public static void MergeHTMData(ref string html, Dictionary<string, string> fieldCodes)
        {
            if (string.IsNullOrEmpty(html) || fieldCodes == null) return;
            foreach (KeyValuePair<string, string> code in fieldCodes)
            {
                string value = code.Value ?? string.Empty;
                string name = code.Key.Trim('{', '}');
                string pattern = "(\\{|%7B)" + Regex.Escape(name) + "(\\}|%7D)";
                html = Regex.Replace(html, pattern, m => value, RegexOptions.IgnoreCase);
            }
        }

        #endregion

        #region images

        /// <summary>
        /// Writes a copy of the image sourceFile as destinationFolder/fileName, no wider than maxWidth
        /// pixels. keepAspectRatio scales the height with the width; onlyShrink copies an image that is
        /// already narrow enough unchanged (otherwise it is scaled to maxWidth). The source stays.
        /// Returns false, after recording the error, when the image cannot be read or written.
        /// </summary>
        public static bool ResizeImageMaxWidth(string sourceFile, string destinationFolder, string fileName, bool keepAspectRatio, bool onlyShrink, int maxWidth)
        {
            try
            {
                validateFolder(destinationFolder);
                string target = Path.Combine(destinationFolder, fileName);
                using (MemoryStream data = new MemoryStream(File.ReadAllBytes(sourceFile)))
                using (Image original = Image.FromStream(data))
                {
                    if (maxWidth <= 0 || (onlyShrink && original.Width <= maxWidth))
                    {
                        if (!string.Equals(Path.GetFullPath(sourceFile), Path.GetFullPath(target), StringComparison.Ordinal))
                            File.Copy(sourceFile, target, true);
                        return true;
                    }

                    int width = maxWidth;
                    int height = keepAspectRatio
                        ? Math.Max(1, (int)Math.Round(original.Height * (double)maxWidth / original.Width))
                        : original.Height;
                    ImageFormat format = ImageFormatOf(original, fileName);
                    using (Bitmap resized = new Bitmap(width, height))
                    {
                        // Some files carry no resolution (0 dpi); GDI+ refuses 0, so they keep the default.
                        if (original.HorizontalResolution > 0 && original.VerticalResolution > 0)
                            resized.SetResolution(original.HorizontalResolution, original.VerticalResolution);
                        using (Graphics graphics = Graphics.FromImage(resized))
                        {
                            graphics.CompositingQuality = CompositingQuality.HighQuality;
                            graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                            graphics.SmoothingMode = SmoothingMode.HighQuality;
                            graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
                            if (format.Guid == ImageFormat.Jpeg.Guid || format.Guid == ImageFormat.Bmp.Guid)
                                graphics.Clear(Color.White);
                            using (ImageAttributes attributes = new ImageAttributes())
                            {
                                attributes.SetWrapMode(WrapMode.TileFlipXY);
                                graphics.DrawImage(original, new Rectangle(0, 0, width, height), 0, 0, original.Width, original.Height, GraphicsUnit.Pixel, attributes);
                            }
                        }
                        SaveImage(resized, target, format);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                exception.HandleException("utils:", MethodBase.GetCurrentMethod().Name, ex.Message + " (" + sourceFile + ")", 0);
                return false;
            }
        }

        private static ImageFormat ImageFormatOf(Image image, string fileName)
        {
            Guid raw = image.RawFormat.Guid;
            foreach (ImageFormat known in new[] { ImageFormat.Jpeg, ImageFormat.Png, ImageFormat.Gif, ImageFormat.Bmp, ImageFormat.Tiff })
                if (known.Guid == raw) return known;
            switch ((Path.GetExtension(fileName) ?? string.Empty).ToLowerInvariant())
            {
                case ".jpg":
                case ".jpeg": return ImageFormat.Jpeg;
                case ".gif": return ImageFormat.Gif;
                case ".bmp": return ImageFormat.Bmp;
                default: return ImageFormat.Png;
            }
        }

        private static void SaveImage(Image image, string path, ImageFormat format)
        {
            if (format.Guid == ImageFormat.Jpeg.Guid)
            {
                ImageCodecInfo codec = ImageCodecInfo.GetImageEncoders().FirstOrDefault(c => c.FormatID == ImageFormat.Jpeg.Guid);
                if (codec != null)
                {
                    using (EncoderParameters parameters = new EncoderParameters(1))
                    {
                        parameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 90L);
                        image.Save(path, codec, parameters);
                    }
                    return;
                }
            }
            image.Save(path, format);
        }

        #endregion

        #region excel

        /// <summary>
        /// Writes the table as an .xlsx file at filePath (the folder is created; an existing file is
        /// replaced): the column names in bold in the first row, then one row per data row with the
        /// cells typed as numbers, dates, flags or text. The sheet is named after the table.
        /// </summary>
        public static void ExportDataTabletoExcel(DataTable dataTable, string filePath)
        {
            using (XLWorkbook workbook = new XLWorkbook())
            {
                IXLWorksheet sheet = workbook.Worksheets.Add(SheetName(dataTable.TableName));
                WriteTable(sheet, dataTable, 1, 1, true, false);
                if (dataTable.Columns.Count > 0)
                    sheet.Columns(1, dataTable.Columns.Count).AdjustToContents();
                SaveWorkbook(workbook, filePath);
            }
        }

        /// <summary>
        /// Writes the table as a formatted .xlsx report at filePath (the folder is created; an existing
        /// file is replaced). The table starts at startCell ("B1", "A2"); printHeaders writes the
        /// column names above the data in bold on grey, with a filter and frozen above the data;
        /// amounts get two decimals with thousands separators and dates dd/MM/yyyy; autoFitColumns
        /// sizes the columns to their contents. imagePath, when it names a file, puts that image
        /// at A1 above the table (the row above the table is made tall enough for it).
        /// </summary>
        public static void ExportDataTabletoExcelFormatted(DataTable dataTable, string filePath, bool printHeaders, bool autoFitColumns, string imagePath, string startCell)
        {
            using (XLWorkbook workbook = new XLWorkbook())
            {
                IXLWorksheet sheet = workbook.Worksheets.Add(SheetName(dataTable.TableName));

                int row = 1, column = 1;
                if (!string.IsNullOrWhiteSpace(startCell) && XLHelper.IsValidA1Address(startCell.Trim()))
                {
                    IXLAddress address = sheet.Cell(startCell.Trim()).Address;
                    row = address.RowNumber;
                    column = address.ColumnNumber;
                }

                if (!string.IsNullOrWhiteSpace(imagePath) && File.Exists(imagePath))
                {
                    if (row == 1) row = 2;
                    var picture = sheet.AddPicture(imagePath).MoveTo(sheet.Cell(1, 1));
                    // Rows are 15 points high; a pixel is 0.75 point. The last row above the table
                    // takes what the rows before it leave of the image's height.
                    double needed = picture.Height * 0.75 - (row - 2) * 15.0;
                    if (needed > 15.0)
                        sheet.Row(row - 1).Height = Math.Min(needed, 409.0);
                }

                int lastRow = WriteTable(sheet, dataTable, row, column, printHeaders, true);
                int lastColumn = column + dataTable.Columns.Count - 1;

                if (printHeaders && dataTable.Columns.Count > 0)
                {
                    IXLRange header = sheet.Range(row, column, row, lastColumn);
                    header.Style.Font.Bold = true;
                    header.Style.Fill.BackgroundColor = XLColor.LightGray;
                    header.Style.Border.BottomBorder = XLBorderStyleValues.Thin;
                    if (dataTable.Rows.Count > 0)
                        sheet.Range(row, column, lastRow, lastColumn).SetAutoFilter();
                    sheet.SheetView.FreezeRows(row);
                }

                if (autoFitColumns && dataTable.Columns.Count > 0)
                    sheet.Columns(column, lastColumn).AdjustToContents();

                SaveWorkbook(workbook, filePath);
            }
        }

        /// <summary>
        /// Reads the first sheet of an .xlsx file into a table of text columns: the first used row
        /// gives the column names, each later row that is not empty gives a data row. Numbers are
        /// written in the current culture, dates as dd/MM/yyyy (with the time when there is one),
        /// formulas as their last computed value.
        /// </summary>
        public static DataTable getDataTableFromExcel(string filePath)
        {
            DataTable table = new DataTable();
            using (XLWorkbook workbook = new XLWorkbook(filePath))
            {
                IXLWorksheet sheet = workbook.Worksheets.FirstOrDefault();
                if (sheet == null) return table;
                table.TableName = sheet.Name;
                IXLRange used = sheet.RangeUsed();
                if (used == null) return table;

                int firstRow = used.RangeAddress.FirstAddress.RowNumber;
                int lastRow = used.RangeAddress.LastAddress.RowNumber;
                int firstColumn = used.RangeAddress.FirstAddress.ColumnNumber;
                int lastColumn = used.RangeAddress.LastAddress.ColumnNumber;

                for (int c = firstColumn; c <= lastColumn; c++)
                {
                    string name = CellText(sheet.Cell(firstRow, c)).Trim();
                    if (name.Length == 0) name = "Column" + (c - firstColumn + 1);
                    string unique = name;
                    for (int n = 2; table.Columns.Contains(unique); n++)
                        unique = name + n;
                    table.Columns.Add(unique, typeof(string));
                }

                for (int r = firstRow + 1; r <= lastRow; r++)
                {
                    string[] values = new string[lastColumn - firstColumn + 1];
                    bool any = false;
                    for (int c = firstColumn; c <= lastColumn; c++)
                    {
                        values[c - firstColumn] = CellText(sheet.Cell(r, c));
                        if (values[c - firstColumn].Length > 0) any = true;
                    }
                    if (any) table.Rows.Add(values);
                }
            }
            return table;
        }

        private static string CellText(IXLCell cell)
        {
            if (cell.IsEmpty()) return string.Empty;
            if (cell.HasFormula)
            {
                object cached = cell.CachedValue;
                if (cached is DateTime cachedDate)
                    return cachedDate.TimeOfDay == TimeSpan.Zero ? cachedDate.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) : cachedDate.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                if (cached is double cachedNumber)
                    return cachedNumber.ToString(CultureInfo.CurrentCulture);
                if (cached != null && Convert.ToString(cached, CultureInfo.CurrentCulture).Length > 0)
                    return Convert.ToString(cached, CultureInfo.CurrentCulture);
            }
            switch (cell.DataType)
            {
                case XLDataType.Number:
                    return cell.GetDouble().ToString(CultureInfo.CurrentCulture);
                case XLDataType.DateTime:
                    DateTime date = cell.GetDateTime();
                    return date.TimeOfDay == TimeSpan.Zero ? date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) : date.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                case XLDataType.Boolean:
                    return cell.GetBoolean().ToString();
                case XLDataType.TimeSpan:
                    return cell.GetTimeSpan().ToString();
                default:
                    return cell.GetString();
            }
        }

        /// <summary>Writes the column names (when asked) and the rows from the cell given; returns the last row written.</summary>
        private static int WriteTable(IXLWorksheet sheet, DataTable dataTable, int firstRow, int firstColumn, bool printHeaders, bool formatted)
        {
            int row = firstRow;
            if (printHeaders)
            {
                for (int c = 0; c < dataTable.Columns.Count; c++)
                {
                    IXLCell cell = sheet.Cell(row, firstColumn + c);
                    cell.SetValue(dataTable.Columns[c].ColumnName);
                    cell.Style.Font.Bold = true;
                }
                row++;
            }

            foreach (DataRow dataRow in dataTable.Rows)
            {
                for (int c = 0; c < dataTable.Columns.Count; c++)
                    SetCell(sheet.Cell(row, firstColumn + c), dataRow[c]);
                row++;
            }

            if (formatted && dataTable.Rows.Count > 0)
            {
                int dataStart = printHeaders ? firstRow + 1 : firstRow;
                for (int c = 0; c < dataTable.Columns.Count; c++)
                {
                    Type type = dataTable.Columns[c].DataType;
                    IXLRange cells = sheet.Range(dataStart, firstColumn + c, row - 1, firstColumn + c);
                    if (type == typeof(decimal) || type == typeof(double) || type == typeof(float))
                        cells.Style.NumberFormat.Format = "#,##0.00";
                    else if (type == typeof(DateTime))
                    {
                        bool withTime = dataTable.Rows.Cast<DataRow>().Any(r => r[c] is DateTime d && d.TimeOfDay != TimeSpan.Zero);
                        cells.Style.DateFormat.Format = withTime ? "dd/MM/yyyy HH:mm" : "dd/MM/yyyy";
                    }
                }
            }
            return row - 1;
        }

        private static void SetCell(IXLCell cell, object value)
        {
            if (value == null || value == DBNull.Value) return;
            switch (value)
            {
                case string text:
                    // An Excel cell holds at most 32767 characters.
                    cell.SetValue(text.Length > 32767 ? text.Substring(0, 32767) : text);
                    break;
                case DateTime date:
                    cell.SetValue(date);
                    break;
                case bool flag:
                    cell.SetValue(flag);
                    break;
                case TimeSpan span:
                    cell.SetValue(span);
                    break;
                case decimal number:
                    cell.SetValue(number);
                    break;
                case double number:
                    cell.SetValue(number);
                    break;
                case float number:
                    cell.SetValue((double)number);
                    break;
                case long number:
                    cell.SetValue(number);
                    break;
                case int number:
                    cell.SetValue(number);
                    break;
                case short number:
                    cell.SetValue((int)number);
                    break;
                case byte number:
                    cell.SetValue((int)number);
                    break;
                default:
                    cell.SetValue(Convert.ToString(value, CultureInfo.CurrentCulture));
                    break;
            }
        }

        /// <summary>A valid sheet name: no : \ / ? * [ ], at most 31 characters, "Sheet1" when empty.</summary>
        private static string SheetName(string name)
        {
            string clean = new string((name ?? string.Empty).Where(ch => ":\\/?*[]".IndexOf(ch) < 0).ToArray()).Trim().Trim('\'');
            if (clean.Length > 31) clean = clean.Substring(0, 31);
            return clean.Length == 0 ? "Sheet1" : clean;
        }

        private static void SaveWorkbook(XLWorkbook workbook, string filePath)
        {
            string folder = Path.GetDirectoryName(Path.GetFullPath(filePath));
            if (!string.IsNullOrEmpty(folder)) validateFolder(folder);
            if (File.Exists(filePath)) File.Delete(filePath);
            workbook.SaveAs(filePath);
        }

        #endregion
    }
}
