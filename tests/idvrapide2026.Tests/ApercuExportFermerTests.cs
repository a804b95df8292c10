/*
 * Drives Form1 through the Banc helpers to check its print preview, its CSV export and its close
 * button. Each test hands its actions to Banc.Executer, and two of the tests also pass a callback
 * that receives the forms and handles the preview or the save dialog. The tests then compare the
 * message texts that Executer returns with the expected ones.
 */
using System.Drawing.Printing;
using System.Text;
using Xunit;

namespace idvrapide2026.Tests
{
    public class ApercuExportFermerTests
    {
        [Fact]
        public void ApercuSurPlusieursPagesRecommenceALaPremiereLigne()
        {
            Banc.PreparerDossier();
            var pages = new List<int>();
            // Records the page count of each print preview and then closes it. Any form that is
            // not a preview gets true, and a preview whose page_infos field is still null gets
            // false.
            Func<Form, bool> compter = form =>
            {
                var apercu = (form as PrintPreviewDialog)?.PrintPreviewControl;
                if (apercu == null) return true;
                var infos = Banc.Champ<PreviewPageInfo[]>(apercu, "page_infos");
                if (infos == null) return false; // pas encore mis en page
                pages.Add(infos.Length);
                form.Close();
                return true;
            };
            var messages = Banc.Executer(() =>
            {
                var form = Banc.Rechercher("-"); // tout l'historique : plus d'une page
                // Two previews of the same grid must give the same page count, which shows that
                // the second print starts again from the first row. The empty grid of a fresh
                // Form1 gives no preview, only the message.
                Banc.Appeler(form, "pictureBox1_Click");
                Banc.Appeler(form, "pictureBox1_Click");
                Banc.Appeler(Banc.OuvrirForm1(), "pictureBox1_Click"); // grille vide
            }, compter);
            Assert.Equal(2, pages.Count);
            Assert.True(pages[0] > 1, $"{pages[0]} page(s)");
            Assert.Equal(pages[0], pages[1]);
            Assert.Equal(new[] { "Aucune donnée à imprimer" }, messages);
        }

        [Fact]
        public void ExportCsv()
        {
            string dossier = Banc.PreparerDossier();
            string fichier = Path.Combine(dossier, "export-test.csv");
            File.Delete(fichier);
            List<string[]> lignes = null;
            var messages = Banc.Executer(() =>
            {
                var form = Banc.Rechercher("AB-123");
                var grille = Banc.Champ<DataGridView>(form, "dataGridView1");
                // des saisies dans la grille qu'Excel prendrait pour des formules
                grille.Rows[1].Cells[6].Value = "=SOMME(A1:A2)";
                grille.Rows[1].Cells[7].Value = "+33 1 02 03 04";
                grille.Rows[1].Cells[8].Value = "@X";
                // The quotes inside this value are expected to come out doubled within the quoted
                // field of csv[3].
                grille.Rows[2].Cells[1].Value = "DIT \"OK\"";
                lignes = Banc.Lignes(grille);
                Banc.Appeler(form, "button3_Click");
            }, form =>
            {
                // la boîte d'enregistrement : le nom du fichier, puis Enregistrer
                if (!(form.AcceptButton is Button enregistrer)) return true;
                // The file name box is taken to be the ComboBox already holding a name that starts
                // with export_. The test path replaces that name before Enregistrer is clicked.
                var nom = Tous(form).OfType<ComboBox>().First(c => c.Text.StartsWith("export_"));
                nom.Text = fichier;
                enregistrer.PerformClick();
                return true;
            });
            Assert.Equal(new[] { "Export CSV terminé" }, messages);
            string[] csv = File.ReadAllLines(fichier, Encoding.UTF8);
            Assert.Equal("Document;Client;Date;Total HT;Total TVA;Total TTC;Marque;Modèle;Kilomètres;Immatr.", csv[0]);
            // une ligne par ligne de la grille, sans la ligne vide de saisie
            Assert.Equal(lignes.Count + 1, csv.Length);
            Assert.Equal(string.Join(";", lignes[4].Select(c => "\"" + c + "\"")), csv[5]);
            // Grid row 1 becomes csv[2] because the header takes csv[0]. Every field is quoted,
            // the three formula-like values gain a leading apostrophe, and the empty last cell
            // gives an empty quoted field.
            Assert.Equal("\"REFERENCE\";\"DESIGNATION / COMMENTAIRE\";\"QTE\";\"PU HT\";\"REMISE\";\"TOTAL HT\";\"'=SOMME(A1:A2)\";\"'+33 1 02 03 04\";\"'@X\";\"\"", csv[2]);
            Assert.StartsWith("\"MO-PNEU\";\"DIT \"\"OK\"\"\";", csv[3]);
            // A value in the first data row that starts with -45 is also prefixed with an
            // apostrophe.
            Assert.Contains("\"'-45", csv[1]);
        }

        private static IEnumerable<Control> Tous(Control parent) =>
            parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Tous(c)));

        [Fact]
        public void FermerFermeLaFenetre()
        {
            Form1 form = null;
            Banc.Executer(() =>
            {
                form = Banc.OuvrirForm1();
                Banc.Appeler(form, "button2_Click");
            });
            // Closing through button2 must leave the form disposed.
            Assert.True(form.IsDisposed);
        }
    }
}
