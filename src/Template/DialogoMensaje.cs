using System.Windows.Forms;

namespace Evveto.FrameWork.Template
{
    /// <summary>
    /// Permite mostrar al usuario algunos mensajes en base a su contexto.
    /// </summary>
    public class DialogoMensaje
    {
        /// <summary>
        /// Presenta un mensaje simple al usuario.
        /// </summary>
        /// <param name="mensaje">Mensaje a presentar.</param>
        public static void MensajePresenta(string mensaje)
        {
            // Blocks until the user dismisses the box. The result is not returned.
            MessageBox.Show(mensaje, "Información", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        /// <summary>
        /// Presenta un mensaje con Si y No.
        /// </summary>
        /// <param name="mensaje">Mensaje a enviar.</param>
        /// <returns>(Yes or No)</returns>
		public static DialogResult MensajeConfirmacion(string mensaje)
		{
			// Only Yes or No can come back. A YesNo box offers no Cancel for callers to handle.
			return MessageBox.Show(mensaje, "Confirmación", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
		}
    }
}
