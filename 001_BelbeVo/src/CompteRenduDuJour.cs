using System.Collections.Generic;

namespace BelbeVo
{
    /// <summary>
    /// The daily report: it keeps the photos taken for it.
    /// </summary>
    public class CompteRenduDuJour
    {
        public List<byte[]> images = new List<byte[]>();

        public void saveimages(byte[] photo)
        {
            images.Add(photo);
        }
    }
}
