namespace OutlookAddInApp4LegalV._1._0._0.Model
{
    public static class SetupClasses
    {
        /// <summary>
        /// The "success" object of the sign-in reply, with the user's profile picture.
        /// </summary>
        public class Success
        {
            public Data data { get; set; }
        }

        public class Data
        {
            public ProfilePicture profilePicture { get; set; }
        }

        /// <summary>
        /// content is the image in base64; type is its format, e.g. "png".
        /// </summary>
        public class ProfilePicture
        {
            public string content { get; set; }
            public string type { get; set; }
        }
    }
}
