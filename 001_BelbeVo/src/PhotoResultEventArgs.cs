/*
 * Event payloads: one carries the name of a tapped filter, the other a photo's original and
 * filtered bytes, size and filter name, with Success telling receivers whether these were filled.
 */
using System;
namespace BelbeVo
{
    public class FilterTappedEventArgs : EventArgs
    {
        public FilterTappedEventArgs(string nameFilter)
        {
            this.NameFilterTapped = nameFilter;
        }

        public string NameFilterTapped { get; set; }
    }

    public class PhotoResultEventArgs: EventArgs
    {
        /// <summary>
        /// Failure result: every other property keeps its default, so Image and ImageFilter are
        /// null.
        /// </summary>
        public PhotoResultEventArgs()
        {
            this.Success = false;
        }

        public PhotoResultEventArgs(byte[] image, byte[] imageFilter,  int width, int height, string nameFilter)
        {
            try
            {
                // Success becomes true whenever this constructor runs, even when image or
                // imageFilter is null.
                this.Success = true;
                this.Image = image;
                this.Width = width;
                this.Height = height;
                this.NameFilter = nameFilter;
                this.ImageFilter = imageFilter;
            }
            catch (Exception)
            {

            }
        }

        public byte[] Image { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }
        public bool Success { get; private set; }
        public string NameFilter { get; set; }
        public byte[] ImageFilter { get; private set; }
    }
    
}
