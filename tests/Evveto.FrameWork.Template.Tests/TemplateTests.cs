/*
 * Drives the template's forms through their own message loops. A test subclass of frmRegistro
 * counts Registrar calls and clicks its buttons, while Responder arms a timer that answers a
 * blocking message call.
 */
using Evveto.FrameWork.Template;
using System.Linq;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Evveto.FrameWork.Template.Tests
{
    /// <summary>
    /// Pantalla de registro de un programa que usa la plantilla.
    /// </summary>
    public class frmRegistroPrueba : frmRegistro
    {
        /// <summary>
        /// Counts how often the base form calls Registrar.
        /// </summary>
        public int registros;

        protected override void Registrar()
        {
            registros++;
        }

        public void Pulsar(bool registrar)
        {
            (registrar ? btnRegistrar : btnSalir).PerformClick();
        }
    }

    public class TemplateTests
    {
        /// <summary>
        /// Pulsa, mientras el cuadro de mensaje está abierto, el botón que da la respuesta indicada.
        /// </summary>
        private static void Responder(DialogResult respuesta)
        {
            // The timer must be started before the blocking call, because its ticks run while the
            // dialog's modal loop pumps. It retries every 200 ms until the button exists.
            Timer reloj = new Timer { Interval = 200 };
            reloj.Tick += (s, e) =>
            {
                // Only controls placed directly on each open form are searched. The button text
                // must equal the enum name, for example "Yes" for DialogResult.Yes.
                Button boton = Application.OpenForms.Cast<Form>()
                    .SelectMany(f => f.Controls.OfType<Button>())
                    .FirstOrDefault(b => b.Text == respuesta.ToString());
                if (boton != null)
                {
                    // The timer is disposed before the click so it cannot later click a button
                    // with the same text in another dialog.
                    reloj.Dispose();
                    boton.PerformClick();
                }
            };
            reloj.Start();
        }

        [Fact]
        public void frmRegistro_RegistraYSale()
        {
            using (frmRegistroPrueba formulario = new frmRegistroPrueba())
            {
                // Clicks made in Shown run once the modal loop is active, and the exit click is
                // expected to close the dialog with Cancel.
                formulario.Shown += (s, e) =>
                {
                    formulario.Pulsar(true);
                    formulario.Pulsar(false);
                };

                Assert.Equal(DialogResult.Cancel, formulario.ShowDialog());
                Assert.Equal(1, formulario.registros);
                Assert.False(formulario.Visible);
            }
        }

        [Fact]
        public void DialogoMensaje_PresentaYConfirma()
        {
            Responder(DialogResult.OK);
            DialogoMensaje.MensajePresenta("Datos guardados");

            Responder(DialogResult.Yes);
            Assert.Equal(DialogResult.Yes, DialogoMensaje.MensajeConfirmacion("¿Desea continuar?"));

            Responder(DialogResult.No);
            Assert.Equal(DialogResult.No, DialogoMensaje.MensajeConfirmacion("¿Desea continuar?"));
        }
    }
}
