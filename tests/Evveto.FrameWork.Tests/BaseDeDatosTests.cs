/*
 * Runs the library's connection manager, adapter base and log against the stub SQL server.
 * ServidorFixture starts that server once for the test class, on a free loopback port, with master
 * and Ventas in a fresh temporary folder. ProductoDbo acts as an application adapter: each
 * operation uses either BaseDbo's static default connection string, which
 * ConexionGestor.ActualizarStringConexion sets, or a string given at construction. The default is
 * static and the Producto table persists in the shared server, so each test first sets the default
 * it needs and rebuilds the table with CrearTabla.
 */
using Evveto.FrameWork.Aplicacion;
using Evveto.FrameWork.BaseDeDatos;
using Evveto.FrameWork.Entidad;
using Evveto.FrameWork.Stubs.SqlServer;
using Evveto.FrameWork.Utilidad;
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Xunit;

namespace Evveto.FrameWork.Tests
{
    /// <summary>
    /// Arranca el sustituto de SQL Server (stubs/SqlServer) en un puerto libre de 127.0.0.1.
    /// </summary>
    public class ServidorFixture : IDisposable
    {
        public const string Usuario = "sa";
        // Con ';' y '&', que la cadena de conexión y el archivo de conexión deben guardar tal cual.
        public const string Clave = "Cla;ve&2026";
        /// <summary>
        /// A GUID keeps each fixture's folder separate; Dispose deletes it with everything in it.
        /// </summary>
        private readonly string carpeta = Path.Combine(Path.GetTempPath(), "evveto-" + Guid.NewGuid());
        private readonly ServidorSql servidor;

        public ServidorFixture()
        {
            // Port 0 lets the system pick a free port, and Puerto then reads back the port
            // actually bound, so Conexion always points at the live server.
            servidor = new ServidorSql(0, Usuario, Clave, carpeta, new[] { "Ventas" });
        }

        public Conexion Conexion(string baseDeDatos, string clave = Clave)
        {
            // The "host,port" form is how SqlClient takes a non-default port in the server name.
            return new Conexion("127.0.0.1," + servidor.Puerto, baseDeDatos, Usuario, clave, false, false);
        }

        public void Dispose()
        {
            // Pooled client connections keep their server sessions open, and the stub only
            // disposes a session's SQLite connection when the client disconnects, so the pools are
            // cleared before the server stops and the folder is deleted.
            SqlConnection.ClearAllPools();
            servidor.Dispose();
            Directory.Delete(carpeta, true);
        }
    }

    /// <summary>
    /// Adaptador de un programa que usa la biblioteca: escribe y lee su propia tabla.
    /// </summary>
    public class ProductoDbo : BaseDbo
    {
        private readonly string cadena;

        /// <param name="cadena">Conexión dada; null para usar la conexión por defecto.</param>
        public ProductoDbo(string cadena)
        {
            this.cadena = cadena;
        }

        /// <summary>
        /// Dropping and recreating the table resets it for each test, because the fixture's
        /// databases live across all tests of the class.
        /// </summary>
        public void CrearTabla()
        {
            // En el sustituto, INTEGER PRIMARY KEY es la identidad de la fila (SCOPE_IDENTITY).
            using (SqlConnection con = new SqlConnection(cadena ?? conexionString))
            {
                con.Open();
                new SqlCommand("DROP TABLE IF EXISTS Producto; CREATE TABLE Producto (Id INTEGER PRIMARY KEY, Codigo NVARCHAR(10), Nombre NVARCHAR(50), Precio DECIMAL(10, 2))", con).ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The code is taken before the insert, so the first product gets "0001". SELECT
        /// SCOPE_IDENTITY() in the same batch gives back the new Id, which CrearNuevo returns.
        /// </summary>
        public int Crear(string nombre, decimal? precio)
        {
            string codigo = ProximoCodigo();
            string sql = "INSERT INTO Producto (Codigo, Nombre, Precio) VALUES (@codigo, @nombre, @precio); SELECT SCOPE_IDENTITY()";
            List<SqlParameter> parametros = new List<SqlParameter>
            {
                new SqlParameter("@codigo", codigo), new SqlParameter("@nombre", nombre), new SqlParameter("@precio", (object)precio ?? DBNull.Value)
            };
            return cadena == null ? CrearNuevo(sql, parametros) : CrearNuevo(sql, parametros, cadena);
        }

        /// <summary>
        /// The test expects false when no row has the given id, as with id 99.
        /// </summary>
        public bool CambiarPrecio(int id, decimal precio)
        {
            string sql = "UPDATE Producto SET Precio = @precio WHERE Id = @id";
            List<SqlParameter> parametros = new List<SqlParameter> { new SqlParameter("@precio", precio), new SqlParameter("@id", id) };
            return cadena == null ? Actualizar(sql, parametros) : Actualizar(sql, parametros, cadena);
        }

        public bool Borrar(int id)
        {
            return cadena == null ? BorrarDeTabla("Producto", "Id", id) : BorrarDeTabla("Producto", "Id", id, cadena);
        }

        /// <summary>
        /// Here the second argument is a whole WHERE clause rather than a column and value.
        /// </summary>
        public bool BorrarConPrecio()
        {
            return cadena == null ? BorrarDeTabla("Producto", "WHERE Precio IS NOT NULL") : BorrarDeTabla("Producto", "WHERE Precio IS NOT NULL", cadena);
        }

        /// <summary>
        /// The test traces next-after-highest: 3 after ids 1 and 2, still 3 once id 1 is deleted,
        /// and 1 when the table is empty.
        /// </summary>
        public long ProximoId()
        {
            return cadena == null ? ProximaSecuenciaLong("Producto", "Id") : ProximaSecuenciaLong("Producto", "Id", cadena);
        }

        /// <summary>
        /// The 4 pads the next code to four digits: "0001" on an empty table, "0003" after two
        /// rows.
        /// </summary>
        public string ProximoCodigo()
        {
            return cadena == null ? ProximaSecuenciaString("Producto", "Codigo", 4) : ProximaSecuenciaString("Producto", "Codigo", 4, cadena);
        }

        /// <summary>
        /// The test fails here if no row has the id, and the reader is only valid inside leer.
        /// </summary>
        public T Leer<T>(int id, Func<IDataReader, T> leer)
        {
            using (SqlConnection con = new SqlConnection(cadena ?? conexionString))
            {
                con.Open();
                SqlCommand cmd = new SqlCommand("SELECT * FROM Producto WHERE Id = @id", con);
                cmd.Parameters.AddWithValue("@id", id);
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    Assert.True(reader.Read());
                    return leer(reader);
                }
            }
        }
    }

