namespace App4legal.Model.Classes
{
    /// <summary>
    /// The outcome of adding one mail as a note.
    /// </summary>
    public class requestResponseObj
    {
        public bool status { get; set; }
        public string message { get; set; }
        public string emailName { get; set; }
    }

    /// <summary>
    /// The "error" of a save reply. It is an object because the server sends either a string
    /// (empty on success) or an object of field errors.
    /// </summary>
    public class errorSave
    {
        public object error { get; set; }
    }
}
