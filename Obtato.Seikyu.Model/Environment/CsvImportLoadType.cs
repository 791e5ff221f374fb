namespace Obtato.Seikyu.Model
{
    /// <summary>
    /// CSV インポートの手順(ページ)
    /// </summary>
    public enum CsvImportLoadType
    {
        Page1,
        Page2,
        Page3,
        Page4,
        Page5,
    }
}
