/*
 * Looks up a customer's vehicle registrations by part of their name and lists each distinct
 * customer and registration pair in the grid. On a search click it reads the server, database and
 * user from a fixed ini file, builds a SQL Server connection string from them, and runs a
 * parameterised LIKE query. It then replaces the grid rows with the results. Any exception along
 * the way ends in a message box with its text, and the close button only closes the form.
 */
using Microsoft.Data.SqlClient;

namespace idvrapide2026
{
    // Recherche des immatriculations d'un client à partir de son nom, pour la recherche par
    // immatriculation de Form1.
    public partial class Form2 : Form
    {
        public Form2()
        {
            InitializeComponent();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // Only an empty box is refused, so a name made of spaces still runs the search and
            // matches every name that contains a space.
            if (textBox1.Text == "")
            {
                MessageBox.Show("Veuillez indiquer un nom");
                return;
            }
            try
            {
                // lire la source de donnée  dans le fichier idvrapide.ini
                string chemin = @"C:\IDVRAPIDE2026\idvrapide.ini";

                string DataSource = "";
                string InitialCatalog = "";
                string UserID = "";

                // Each key keeps the value from its last matching line, and a key that is absent
                // leaves its part of the connection string blank. A missing file throws into the
                // catch below.
                foreach (var line in File.ReadAllLines(chemin))
                {
                    if (line.StartsWith("DataSource=")) DataSource = line.Substring("DataSource=".Length);
                    if (line.StartsWith("InitialCatalog=")) InitialCatalog = line.Substring("InitialCatalog=".Length);
                    if (line.StartsWith("UserID=")) UserID = line.Substring("UserID=".Length);
                }
                string connectionString = $"Data Source={DataSource};Initial Catalog={InitialCatalog};User ID={UserID};Password=CHANGE_ME;TrustServerCertificate=True;";
                using (SqlConnection connection = new SqlConnection(connectionString))
                {
                    connection.Open();
                    // chaque immatriculation une seule fois par client
                    string query = "SELECT DISTINCT Saledocument.Customername, " +
                                   "VehicleAssociatedSaleDocument.VehicleRegistrationNumber " +
                                   "FROM Saledocument " +
                                   "INNER JOIN VehicleAssociatedSaleDocument " +
                                   "ON Saledocument.id = VehicleAssociatedSaleDocument.saledocumentid " +
                                   "WHERE Saledocument.Customername LIKE @nom " +
                                   "ORDER BY Saledocument.Customername, VehicleAssociatedSaleDocument.VehicleRegistrationNumber;";
                    SqlCommand command = new SqlCommand(query, connection);
                    // The name is sent as a parameter and wrapped in % so that LIKE matches it
                    // anywhere in the name: DUP becomes %DUP% and finds both DUPONT and ADUPRE.
                    command.Parameters.AddWithValue("@nom", "%" + textBox1.Text + "%");
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        // The rows are cleared only once the reader is open, so a failed
                        // connection or query leaves the previous results in the grid.
                        dataGridView1.Rows.Clear();
                        while (reader.Read())
                        {
                            dataGridView1.Rows.Add(reader["Customername"].ToString(), reader["VehicleRegistrationNumber"].ToString());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // ini absent, base injoignable ou requête en échec : afficher l'erreur
                MessageBox.Show(ex.Message);
            }
        }

        private void button2_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
