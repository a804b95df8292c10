namespace idvrapide2026
{
    /// <summary>
    /// Sur .NET 6 et suivants ce fichier est écrit par le générateur Windows Forms ; net48 n'en a pas.
    /// Initialize fait ce que le générateur fait sur ce framework.
    /// </summary>
    internal static class ApplicationConfiguration
    {
        public static void Initialize()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
        }
    }
}
