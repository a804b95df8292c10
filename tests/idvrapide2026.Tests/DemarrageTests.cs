/*
 * Runs the built program end to end in separate processes: each test gets a fresh folder, starts
 * the program through demarrer.sh with that folder and a free port, and answers its windows by
 * name from outside. It then reads the program's standard output once the program exits. The Mono
 * trace set in Demarrer writes each MessageBox.Show and InputBox call to that output, which is how
 * the assertions see what the program showed.
 */
using System.Diagnostics;
using Xunit;

namespace idvrapide2026.Tests
{
    // Le programme construit, démarré comme le README le démarre (demarrer.sh), sous l'écran des tests.
    // La trace de Mono donne les textes des boîtes de message ; xdotool répond aux fenêtres.
    public class DemarrageTests
    {
        private static string NouveauDossier()
        {
            string dossier = Path.Combine(Path.GetTempPath(), "idvrapide2026-demarrage-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dossier);
            return dossier;
        }

        private static Process Demarrer(string dossier)
        {
            var info = new ProcessStartInfo("bash", $"\"{Path.Combine(Banc.Racine, "demarrer.sh")}\"")
            {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
            };
            info.EnvironmentVariables["IDV_DOSSIER"] = dossier;
            info.EnvironmentVariables["IDV_PORT"] = Banc.PortLibre().ToString();
            // Tracing these two methods puts each call and its text into standard output, which
            // Fin returns for the Contains checks.
            info.EnvironmentVariables["MONO_ENV_OPTIONS"] = "--trace=M:System.Windows.Forms.MessageBox:Show,M:Microsoft.VisualBasic.Interaction:InputBox";
            return Process.Start(info);
        }

        // Attend la fenêtre (ou le bouton) de ce nom, puis lui envoie Entrée ; attend qu'elle disparaisse.
        private static void Repondre(string nom)
        {
            // The name is anchored with ^ and $, so only an exact title matches. --sync waits up
            // to 120 seconds for the window, and the loop then polls every 0.2 s until the window
            // is gone, so the next Repondre cannot find the same window again.
            var xdotool = Process.Start(new ProcessStartInfo("bash",
                $"-c \"w=$(timeout 120 xdotool search --sync --name '^{nom}$' | head -1) && xdotool key --window $w Return && while xdotool search --name '^{nom}$' >/dev/null; do sleep 0.2; done\"")
            { UseShellExecute = false });
            xdotool.WaitForExit();
            Assert.Equal(0, xdotool.ExitCode);
        }

        private static string Fin(Process programme)
        {
            var sortie = programme.StandardOutput.ReadToEndAsync();
            // Stderr is read too, although it is unused, so a full pipe cannot block the program
            // before it exits.
            programme.StandardError.ReadToEndAsync();
            Assert.True(programme.WaitForExit(120000), "le programme ne s'est pas arrêté");
            Assert.Equal(0, programme.ExitCode);
            return sortie.Result;
        }

        [Fact]
        public void SansLicenceDemandeLeCodePuisDitLaVersionExpiree()
        {
            string dossier = NouveauDossier();
            var programme = Demarrer(dossier);
            Repondre("Activation");
            Repondre("OK");
            string trace = Fin(programme);
            Assert.Contains("Interaction:InputBox", trace);
            Assert.Contains("Version de logiciel expirée.", trace);
            Assert.False(File.Exists(Path.Combine(dossier, @"C:\IDVRAPIDE2026\licence.dat")));
        }

        [Fact]
        public void LicenceQuiNeCorrespondPasEstRefusee()
        {
            string dossier = NouveauDossier();
            // On Linux the backslashed path is not rooted, so Path.Combine yields a single file,
            // named with backslashes, inside dossier.
            File.WriteAllText(Path.Combine(dossier, @"C:\IDVRAPIDE2026\licence.dat"), "0123456789ABCDEF");
            var programme = Demarrer(dossier);
            Repondre("OK");
            string trace = Fin(programme);
            Assert.DoesNotContain("Interaction:InputBox", trace);
            Assert.Contains("Licence incorrecte", trace);
        }
    }
}
