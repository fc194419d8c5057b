/*
 * Static helpers: two settings flags, a table from lowercase domain-style codes to names, and
 * string parsers that take a query parameter, a count and a list of GoogleImagesInfo out of raw
 * response text. The parsers cut the text at fixed delimiters instead of using a JSON reader.
 * GetImageCount and ParseHtml swallow any failure, returning 0 or dropping the record. The country
 * table is a static field but is filled by the instance constructor, so GetCountry finds names
 * only after one Helper has been created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using ControlLibrary.DataModel;

namespace ControlLibrary
{
    public class Helper
    {
        /// <summary>
        /// Static, so one value is shared by every caller; it starts false and nothing in this
        /// class stores it.
        /// </summary>
        public static bool EnableVoiceCommand { get; set; }
        /// <summary>
        /// Read by GetSaveSearch, which turns it into the text on or off.
        /// </summary>
        public static bool SaveSearch { get; set; }
        /// <summary>
        /// Keys are lowercase codes of two to four letters, with generic names such as com, edu and
        /// arpa beside country codes; values are display names, and vg and vi share one. Being
        /// static, the table is the same for every instance and every static method.
        /// </summary>
        private static Dictionary<string, string> countries = new Dictionary<string, string>();
        /// <summary>
        /// Fills the shared table, so GetCountry returns no names until one Helper has been built.
        /// A second construction throws ArgumentException at the first Add, because Dictionary.Add
        /// rejects a key already present.
        /// </summary>
        public Helper()
        {
            //Loaded Countries Obj
            countries.Add("ad", "Andorra Principality of");
            countries.Add("ae", "United Arab Emirates");
            countries.Add("af", "Afghanistan Islamic State of");
            countries.Add("ag", "Antigua and Barbuda");
            countries.Add("ai", "Anguilla");
            countries.Add("al", "Albania");
            countries.Add("am", "Armenia");
            countries.Add("an", "Netherlands Antilles");
            countries.Add("ao", "Angola");
            countries.Add("aq", "Antarctica");
            countries.Add("ar", "Argentina");
            countries.Add("arpa", "Old style Arpanet");
            countries.Add("as", "American Samoa");
            countries.Add("at", "Austria");
            countries.Add("au", "Australia");
            countries.Add("aw", "Aruba");
            countries.Add("az", "Azerbaidjan");
            countries.Add("ba", "Bosnia-Herzegovina");
            countries.Add("bb", "Barbados");
            countries.Add("bd", "Bangladesh");
            countries.Add("be", "Belgium");
            countries.Add("bf", "Burkina Faso");
            countries.Add("bg", "Bulgaria");
            countries.Add("bh", "Bahrain");
            countries.Add("bi", "Burundi");
            countries.Add("bj", "Benin");
            countries.Add("bm", "Bermuda");
            countries.Add("bn", "Brunei Darussalam");
            countries.Add("bo", "Bolivia");
            countries.Add("br", "Brazil");
            countries.Add("bs", "Bahamas");
            countries.Add("bt", "Bhutan");
            countries.Add("bv", "Bouvet Island");
            countries.Add("bw", "Botswana");
            countries.Add("by", "Belarus");
            countries.Add("bz", "Belize");
            countries.Add("ca", "Canada");
            countries.Add("cc", "Cocos (Keeling) Islands");
            countries.Add("cf", "Central African Republic");
            countries.Add("cd", "Congo The Democratic Republic of the");
            countries.Add("cg", "Congo");
            countries.Add("ch", "Switzerland");
            countries.Add("ci", "Ivory Coast (Cote D'Ivoire)");
            countries.Add("ck", "Cook Islands");
            countries.Add("cl", "Chile");
            countries.Add("cm", "Cameroon");
            countries.Add("cn", "China");
            countries.Add("co", "Colombia");
            countries.Add("com", "Commercial");
            countries.Add("cr", "Costa Rica");
            countries.Add("cs", "Former Czechoslovakia");
            countries.Add("cu", "Cuba");
            countries.Add("cv", "Cape Verde");
            countries.Add("cx", "Christmas Island");
            countries.Add("cy", "Cyprus");
            countries.Add("cz", "Czech Republic");
            countries.Add("de", "Germany");
            countries.Add("dj", "Djibouti");
            countries.Add("dk", "Denmark");
            countries.Add("dm", "Dominica");
            countries.Add("do", "Dominican Republic");
            countries.Add("dz", "Algeria");
            countries.Add("ec", "Ecuador");
            countries.Add("edu", "Educational");
            countries.Add("ee", "Estonia");
            countries.Add("eg", "Egypt");
            countries.Add("eh", "Western Sahara");
            countries.Add("er", "Eritrea");
            countries.Add("es", "Spain");
            countries.Add("et", "Ethiopia");
            countries.Add("fi", "Finland");
            countries.Add("fj", "Fiji");
            countries.Add("fk", "Falkland Islands");
            countries.Add("fm", "Micronesia");
            countries.Add("fo", "Faroe Islands");
            countries.Add("fr", "France");
            countries.Add("fx", "France (European Territory)");
            countries.Add("ga", "Gabon");
            countries.Add("gb", "Great Britain");
            countries.Add("gd", "Grenada");
            countries.Add("ge", "Georgia");
            countries.Add("gf", "French Guyana");
            countries.Add("gh", "Ghana");
            countries.Add("gi", "Gibraltar");
            countries.Add("gl", "Greenland");
            countries.Add("gm", "Gambia");
            countries.Add("gn", "Guinea");
            countries.Add("gov", "USA Government");
            countries.Add("gp", "Guadeloupe (French");
            countries.Add("gq", "Equatorial Guinea");
            countries.Add("gr", "Greece");
            countries.Add("gs", "S. Georgia & S. Sandwich Isls.");
            countries.Add("gt", "Guatemala");
            countries.Add("gu", "Guam (USA)");
            countries.Add("gw", "Guinea Bissau");
            countries.Add("gy", "Guyana");
            countries.Add("hk", "Hong Kong");
            countries.Add("hm", "Heard and McDonald Islands");
            countries.Add("hn", "Honduras");
            countries.Add("hr", "Croatia");
            countries.Add("ht", "Haiti");
            countries.Add("hu", "Hungary");
            countries.Add("id", "Indonesia");
            countries.Add("ie", "Ireland");
            countries.Add("il", "Israel");
            countries.Add("in", "India");
            countries.Add("int", "International");
            countries.Add("io", "British Indian Ocean Territory");
            countries.Add("iq", "Iraq");
            countries.Add("ir", "Iran");
            countries.Add("is", "Iceland");
            countries.Add("it", "Italy");
            countries.Add("jm", "Jamaica");
            countries.Add("jo", "Jordan");
            countries.Add("jp", "Japan");
            countries.Add("ke", "Kenya");
            countries.Add("kg", "Kyrgyz Republic (Kyrgyzstan)");
            countries.Add("kh", "Cambodia Kingdom of");
            countries.Add("ki", "Kiribati");
            countries.Add("km", "Comoros");
            countries.Add("kn", "Saint Kitts & Nevis Anguilla");
            countries.Add("kp", "North Korea");
            countries.Add("kr", "South Korea");
            countries.Add("kw", "Kuwait");
            countries.Add("ky", "Cayman Islands");
            countries.Add("kz", "Kazakhstan");
            countries.Add("la", "Laos");
            countries.Add("lb", "Lebanon");
            countries.Add("lc", "Saint Lucia");
            countries.Add("li", "Liechtenstein");
            countries.Add("lk", "Sri Lanka");
            countries.Add("lr", "Liberia");
            countries.Add("ls", "Lesotho");
            countries.Add("lt", "Lithuania");
            countries.Add("lu", "Luxembourg");
            countries.Add("lv", "Latvia");
            countries.Add("ly", "Libya");
            countries.Add("ma", "Morocco");
            countries.Add("mc", "Monaco");
            countries.Add("md", "Moldavia");
            countries.Add("mg", "Madagascar");
            countries.Add("mh", "Marshall Islands");
            countries.Add("mil", "USA Military");
            countries.Add("mk", "Macedonia");
            countries.Add("ml", "Mali");
            countries.Add("mm", "Myanmar");
            countries.Add("mn", "Mongolia");
            countries.Add("mo", "Macau");
            countries.Add("mp", "Northern Mariana Islands");
            countries.Add("mq", "Martinique");
            countries.Add("mr", "Mauritania");
            countries.Add("ms", "Montserrat");
            countries.Add("mt", "Malta");
            countries.Add("mu", "Mauritius");
            countries.Add("mv", "Maldives");
            countries.Add("mw", "Malawi");
            countries.Add("mx", "Mexico");
            countries.Add("my", "Malaysia");
            countries.Add("mz", "Mozambique");
            countries.Add("na", "Namibia");
            countries.Add("nc", "New Caledonia");
            countries.Add("ne", "Niger");
            countries.Add("net", "Network");
            countries.Add("nf", "Norfolk Island");
            countries.Add("ng", "Nigeria");
            countries.Add("ni", "Nicaragua");
            countries.Add("nl", "Netherlands");
            countries.Add("no", "Norway");
            countries.Add("np", "Nepal");
            countries.Add("nr", "Nauru");
            countries.Add("nt", "Neutral Zone");
            countries.Add("nu", "Niue");
            countries.Add("nz", "New Zealand");
            countries.Add("om", "Oman");
            countries.Add("org", "Non-Profit Making Organisations");
            countries.Add("pa", "Panama");
            countries.Add("pe", "Peru");
            countries.Add("pf", "Polynesia");
            countries.Add("pg", "Papua New Guinea");
            countries.Add("ph", "Philippines");
            countries.Add("pk", "Pakistan");
            countries.Add("pl", "Poland");
            countries.Add("pm", "Saint Pierre and Miquelon");
            countries.Add("pn", "Pitcairn Island");
            countries.Add("pr", "Puerto Rico");
            countries.Add("pt", "Portugal");
            countries.Add("pw", "Palau");
            countries.Add("py", "Paraguay");
            countries.Add("qa", "Qatar");
            countries.Add("re", "Reunion");
            countries.Add("ro", "Romania");
            countries.Add("ru", "Russian Federation");
            countries.Add("rw", "Rwanda");
            countries.Add("sa", "Saudi Arabia");
            countries.Add("sb", "Solomon Islands");
            countries.Add("sc", "Seychelles");
            countries.Add("sd", "Sudan");
            countries.Add("se", "Sweden");
            countries.Add("sg", "Singapore");
            countries.Add("sh", "Saint Helena");
            countries.Add("si", "Slovenia");
            countries.Add("sj", "Svalbard and Jan Mayen Islands");
            countries.Add("sk", "Slovak Republic");
            countries.Add("sl", "Sierra Leone");
            countries.Add("sm", "San Marino");
            countries.Add("sn", "Senegal");
            countries.Add("so", "Somalia");
            countries.Add("sr", "Suriname");
            countries.Add("st", "Saint Tome");
            countries.Add("su", "Former USSR");
            countries.Add("sv", "El Salvador");
            countries.Add("sy", "Syria");
            countries.Add("sz", "Swaziland");
            countries.Add("tc", "Turks and Caicos Islands");
            countries.Add("td", "Chad");
            countries.Add("tf", "French Southern Territories");
            countries.Add("tg", "Togo");
            countries.Add("th", "Thailand");
            countries.Add("tj", "Tadjikistan");
            countries.Add("tk", "Tokelau");
            countries.Add("tm", "Turkmenistan");
            countries.Add("tn", "Tunisia");
            countries.Add("to", "Tonga");
            countries.Add("tp", "East Timor");
            countries.Add("tr", "Turkey");
            countries.Add("tt", "Trinidad and Tobago");
            countries.Add("tv", "Tuvalu");
            countries.Add("tw", "Taiwan");
            countries.Add("tz", "Tanzania");
            countries.Add("ua", "Ukraine");
            countries.Add("ug", "Uganda");
            countries.Add("uk", "United Kingdom");
            countries.Add("um", "USA Minor Outlying Islands");
            countries.Add("us", "United States");
            countries.Add("uy", "Uruguay");
            countries.Add("uz", "Uzbekistan");
            countries.Add("va", "Holy See");
            countries.Add("vc", "Saint Vincent & Grenadines");
            countries.Add("ve", "Venezuela");
            countries.Add("vg", "Virgin Islands");
            countries.Add("vi", "Virgin Islands");
            countries.Add("vn", "Vietnam");
            countries.Add("vu", "Vanuatu");
            countries.Add("wf", "Wallis and Futuna Islands");
            countries.Add("ws", "Samoa");
            countries.Add("ye", "Yemen");
            countries.Add("yt", "Mayotte");
            countries.Add("yu", "Yugoslavia");
            countries.Add("za", "South Africa");
            countries.Add("zm", "Zambia");
            countries.Add("zr", "Zaire");
            countries.Add("zw", "Zimbabwe");

             
        }
        /// <summary>
        /// Maps SaveSearch to on or off, the only two strings it returns.
        /// </summary>
        public static string GetSaveSearch()
        {
            if (!Helper.SaveSearch)
                return "off";
            return "on";
        }
        /// <summary>
        /// Lowercases with the invariant culture before the lookup, so matching ignores case and
        /// the phone's locale. For example "US" becomes "us" and returns "United States"; an
        /// unknown "XX" comes back as "xx", lowercased rather than as given. A null code throws
        /// NullReferenceException at ToLowerInvariant.
        /// </summary>
        public static string GetCountry(string countryCode)
        {
            countryCode = countryCode.ToLowerInvariant();
            if (countries.ContainsKey(countryCode))
            {
                return countries[countryCode];
            }
            return countryCode;
        }

        /// <summary>
        /// Returns the value of the first pair whose key matches exactly, case included, or an
        /// empty string when none does; values come back without URL decoding. Example: key "q"
        /// with "?q=cats&amp;start=20" gives pairs "q=cats" and "start=20", the first splits to "q"
        /// and "cats", so "cats" is returned.
        /// </summary>
        public static string GetQueryString(string key, string queryString)
        {
            // TrimStart drops every leading '?', so the string may be passed with or without it.
            string query = queryString.TrimStart('?');
            string[] pairs = query.Split('&');
            for (int i = 0; i < pairs.Length; i++)
            {
                string pairKey = pairs[i].Split('=')[0];
                // Only the text between the first and second '=' is returned, so "a=b=c" yields
                // "b", and a matching pair with no '=' throws IndexOutOfRangeException.
                if (key == pairKey)
                    return pairs[i].Split('=')[1];
            }
            return string.Empty;
        }
        /// <summary>
        /// Removes all double quotes, takes the second comma-separated field, and converts the part
        /// after its first colon, minus any '}', to int. Example: {"a":"x","n":"25"} becomes
        /// {a:x,n:25}, the second field is n:25}, its value 25} becomes 25, so 25 is returned.
        /// </summary>
        public static int GetImageCount(string str)
        {
            try
            {
                if (!string.IsNullOrEmpty(str))
                {
                   
                    str = str.Replace("\"", "");
                    // Empty pieces from adjacent commas are dropped; the field is picked by
                    // position only, its name is never checked.
                    str = str.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries)[1];
                    return Convert.ToInt32(str.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries)[1].Replace("}", ""));
                }
            }
            catch
            {

            }
            // Reached for null or empty input and after any failure above, such as too few fields
            // or a non-number, so a failed parse looks the same as a count of zero.
            return 0;
        }

        /// <summary>
        /// Builds GoogleImagesInfo records by cutting text rather than parsing JSON. The payload
        /// holds an escaped JSON string, so field names appear with backslash-quote pairs around
        /// them, which is why every marker here contains them. Null or empty input gives an empty
        /// list, and records keep the order of their chunks.
        /// </summary>
        public static List<GoogleImagesInfo> ParseHtml(string str)
        {
            var googleImagelist = new List<GoogleImagesInfo>();
            if (!string.IsNullOrEmpty(str))
            {
                // Filtering text
                var filteredHTMLText = str.Replace("{\"msg\":\"metadata\",\"value\":\"[", "").TrimEnd('}',']');
                // The prefix is removed wherever it occurs, not only at the start, and TrimEnd
                // strips every trailing } and ] character. Splitting on the escaped ct marker then
                // gives one chunk per record, each starting just after that marker.
                string[] data = filteredHTMLText.Split(new string[] { "{\\\"ct\\\":\\\"" }, StringSplitOptions.RemoveEmptyEntries);
                // Each chunk is handled alone, so one bad record does not stop the rest.
                foreach (string d in data)
                {
                    // If any of the six keys is missing, FirstOrDefault returns null and the next
                    // Replace throws NullReferenceException; the catch drops that chunk, so only
                    // records with all six fields are added.
                    try
                    {
                        // Removes the braces and comma that close a record, so they do not stick
                        // to its last field.
                        var t = d.Replace("}},", "");
                        // Splitting on every comma cuts a value that contains a comma, such as a
                        // title, at its first comma; the remaining pieces match no key.
                        string[] item = t.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);

                        // Each field takes the first piece starting with its key, removes that
                        // prefix, then every backslash-quote pair. Example: the h piece with value
                        // 360 loses its prefix to leave 360 plus a closing pair, which goes too,
                        // giving 360. Prefixes end with the value's opening quote, so the u prefix
                        // never matches a url piece. Url is matched after HTML decoding, the
                        // others on raw text; u, h, w, sk, url and t fill Url, Height, Width,
                        // Size, ThumbnailUrl and Title.
                        googleImagelist.Add(new GoogleImagesInfo()
                        {
                            Url = item.Where(w => HttpUtility.HtmlDecode(w).StartsWith("\\\"u\\\":\\\"")).FirstOrDefault().Replace("\\\"u\\\":\\\"", "").Replace("\\\"", ""),
                            Height = item.Where(w => w.StartsWith("\\\"h\\\":\\\"")).FirstOrDefault().Replace("\\\"h\\\":\\\"", "").Replace("\\\"", ""),
                            Width = item.Where(w => w.StartsWith("\\\"w\\\":\\\"")).FirstOrDefault().Replace("\\\"w\\\":\\\"", "").Replace("\\\"", ""),
                            Size = item.Where(w => w.StartsWith("\\\"sk\\\":\\\"")).FirstOrDefault().Replace("\\\"sk\\\":\\\"", "").Replace("\\\"", ""),
                            ThumbnailUrl = item.Where(w => w.StartsWith("\\\"url\\\":\\\"")).FirstOrDefault().Replace("\\\"url\\\":\\\"", "").Replace("\\\"", ""),
                            Title = item.Where(w => w.StartsWith("\\\"t\\\":\\\"")).FirstOrDefault().Replace("\\\"t\\\":\\\"", "").Replace("\\\"", "")
                        });
                    }
                    catch
                    {

                    }
                }
            }
            return googleImagelist;
        }        
    }
}
