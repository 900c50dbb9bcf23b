/*
 * Looks up the localized display name for four known document type names in Strings; any other
 * name is returned as given.
 */
namespace Language
{
    public static class Document
    {
        public static string GetLocalizedName(string documentName)
        {
            switch (documentName)
            {
                case "PdfDocument":
                    return Strings.PdfDocument;
                case "ExcelDocument":
                    return Strings.ExcelDocument;
                case "GlogDocument":
                    return Strings.GlogDocument;
                case "HtmlDocument":
                    return Strings.HtmlDocument;
                // Unknown names come back unchanged, and a null name returns null.
                default:
                    return documentName;
            }
        }
    }
}
