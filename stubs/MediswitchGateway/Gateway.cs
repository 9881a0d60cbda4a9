// Stand-in for the MediSwitch claims gateway, written for this project: the payload rules behind submitOperation and fetchOperation.
//
// Payloads are the pipe-delimited line files that site/MediSwitch.cs writes and reads; every
// answer is worked out from the payload (and earlier payloads) it gets. State is kept in memory only.
//
// submitOperation, by txType:
//   301 MSV    request  H|trn|119|software|  S|date|pcns|name|1|  M|level|id|title|init|surname|names|memberNo|N|acct|dest|
//                       P|dep|surname|init|name|dob|gender|relation|id|  E|trn|1|
//              response H|trn|ver|..|  S|date|pcns|name|counter|swref|
//                       M|level|surname|names|memberNo|id|acct|addr1|addr2|town|postal|cell|scheme|regNo|regType|plan|planNo|dest|contact|
//                       P|dep|surname|init|name|dob|id|gender|effective|termination|status|   (main member 00 + each patient known)
//                       or, for an empty membership number, RV|02|reason|||| (no cover)   E|trn|1|
//              Member and patients come from the request and from the M/P lines of claims earlier sent
//              for the same destination + membership number.
//   302 claim  request  H S M P [DR] then per line T DR [DR] [MD] D.. Z, then F, E (see SetupPayloadClaim)
//              response H S M P, per line T [R..] [G] Z, then F E with the field order ProcessClaimResponse reads.
//              A line is rejected (result 02, R lines give why) for an empty membership number, a missing or
//              future treatment date, no tariff code, a claimed amount (Z[10], cents) of 0 or less, or no
//              medical aid portion (Z[16]). Otherwise the scheme pays min(Z[16], Z[10]); the rest is the
//              patient's (result 00 paid in full, 01 paid in part). Result codes: P[13] 00/01/02 for the claim.
//   303 reversal  same line format as a claim; H[1] names the original claim's transmission number. The
//              original must be known to this run and not yet reversed, or status ERROR with a plain
//              (pipe-less) message. Each T line of the original is answered 00 with the original amounts negated.
// Hold-back rule: a submit is held (status QUEUED, empty responsePayload, answer queued for fetchOperation)
//   when its mode is anything but "realtime" (e.g. "batch", "delayed"), or when it is a 302 claim whose
//   total claimed amount (sum of Z[10]) is R10 000.00 (1000000 cents) or more ("referred to the scheme").
//   Held answers carry delivery type 02 (P[15], T[16]); real-time answers carry 01.
// fetchOperation: txType 509 returns the scheme list (DC lines, fields 1,2,3,6,16,17,18 as Process509 reads);
//   otherwise the oldest queued answer (of txType, or of swref, when given) with feedbackType = its txType,
//   originalUserRef = the submit's userRef, moreFiles "1" while more are queued; nothing queued gives an empty
//   feedbackType and moreFiles "0". force "1" with a swref fetches an already delivered answer again.
// Credentials (user, passwd, package) are not checked.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace MediswitchGateway
{
    public class SubmitResult
    {
        public string status, swref, retry, responsePayload;
    }

    public class FetchResult
    {
        public string status, feedbackType, feedbackVersion, moreFiles, originalSwref, originalUserRef,
                      originalDataSetId, fileName, fileDate, responsePayload;
    }

    public class Gateway
    {
        const long HoldFromCents = 1000000; // R10 000.00
        const string Software = "MediSwitch gateway stand-in";

        // destination code, QEDI code, scheme name, administrator (the switch's own reference list for 509)
        static readonly string[][] Schemes =
        {
            new[] { "DISC", "DIS01", "DISCOVERY HEALTH MEDICAL SCHEME", "Discovery Health" },
            new[] { "BONI", "BON01", "BONITAS MEDICAL FUND", "Medscheme" },
            new[] { "GEMS", "GEM01", "GOVERNMENT EMPLOYEES MEDICAL SCHEME", "Metropolitan Health" },
            new[] { "MEDS", "MSH01", "MEDSHIELD MEDICAL SCHEME", "Medshield" },
            new[] { "MOMH", "MOM01", "MOMENTUM HEALTH", "Momentum Health Solutions" },
            new[] { "BEST", "BST01", "BESTMED MEDICAL SCHEME", "Bestmed" },
        };

        class Held
        {
            public string swref, userRef, txType, txVersion, dataSetId, payload, fileDate;
        }

        class Claim
        {
            public string swref, authNo, dest;
            public string[] m, p;
            public Dictionary<string, string[]> lines = new Dictionary<string, string[]>(); // claimLineNo -> response T, Z
            public Dictionary<string, long[]> amounts = new Dictionary<string, long[]>();  // claimLineNo -> response Z amounts
            public bool reversed;
        }

        class Member
        {
            public string[] m = new string[0];
            public Dictionary<string, string[]> patients = new Dictionary<string, string[]>(); // dep|dob -> claim P line
        }

        int counter;
        readonly List<Held> queue = new List<Held>();
        readonly Dictionary<string, Held> delivered = new Dictionary<string, Held>();
        readonly Dictionary<string, Claim> claims = new Dictionary<string, Claim>();   // by transmission number
        readonly Dictionary<string, Member> members = new Dictionary<string, Member>(); // by dest|membership number

        public SubmitResult Submit(string user, string passwd, string package, string destination, string txType,
                                   string mode, string txVersion, string userRef, string payload)
        {
            string swref = "SW" + DateTime.Now.ToString("yyMMddHHmmss") + (++counter).ToString("D4");
            List<string[]> lines = Lines(payload);
            string[] h = Find(lines, "H"), e = Find(lines, "E");
            bool isRealtime = string.Equals(mode ?? "", "realtime", StringComparison.OrdinalIgnoreCase);
            if (h == null || e == null || (txType != "301" && txType != "302" && txType != "303")
                || (txType != "301" && Find(lines, "T") == null))
                return new SubmitResult { status = "ERROR", swref = swref, retry = "0", responsePayload = "XML Validation error" };

            string delivery = isRealtime ? "01" : "02";
            string answer;
            long claimed = 0;
            switch (txType)
            {
                case "301":
                    answer = Msv(lines, destination, swref);
                    break;
                case "302":
                    claimed = lines.Where(l => l[0] == "Z").Sum(l => Cents(F(l, 10)));
                    if (claimed >= HoldFromCents) delivery = "02";
                    answer = ClaimAnswer(lines, destination, swref, delivery);
                    break;
                default:
                    string error;
                    answer = Reversal(lines, destination, swref, delivery, out error);
                    if (error != null)
                        return new SubmitResult { status = "ERROR", swref = swref, retry = "0", responsePayload = error };
                    break;
            }

            if (delivery == "02")
            {
                queue.Add(new Held
                {
                    swref = swref, userRef = userRef, txType = txType, txVersion = txVersion, dataSetId = F(h, 1),
                    payload = answer, fileDate = DateTime.Now.ToString("yyyyMMddHHmmss")
                });
                return new SubmitResult { status = "QUEUED", swref = swref, retry = "0", responsePayload = "" };
            }
            return new SubmitResult { status = "OK", swref = swref, retry = "0", responsePayload = answer };
        }

        public FetchResult Fetch(string user, string passwd, string package, string txType, string swref, string force)
        {
            string now = DateTime.Now.ToString("yyyyMMddHHmmss");
            if (txType == "509")
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("H|509|" + now + "|" + Software + "|\n");
                foreach (string[] s in Schemes)
                    // DC|dest|qedi|name|||administrator|(7..15 empty)|endDate|msv|reversal|
                    sb.Append("DC|" + s[0] + "|" + s[1] + "|" + s[2] + "|||" + s[3] + "||||||||||" + "|Y|Y|\n");
                sb.Append("E|509|" + Schemes.Length + "|\n");
                return new FetchResult
                {
                    status = "OK", feedbackType = "509", feedbackVersion = "1", moreFiles = "0", originalSwref = "",
                    originalUserRef = "", originalDataSetId = "", fileName = "509_" + now + ".txt", fileDate = now,
                    responsePayload = sb.ToString()
                };
            }

            Func<Held, bool> match = x => (txType == "" || x.txType == txType) && (swref == "" || x.swref == swref);
            Held item = null;
            if (force == "1" && swref != "" && delivered.ContainsKey(swref))
                item = delivered[swref];
            else
            {
                item = queue.FirstOrDefault(match);
                if (item != null)
                {
                    queue.Remove(item);
                    delivered[item.swref] = item;
                }
            }
            string more = queue.Any(match) ? "1" : "0";
            if (item == null)
                return new FetchResult
                {
                    status = "OK", feedbackType = "", feedbackVersion = "", moreFiles = more, originalSwref = "",
                    originalUserRef = "", originalDataSetId = "", fileName = "", fileDate = "", responsePayload = ""
                };
            return new FetchResult
            {
                status = "OK", feedbackType = item.txType, feedbackVersion = item.txVersion, moreFiles = more,
                originalSwref = item.swref, originalUserRef = item.userRef, originalDataSetId = item.dataSetId,
                fileName = item.swref + "_" + item.txType + ".txt", fileDate = item.fileDate, responsePayload = item.payload
            };
        }

        // ---- 301 membership status validation ----

        string Msv(List<string[]> lines, string destination, string swref)
        {
            string[] h = Find(lines, "H"), s = Find(lines, "S"), m = Find(lines, "M") ?? new string[0], p = Find(lines, "P");
            string dest = F(m, 10) != "" ? F(m, 10) : destination;
            string memberNo = F(m, 7);
            StringBuilder sb = new StringBuilder();
            sb.Append("H|" + F(h, 1) + "|" + F(h, 2) + "|" + Software + "|\n");
            sb.Append("S|" + DateTime.Now.ToString("yyyyMMddHHmm") + "|" + F(s, 2) + "|" + F(s, 3) + "|" + F(s, 4) + "|" + swref + "|\n");
            if (memberNo == "")
            {
                sb.Append("RV|02|No membership number given: no cover found||||\n");
            }
            else
            {
                Member known;
                members.TryGetValue(dest + "|" + memberNo, out known);
                string[] km = known != null ? known.m : new string[0];
                Func<int, int, string> pick = (req, claim) => F(m, req) != "" ? F(m, req) : F(km, claim);
                string scheme = F(km, 16) != "" ? F(km, 16) : SchemeName(dest);
                sb.Append("M|" + (F(m, 1) == "" ? "1" : F(m, 1)) + "|" + pick(5, 4) + "|" + pick(6, 5) + "|" + memberNo + "|" +
                          pick(2, 1) + "|" + pick(9, 8) + "|||||" + F(km, 13) + "|" + scheme + "|" + F(km, 17) + "|" +
                          F(km, 18) + "|" + F(km, 14) + "|" + F(km, 15) + "|" + dest + "|" + "" + "|\n");

                // Patients: those known from claims, plus the one asked about when the request names one.
                List<string[]> patients = known != null ? known.patients.Values.ToList() : new List<string[]>();
                // claim P: dep(1) surname(2) init(3) name(4) dob(5) gender(6) relation(7) id(8); MSV P has the same first 8.
                if (p != null && Enumerable.Range(1, 8).Any(i => F(p, i) != "")
                    && !patients.Any(x => F(x, 1) == F(p, 1) && F(x, 5) == F(p, 5)))
                    patients.Add(p);
                // The main member (dependant 00) is always listed, from the member details when not known as a patient.
                if (!patients.Any(x => F(x, 1) == "00"))
                    patients.Insert(0, new[] { "P", "00", pick(5, 4), pick(4, 3), pick(6, 5), "", "", "", pick(2, 1) });
                foreach (string[] x in patients)
                    sb.Append("P|" + F(x, 1) + "|" + F(x, 2) + "|" + F(x, 3) + "|" + F(x, 4) + "|" + Date(F(x, 5)) + "|" +
                              F(x, 8) + "|" + F(x, 6) + "|||ACTIVE|\n");
            }
            sb.Append("E|" + F(h, 1) + "|1|\n");
            return sb.ToString();
        }

        // ---- 302 claim ----

        string ClaimAnswer(List<string[]> lines, string destination, string swref, string delivery)
        {
            string[] h = Find(lines, "H"), s = Find(lines, "S"), m = Find(lines, "M") ?? new string[0], p = Find(lines, "P") ?? new string[0];
            string dest = F(m, 20) != "" ? F(m, 20) : destination;
            string memberNo = F(m, 6);
            Remember(dest, m, p);

            Claim claim = new Claim { swref = swref, dest = dest, m = m, p = p };
            // The scheme's authorisation number: the one sent (P[16]), or one it issues for this claim.
            claim.authNo = F(p, 16) != "" ? F(p, 16) : "AU" + swref.Substring(2);

            StringBuilder body = new StringBuilder();
            long[] total = new long[20];
            List<string> results = new List<string>();
            int n = 0;
            for (int i = 0; i < lines.Count; i++)
            {
                if (lines[i][0] != "T") continue;
                string[] t = lines[i];
                string[] z = new string[0];
                for (int j = i + 1; j < lines.Count && lines[j][0] != "T"; j++)
                    if (lines[j][0] == "Z") { z = lines[j]; break; }
                n++;

                List<string> reasons = new List<string>();
                DateTime start;
                bool dateOk = DateTime.TryParseExact(F(t, 2), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out start);
                long claimedLine = Cents(F(z, 10)), fundPortion = Cents(F(z, 16));
                if (memberNo == "") reasons.Add("01|Membership number missing");
                if (!dateOk) reasons.Add("02|Treatment date missing or not yyyyMMdd");
                else if (start > DateTime.Today) reasons.Add("03|Treatment date is in the future");
                if (F(t, 10) == "") reasons.Add("04|No tariff code");
                if (claimedLine <= 0) reasons.Add("05|Claimed amount must be more than zero");
                else if (fundPortion <= 0) reasons.Add("07|No medical aid portion claimed");

                long paid = reasons.Count == 0 ? Math.Min(fundPortion, claimedLine) : 0;
                long patient = reasons.Count == 0 ? claimedLine - paid : 0;
                string result = reasons.Count > 0 ? "02" : (patient > 0 ? "01" : "00");
                results.Add(result);

                // Response Z: net gross disp cont excess callout copy delivery contract claimed discount
                //             overcharged levy mmap copay patient fund authToProvider memberReimb
                long[] amounts = {
                    0, Cents(F(z, 1)), Cents(F(z, 2)), Cents(F(z, 3)), Cents(F(z, 4)), Cents(F(z, 5)), Cents(F(z, 6)),
                    Cents(F(z, 7)), Cents(F(z, 8)), Cents(F(z, 9)), claimedLine, Cents(F(z, 11)), 0, Cents(F(z, 12)),
                    Cents(F(z, 13)), Cents(F(z, 14)), patient, paid, paid, Cents(F(z, 17)) };
                for (int k = 1; k < 20; k++) total[k] += amounts[k];

                string tracking = swref + "-" + n;
                body.Append(ResponseT(t, claim.authNo, tracking, result, dest, delivery));
                foreach (string r in reasons) body.Append("R|" + r + "|\n");
                if (result == "01")
                    body.Append("G|Scheme pays " + paid + " of " + claimedLine + " cents; " + patient + " cents is for the patient|\n");
                body.Append(ResponseZ(amounts));
                claim.lines[F(t, 6)] = t;
                claim.amounts[F(t, 6)] = amounts;
            }

            string claimResult = results.All(r => r == "00") ? "00" : results.All(r => r == "02") ? "02" : "01";
            if (claimResult != "02") claims[F(h, 1)] = claim;
            return Head(h, s, swref) + ResponseM(m, dest) + ResponseP(p, claim.authNo, swref, claimResult, dest, delivery)
                   + body + ResponseF(total) + "E|" + F(h, 1) + "|1|" + total[10] + "|\n";
        }

        // ---- 303 reversal ----

        string Reversal(List<string[]> lines, string destination, string swref, string delivery, out string error)
        {
            error = null;
            string[] h = Find(lines, "H"), s = Find(lines, "S"), m = Find(lines, "M") ?? new string[0], p = Find(lines, "P") ?? new string[0];
            Claim orig;
            if (!claims.TryGetValue(F(h, 1), out orig))
            {
                error = "Reversal refused: claim " + F(h, 1) + " is not known to the switch";
                return null;
            }
            if (orig.reversed)
            {
                error = "Reversal refused: claim " + F(h, 1) + " has already been reversed";
                return null;
            }
            string dest = orig.dest;
            StringBuilder body = new StringBuilder();
            body.Append("G|Reversal of claim " + F(h, 1) + " (switch reference " + orig.swref + ")|\n");
            long[] total = new long[20];
            int n = 0;
            List<string> results = new List<string>();
            foreach (string[] t in lines.Where(l => l[0] == "T"))
            {
                n++;
                string lineNo = F(t, 6);
                long[] amounts = new long[20];
                string result = "00";
                string reason = null;
                if (!orig.amounts.ContainsKey(lineNo))
                {
                    result = "02";
                    reason = "06|Line " + lineNo + " is not on claim " + F(h, 1);
                }
                else
                {
                    long[] o = orig.amounts[lineNo];
                    for (int k = 1; k < 20; k++) amounts[k] = -o[k];
                }
                results.Add(result);
                for (int k = 1; k < 20; k++) total[k] += amounts[k];
                body.Append(ResponseT(t, orig.authNo, swref + "-" + n, result, dest, delivery));
                if (reason != null) body.Append("R|" + reason + "|\n");
                body.Append(ResponseZ(amounts));
            }
            if (results.All(r => r == "02"))
            {
                error = "Reversal refused: none of the lines sent are on claim " + F(h, 1);
                return null;
            }
            orig.reversed = true;
            string claimResult = results.All(r => r == "00") ? "00" : "01";
            return Head(h, s, swref) + ResponseM(m.Length > 1 ? m : orig.m, dest)
                   + ResponseP(p.Length > 1 ? p : orig.p, orig.authNo, swref, claimResult, dest, delivery)
                   + body + ResponseF(total) + "E|" + F(h, 1) + "|1|" + total[10] + "|\n";
        }

        // ---- response lines (field order as ProcessClaimResponse* read them) ----

        static string Head(string[] h, string[] s, string swref)
        {
            return "H|" + F(h, 1) + "|" + F(h, 2) + "|" + Software + "|\n"
                 + "S|" + DateTime.Now.ToString("yyyyMMddHHmm") + "|" + F(s, 2) + "|" + F(s, 3) + "|" + F(s, 4) + "|" + swref + "|\n";
        }

        // M|surname|names|memberNo|memberAcct|scheme|regNo|dest|contact|   from claim M: surname 4, names 5, number 6, acct 8, scheme 16, regNo 17
        string ResponseM(string[] m, string dest)
        {
            return "M|" + F(m, 4) + "|" + F(m, 5) + "|" + F(m, 6) + "|" + F(m, 8) + "|" +
                   (F(m, 16) != "" ? F(m, 16) : SchemeName(dest)) + "|" + F(m, 17) + "|" + dest + "||\n";
        }

        // P|dep|surname|init|name|dob|id|auth|confirmation|patientAcct|inOutHosp|claimRef|level|result|respondingParty|delivery|
        static string ResponseP(string[] p, string auth, string swref, string result, string dest, string delivery)
        {
            return "P|" + F(p, 1) + "|" + F(p, 2) + "|" + F(p, 3) + "|" + F(p, 4) + "|" + Date(F(p, 5)) + "|" + F(p, 8) + "|" +
                   auth + "|" + swref + "|" + F(p, 18) + "|" + F(p, 19) + "|" + F(p, 22) + "|01|" + result + "|" + dest + "|" + delivery + "|\n";
        }

        // T|start|end|auth|invoice|claimLineNo|tracking|typeInd|qty|code|nappi|description|benefit|labRef|result|respondingParty|delivery|
        static string ResponseT(string[] t, string auth, string tracking, string result, string dest, string delivery)
        {
            return "T|" + Date(F(t, 2)) + "|" + Date(F(t, 3)) + "|" + auth + "|" + F(t, 5) + "|" + F(t, 6) + "|" + tracking + "|" +
                   F(t, 7) + "|" + F(t, 8) + "|" + F(t, 10) + "|" + F(t, 13) + "|" + F(t, 15) + "|" + F(t, 18) + "|" + F(t, 21) + "|" +
                   result + "|" + dest + "|" + delivery + "|\n";
        }

        static string ResponseZ(long[] a)
        {
            StringBuilder sb = new StringBuilder("Z|");
            for (int k = 1; k < 20; k++) sb.Append(a[k]).Append('|');
            return sb.Append('\n').ToString();
        }

        // F|net|gross|claimed|discount|overcharged|levy|mmap|copay|patient|fund|authToProvider|memberReimb|
        static string ResponseF(long[] t)
        {
            long[] f = { t[1], t[2], t[10], t[11], t[12], t[13], t[14], t[15], t[16], t[17], t[18], t[19] };
            return "F|" + string.Join("|", f.Select(x => x.ToString(CultureInfo.InvariantCulture))) + "|\n";
        }

        // ---- helpers ----

        void Remember(string dest, string[] m, string[] p)
        {
            if (F(m, 6) == "") return;
            string key = dest + "|" + F(m, 6);
            Member member;
            if (!members.TryGetValue(key, out member)) members[key] = member = new Member();
            member.m = m;
            if (p.Length > 1) member.patients[F(p, 1) + "|" + F(p, 5)] = p;
        }

        static string SchemeName(string dest)
        {
            string[] s = Schemes.FirstOrDefault(x => x[0] == dest);
            return s != null ? s[2] : "";
        }

        static List<string[]> Lines(string payload)
        {
            return (payload ?? "").Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l != "").Select(l => l.Split('|')).ToList();
        }

        static string[] Find(List<string[]> lines, string type)
        {
            return lines.FirstOrDefault(l => l[0] == type);
        }

        static string F(string[] a, int i)
        {
            return a != null && i < a.Length ? a[i] : "";
        }

        // Amounts travel as whole cents without a decimal point ("15000" is R150.00).
        static long Cents(string s)
        {
            long v;
            return long.TryParse(s, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out v) ? v : 0;
        }

        // A yyyyMMdd date as sent, or empty when it is not one (the client parses non-empty dates exactly).
        static string Date(string s)
        {
            DateTime d;
            return DateTime.TryParseExact(s, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out d) ? s : "";
        }
    }
}
