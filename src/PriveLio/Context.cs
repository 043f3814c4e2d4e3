namespace PriveLio
{
    /// <summary>
    /// The shared services, set once at start.
    /// </summary>
    public static class Context
    {
        public static UncleBillContext UncleBill;
        public static PlatformContext BMPlatform;
        public static PriveLio.Promotion.AdManager BADManager;
        public static PriveLio.Promotion.AdControl BADControl;
    }
}
