namespace Valrenia.LannoRel.HmiXamarinApp.Core
{
    /// <summary>
    /// Names of the app's folders, files and pages. Every folder lies in the app's personal folder
    /// (System.Environment.SpecialFolder.Personal).
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Folder of the user's projects (*.mproj). Older versions kept it in the public Documents
        /// folder under the same name.
        /// </summary>
        public const string RootFolderName = "MarkingProjects";

        public const string ProjectFileExtension = ".mproj";

        /// <summary>
        /// Folder of the web application that the app's pages load.
        /// </summary>
        public const string WebContentFolderName = "webcontent";

        public const string IndexPage = "index.html";
        public const string EditorPage = "editor.html";
        public const string WizardPage = "wizard.html";

        /// <summary>
        /// Folder of the material catalog database and its product images.
        /// </summary>
        public const string CatalogFolderName = "catalog";
        public const string CatalogDatabaseName = "catalog.db";
        public const string ProductImagesFolderName = "images";

        /// <summary>
        /// The app's own database: it records the migrations already applied.
        /// </summary>
        public const string AppDatabaseName = "app.db";

        /// <summary>
        /// File that holds the version of the installed data (web content and catalog).
        /// </summary>
        public const string DataVersionFileName = "data.version";
    }
}
