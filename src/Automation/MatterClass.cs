namespace Automation
{
    /// <summary>
    /// The values of a new matter. They are posted as form fields of the same names.
    /// </summary>
    public class MatterClass
    {
        public string case_type_id { get; set; }
        public string subject { get; set; }
        public string description { get; set; }
        public string assignedTo { get; set; }
        public string caseArrivalDate { get; set; }
        public string externalizeLawyers { get; set; }
        public string provider_group_id { get; set; }
    }
}