    public class BaseDeDatosTests : IClassFixture<ServidorFixture>
    {
        private readonly ServidorFixture servidor;

        public BaseDeDatosTests(ServidorFixture servidor)
        {
            this.servidor = servidor;
        }

        /// <summary>
        /// A missing database only gives false. A wrong password throws with SQL_NO_CONEXION, and
        /// the SqlException inside it carries the server's login failure number 18456.
        /// </summary>
        [Fact]
        public void ValidarConexion_ContraElServidor()
        {
            ConexionGestor gestor = new ConexionGestor();

            Assert.True(gestor.ValidarConexion(servidor.Conexion("Ventas")));
            Assert.False(gestor.ValidarConexion(servidor.Conexion("NoExiste")));
            Exception ex = Assert.Throws<Exception>(() => gestor.ValidarConexion(servidor.Conexion("Ventas", "ClaveIncorrecta")));
            Assert.Equal(Mensajes.SQL_NO_CONEXION, ex.Message);
            Assert.Equal(18456, Assert.IsType<SqlException>(ex.InnerException).Number);
        }

        /// <summary>
        /// Each row leaves one field blank. A user of one space counts as blank, and the check's
        /// message names the field.
        /// </summary>
        [Theory]
        [InlineData("", "sa", "x", "Ventas", Mensajes.SQL_SELECCIONAR_SERVIDOR)]
        [InlineData("127.0.0.1", " ", "x", "Ventas", Mensajes.SQL_USUARIO_INCORRECTO)]
        [InlineData("127.0.0.1", "sa", "", "Ventas", Mensajes.SQL_CLAVE_INCORRECTA)]
        [InlineData("127.0.0.1", "sa", "x", "", Mensajes.SQL_SELECCIONAR_DATABASE)]
        public void ValidarConexion_CampoEnBlanco(string servidorSql, string usuario, string clave, string baseDeDatos, string mensaje)
        {
            Conexion conexion = new Conexion(servidorSql, baseDeDatos, usuario, clave, false, false);

            Assert.Equal(mensaje, Assert.Throws<Exception>(() => new ConexionGestor().ValidarConexion(conexion)).Message);
        }

        [Fact]
        public void ActualizarStringConexion_DadaYDesdeElArchivo()
        {
            ConexionGestor gestor = new ConexionGestor();

            // Given a Conexion, the method also rewrites the static default, which is then read
            // back through a connection string builder.
            Assert.True(gestor.ActualizarStringConexion(servidor.Conexion("Ventas")));
            Assert.Equal("Ventas", new SqlConnectionStringBuilder(BaseDbo.conexionString).InitialCatalog);

            // This second half saves a master connection to the connection file and reloads the
            // default from it. The password's ';' and '&' must come back unchanged from both the
            // file and the string.
            ConexionArchivoTests.Guardar(servidor.Conexion("master"));
            Assert.True(gestor.ActualizarStringConexion());
            SqlConnectionStringBuilder cadena = new SqlConnectionStringBuilder(BaseDbo.conexionString);
            Assert.Equal("master", cadena.InitialCatalog);
            Assert.Equal(servidor.Conexion("master").servidor, cadena.DataSource);
            Assert.Equal(ServidorFixture.Clave, cadena.Password);
        }

        [Fact]
        public void ActualizarStringConexion_NoValida_LanzaSinConexion()
        {
            Exception ex = Assert.Throws<Exception>(() => new ConexionGestor().ActualizarStringConexion(servidor.Conexion("NoExiste")));

            Assert.Equal(Mensajes.SQL_NO_CONEXION, ex.Message);
        }

