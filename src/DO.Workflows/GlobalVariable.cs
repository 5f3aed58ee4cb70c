/*
 * A name and string value pair; Run keeps lists of these as XmlSerializer text.
 */
namespace DO.Workflows
{
    public class GlobalVariable
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
