/*
 * Tests Form1's search by plate through Banc, each test on its own UI thread with message boxes
 * collected. The three cases are a partial plate against the stub database, a database that cannot
 * be reached, and an empty plate.
 */
using System.Drawing;
using Xunit;

namespace idvrapide2026.Tests
{
    public class RechercheTests
    {
        [Fact]
        public void RechercheParImmatriculation()
        {
            Banc.PreparerDossier();
            List<string[]> lignes = null;
            var couleurs = new List<Color>();
            var messages = Banc.Executer(() =>
            {
                var grille = Banc.Champ<DataGridView>(Banc.Rechercher("123-C"), "dataGridView1");
                lignes = Banc.Lignes(grille);
                couleurs = grille.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => r.DefaultCellStyle.BackColor).ToList();
            });
            Assert.Empty(messages);

            // Expected texts use "N2" and dd/MM/yyyy in the current culture, because cells are
            // compared as strings.
            string N(decimal d) => d.ToString("N2");
            string D(int a, int m, int j) => new DateTime(a, m, j).ToString("dd/MM/yyyy");
            // Each document fills a header row, a row of these titles, and its item lines, with a
            // blank row between documents. In a header row the sixth cell is the fourth plus the
            // fifth, e.g. -45 + -9 = -54 and 129.90 + 25.98 = 155.88.
            string[] entete = { "REFERENCE", "DESIGNATION / COMMENTAIRE", "QTE", "PU HT", "REMISE", "TOTAL HT", "", "", "", "" };
            // l'avoir, puis les deux factures, du plus récent au plus ancien ; le devis DE est absent
            Assert.Equal(new[] { "AV00012", "MARTIN JEAN", D(2026, 9, 20), N(-45m), N(-9m), N(-54m), "RENAULT", "CLIO IV 1.5 DCI", "91532", "AB-123-CD" }, lignes[0]);
            Assert.Equal(entete, lignes[1]);
            Assert.Equal(new[] { "MO-PNEU", "AVOIR : EQUILIBRAGE FACTURE EN DOUBLE", N(1m), N(-45m), N(0m), N(-45m), "", "", "", "" }, lignes[2]);
            Assert.All(lignes[3], c => Assert.Equal("", c));
            Assert.Equal(new[] { "FA00145", "MARTIN JEAN", D(2026, 9, 5), N(129.90m), N(25.98m), N(155.88m), "RENAULT", "CLIO IV 1.5 DCI", "91532", "AB-123-CD" }, lignes[4]);
            Assert.Equal(entete, lignes[5]);
            Assert.Equal(new[] { "PNEU-195", "MO-PNEU" }, new[] { lignes[6][0], lignes[7][0] });
            Assert.Equal("FA00101", lignes[9][0]);
            Assert.Equal(N(506.40m), lignes[9][3]);
            // les lignes de la facture dans l'ordre des lignes
            Assert.Equal(new[] { "MO-REV", "HUILE-5W30", "FILT-HUILE", "FILT-AIR", "FILT-GAZ", "FILT-HAB", "PLAQ-AV", "MO-FREIN",
                "LIQ-FREIN", "BALAI-ESS", "AMPOULE-H7", "LAVE-GLACE", "DIV", "COMMENT", "MO-DIAG", "REMISE" }, lignes.Skip(11).Select(l => l[0]));
            // AV00012 takes 4 rows and FA00145 takes 5, each ending with its blank row. FA00101
            // takes 18 (header, titles, 16 items), so 4 + 5 + 18 = 27.
            Assert.Equal(27, lignes.Count);
            // Only header (LightBlue), title (LightSalmon) and blank (LightGray) rows are checked,
            // at indexes 0, 1, 3, 4, 5, 8 and 9.
            Assert.Equal(new[] { Color.LightBlue, Color.LightSalmon, Color.LightGray, Color.LightBlue, Color.LightSalmon, Color.LightGray, Color.LightBlue },
                new[] { couleurs[0], couleurs[1], couleurs[3], couleurs[4], couleurs[5], couleurs[8], couleurs[9] });
            Assert.DoesNotContain(lignes, l => l[0] == "DE00033" || l[9] == "EF-456-GH" || l[9] == "GH-789-JK");
        }

        [Fact]
        public void BaseInjoignableDitLErreurEtFermeLAttente()
        {
            Banc.PreparerDossier(Banc.PortLibre());
            bool attente = true;
            var messages = Banc.Executer(() =>
            {
                Banc.Rechercher("AB-123");
                // This is read right after the search returns, before Executer closes the
                // remaining forms, so the waiting form must already be closed.
                attente = Application.OpenForms.OfType<FormAttente>().Any();
            });
            Assert.Single(messages);
            Assert.Contains("SQL Server", messages[0]);
            Assert.False(attente);
        }

        [Fact]
        public void ImmatriculationVideNeLancePasDeRequete()
        {
            Banc.PreparerDossier();
            File.Delete(@"C:\IDVRAPIDE2026\idvrapide.ini"); // une requête ne trouverait pas sa connexion
            int colonnes = -1;
            var messages = Banc.Executer(() => colonnes = Banc.Champ<DataGridView>(Banc.Rechercher(""), "dataGridView1").Columns.Count);
            Assert.Equal(new[] { "Veuillez indiquer une immatriculation" }, messages);
            // Zero columns means the grid was never filled.
            Assert.Equal(0, colonnes);
        }
    }
}
