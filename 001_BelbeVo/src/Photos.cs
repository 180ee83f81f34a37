namespace BelbeVo
{
    /// <summary>
    /// One slide of the home carousel: the picture to show and the link a tap opens.
    /// </summary>
    public class Photos
    {
        public string photoURL { get; set; }
        public string webURL { get; set; }
    }
}
