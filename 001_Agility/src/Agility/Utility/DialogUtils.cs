using System.Windows.Forms;
using Agility.Properties;

namespace Agility.Utility
{
    public static class DialogUtils
    {
        /// <summary>
        /// Shows the open or save dialog for competition files; true when the user chose one.
        /// </summary>
        public static bool GetTalvitiaFile(FileDialog dialog)
        {
            dialog.Filter = Resources.TalvitiaFiles + " (*.tal)|*.tal";
            return dialog.ShowDialog() == DialogResult.OK;
        }
    }
}
