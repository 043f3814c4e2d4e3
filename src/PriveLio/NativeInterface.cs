/*
 * Reads the bundle identifier and version from Context.BMPlatform, which must be set before either
 * call.
 */
namespace PriveLio
{
    public static class NativeInterface
    {
        public static string GetBundleIdentifier()
        {
            return Context.BMPlatform.bundleIdentifier;
        }

        public static string GetBundleVersion()
        {
            return Context.BMPlatform.bundleVersion;
        }
    }
}
