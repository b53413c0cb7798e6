/*
 * Holds one document template's fields as plain get/set properties, with no logic or validation of
 * its own.
 */
namespace JaltaLio.DataAccess.Database
{
    public class Template
    {
        public int DocumentTemplateId { get; set; }
        public string TemplateName { get; set; }
        public string DisplayName { get; set; }
        public bool Disabled { get; set; }
        public int TemplateType { get; set; }
        public string TabValue { get; set; }
    }
}
