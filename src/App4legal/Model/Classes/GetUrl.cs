namespace App4legal.Model.Classes
{
    /// <summary>
    /// The "success" object of an administration value request.
    /// </summary>
    public class GetUrl
    {
        public string data { get; set; }
    }
}
