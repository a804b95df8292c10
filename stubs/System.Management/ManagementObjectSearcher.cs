// Remplaçant de System.Management (WMI) pour Mono hors Windows, où WMI n'existe pas.
// Seuls les membres appelés par Form1 sont là. Les quatre requêtes de Form1 sont répondues avec les
// identifiants de cette machine (/sys/class/dmi/id, /proc/cpuinfo, /sys/block, /etc/machine-id) ;
// une valeur que la machine n'a pas ne donne aucun objet.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementObject
    {
        private readonly Dictionary<string, object> proprietes;

        internal ManagementObject(string nom, object valeur)
        {
            proprietes = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase) { { nom, valeur } };
        }

        /// <summary>
        /// Asking for an unknown property name throws KeyNotFoundException in this stub, whereas
        /// System.Management throws ManagementException.
        /// </summary>
        public object this[string propertyName] => proprietes[propertyName];
    }

    public class ManagementObjectSearcher : IDisposable
    {
        private readonly string propriete;
        private readonly string classe;

        public ManagementObjectSearcher(string queryString)
        {
            // This stub throws at construction for any query that is not exactly one SELECT
            // property FROM class. System.Management takes any query string here and reports a bad
            // query only when Get runs.
            Match m = Regex.Match(queryString, @"^\s*SELECT\s+(\w+)\s+FROM\s+(\w+)\s*$", RegexOptions.IgnoreCase);
            if (!m.Success) throw new ArgumentException("Requête WMI non prise en charge : " + queryString);
            propriete = m.Groups[1].Value;
            classe = m.Groups[2].Value;
        }

        public IEnumerable<ManagementObject> Get()
        {
            IEnumerable<string> valeurs;
            switch (classe.ToUpperInvariant())
            {
                case "WIN32_BIOS": valeurs = Lire("/sys/class/dmi/id/product_serial"); break;
                case "WIN32_COMPUTERSYSTEMPRODUCT":
                    valeurs = Lire("/sys/class/dmi/id/product_uuid");
                    if (!valeurs.Any()) valeurs = Lire("/etc/machine-id");
                    break;
                case "WIN32_PROCESSOR": valeurs = IdentifiantProcesseur(); break;
                case "WIN32_PHYSICALMEDIA":
                    valeurs = Directory.Exists("/sys/block")
                        ? Directory.GetDirectories("/sys/block").OrderBy(d => d).SelectMany(d => Lire(Path.Combine(d, "device", "serial")))
                        : Enumerable.Empty<string>();
                    break;
                default: throw new NotSupportedException("Classe WMI non prise en charge : " + classe);
            }
            // This stub returns a plain list holding one single-property object per value, not a
            // ManagementObjectCollection.
            return valeurs.Select(v => new ManagementObject(propriete, v)).ToList();
        }

        // Le premier processeur de /proc/cpuinfo : famille, modèle et révision (x86), ou fabricant,
        // variante, partie et révision (ARM), en hexadécimal.
        private static IEnumerable<string> IdentifiantProcesseur()
        {
            string[] cles = { "cpu family", "model", "stepping", "CPU implementer", "CPU variant", "CPU part", "CPU revision" };
            var valeurs = Lire("/proc/cpuinfo").SelectMany(t => t.Split('\n'))
                .TakeWhile(l => l.Trim() != "")
                .Select(l => l.Split(new[] { ':' }, 2))
                .Where(p => p.Length == 2 && cles.Contains(p[0].Trim()))
                .Select(p => p[1].Trim())
                .Select(v => v.StartsWith("0x") ? Convert.ToInt64(v, 16) : long.Parse(v))
                .Select(n => n.ToString("X"))
                .ToList();
            return valeurs.Count == 0 ? Enumerable.Empty<string>() : new[] { string.Concat(valeurs) };
        }

        private static IEnumerable<string> Lire(string chemin)
        {
            try
            {
                string texte = File.ReadAllText(chemin).Trim();
                return texte == "" ? Enumerable.Empty<string>() : new[] { texte };
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                return Enumerable.Empty<string>();
            }
        }

        public void Dispose()
        {
        }
    }
}
