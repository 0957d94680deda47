namespace App4legal.Model.Classes
{
    /// <summary>
    /// The "success" object of the productVersion request.
    /// </summary>
    public class ProductVersion
    {
        public ProductVersionData data { get; set; }
    }

    public class ProductVersionData
    {
        public string productVersion { get; set; }
        public string apiVersion { get; set; }
    }
}
