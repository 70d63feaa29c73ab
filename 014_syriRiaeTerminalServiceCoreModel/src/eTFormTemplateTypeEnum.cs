namespace syriRia.eTerminalService.Core.Model
{
    public enum eTFormTemplateTypeEnum
    {
        NotSet,
        Pdf,
        Thieme,

        // Template kinds by file extension: .pdf, anything else, .xml.
        PrettyPDF,
        SimpleText,
        Xml
    }
}
