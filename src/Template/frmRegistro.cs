using System;
using System.Windows.Forms;

namespace Evveto.FrameWork.Template
{
    /// <summary>
    /// Define la parte de apariencia de la clase Registro. Esta es una clase base que quien la herede se hace cargo
    /// de definir el comportamiento de la misma.
    /// </summary>
    public partial class frmRegistro : Form
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public frmRegistro()
        {
            // Controls and Click handlers are wired inside InitializeComponent. Derived
            // constructors run after it, so the buttons already exist there.
            InitializeComponent();
        }

        /// <summary>
        /// Handler del evento click de btnRegistrar.
        /// </summary>
        /// <param name="sender">El origen del evento.</param>
        /// <param name="e">Datos del evento.</param>
        private void btnRegistrar_Click(object sender, EventArgs e)
        {
            // Registrar is called directly and Validar is not invoked on the way. An override that
            // needs validation must call Validar itself.
            Registrar();
        }

        /// <summary>
        /// Handler del evento click de btnSalir.
        /// </summary>
        /// <param name="sender">El origen del evento.</param>
        /// <param name="e">Datos del evento.</param>
        private void btnSalir_Click(object sender, EventArgs e)
        {
            // btnSalir also has DialogResult.Cancel set in the designer, so on a modal form the
            // click both runs Cancelar and sets the result.
            Cancelar();
        }

        /// <summary>
        /// Método virtual donde se definen las inicializaciones de la pantalla.
        /// </summary>
        protected virtual void Inicializar()
        {
            // Esta es una clase base que deben heredar las demás clases que realmente definen el comportamiento
            // de la pantalla de registro.
        }

        /// <summary>
        /// Método virtual donde se prepara la pantalla para un nuevo registro.
        /// </summary>
        protected virtual void Nuevo()
        {
            // Esta es una clase base que deben heredar las demás clases que realmente definen el comportamiento
            // de la pantalla de registro.
        }

        /// <summary>
        /// Método virtual donde se cargan los datos de la pantalla.
        /// </summary>
        protected virtual void Cargar()
        {
            // Esta es una clase base que deben heredar las demás clases que realmente definen el comportamiento
            // de la pantalla de registro.
        }

        /// <summary>
        /// Método virtual que deberá validar si los datos registrados para este objeto son válidos.
        /// </summary>
        /// <returns>Retorna true si los datos son válidos.</returns>
        protected virtual bool Validar()
        {
            // The default accepts everything, so a subclass that does not override it never blocks
            // a save.
            return true;
        }

        /// <summary>
        /// Método virtual donde se registran los datos de la pantalla.
        /// </summary>
        protected virtual void Registrar()
        {
            // Esta es una clase base que deben heredar las demás clases que realmente definen el comportamiento
            // de la pantalla de registro.
        }

        /// <summary>
        /// Método virtual donde se asignan los valores del objeto a los campos de la pantalla.
        /// </summary>
        protected virtual void AsignarObjetoACampos()
        {
            // Esta es una clase base que deben heredar las demás clases que realmente definen el comportamiento
            // de la pantalla de registro.
        }

        /// <summary>
        /// Método virtual donde se asignan los valores de los campos de la pantalla al objeto.
        /// </summary>
        protected virtual void AsignarCamposAObjeto()
        {
            // Esta es una clase base que deben heredar las demás clases que realmente definen el comportamiento
            // de la pantalla de registro.
        }

        /// <summary>
        /// Método virtual donde se manejan las acciones a ejecutar cuando el usuario decide cancelar la operación actual.
        /// </summary>
        protected virtual void Cancelar()
        {
            // On a modal form, setting this already ends ShowDialog with Cancel. Salir then runs
            // any extra exit logic an override adds.
            DialogResult = DialogResult.Cancel;
            Salir();
        }

        /// <summary>
        /// Método virtual donde se manejan las acciones a ejecutar antes de terminar la ejecución del form actual.
        /// </summary>
        protected virtual void Salir()
        {
            // On a form shown with ShowDialog, Close hides it without disposing it, so the caller
            // remains responsible for disposal.
            Close();
        }

    }
}
