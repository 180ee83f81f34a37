namespace BelbeVo.Utilitaire
{
    /// <summary>
    /// Values shared by the whole app: the reseller code and the device's identifier.
    /// </summary>
    public static class app
    {
        public static string zCodeRevendeur = "";
        public static string uuid = "";
    }
}
