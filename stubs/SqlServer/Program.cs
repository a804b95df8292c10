// Remplaçant de SQL Server pour essayer IDV Rapide 2026 ici, où la base du logiciel de gestion
// n'est pas. Il parle assez de TDS pour Microsoft.Data.SqlClient (pré-login avec le TLS que le client
// demande, login, lot SQL, RPC sp_executesql avec ses paramètres, métadonnées des colonnes, lignes,
// erreurs SQL) et fait exécuter le SQL lui-même, tel quel, par SQLite, chargé de schema.sql et
// donnees.sql (des documents d'exemple).
// Usage : dotnet SqlServer.dll [port]   (14330 par défaut ; l'ini du programme : DataSource=localhost,port)
using System.Buffers.Binary;
using System.Globalization;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Microsoft.Data.Sqlite;

int port = args.Length > 0 ? int.Parse(args[0]) : 14330;
const string chaineBase = "Data Source=idvrapide;Mode=Memory;Cache=Shared";

// Cette connexion garde la base en mémoire tant que le remplaçant tourne.
using var garde = new SqliteConnection(chaineBase);
garde.Open();
foreach (string fichier in new[] { "schema.sql", "donnees.sql" })
{
    using var commande = garde.CreateCommand();
    commande.CommandText = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, fichier));
    commande.ExecuteNonQuery();
}

