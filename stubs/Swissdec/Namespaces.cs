// Stands in for namespaces of the Swissdec libraries that the program imports but takes no type from.
namespace Swissdec.Validation
{
    internal static class NamespaceMarker { }
}

namespace Swissdec.Elm.SalaryDeclaration
{
    internal static class NamespaceMarker { }
}

namespace Swissdec.Elm.Viewgen.Plugin.Barcode.basis
{
    internal static class NamespaceMarker { }
}

namespace Swissdec.Elm.Viewgen.Plugin.Report.Ahv
{
    internal static class NamespaceMarker { }
}

namespace Swissdec.Elm.Viewgen.Plugin.Report.Fak
{
    internal static class NamespaceMarker { }
}

namespace Swissdec.Elm.Viewgen.Plugin.Report.Ktg
{
    internal static class NamespaceMarker { }
}

namespace Swissdec.Elm.Viewgen.Plugin.Report.Uvg
{
    internal static class NamespaceMarker { }
}

namespace Swissdec.Elm.Viewgen.Plugin.Report.Qst
{
    internal static class NamespaceMarker { }
}

namespace Swissdec.Elm.Viewgen.Plugin.Report.StatisticReport
{
    internal static class NamespaceMarker { }
}
