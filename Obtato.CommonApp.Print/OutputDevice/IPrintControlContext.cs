/*
 * Holds the print settings that the print controls and the preview share: output device, copy
 * count, and position offsets in millimetres. The implementation loads them from two XML files
 * when it is constructed and writes both files back on Save. Copies and offsets live in one file
 * and the chosen device in the other. PreviewSettingChanged is raised only when
 * NotifyPreviewSettingChanged is called; setting a property does not raise it.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml.Linq;

namespace Obtato.CommonApp.Print.OutputDevice
{
    /// <summary>
    /// 印刷設定のコントロールが共有する設定。PrintFormControl が作り、ほかのコントロールと印刷プレビューに渡す。
    /// </summary>
    public interface IPrintControlContext
    {
        /// <summary>
        /// 出力先 (IWriterUtil.GetAllWriters の名前のどれか)
        /// </summary>
        string PrinterName { get; set; }

        /// <summary>
        /// 部数
        /// </summary>
        int Copies { get; set; }

        /// <summary>
        /// 印刷位置の調整 (左、mm)
        /// </summary>
        double OffsetLeft { get; set; }

        /// <summary>
        /// 印刷位置の調整 (上、mm)
        /// </summary>
        double OffsetTop { get; set; }

        /// <summary>
        /// 印刷されるページの見た目が変わる設定 (印刷位置、印刷する項目) が変わったときに発生する。
        /// </summary>
        event EventHandler PreviewSettingChanged;

        /// <summary>
        /// PreviewSettingChanged を発生させる。
        /// </summary>
        void NotifyPreviewSettingChanged();

        /// <summary>
        /// 設定をファイルに保存する。
        /// </summary>
        void Save();
    }

    /// <summary>
    /// Settings kept in two files: the print settings (copies, offsets) and the chosen output device.
    /// </summary>
    internal class PrintControlContext : IPrintControlContext
    {
        private readonly string _settingFilePath;
        private readonly string _selectPrinterPath;

        internal PrintControlContext(string settingFilePath, string selectPrinterPath)
        {
            _settingFilePath = settingFilePath;
            _selectPrinterPath = selectPrinterPath;
            // The default set before Load, which keeps it unless the file holds a positive count.
            Copies = 1;
            Load();
        }

        public string PrinterName { get; set; }

        public int Copies { get; set; }

        public double OffsetLeft { get; set; }

        public double OffsetTop { get; set; }

        public event EventHandler PreviewSettingChanged;

        public void NotifyPreviewSettingChanged()
        {
            PreviewSettingChanged?.Invoke(this, EventArgs.Empty);
        }

        public void Save()
        {
            // Numbers are written with the invariant culture, and Load parses with the same
            // culture, so values read back whatever the user's locale; 1.5 is stored as "1.5", not
            // "1,5".
            WriteFile(_settingFilePath, new XElement("PrintSetting",
                new XElement("Copies", Copies.ToString(CultureInfo.InvariantCulture)),
                new XElement("OffsetLeft", OffsetLeft.ToString(CultureInfo.InvariantCulture)),
                new XElement("OffsetTop", OffsetTop.ToString(CultureInfo.InvariantCulture))));
            WriteFile(_selectPrinterPath, new XElement("PrintDefault",
                new XElement("Printer", PrinterName ?? string.Empty)));
        }

        /// <summary>
        /// A missing or unreadable file leaves the defaults: one copy, no offset, the system's default printer.
        /// </summary>
        private void Load()
        {
            var setting = ReadFile(_settingFilePath);
            if (setting != null)
            {
                int copies;
                // A missing element casts to null and fails TryParse; a zero or negative count is
                // ignored, so 1 remains.
                if (int.TryParse((string)setting.Element("Copies"), NumberStyles.Integer, CultureInfo.InvariantCulture, out copies) && copies > 0)
                    Copies = copies;
                double value;
                if (double.TryParse((string)setting.Element("OffsetLeft"), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                    OffsetLeft = value;
                if (double.TryParse((string)setting.Element("OffsetTop"), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                    OffsetTop = value;
            }
            var printer = ReadFile(_selectPrinterPath);
            if (printer != null && !string.IsNullOrEmpty((string)printer.Element("Printer")))
                PrinterName = (string)printer.Element("Printer");
        }

        /// <summary>
        /// Returns the root element, or null when there is no path, no file or malformed XML;
        /// exceptions other than XmlException are not caught here.
        /// </summary>
        private static XElement ReadFile(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return null;
            try
            {
                return XDocument.Load(path).Root;
            }
            catch (System.Xml.XmlException)
            {
                return null;
            }
        }

        private static void WriteFile(string path, XElement root)
        {
            if (string.IsNullOrEmpty(path))
                return;
            // The parent folder is created first so that saving into a folder that does not exist
            // yet succeeds; a bare file name has no directory part and skips this step.
            var directory = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(directory))
                Directory.CreateDirectory(directory);
            new XDocument(root).Save(path);
        }
    }
}