// Certificat auto-signé pour le TLS ; le programme l'accepte (TrustServerCertificate=True).
using var rsa = RSA.Create(2048);
var demande = new CertificateRequest("CN=localhost", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
using var provisoire = demande.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
var certificat = X509CertificateLoader.LoadPkcs12(provisoire.Export(X509ContentType.Pfx), null);

var ecoute = new TcpListener(IPAddress.Loopback, port);
ecoute.Start();
Console.WriteLine($"Remplaçant SQL Server prêt sur le port {port}");
while (true)
{
    TcpClient client = await ecoute.AcceptTcpClientAsync();
    _ = Task.Run(() => new Session(client, certificat, chaineBase).Servir());
}

// Une connexion du programme : un échange de messages TDS jusqu'à ce qu'il la ferme.
class Session(TcpClient client, X509Certificate2 certificat, string chaineBase)
{
    private Stream flux;
    private SqliteConnection sqlite;

    public void Servir()
    {
        using (client)
        using (sqlite = new SqliteConnection(chaineBase))
        {
            try
            {
                sqlite.Open();
                var reseau = new EnveloppeTds(client.GetStream());
                flux = reseau;
                PreLogin(reseau);
                while (true)
                {
                    var (type, message) = Lire();
                    switch (type)
                    {
                        case 0x10: Login(message); break;
                        case 0x01: Executer(Encoding.Unicode.GetString(message, FinEntetes(message), message.Length - FinEntetes(message)), []); break;
                        case 0x03: Rpc(message); break;
                        default: throw new IOException($"Message TDS {type:X2} non pris en charge");
                    }
                }
            }
            catch (Exception ex) when (ex is IOException || ex is EndOfStreamException)
            {
                // le programme a fermé la connexion
            }
        }
    }

    // Pré-login : la réponse dit si tout l'échange passe en TLS (le client demande ON, ou OFF auquel
    // cas le serveur l'exige) ; le TLS se négocie alors dans des paquets TDS de pré-login.
    private void PreLogin(EnveloppeTds reseau)
    {
        var (_, message) = Lire();
        byte chiffrement = 2;
        for (int i = 0; message[i] != 0xFF; i += 5)
            if (message[i] == 1) chiffrement = message[BinaryPrimitives.ReadUInt16BigEndian(message.AsSpan(i + 1))];
        byte reponseChiffrement = chiffrement switch { 0 => 3, 1 => 1, _ => 2 };
        // VERSION, ENCRYPTION, INSTOPT, THREADID, MARS
        byte[][] options = [[16, 0, 0x10, 0x00, 0, 0], [reponseChiffrement], [0], [0, 0, 0, 0], [0]];
        var jetons = new Jetons();
        int position = options.Length * 5 + 1;
        for (int i = 0; i < options.Length; i++)
        {
            jetons.W.Write((byte)i);
            jetons.W.Write(BinaryPrimitives.ReverseEndianness((ushort)position));
            jetons.W.Write(BinaryPrimitives.ReverseEndianness((ushort)options[i].Length));
            position += options[i].Length;
        }
        jetons.W.Write((byte)0xFF);
        foreach (byte[] option in options) jetons.W.Write(option);
        Ecrire(jetons);
        if (reponseChiffrement == 2) return;
        var tls = new SslStream(reseau);
        reseau.Enveloppe = true;
        tls.AuthenticateAsServer(certificat);
        reseau.Enveloppe = false;
        flux = tls;
    }

    private void Login(byte[] message)
    {
        string baseDonnees = Encoding.Unicode.GetString(message, BitConverter.ToUInt16(message, 68), BitConverter.ToUInt16(message, 70) * 2);
        var jetons = new Jetons();
        jetons.EnvChange(1, Encoding.Unicode.GetBytes(baseDonnees), Encoding.Unicode.GetBytes("master"), true);
        jetons.EnvChange(7, Jetons.Collation, [], false);
        byte[] nom = Encoding.Unicode.GetBytes("IDVRAPIDE SQL");
        jetons.W.Write((byte)0xAD); // LOGINACK
        jetons.W.Write((ushort)(1 + 4 + 1 + nom.Length + 4));
        jetons.W.Write((byte)1);
        jetons.W.Write(new byte[] { 0x74, 0, 0, 4 }); // TDS 7.4
        jetons.W.Write((byte)(nom.Length / 2));
        jetons.W.Write(nom);
        jetons.W.Write(new byte[] { 16, 0, 0, 0 });
        jetons.Done(0, 0);
        Ecrire(jetons);
    }

    // Appel de procédure : seul sp_executesql (@stmt, @params, puis les valeurs) est pris en charge.
    private void Rpc(byte[] m)
    {
        int p = FinEntetes(m);
        ushort longueurNom = BitConverter.ToUInt16(m, p);
        p += 2;
        string procedure = longueurNom == 0xFFFF ? (BitConverter.ToUInt16(m, p) == 10 ? "sp_executesql" : "?") : Encoding.Unicode.GetString(m, p, longueurNom * 2);
        p += longueurNom == 0xFFFF ? 2 : longueurNom * 2;
        p += 2; // options
        var parametres = new List<(string, object)>();
        try
        {
            while (p < m.Length)
            {
                int l = m[p++];
                string nom = Encoding.Unicode.GetString(m, p, l * 2);
                p += l * 2 + 1; // nom, puis statut
                parametres.Add((nom, LireValeur(m, ref p)));
            }
            if (!procedure.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase) || parametres.Count < 1)
                throw new NotSupportedException($"Procédure non prise en charge : {procedure}");
        }
        catch (NotSupportedException ex)
        {
            var jetons = new Jetons();
            jetons.Erreur(ex.Message);
            Ecrire(jetons);
            return;
        }
        Executer((string)parametres[0].Item2, parametres.Skip(2).ToList());
    }

    // Valeur d'un paramètre : les chaînes (nvarchar, varchar, nchar, char), courtes ou (max).
    private static object LireValeur(byte[] m, ref int p)
    {
        byte type = m[p++];
        if (type != 0xE7 && type != 0xEF && type != 0xA7 && type != 0xAF)
            throw new NotSupportedException($"Type de paramètre non pris en charge : {type:X2}");
        Encoding codage = type == 0xE7 || type == 0xEF ? Encoding.Unicode : Encoding.Latin1;
        ushort maximum = BitConverter.ToUInt16(m, p);
        p += 2 + 5; // longueur maximale, collation
        if (maximum != 0xFFFF)
        {
            ushort longueur = BitConverter.ToUInt16(m, p);
            p += 2;
            if (longueur == 0xFFFF) return DBNull.Value;
            p += longueur;
            return codage.GetString(m, p - longueur, longueur);
        }
        // PLP : longueur totale, puis morceaux jusqu'à un morceau vide
        ulong total = BitConverter.ToUInt64(m, p);
        p += 8;
        if (total == ulong.MaxValue) return DBNull.Value;
        var octets = new MemoryStream();
        for (int morceau; (morceau = BitConverter.ToInt32(m, p)) != 0; p += morceau)
        {
            p += 4;
            octets.Write(m, p, morceau);
        }
        p += 4;
        return codage.GetString(octets.ToArray());
    }

    // Le SQL passe tel quel à SQLite ; chaque jeu de résultats revient en COLMETADATA, ROW et DONE.
    private void Executer(string sql, List<(string, object)> parametres)
    {
        var jetons = new Jetons();
        try
        {
            using var commande = sqlite.CreateCommand();
            commande.CommandText = sql;
            foreach (var (nom, valeur) in parametres) commande.Parameters.AddWithValue(nom, valeur);
            using var lecteur = commande.ExecuteReader();
            do
            {
                if (lecteur.FieldCount == 0) continue;
                byte[] types = Enumerable.Range(0, lecteur.FieldCount).Select(i => Jetons.TypeTds(lecteur.GetDataTypeName(i))).ToArray();
                jetons.Colonnes(types, Enumerable.Range(0, lecteur.FieldCount).Select(lecteur.GetName).ToArray());
                long nombre = 0;
                for (; lecteur.Read(); nombre++)
                {
                    jetons.W.Write((byte)0xD1); // ROW
                    for (int i = 0; i < types.Length; i++) jetons.Valeur(types[i], lecteur.GetValue(i));
                }
                jetons.Done(0x11, nombre); // DONE_MORE | DONE_COUNT
            } while (lecteur.NextResult());
            jetons.Done(lecteur.RecordsAffected >= 0 ? (ushort)0x10 : (ushort)0, Math.Max(lecteur.RecordsAffected, 0));
        }
        catch (Exception ex) when (ex is SqliteException || ex is FormatException || ex is InvalidCastException)
        {
            jetons.Erreur(ex.Message);
        }
        Ecrire(jetons);
    }

    // Un message du client : ses paquets jusqu'au dernier (statut EOM).
    private (byte, byte[]) Lire()
    {
        var message = new MemoryStream();
        var entete = new byte[8];
        do
        {
            flux.ReadExactly(entete);
            var charge = new byte[BinaryPrimitives.ReadUInt16BigEndian(entete.AsSpan(2)) - 8];
            flux.ReadExactly(charge);
            message.Write(charge);
        } while ((entete[1] & 1) == 0);
        return (entete[0], message.ToArray());
    }

    // Une réponse (paquets de type 4, le dernier marqué EOM).
    private void Ecrire(Jetons jetons)
    {
        byte[] donnees = jetons.Octets.ToArray();
        int position = 0;
        do
        {
            int n = Math.Min(4096 - 8, donnees.Length - position);
            var paquet = new byte[n + 8];
            paquet[0] = 0x04;
            paquet[1] = (byte)(position + n == donnees.Length ? 1 : 0);
            BinaryPrimitives.WriteUInt16BigEndian(paquet.AsSpan(2), (ushort)(n + 8));
            paquet[6] = 1;
            Array.Copy(donnees, position, paquet, 8, n);
            flux.Write(paquet);
            position += n;
        } while (position < donnees.Length);
        flux.Flush();
    }

    // Les lots SQL et RPC commencent par ALL_HEADERS, dont la longueur totale ouvre le bloc.
    private static int FinEntetes(byte[] m) => BitConverter.ToInt32(m, 0);
}

