/*
 * Looks up an address from a seven-digit postcode, using a map loaded once from the postcode CSV
 * file. Initialize finds the file's folder through the ZipDic registry service, parses the file
 * line by line into a postcode-to-address map and caches it. TryGetAddress reduces its input to
 * seven ASCII digits and looks them up, and it returns false until Initialize has succeeded.
 * Loading joins town names split over several lines, trims parenthesised notes and blanks
 * placeholder town text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Slf;
using Unity;

namespace Obtato.Seikyu.BizLogic.Data.ServiceAgent
{
    /// <summary>
    /// 郵便番号辞書のサービス。The dictionary is Japan Post's postcode data file KEN_ALL.CSV
    /// (Shift_JIS, one line per postcode and town: column 3 the 7-digit postcode, columns 7-9
    /// prefecture, city and town) in the folder the dictionary's installer writes to
    /// HKEY_LOCAL_MACHINE\Software\Obtato\ZipDic (RegistoryKey.ZipDicDirectory, read through the
    /// "ZipDic" registry service). A postcode with several towns gives the first one.
    /// </summary>
    public class ZipService : IZipService
    {
        private const string DICTIONARY_FILE_NAME = "KEN_ALL.CSV";
        private const int SHIFT_JIS = 932;

        /// <summary> 町域名の代わりに書かれている文(住所には含めない) </summary>
        private const string NO_TOWN = "以下に掲載がない場合";
        private const string NO_TOWN_SUFFIX = "の次に番地がくる場合";

        /// <summary>
        /// Null until Initialize succeeds and never cleared afterwards, so a later Initialize
        /// returns at once and a failed one can be called again.
        /// </summary>
        private Dictionary<string, string> _addresses;

        [Dependency]
        public ILogger Logger { get; set; }

        [Dependency("ZipDic")]
        public IRegistoryService ZipDicRegistoryService { get; set; }

        public void Initialize()
        {
            if (this._addresses != null)
            {
                return;
            }

            // A missing or empty registry value is an error raised before any file is touched.
            var directory = this.ZipDicRegistoryService.ReadString(RegistoryKey.ZipDicDirectory);
            if (string.IsNullOrEmpty(directory))
            {
                throw new DataServiceException("郵便番号辞書のフォルダーがレジストリにありません。");
            }

            var path = Path.Combine(directory, DICTIONARY_FILE_NAME);
            try
            {
                // Assigned only once Load has finished, so a failure part way leaves the map null.
                this._addresses = Load(path);
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex, "郵便番号辞書が読み込めませんでした。<{0}>", path);
                throw new DataServiceException(ex.Message, ex);
            }
        }

        public bool TryGetAddress(string zip, out string address)
        {
            address = null;
            // Lookups made before a successful Initialize miss quietly instead of throwing.
            if (this._addresses == null)
            {
                return false;
            }

            var key = NormalizeZip(zip);
            return key != null && this._addresses.TryGetValue(key, out address);
        }

        /// <summary> 数字(全角も)だけを取り出す。7桁でなければ null。 </summary>
        private static string NormalizeZip(string zip)
        {
            if (zip == null)
            {
                return null;
            }

            var digits = new StringBuilder();
            foreach (var c in zip)
            {
                if (char.IsDigit(c))
                {
                    // GetNumericValue also maps full-width digits, so "〒１２３－４５６７" becomes
                    // "1234567".
                    digits.Append((int)char.GetNumericValue(c));
                }
            }
            // Any other digit count, for example six digits, gives null, and TryGetAddress then
            // returns false.
            return digits.Length == 7 ? digits.ToString() : null;
        }

        private static Dictionary<string, string> Load(string path)
        {
            var addresses = new Dictionary<string, string>();
            string pendingZip = null;
            string pendingAddress = null;
            var pendingTown = new StringBuilder();

            foreach (var line in File.ReadLines(path, Encoding.GetEncoding(SHIFT_JIS)))
            {
                var columns = SplitCsv(line);
                // Lines with fewer than nine columns, such as a blank line, are skipped.
                if (columns.Count < 9)
                {
                    continue;
                }

                var zip = columns[2];
                var town = columns[8];

                // A long town name with a parenthesised note is split over several lines of the
                // same postcode; the lines are joined until the note closes.
                if (pendingZip != null)
                {
                    // On a continuation line only the town text is used; its own postcode and
                    // prefecture columns are ignored.
                    pendingTown.Append(town);
                    // Only the full-width closing parenthesis ends the note.
                    if (!town.Contains("）"))
                    {
                        continue;
                    }
                    // Example: towns "X（1" then "2）" give one entry, for the first line's
                    // postcode, with town "X（12）", which Add trims to "X".
                    Add(addresses, pendingZip, pendingAddress, pendingTown.ToString());
                    pendingZip = null;
                    continue;
                }

                var prefectureAndCity = columns[6] + columns[7];
                // The town opens a full-width note without closing it, so this postcode waits for
                // the lines that follow.
                if (town.Contains("（") && !town.Contains("）"))
                {
                    pendingZip = zip;
                    pendingAddress = prefectureAndCity;
                    pendingTown.Clear();
                    pendingTown.Append(town);
                    continue;
                }

                Add(addresses, zip, prefectureAndCity, town);
            }

            return addresses;
        }

        private static void Add(Dictionary<string, string> addresses, string zip, string prefectureAndCity, string town)
        {
            // Checked first, because Dictionary.Add would throw on a second line with the same
            // postcode.
            if (addresses.ContainsKey(zip))
            {
                return;
            }

            // The parenthesised note (block numbers, buildings) is not part of the address.
            var note = town.IndexOf('（');
            if (note >= 0)
            {
                town = town.Substring(0, note);
            }
            // For placeholder text, only prefecture and city remain in the address.
            if (town == NO_TOWN || town.EndsWith(NO_TOWN_SUFFIX))
            {
                town = string.Empty;
            }

            addresses.Add(zip, prefectureAndCity + town);
        }

        /// <summary> カンマ区切りの1行(値は "" で囲まれていることがある) </summary>
        private static List<string> SplitCsv(string line)
        {
            var columns = new List<string>();
            var value = new StringBuilder();
            var quoted = false;
            for (var i = 0; i < line.Length; i++)
            {
                var c = line[i];
                if (quoted)
                {
                    // Inside quotes, a doubled quote is one literal quote, and a comma is kept as
                    // data.
                    if (c == '"' && i + 1 < line.Length && line[i + 1] == '"')
                    {
                        value.Append('"');
                        i++;
                    }
                    else if (c == '"')
                    {
                        quoted = false;
                    }
                    else
                    {
                        value.Append(c);
                    }
                }
                else if (c == '"')
                {
                    // An opening quote only switches the mode; it is not added to the value.
                    quoted = true;
                }
                else if (c == ',')
                {
                    columns.Add(value.ToString());
                    value.Clear();
                }
                else
                {
                    value.Append(c);
                }
            }
            // The last value is added after the loop, so "a,,b" gives three columns and an empty
            // line gives one empty column.
            columns.Add(value.ToString());
            return columns;
        }
    }
}
