/*
 * Command ID constants; the package pairs cmdidValdezoSample1 with the command set GUID.
 */
namespace Valdezo.SkypeVs
{
    internal static class PkgCmdIDList
    {
        public const uint cmdidValdezoSample1 = 0x101;
        public const int BrowserToolBarId = 0x1000;
        public const int cmdidOpenFullBrowser = 258;
    };
}