// Écriture des jetons TDS d'une réponse (petit-boutiste).
class Jetons
{
    public static readonly byte[] Collation = [0x09, 0x04, 0xD0, 0x00, 0x34];
    public readonly MemoryStream Octets = new();
    public readonly BinaryWriter W;

    public Jetons() => W = new BinaryWriter(Octets);

    // Type déclaré dans SQLite (ou classe de stockage) -> type TDS : bigint, date, chaîne ou float.
    public static byte TypeTds(string declare)
    {
        declare = declare.ToUpperInvariant();
        if (declare.Contains("INT")) return 0x26;
        if (declare.Contains("DATE") || declare.Contains("TIME")) return 0x6F;
        if (new[] { "REAL", "FLOA", "DOUB", "DEC", "NUM", "MONEY" }.Any(declare.Contains)) return 0x6D;
        return 0xE7;
    }

    public void EnvChange(byte type, byte[] nouveau, byte[] ancien, bool texte)
    {
        int diviseur = texte ? 2 : 1;
        W.Write((byte)0xE3);
        W.Write((ushort)(3 + nouveau.Length + ancien.Length));
        W.Write(type);
        W.Write((byte)(nouveau.Length / diviseur));
        W.Write(nouveau);
        W.Write((byte)(ancien.Length / diviseur));
        W.Write(ancien);
    }

