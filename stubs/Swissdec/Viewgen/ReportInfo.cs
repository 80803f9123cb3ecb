// Stands in for the report settings and enums of the Swissdec Viewgen renderer.
namespace Swissdec.Elm.Viewgen.Shared
{
    /// <summary>
    /// Report language; the short and long names are the same languages.
    /// </summary>
    public enum Language
    {
        DE = 0,
        German = DE,
        FR = 1,
        French = FR,
        fr = FR,
        IT = 2,
        Italian = IT
    }

    public enum Alignment
    {
        Left,
        Right
    }

    public enum LogLevel
    {
        Info
    }

    public class ReportInfo
    {
        public string TempDirectory { get; set; }
        public Language Language { get; set; }
        public bool HasSpecimen { get; set; }
        public bool Viewer { get; set; }
        public Logger Logger { get; set; }
        public string OutputFilename { get; set; }
    }
}
