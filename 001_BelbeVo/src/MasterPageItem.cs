using System;

namespace BelbeVo
{
    /// <summary>
    /// One row of the side menu: its title, and either a page of the app (TargetType) or a web
    /// address shown in WebPage (URL).
    /// </summary>
    public class MasterPageItem
    {
        public string Title { get; set; }
        public string IconSource { get; set; }
        public string URL { get; set; }
        public Type TargetType { get; set; }
    }
}
