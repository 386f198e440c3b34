/*
 * Holds one image entry (source, location id, title, main-image flag); the constructors set only
 * the source and the flag.
 */
namespace SELLATIA.MobileSDK.Model
{
    public class UserImage : SELLATIAMobileObject
    {
        public int LocationId { get; set; }
        public string Source { get; set; }
        public bool MainImage { get; set; }

        public string Title { get; set; }

        public UserImage() : base() { }


        /// <summary>
        /// Delegates with mainImage false, so the image is not the main one unless stated.
        /// </summary>
        public UserImage(string imageSource) : this(imageSource, false) { }

        public UserImage(string imageSource, bool mainImage)
        {
            Source = imageSource;
            MainImage = mainImage;
        }

    }
}
