using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization;
using Xunit;

// Un seul dossier de travail et une seule interface à la fois.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace idvrapide2026.Tests
{
    // Banc d'essai : Form1 ouverte derrière son contrôle de licence, le remplaçant SQL Server démarré
    // sur un port libre, le dossier de travail disposé pour les chemins Windows, et les fenêtres
    // modales que les gestionnaires ouvrent, auxquelles on répond.
    static class Banc
    {
        public static readonly string Racine = TrouverRacine();
        private static readonly Lazy<int> port = new Lazy<int>(DemarrerServeur);
        private static Process serveur;

        private static string TrouverRacine()
        {
            var dossier = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dossier.FullName, "stubs"))) dossier = dossier.Parent;
            return dossier.FullName;
        }

        public static int PortLibre()
        {
            var ecoute = new TcpListener(IPAddress.Loopback, 0);
            ecoute.Start();
            int libre = ((IPEndPoint)ecoute.LocalEndpoint).Port;
            ecoute.Stop();
            return libre;
        }

        private static int DemarrerServeur()
        {
            int libre = PortLibre();
            string dll = Path.Combine(Racine, "stubs", "SqlServer", "bin", "Debug", "net10.0", "SqlServer.dll");
            // bash arrête le remplaçant quand l'entrée se ferme, c'est-à-dire à la fin des tests.
            serveur = Process.Start(new ProcessStartInfo("bash", $"-c \"dotnet '{dll}' {libre} & read; kill $!\"")
            {
                UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true
            });
            serveur.StandardOutput.ReadLine(); // "prêt sur le port"
            return libre;
        }

        // Le dossier de travail, avec l'ini que lit la recherche, pointé sur le remplaçant (ou sur
        // portIni, où rien n'écoute).
        public static string PreparerDossier(int portIni = 0)
        {
            string dossier = Path.Combine(Path.GetTempPath(), "idvrapide2026-tests");
            Directory.CreateDirectory(dossier);
            Environment.CurrentDirectory = dossier;
            File.WriteAllText(@"C:\IDVRAPIDE2026\idvrapide.ini", $"[SQL]\r\nDataSource=localhost,{(portIni == 0 ? port.Value : portIni)}\r\nInitialCatalog=MABASE\r\nUserID=sa");
            return dossier;
        }

        // Form1 sans son constructeur (qui contrôle la licence) : le constructeur de Form, puis
        // InitializeComponent, comme le fait le constructeur après le contrôle.
        public static Form1 OuvrirForm1()
        {
            var form = (Form1)FormatterServices.GetUninitializedObject(typeof(Form1));
            typeof(Form).GetConstructor(Type.EmptyTypes).Invoke(form, null);
            Appeler(form, "InitializeComponent");
            form.Show();
            return form;
        }

        // Form1 derrière son contrôle de licence, l'immatriculation saisie, puis RECHERCHE PAR IMMAT.
        public static Form1 Rechercher(string immat)
        {
            var form = OuvrirForm1();
            Champ<TextBox>(form, "textBox1").Text = immat;
            Appeler(form, "button1_Click");
            return form;
        }

        // Une méthode privée : InitializeComponent, ou un gestionnaire de clic (sender, e).
        public static void Appeler(object objet, string methode)
        {
            var m = objet.GetType().GetMethod(methode, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            try
            {
                m.Invoke(objet, m.GetParameters().Length == 0 ? null : new object[] { null, EventArgs.Empty });
            }
            catch (TargetInvocationException ex)
            {
                throw ex.InnerException;
            }
        }

        public static T Champ<T>(object objet, string nom)
        {
            for (var type = objet.GetType(); type != null; type = type.BaseType)
            {
                var champ = type.GetField(nom, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (champ != null) return (T)champ.GetValue(objet);
            }
            throw new MissingFieldException(nom);
        }

        // Exécute l'action sur un fil d'interface. Chaque fenêtre qui s'ouvre pendant ce temps est
        // passée à repondre jusqu'à ce qu'il rende vrai ; une boîte de message est notée puis fermée.
        // Rend les messages.
        public static List<string> Executer(Action action, Func<Form, bool> repondre = null)
        {
            var messages = new List<string>();
            Exception erreur = null;
            var fil = new Thread(() =>
            {
                var vues = new HashSet<Form>();
                var minuterie = new System.Windows.Forms.Timer { Interval = 100 };
                minuterie.Tick += (s, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                    {
                        if (!form.Visible || vues.Contains(form)) continue;
                        if (form.GetType().Name == "MessageBoxForm")
                        {
                            vues.Add(form);
                            messages.Add(Champ<string>(form, "msgbox_text"));
                            form.Close();
                        }
                        else if (repondre != null)
                        {
                            // après le tic, pour que la minuterie réponde aux boîtes que repondre ouvre
                            vues.Add(form);
                            form.BeginInvoke(new Action(() =>
                            {
                                try
                                {
                                    if (!repondre(form)) vues.Remove(form);
                                }
                                catch (Exception ex)
                                {
                                    erreur = ex;
                                    form.Close();
                                }
                            }));
                        }
                    }
                };
                minuterie.Start();
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    erreur = erreur ?? ex;
                }
                minuterie.Stop();
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList()) form.Close();
            });
            fil.SetApartmentState(ApartmentState.STA);
            fil.Start();
            fil.Join();
            if (erreur != null) throw new Exception("Erreur sur le fil d'interface", erreur);
            return messages;
        }

        public static List<string[]> Lignes(DataGridView grille) =>
            grille.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow)
                .Select(r => r.Cells.Cast<DataGridViewCell>().Select(c => c.Value?.ToString() ?? "").ToArray()).ToList();
    }
}
