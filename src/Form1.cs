/*
 * Builds a vehicle history viewer for sales documents: the constructor prepares the ini file and
 * checks a hardware-bound licence, and exits the process if either licence step fails. The search
 * button reads the ini, queries the SQL Server sales tables for documents linked to a partial
 * registration, and lays them out in one ten-column grid. That grid is the single shared state.
 * The CSV export and the print preview both read it back by column index, so they depend on the
 * row shapes the search writes: a separator row, a document row, a product title row, then product
 * rows.
 */
using Microsoft.Data.SqlClient;
using Microsoft.VisualBasic;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Management;
using System.Security.Cryptography;
using System.Text;

namespace idvrapide2026
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Index of the next grid row to print, kept between PrintPage calls so that each new page
        /// resumes where the last one stopped. PrintPage resets it to 0 once all rows are done.
        /// </summary>
        private int ligneImpression = 0; // pour suivre la position d'impression

        public Form1()
        {
            // Must run first, because the controls it creates are used by everything below, and
            // the title set next overrides the Text the designer assigns.
            InitializeComponent();
            // Afficher la version dans le titre
            var version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            // The version comes from the executing assembly's metadata, so the title follows
            // whatever version the build stamps on it.
            this.Text = $"IDV Rapide - Version {version}";
            // ----------------------------------------------------------------------------------------------------------------
            // Dossier de l'application et du fichier idvrapide.ini
            string appFolder = @"c:\IDVRAPIDE2026\";
            // A ready-made ini in this folder takes priority, but it is copied only when the
            // application folder has none. An existing ini is therefore never overwritten.
            string tempIni = @"C:\temp\idvrapide.ini";
            string finalIni = Path.Combine(appFolder, "idvrapide.ini");

            // Si le fichier temporaire existe
            if (File.Exists(tempIni))
            {
                // Copier seulement s'il n'existe pas encore dans le dossier de l'appli
                if (!File.Exists(finalIni))
                {
                    // File.Copy throws if the target folder is missing, and that exception is not
                    // caught here, so it stops the form from being built.
                    File.Copy(tempIni, finalIni);
                }
            }
            else
            {
                // Si le fichier temporaire n'existe pas, on le crée dans C:\IDVRAPIDE2026
                if (!File.Exists(finalIni))
                {
                    // The default ini holds only the three keys that the search reads back with
                    // prefix matching; the password is not read from this file.
                    string contenu = "[SQL]\r\n" +
                                     "DataSource=localhost\\EBP\r\n" +
                                     "InitialCatalog=MABASE\r\n" +
                                     "UserID=sa";
                    
                    File.WriteAllText(finalIni, contenu);
                }
            }
            // ---------------------------------------------------------------------------------------------------------------------
            // Chemin du fichier licence dans l’application
            string licencePath = @"C:\IDVRAPIDE2026\licence.dat";
            // Activation runs only when licence.dat is absent. Once the file exists, each later
            // start skips straight to VerifierLicence.
            if (!File.Exists(licencePath))
            {
                // Générer l’empreinte unique (ProcessorId + BIOS + disque + UUID)
                string cpuSerial = GetCpuId() + GetBiosSerial() + GetDiskSerial() + GetUUID();
                // The four WMI values are joined with no separator and then hashed, so a change in
                // any one of them gives a different 64-character hash.
                string hash = ComputeHash(cpuSerial);
                // Example: for month 3 and day 7, mois is 6, so the expected code is "99" + "06" +
                // "07" = "990607". The text typed in the activation box must equal it exactly.
                int mois = DateTime.Now.Month * 2;
                string code = "99" + mois.ToString("00") + DateTime.Now.Day.ToString("00");

                // Récupérer le code d’activation
                string codeSaisi = Microsoft.VisualBasic.Interaction.InputBox("Licence absente.\r\nEntrez le code d'activation :", "Activation", "", -1, -1);
                // Activation is accepted only in the single month and year this condition tests.
                // In any other month the program reports expiry and ends, whatever code is typed.
                if ((DateTime.Now.Month == 10) && (DateTime.Now.Year == 2026)) // version prolongée
                {
                    // Cancelling the VB InputBox returns an empty string, which never equals the
                    // six-character code, so it leads to the "Code incorrect" exit.
                    if (codeSaisi == code)
                    {

                        // The licence file stores only the hash of this machine's fingerprint,
                        // which VerifierLicence recomputes and compares at the end of the
                        // constructor.
                        File.WriteAllText(licencePath, hash);
                        MessageBox.Show("Licence créée.");
                    }
                    else
                    {
                        MessageBox.Show("Code incorrect.");
                        // Environment.Exit ends the whole process at once, so the form is never
                        // shown.
                        Environment.Exit(0);
                    }
                }
                else
                {
                    MessageBox.Show("Version de logiciel expirée.");
                    Environment.Exit(0);
                }
            }

            // Vérifier la licence après création éventuelle
            VerifierLicence();
        }
        // ------------------------------- fin gestion licence utilisateur logiciel
        // Le numéro de série BIOS est quelque chose de pratiquement unique, programmé en usine sur votre carte mère.
        public static string GetBiosSerial()
        {
            // Returns the SerialNumber of the first BIOS instance WMI yields, "" when the property
            // is null, and "" when the query yields no instance at all.
            using (ManagementObjectSearcher searcher =
                   new ManagementObjectSearcher("SELECT SerialNumber FROM Win32_BIOS"))
            {
                foreach (ManagementObject obj in searcher.Get())
                {
                    return obj["SerialNumber"]?.ToString() ?? "";
                }
            }
            return "";
        }
        // Récupération du UUID (Win32_ComputerSystemProduct)
        // Ici on prend la propriété UUID du Win32_ComputerSystemProduct, une clé quasi unique fournie par le fabricant.
        public static string GetUUID()
        {
            // Same first-instance pattern as the BIOS query, reading UUID from
            // Win32_ComputerSystemProduct.
            using (ManagementObjectSearcher searcher =
                   new ManagementObjectSearcher("SELECT UUID FROM Win32_ComputerSystemProduct"))
            {
                foreach (ManagementObject obj in searcher.Get())
                {
                    return obj["UUID"]?.ToString() ?? "";
                }
            }
            return "";
        }
        // Récupère l'identifiant du processeur, qui est généralement de la forme 569788BDFBFBBFF.
        public static string GetCpuId()
        {
            // Only the first processor is read, so on a multi-socket machine the other CPUs do not
            // affect the fingerprint.
            using (ManagementObjectSearcher searcher =
                   new ManagementObjectSearcher("SELECT ProcessorId FROM Win32_Processor"))
            {
                foreach (ManagementObject obj in searcher.Get())
                {
                    return obj["ProcessorId"]?.ToString() ?? "";
                }
            }
            return "";
        }
        // Numéro de série disque (WMI)
        public static string GetDiskSerial()
        {
            // Unlike the other three getters, this one walks every physical medium and keeps the
            // first serial that is not blank.
            using (ManagementObjectSearcher searcher =
                   new ManagementObjectSearcher("SELECT SerialNumber FROM Win32_PhysicalMedia"))
            {
                foreach (ManagementObject obj in searcher.Get())
                {
                    // prendre le premier non vide
                    var sn = obj["SerialNumber"]?.ToString();
                    // Trimming here removes any padding spaces WMI returns around the serial, so
                    // the hash is not affected by them.
                    if (!string.IsNullOrWhiteSpace(sn)) return sn.Trim();
                }
            }
            return "";
        }
        // generer le hash SHA256 a partir du num cpu + serie bios + serial num du disque + uuid
        // Il s'agit d'une empreinte numérique représentant votre cpuId + UUID + Bios serial +disque dur info. 
        // Création du fichier licence : le hash SHA256 est calculé avec les 4 infos ci dessus
        public static string ComputeHash(string input)
        {
            // SHA256 is disposable, so the using block releases it after the single hash.
            using (SHA256 sha = SHA256.Create())
            {
                byte[] bytes = sha.ComputeHash(Encoding.UTF8.GetBytes(input));
                // BitConverter gives uppercase pairs such as "3F-A0-…". Removing the dashes leaves
                // 64 uppercase hex characters, the exact form VerifierLicence compares against.
                return BitConverter.ToString(bytes).Replace("-", "");
            }

        }

        /// <summary>
        /// Recomputes the fingerprint hash and ends the process unless licence.dat holds the same
        /// string. The constructor calls it on every start, including right after activation.
        /// </summary>
        private void VerifierLicence()
        {
            // Recalcul empreinte
            string cpuSerial = GetCpuId() + GetBiosSerial() + GetDiskSerial() + GetUUID();
            // Because the hash is recomputed from live WMI values, a licence file copied from
            // another machine, or a change of disk, BIOS or CPU, fails the comparison below.
            string hash = ComputeHash(cpuSerial);

            // ----------------------------------------------------------------------
            // Chemin du fichier licence dans l’application
            // ----------------------------------------------------------------------
            string licencePath = "";
            string cheminLicence = @"C:\IDVRAPIDE2026\licence.dat";
            if (File.Exists(cheminLicence))
            {
                // Trim removes surrounding whitespace or a trailing newline in the file, but the
                // comparison that follows is exact and case-sensitive, so lowercase hex would
                // fail.
                licencePath = File.ReadAllText(cheminLicence).Trim();
                // Any mismatch shows a message and ends the process; there is no retry or
                // re-activation path from here.
                if (licencePath != hash)
                {
                    MessageBox.Show("Licence incorrecte");
                    Environment.Exit(0);
                }
            }


            else
            {
                // Si le fichier n'existe pas du tout
                MessageBox.Show("Fichier licence introuvable");
                Environment.Exit(0);
            }
        }
        // +------------------- licence
        private void PrintDocument_PrintPage(object sender, PrintPageEventArgs e)
        {
            using Font font = new Font("Arial", 8);
            using Font fontSmall = new Font("Arial", 6);
            using Font fontHeader = new Font("Arial", 9, FontStyle.Bold);
            using Font fontTitre = new Font("Arial", 12, FontStyle.Bold);

            // The vertical cursor starts at 40. The title, column headers and rule move it to 110
            // before the first row: 40 + 40 + 20 + 10.
            int y = 40;

            // titre
            e.Graphics.DrawString("HISTORIQUE VEHICULE", fontTitre, Brushes.Black, 20, y);
            y += 40;

            // en-têtes des colonnes
            e.Graphics.DrawString("Document", fontHeader, Brushes.Black, 20, y);
            e.Graphics.DrawString("Client", fontHeader, Brushes.Black, 110, y);
            e.Graphics.DrawString("Date", fontHeader, Brushes.Black, 480, y);
            e.Graphics.DrawString("HT", fontHeader, Brushes.Black, 550, y);
            e.Graphics.DrawString("TVA", fontHeader, Brushes.Black, 620, y);
            e.Graphics.DrawString("TTC", fontHeader, Brushes.Black, 690, y);
            e.Graphics.DrawString("Marque", fontHeader, Brushes.Black, 760, y);
            e.Graphics.DrawString("Modele", fontHeader, Brushes.Black, 840, y);
            e.Graphics.DrawString("KM", fontHeader, Brushes.Black, 980, y);
            e.Graphics.DrawString("Immatr.", fontHeader, Brushes.Black, 1040, y);
            // The header X positions (20, 110, 480 … 1040) match the cell positions used below, so
            // each value is drawn under its header.
            y += 20;

            // trait en bas de l'entête
            e.Graphics.DrawLine(Pens.Black, 40, y, 1100, y);
            y += 10;

            // Both flags are reset inside the loop for every printable row, so the starting values
            // matter only before the first row.
            bool estAfficher = true;
            bool ligneEnteteOuPied = true;
            //
            // structure d'une facture:
            // n facture column1 : id,documentnumber,customername,documentdate,vatamount,amountvatincluded
            // vehicule :         vehiclemodelid,VehicleRegistrationNumber
            // produit:         itemid,descriptionclear,quantity,unitdiscountrate,salepricevatexcluded
            //
            // Parcours de TOUTES les lignes du datagridview --- Impression des LIGNES plusieurs pages
            while (ligneImpression < dataGridView1.Rows.Count)
            {
                // Cells are read by index 0 to 9, so this relies on the ten-column order built by
                // button1_Click.
                DataGridViewRow ligne = dataGridView1.Rows[ligneImpression];
                // With user row adding on, the grid keeps a trailing new row that holds no data;
                // it is skipped here.
                if (!ligne.IsNewRow) // ignorer la dernière ligne vide
                {
                    // determiner s'il est affichable
                    estAfficher = true;
                    // ignorer les lignes completement vides
                    string prd = ligne.Cells[0].Value?.ToString();
                    string client = ligne.Cells[1].Value?.ToString();
                    // The gray separator rows, and product rows whose item id and description are
                    // both empty, are not printed and do not move y. DBNull.ToString() gives "",
                    // so a document with no lines from the LEFT JOIN also falls here.
                    if (((client == "") || (client == null)) && ((prd == "") || (prd == null)))
                    {
                        estAfficher = false;
                    }
                    //
                    if (estAfficher)
                    {
                        // The row is first treated as a product line, then promoted to header
                        // style just below if it is the title row or carries a registration.
                        ligneEnteteOuPied = false;
                        //  lire et sauvegarder les cellules de la ligne
                        client = ligne.Cells[1].Value?.ToString();
                        string date = ligne.Cells[2].Value?.ToString();
                        string ht = ligne.Cells[3].Value?.ToString();
                        string tva = ligne.Cells[4].Value?.ToString();
                        string ttc = ligne.Cells[5].Value?.ToString();
                        string marque = ligne.Cells[6].Value?.ToString();
                        string modele = ligne.Cells[7].Value?.ToString();
                        string km = ligne.Cells[8].Value?.ToString();
                        string immatr = ligne.Cells[9].Value?.ToString();
                        // +----------------------------------------------------------------+
                        // | affichage de la ligne dans le document                         |
                        // +----------------------------------------------------------------+
                        // --- Mise en forme couleur
                        // en entête  
                        Rectangle bandeau = new Rectangle(20, y - 2, 1080, 20);
                        // The "REFERENCE" row is the product title row that button1_Click adds
                        // after each document row.
                        if (prd == "REFERENCE")
                        {
                            e.Graphics.FillRectangle(Brushes.LightGray, bandeau);
                            ligneEnteteOuPied = true;
                        }
                        else
                        {
                            // en pied de document
                            if (immatr != "" && immatr != null)
                            {
                                // A registration is filled only on document rows, which hold the
                                // number, customer, totals and vehicle data, so those get the pink
                                // band. Product rows never reach this branch.
                                e.Graphics.FillRectangle(Brushes.LightPink, bandeau);
                                ligneEnteteOuPied = true;
                            }

                            else
                            {
                                // autre cas
                                e.Graphics.FillRectangle(Brushes.White, bandeau);
                            }
                        }
                        // --- affichage des cellules sur un espace de 10 colonnes dans le document A4 landscape
                        if (ligneEnteteOuPied == true)
                        {
                            // lignes en -entete ou pied
                            e.Graphics.DrawString(prd, font, Brushes.Black, 20, y);
                        }
                        else
                        {
                            // lignes produit
                            e.Graphics.DrawString(prd, fontSmall, Brushes.Black, 20, y);
                        }
                        // Null strings drawn by DrawString produce no text, so the empty columns
                        // of product rows print as blanks.
                        e.Graphics.DrawString(client, font, Brushes.Black, 110, y);
                        e.Graphics.DrawString(date, font, Brushes.Black, 480, y);
                        e.Graphics.DrawString(ht, font, Brushes.Black, 550, y);
                        e.Graphics.DrawString(tva, font, Brushes.Black, 620, y);
                        e.Graphics.DrawString(ttc, font, Brushes.Black, 690, y);
                        e.Graphics.DrawString(marque, font, Brushes.Black, 760, y);
                        e.Graphics.DrawString(modele, font, Brushes.Black, 840, y);
                        e.Graphics.DrawString(km, font, Brushes.Black, 980, y);
                        e.Graphics.DrawString(immatr, font, Brushes.Black, 1040, y);

                        // hauteur variable pour la désignation produit
                        SizeF size = e.Graphics.MeasureString(client, font, 200); // largeur colonne 200
                        // Only the Client cell is measured, wrapped at 200 px, although that
                        // column spans 370 px on the page. Example: a measured height of 14 gives
                        // 19, which is then raised to 20; a wrapped height of 40 gives 45.
                        int lignes = (int)size.Height + 5; // +5 pour petit padding
                        // With every row at the 20-pixel minimum, rows start at y = 110, 130 …
                        // 750, so 33 rows fit on a page before y reaches 770 and breaks.
                        if (lignes < 20) lignes = 20; // hauteur mini
                        y += lignes;
                    }

                    // -----------------------------------------------------------------------
                    // ----------- page suivante
                    // -----------------------------------------------------------------------
                    // verifier si on a dépassé la page A4
                    if (y > 750)
                    {
                        // terminer la page actuelle
                        ligneImpression++;
                        // The index is advanced before returning, so the row just drawn is not
                        // printed again at the top of the next page.
                        e.HasMorePages = true;
                        return; // sortir de PrintPage pour imprimer
                    }
                }
                // This increment also covers skipped rows and the trailing new row, so the loop
                // always makes progress.
                ligneImpression++;
            }

            // fin d'impression
            ligneImpression = 0;
            // ligneImpression is reset to 0 first, so a second run over the same document restarts
            // at row 0. Printing from the preview renders the pages again and depends on this
            // reset.
            e.HasMorePages = false;
        }
        /// <summary>
        /// Runs the registration search and rebuilds the whole grid. The wait form is shown before
        /// any check, so every branch below must close it.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            // FormAttente pour informer en attente de la recherche
            FormAttente formAttente = new FormAttente();
            formAttente.Show();
            formAttente.Refresh(); // forcer le rendu immédiat du message

            // Only an exactly empty box is refused; spaces alone pass and become part of the LIKE
            // pattern.
            if (textBox1.Text != "")
            {
                try
                {
                    // lire la source de donnée  dans le fichier idvrapide.ini
                    string chemin = @"C:\IDVRAPIDE2026\idvrapide.ini";

                    string DataSource = "";
                    string InitialCatalog = "";
                    string UserID = "";

                    // Matching is by line prefix, so section headers and unknown lines are
                    // ignored. A key that appears twice keeps its last value, and a missing key
                    // stays "".
                    foreach (var line in File.ReadAllLines(chemin))
                    {
                        if (line.StartsWith("DataSource=")) DataSource = line.Substring("DataSource=".Length);
                        if (line.StartsWith("InitialCatalog=")) InitialCatalog = line.Substring("InitialCatalog=".Length);
                        if (line.StartsWith("UserID=")) UserID = line.Substring("UserID=".Length);
                    }
                    // Connexion à la base de l'option renseignée par l'utilisateur -----------------------------
                    string connectionString = $"Data Source={DataSource};Initial Catalog={InitialCatalog};User ID={UserID};Password=CHANGE_ME;TrustServerCertificate=True;";
                    // The ini values are placed into the connection string as they are. Opening
                    // the connection throws if the server or database cannot be reached, and the
                    // catch below reports that.
                    using (SqlConnection connection = new SqlConnection(connectionString))
                    {
                        connection.Open();
                        // Requête SELECT  
                        string champs = "Saledocument.id, " +
                                        "Saledocument.documentnumber, " +
                                        "Saledocument.Customername, " +
                                        "Saledocument.Documentdate, " +
                                        "Saledocument.Numberprefix, " +
                                        "SaleDocument.AmountVatExcluded, " +
                                        "SaleDocument.VatAmount, " +
                                        "SaleDocument.AmountVatIncluded, " +
                                        "VehicleAssociatedSaleDocument.Vehicleregistrationnumber, " +
                                        "VehicleAssociatedSaleDocument.vehiclemodelid, " +
                                        "VehicleModel.VehicleBrandId, " +
                                        "VehicleModel.caption AS VehicleModelcaption, " +
                                        "VehicleAssociatedSaleDocument.VehicleMileage, " +
                                        "VehicleAssociatedSaleDocument.VehicleRegistrationNumber, " +
                                        "SaledocumentLine.Itemid, " +
                                        "SaledocumentLine.descriptionclear, " +
                                        "SaledocumentLine.quantity, " +
                                        "SaledocumentLine.SalePriceVatExcluded," +
                                        "SaleDocumentLine.UnitDiscountRate, " +
                                        "SaleDocumentLine.NetAmountVatExcluded, " +
                                        "Saledocumentline.Lineorder" ;
                        // DISTINCT removes repeated identical rows from the joins. The WHERE
                        // clause on the vehicle table drops documents with no vehicle, and only
                        // the four listed number prefixes are kept. The ordering is newest date
                        // first, then number descending, then line order, which the break
                        // detection below relies on.
                        string query = $"SELECT DISTINCT {champs} " +
                                            "FROM Saledocument " +
                                            "LEFT JOIN VehicleAssociatedSaleDocument " +
                                            "ON Saledocument.id = VehicleAssociatedSaleDocument.saledocumentid " +
                                            "LEFT JOIN SaleDocumentLine " +
                                            "ON Saledocument.id = SaledocumentLine.Documentid " +
                                            "LEFT JOIN VehicleModel " +
                                            "ON VehicleAssociatedSaleDocument.VehicleModelId = VehicleModel.Id " +
                                            "WHERE VehicleAssociatedSaleDocument.Vehicleregistrationnumber LIKE @immat " +
                                            "AND Saledocument.Numberprefix IN ('FA', 'AV', 'FV', 'TMP') " +
                                            "ORDER BY Saledocument.Documentdate DESC, " +
                                            "Saledocument.documentnumber DESC, Saledocumentline.Lineorder;";

                        // Exécution de la requête
                        SqlCommand command = new SqlCommand(query, connection);

                        // The text is wrapped in % so it matches anywhere in the registration.
                        // Example: "AB1" matches "XAB12Y".
                        command.Parameters.AddWithValue("@immat", "%" + textBox1.Text + "%");
                        // The reader is closed at the end of the loop. On an exception it is
                        // released when the using block disposes the connection.
                        SqlDataReader reader = command.ExecuteReader();

                        // Remplir DataGridView
                        dataGridView1.Rows.Clear();
                        // Columns are rebuilt on every search. The names set here ("client",
                        // "date", "ht" …) are used just below, and their order is the index order
                        // that printing and export read.
                        dataGridView1.Columns.Clear();
                        dataGridView1.Columns.Add("document", "Document");
                        dataGridView1.Columns.Add("client", "Client");
                        dataGridView1.Columns.Add("date", "Date");
                        dataGridView1.Columns.Add("ht", "Total HT");
                        dataGridView1.Columns.Add("tva", "Total TVA");
                        dataGridView1.Columns.Add("ttc", "Total TTC");
                        dataGridView1.Columns.Add("marque", "Marque");
                        dataGridView1.Columns.Add("modele", "Modèle");
                        dataGridView1.Columns.Add("km", "Kilomètres");
                        dataGridView1.Columns.Add("immat", "Immatr.");

                        // Style en-têtes de colonnes
                        dataGridView1.EnableHeadersVisualStyles = false;
                        dataGridView1.ColumnHeadersDefaultCellStyle.BackColor = System.Drawing.Color.LightBlue;
                        dataGridView1.ColumnHeadersDefaultCellStyle.Font = new Font("Arial", 10, FontStyle.Bold);

                        // Style du texte dans les cellules
                        dataGridView1.DefaultCellStyle.Font = new Font("Arial", 9);
                        // Largeur et alignement des colonnes
                        //  Taille client
                        dataGridView1.Columns["document"].Width = 110; // largeur en pixels
                        // Product rows put their description in this wide wrapping column, which
                        // is why it gets wrap mode and vertical padding.
                        dataGridView1.Columns["client"].Width = 535;   // largeur en pixels
                        dataGridView1.Columns["date"].Width = 90;     // largeur en pixels
                        // Personnalisation du style de la colonne client
                        dataGridView1.Columns["client"].DefaultCellStyle.WrapMode = DataGridViewTriState.True;                 // autorise le retour à la ligne
                        dataGridView1.Columns["client"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;   // alignement vertical centré et horizontal à gauche
                        dataGridView1.Columns["client"].DefaultCellStyle.Padding = new Padding(3, 6, 3, 6);                     // marges interne: haut = 6 et les cotés = 3

                        // Ajuste automatiquement la hauteur des lignes lorsque le contenu dépasse une seule ligne
                        dataGridView1.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
                        // documents colonne
                        dataGridView1.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
                        dataGridView1.Columns["date"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                        dataGridView1.Columns["ht"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                        dataGridView1.Columns["tva"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                        dataGridView1.Columns["ttc"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                        // Variables control rupture et lignes produits
                        bool executer = false;
                        // numDocAvant starts empty so that the first row fills it without
                        // inserting a separator; only later changes of number do.
                        string numDocAvant = "";
                        string numDocEnCours = "";
                        int numLigne = 0; // document
                        int nbLigne = 0; // lignes documents
                        while (reader.Read())
                        {

                            // The rows are ordered by date then number, so a change of number starts a
                            // new document.
                            numDocEnCours = reader["documentnumber"].ToString();
                            if (numDocAvant == "")
                            {
                                numDocAvant = numDocEnCours;
                            }
                            // A change of document number adds a gray separator row and clears
                            // executer. The next block then writes the document row and the
                            // product title row for the new document.
                            if (numDocAvant != numDocEnCours)
                            {
                                numDocAvant = numDocEnCours;
                                // une ligne vide pour séparer les documents
                                executer = false;
                                // Rows.Add() with no values gives a row whose cells are all null.
                                // This is the row that printing skips.
                                numLigne = dataGridView1.Rows.Add();
                                dataGridView1.Rows[numLigne].DefaultCellStyle.BackColor = System.Drawing.Color.LightGray;
                            }
                            string client = reader["customername"].ToString();
                            // Convert.ToDateTime throws on a null date, so such a row ends the
                            // search in the catch, with the rows added so far left in the grid.
                            string date = Convert.ToDateTime(reader["documentdate"]).ToString("dd/MM/yyyy");
                            // Null amounts become 0 rather than failing. "N2" then formats with
                            // the current culture, for example 1234.5 gives "1 234,50" under
                            // French settings.
                            decimal _iHT = reader["AmountVatExcluded"] == DBNull.Value ? 0 : Convert.ToDecimal(reader["AmountVatExcluded"]);
                            decimal _iTVA = reader["VatAmount"] == DBNull.Value ? 0 : Convert.ToDecimal(reader["VatAmount"]);
                            decimal _iTTC = reader["AmountVatIncluded"] == DBNull.Value ? 0 : Convert.ToDecimal(reader["AmountVatIncluded"]);

                            string marque = reader["VehicleBrandId"].ToString();
                            string modele = reader["VehicleModelcaption"].ToString();
                            string kilom = reader["VehicleMileage"].ToString();
                            string immat = reader["VehicleRegistrationNumber"].ToString();
                            // Quantitatiff
                            string prod = reader["itemid"].ToString();
                            string descr = reader["descriptionclear"].ToString();
                            decimal _nQte = reader["Quantity"] == DBNull.Value ? 0 : Convert.ToDecimal(reader["Quantity"]);
                            decimal _fPuHT = reader["SalePriceVatExcluded"] == DBNull.Value ? 0 : Convert.ToDecimal(reader["SalePriceVatExcluded"]);
                            decimal _iRemise = reader["UnitDiscountRate"] == DBNull.Value ? 0 : Convert.ToDecimal(reader["UnitDiscountRate"]);
                            decimal _iTotal = reader["NetAmountVatExcluded"] == DBNull.Value ? 0 : Convert.ToDecimal(reader["NetAmountVatExcluded"]);
                            // Remplir le datagridview avec les documents et caractéristiques véhicule
                            if (executer == false)
                            {
                                // Runs once per document, on its first row. The columns from the
                                // document and vehicle tables are taken from this row only; later
                                // rows of the same document add just their product lines.
                                numLigne = dataGridView1.Rows.Add(numDocEnCours, client, date, _iHT.ToString("N2"), _iTVA.ToString("N2"), _iTTC.ToString("N2"), marque, modele, kilom, immat);
                                // bleu clair
                                dataGridView1.Rows[numLigne].DefaultCellStyle.BackColor = System.Drawing.Color.LightBlue;
                                // titre
                                dataGridView1.Rows[numLigne].DefaultCellStyle.Font = new Font("Arial", 10, FontStyle.Bold);
                                executer = true;
                                // initiation titre produit
                                numLigne = dataGridView1.Rows.Add("REFERENCE", "DESIGNATION / COMMENTAIRE", "QTE", "PU HT", "REMISE", "TOTAL HT");
                                // The product title row reuses the first six columns, so under
                                // Document/Client/Date/HT/TVA/TTC the product rows show reference,
                                // description, quantity, unit price, discount and net total.
                                dataGridView1.Rows[numLigne].DefaultCellStyle.BackColor = System.Drawing.Color.LightSalmon;
                            }
                            // Remplir DataGridView avec les produits
                            dataGridView1.Rows.Add(prod, descr, _nQte.ToString("N2"), _fPuHT.ToString("N2"), _iRemise.ToString("N2"), _iTotal.ToString("N2"));
                            // The counter covers product rows across all documents and is never
                            // reset, so the limit applies to the whole search, not to each
                            // document.
                            nbLigne++;
                            if (nbLigne >= 500)
                            {
                                // uniquement pour la limite
                                MessageBox.Show("Vous avez atteint la limite de 500 lignes");
                                // Break leaves the loop with the current document partly listed;
                                // the reader is still closed just after.
                                break;
                            }
                            //------------------------------------------------------------------------------
                        }
                        reader.Close();
                    }
                    // The wait form is closed on success here, and in the catch on failure, so it
                    // never stays open.
                    formAttente.Close();
                }
                catch (Exception ex)
                {
                    // ini absent, base injoignable ou requête en échec : fermer l'attente et afficher l'erreur
                    formAttente.Close();
                    // Only the message is shown. The grid keeps whatever rows were added before
                    // the failure.
                    MessageBox.Show(ex.Message);
                }
            }
            else
            {
                // The empty-box branch also shows the wait form briefly, because it was opened
                // before the check.
                formAttente.Close();
                MessageBox.Show("Veuillez indiquer une immatriculation");
            }
        }

        private void button2_Click(object sender, EventArgs e)
        {
            // Closing the main form ends Application.Run in Program and so the application.
            this.Close();
        }

        /// <summary>
        /// Writes the grid as semicolon-separated text. Headers are written raw and cells in
        /// quotes, and the visible cell text is written as is, with the already formatted numbers.
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {
            try
            {
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.Filter = "Fichier CSV|*.csv";
                // The default name carries a timestamp to the second, for example
                // export_20240105_143000.csv, so repeated exports do not share a default name.
                saveFileDialog.FileName = "export_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".csv";

                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    // The second argument false truncates any existing file. Encoding.UTF8 writes
                    // a BOM, which helps Excel detect the accented headers.
                    using (System.IO.StreamWriter writer =
                        new System.IO.StreamWriter(saveFileDialog.FileName, false, System.Text.Encoding.UTF8))
                    {

                        // -------------------------------------------------
                        // 1. Écrire les en-têtes
                        // -------------------------------------------------
                        for (int i = 0; i < dataGridView1.Columns.Count; i++)
                        {
                            // Header texts are not quoted or escaped; a semicolon in a header
                            // would shift the columns.
                            writer.Write(dataGridView1.Columns[i].HeaderText);

                            if (i < dataGridView1.Columns.Count - 1)
                                writer.Write(";");
                        }
                        writer.WriteLine();

                        // -------------------------------------------------
                        // 2. Écrire les lignes
                        // -------------------------------------------------
                        for (int i = 0; i < dataGridView1.Rows.Count; i++)
                        {
                            // The trailing new row is skipped. Gray separator rows are still
                            // written, as lines of empty quoted fields.
                            if (!dataGridView1.Rows[i].IsNewRow)
                            {
                                for (int j = 0; j < dataGridView1.Columns.Count; j++)
                                {
                                    var cellValue = dataGridView1.Rows[i].Cells[j].Value;
                                    // Convertir l'objet en string
                                    string val = cellValue == null ? "" : cellValue.ToString();
                                    // Protéger contre les caractères spéciaux dans CSV
                                    val = val.Replace("\"", "\"\"");   // guillemets doublés
                                    // Line breaks become spaces, so each grid row stays on exactly
                                    // one CSV line.
                                    val = val.Replace("\r", " ");
                                    val = val.Replace("\n", " ");
                                    // Neutraliser les formules Excel
                                    if (val.StartsWith("=") ||
                                        val.StartsWith("+") ||
                                        val.StartsWith("-") ||
                                        val.StartsWith("@"))
                                    {
                                        // A leading =, +, - or @ gets an apostrophe. Negative
                                        // amounts are caught too: "-12,50" is written as
                                        // "'-12,50".
                                        val = "'" + val;
                                    }
                                    // Quotes are doubled before the value is wrapped. Example: 2"
                                    // pipe becomes "2"" pipe", which Excel reads back as 2" pipe.
                                    val = "\"" + val + "\"";
                                    writer.Write(val);

                                    if (j < dataGridView1.Columns.Count - 1)
                                        writer.Write(";");
                                }
                                writer.WriteLine();
                            }
                        }
                    }
                    // Shown only after the using block has flushed and closed the file. Cancelling
                    // the dialog shows nothing.
                    MessageBox.Show("Export CSV terminé");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void button4_Click(object sender, EventArgs e)
        {
            // ShowDialog keeps this form blocked until Form2 closes. Nothing is read back from
            // Form2 afterwards.
            Form2 myForm2 = new Form2();
            myForm2.ShowDialog();  // bloquer le retour fenetre ici

        }

        /// <summary>
        /// The picture acts as the print button. It renders the current grid through
        /// PrintDocument_PrintPage into a landscape preview.
        /// </summary>
        private void pictureBox1_Click(object sender, EventArgs e)
        {
            // Vérifier qu’il y a des données à imprimer
            if (dataGridView1.Rows.Count <= 1)
            {
                MessageBox.Show("Aucune donnée à imprimer");
                return;
            }
            // impression manuelle du dataGridView
            PrintDocument printDocument = new PrintDocument();
            // document en mode paysage
            printDocument.DefaultPageSettings.Landscape = true;
            // The handler is attached to a new PrintDocument on each click, so it runs once per
            // page. Paging between calls uses only the shared ligneImpression field.
            printDocument.PrintPage += new PrintPageEventHandler(PrintDocument_PrintPage);
            // Créer le PrintPreviewDialog
            PrintPreviewDialog preview = new PrintPreviewDialog();
            // The preview calls PrintPage to build its pages, and printing from it runs the
            // handler again from row 0 thanks to the reset at the end of the handler.
            preview.Document = printDocument;
            preview.Width = 1080; // largeur de la fenêtre
            preview.Height = 850;  // hauteur de la fenêtre
            // Afficher l’aperçu avant impression
            preview.ShowDialog();
        }
    }
}