    public void Colonnes(byte[] types, string[] noms)
    {
        W.Write((byte)0x81); // COLMETADATA
        W.Write((ushort)types.Length);
        for (int i = 0; i < types.Length; i++)
        {
            W.Write(0);               // type utilisateur
            W.Write((ushort)1);       // nullable
            W.Write(types[i]);
            if (types[i] == 0xE7)
            {
                W.Write((ushort)8000);
                W.Write(Collation);
            }
            else W.Write((byte)8);
            W.Write((byte)noms[i].Length);
            W.Write(Encoding.Unicode.GetBytes(noms[i]));
        }
    }

    public void Valeur(byte type, object valeur)
    {
        if (valeur is DBNull)
        {
            if (type == 0xE7) W.Write((ushort)0xFFFF);
            else W.Write((byte)0);
            return;
        }
        switch (type)
        {
            case 0x26:
                W.Write((byte)8);
                W.Write(Convert.ToInt64(valeur, CultureInfo.InvariantCulture));
                break;
            case 0x6D:
                W.Write((byte)8);
                W.Write(Convert.ToDouble(valeur, CultureInfo.InvariantCulture));
                break;
            case 0x6F:
                // datetime : jours depuis le 1/1/1900, puis trois-centièmes de seconde
                DateTime date = DateTime.Parse(Convert.ToString(valeur, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                W.Write((byte)8);
                W.Write((date.Date - new DateTime(1900, 1, 1)).Days);
                W.Write((uint)Math.Round(date.TimeOfDay.TotalMilliseconds * 0.3));
                break;
            default:
                byte[] octets = Encoding.Unicode.GetBytes(Convert.ToString(valeur, CultureInfo.InvariantCulture));
                W.Write((ushort)Math.Min(octets.Length, 8000));
                W.Write(octets, 0, Math.Min(octets.Length, 8000));
                break;
        }
    }

    public void Done(ushort statut, long lignes)
    {
        W.Write((byte)0xFD);
        W.Write(statut);
        W.Write((ushort)0);
        W.Write(lignes);
    }

    // Erreur SQL (classe 16), que le client lève en SqlException.
    public void Erreur(string texte)
    {
        byte[] message = Encoding.Unicode.GetBytes(texte);
        byte[] serveur = Encoding.Unicode.GetBytes("IDVRAPIDE");
        W.Write((byte)0xAA);
        W.Write((ushort)(4 + 1 + 1 + 2 + message.Length + 1 + serveur.Length + 1 + 4));
        W.Write(50000);
        W.Write((byte)1);
        W.Write((byte)16);
        W.Write((ushort)texte.Length);
        W.Write(message);
        W.Write((byte)(serveur.Length / 2));
        W.Write(serveur);
        W.Write((byte)0);
        W.Write(1);
        Done(0x02, 0);
    }
}

// Le flux réseau ; pendant la négociation TLS, chaque écriture part dans un paquet TDS de pré-login
// et chaque lecture retire l'en-tête des paquets du client.
class EnveloppeTds(Stream reseau) : Stream
{
    public bool Enveloppe;
    private int reste;

    public override int Read(byte[] buffer, int offset, int count)
    {
        if (!Enveloppe) return reseau.Read(buffer, offset, count);
        if (reste == 0)
        {
            var entete = new byte[8];
            reseau.ReadExactly(entete);
            reste = BinaryPrimitives.ReadUInt16BigEndian(entete.AsSpan(2)) - 8;
        }
        int n = reseau.Read(buffer, offset, Math.Min(count, reste));
        reste -= n;
        return n;
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
        if (Enveloppe)
        {
            var entete = new byte[8] { 0x12, 1, 0, 0, 0, 0, 0, 0 };
            BinaryPrimitives.WriteUInt16BigEndian(entete.AsSpan(2), (ushort)(count + 8));
            reseau.Write(entete);
        }
        reseau.Write(buffer, offset, count);
    }

    public override void Flush() => reseau.Flush();
    public override bool CanRead => true;
    public override bool CanWrite => true;
    public override bool CanSeek => false;
    public override long Length => throw new NotSupportedException();
    public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
    public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
    public override void SetLength(long value) => throw new NotSupportedException();
}
