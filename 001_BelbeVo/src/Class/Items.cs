using System.Collections.Generic;

namespace BelbeVo.Class
{
    /// <summary>
    /// A feed kept in data.xml: the JSON object's items, by key.
    /// </summary>
    public class Items : Dictionary<string, object>
    {
    }
}
