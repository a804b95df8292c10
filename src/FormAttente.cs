namespace idvrapide2026
{
    // Message d'attente affiché par Form1 pendant la recherche par immatriculation.
    public partial class FormAttente : Form
    {
        public FormAttente()
        {
            InitializeComponent();
        }
    }
}
