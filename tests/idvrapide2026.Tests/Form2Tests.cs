/*
 * Drives Form2, opened by Form1's button4_Click, from inside Banc.Executer. The responder acts
 * only on Form2: it clicks search with an empty name, then with "marti", then with the ini pointed
 * at a port where nothing listens, and finally closes the form with button2.
 */
using Xunit;

namespace idvrapide2026.Tests
{
    public class Form2Tests
    {
        [Fact]
        public void RechercheDesImmatriculationsParNom()
        {
            Banc.PreparerDossier();
            List<string[]> lignes = null;
            bool ouverte = true;
            var messages = Banc.Executer(() => Banc.Appeler(Banc.OuvrirForm1(), "button4_Click"), form =>
            {
                if (!(form is Form2)) return true;
                var nom = Banc.Champ<TextBox>(form, "textBox1");
                Banc.Appeler(form, "button1_Click"); // nom vide
                nom.Text = "marti";
                Banc.Appeler(form, "button1_Click");
                lignes = Banc.Lignes(Banc.Champ<DataGridView>(form, "dataGridView1"));
                Banc.PreparerDossier(Banc.PortLibre()); // base injoignable : l'erreur est dite
                Banc.Appeler(form, "button1_Click");
                Banc.Appeler(form, "button2_Click");
                ouverte = form.Visible;
                return true;
            });
            // There is one message for the empty name and one for the unreachable base, and the
            // "marti" search adds none. Any other window counts as answered, because the responder
            // returns true for it.
            Assert.Equal(2, messages.Count);
            Assert.Equal("Veuillez indiquer un nom", messages[0]);
            Assert.Contains("SQL Server", messages[1]);
            // chaque immatriculation de MARTIN JEAN une fois, aucune d'un autre client
            Assert.Equal(new[] { new[] { "MARTIN JEAN", "AB-123-CD" }, new[] { "MARTIN JEAN", "GH-789-JK" } }, lignes);
            Assert.False(ouverte);
        }
    }
}
