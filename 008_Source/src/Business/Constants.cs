namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The file extensions that tell what kind of document an attachment is.
    /// </summary>
    public static class Constants
    {
        public const string rdpFileExtension = ".rdp";
        public const string rdmFileExtension = ".rdm";
        public const string rdgFileExtension = ".rdg";
        public const string xpsExtension = ".xps";
        public const string xpsAlternateExtension = ".oxps";
        public const string docExtension = ".doc";
        public const string docxExtension = ".docx";
        public const string dotxExtension = ".dotx";
        public const string dotExtension = ".dot";
        public const string xlsExtension = ".xls";
        public const string xlsxExtension = ".xlsx";
        public const string pptExtension = ".ppt";
        public const string pptxExtension = ".pptx";
        public const string potxExtension = ".potx";
        public const string htm = ".htm";
        public const string html = ".html";
        public const string jpeg = ".jpeg";
        public const string jpg = ".jpg";
        public const string ico = ".ico";
        public const string tiff = ".tiff";
        public const string png = ".png";
        public const string bmp = ".bmp";
        public const string txt = ".txt";
        public const string pdf = ".pdf";
    }
}
