namespace App4legal.Model.Classes
{
    /// <summary>
    /// An attachment: val is its display name, attach its file name or path. They are
    /// properties because a list of VA is bound as a DataSource by these names.
    /// </summary>
    public class VA
    {
        public string val { get; set; }
        public string attach { get; set; }
    }
}
