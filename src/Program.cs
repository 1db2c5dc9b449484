/*
 * Runs Form1's message loop; if an exception escapes Application.Run, its message is shown in a
 * warning box and Main then returns, ending the process.
 */
using System;
using System.Windows.Forms;

namespace EvidencePrace
{
    static class Program
    {
        /// <summary>
        /// Hlavní vstupní bod aplikace.
        /// </summary>
        [MTAThread]
        static void Main()
        {
            try
            {
                 Application.Run(new Form1());
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Chyba", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }
    }
}