        [Fact]
        public void ObtenerListaBaseDeDatos_DelServidor()
        {
            ConexionGestor gestor = new ConexionGestor();
            gestor.ActualizarStringConexion(servidor.Conexion("Ventas"));

            // Through the default connection the names come back as stored. With a connection
            // passed in, the test expects them in upper case.
            Assert.Equal(new[] { "master", "Ventas" }, gestor.ObtenerListaBaseDeDatos());
            Assert.Equal(new[] { "MASTER", "VENTAS" }, gestor.ObtenerListaBaseDeDatos(servidor.Conexion("master")));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Adaptador_EscribeYLeeSuTabla(bool conexionDada)
        {
            // Con la conexión dada, la conexión por defecto apunta a master, donde la tabla no existe.
            new ConexionGestor().ActualizarStringConexion(servidor.Conexion(conexionDada ? "master" : "Ventas"));
            // The given string points at Ventas while the default stays on master, so a table
            // created through the default would land in master instead.
            ProductoDbo dbo = new ProductoDbo(conexionDada ? new ConexionDbo().conexionStringTemporal(servidor.Conexion("Ventas")) : null);
            dbo.CrearTabla();

            Assert.Equal("0001", dbo.ProximoCodigo());
            Assert.Equal(1, dbo.ProximoId());
            // Ids come back 1 and 2 in insert order, and the second product has no price.
            Assert.Equal(1, dbo.Crear("Café", 12.50m));
            Assert.Equal(2, dbo.Crear("Té", null));
            Assert.Equal("0003", dbo.ProximoCodigo());
            Assert.Equal(3, dbo.ProximoId());

            Assert.True(dbo.CambiarPrecio(2, 3.75m));
            Assert.False(dbo.CambiarPrecio(99, 1m));
            Assert.Equal((2, "0002", "Té", 3.75m), dbo.Leer(2, r => (dbo.ReaderToInt(r, "Id"), dbo.ReaderToString(r, "Codigo"), dbo.ReaderToString(r, "Nombre"), dbo.ReaderToDecimal(r, "Precio"))));

            Assert.True(dbo.Borrar(1));
            Assert.Equal(3, dbo.ProximoId());
            // Only product 2 is left, and it has a price of 3.75, so this empties the table and
            // the next Id starts again at 1.
            Assert.True(dbo.BorrarConPrecio());
            Assert.Equal(1, dbo.ProximoId());
        }

        /// <summary>
        /// A NULL column gives each reader its type's default: 0, false, DateTime.MinValue or "".
        /// The nullable date reader gives null, and an unknown column name throws with the name in
        /// the message.
        /// </summary>
        [Fact]
        public void LectoresDeCampos_NuloYCampoQueNoExiste()
        {
            new ConexionGestor().ActualizarStringConexion(servidor.Conexion("Ventas"));
            ProductoDbo dbo = new ProductoDbo(null);
            dbo.CrearTabla();
            int id = dbo.Crear("Sin precio", null);

            dbo.Leer(id, r =>
            {
                Assert.Equal(0, dbo.ReaderToInt(r, "Precio"));
                Assert.Equal(0, dbo.ReaderToLong(r, "Precio"));
                Assert.Equal(0m, dbo.ReaderToDecimal(r, "Precio"));
                Assert.Equal(0, dbo.ReaderToByte(r, "Precio"));
                Assert.False(dbo.ReaderToBoolean(r, "Precio"));
                Assert.Equal(DateTime.MinValue, dbo.ReaderToDateTime(r, "Precio"));
                Assert.Null(dbo.ReaderToDateTimeNulo(r, "Precio"));
                Assert.Equal(0d, dbo.ReaderToDouble(r, "Precio"));
                Assert.Equal(0f, dbo.ReaderToFloat(r, "Precio"));
                Assert.Equal("", dbo.ReaderToString(r, "Precio"));
                Assert.Equal("Campo Existencia no existe.", Assert.Throws<Exception>(() => dbo.ReaderToInt(r, "Existencia")).Message);
                return true;
            });
        }

        [Fact]
        public void ErrorDelServidor_SeEscribeEnElLog()
        {
            // The default points at master, which has no Producto table, so the update fails on
            // the server and the adapter throws an Exception wrapping the SqlException.
            new ConexionGestor().ActualizarStringConexion(servidor.Conexion("master"));
            ProductoDbo dbo = new ProductoDbo(null);

            SqlException ex = Assert.IsType<SqlException>(Assert.Throws<Exception>(() => dbo.CambiarPrecio(1, 1m)).InnerException);
            Assert.True(Log.Generar(ex, "UPDATE Producto"));

            // The log entry must repeat the server message, the error number and the given command
            // text.
            string contenido = UtilidadTests.LeerLogDeHoy();
            Assert.Contains("Mensaje: " + ex.Message, contenido);
            Assert.Contains("Error No. : " + ex.Number, contenido);
            Assert.Contains("Comando Sql: UPDATE Producto", contenido);
        }
    }
}
