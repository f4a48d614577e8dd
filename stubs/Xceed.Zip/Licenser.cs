// Stand-in for the component's two licensers: each keeps the key it is given and nothing more.
namespace Xceed.Zip
{
    public static class Licenser
    {
        public static string LicenseKey { get; set; }
    }
}

namespace Xceed.FileSystem
{
    public static class Licenser
    {
        public static string LicenseKey { get; set; }
    }
}
