namespace BelbeVo
{
    /// <summary>
    /// Keys of the app's preferences.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Set when the club timetables must be downloaded again the next time they open.
        /// </summary>
        public const string PREF_club_update = "club_update";
    }
}
