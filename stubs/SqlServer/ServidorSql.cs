// Sustituto de SQL Server (stubs/SqlServer): NO es SQL Server. Es un programa pequeño que habla TDS 7.4
// sin cifrado en 127.0.0.1, para que el código de la biblioteca, a través del Microsoft.Data.SqlClient real,
// corra aquí donde no hay SQL Server. Un solo usuario SQL; cada base de datos es un archivo SQLite
// (Microsoft.Data.Sqlite ejecuta el SQL) en la carpeta dada; "master" existe siempre. Solo traduce el T-SQL
// que las sentencias de la biblioteca usan y SQLite no tiene: ISNULL(, CONVERT(bigint, x), SCOPE_IDENTITY()
// y sysdatabases (una tabla temporal con la columna name en cada conexión).
// Uso: SqlServer <puerto> <usuario> <clave> <carpeta> [baseDeDatos ...]
using Microsoft.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Evveto.FrameWork.Stubs.SqlServer
{
    public class ServidorSql : IDisposable
    {
        private const ushort SELECCION = 0xC1;
        private const ushort HAY_MAS = 0x01, CON_ERROR = 0x02, CON_CUENTA = 0x10, ATENCION = 0x20;
        private static readonly byte[] intercalacion = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        private readonly TcpListener escucha;
        private readonly string usuario;
        private readonly string clave;
        private readonly string carpeta;

        public int Puerto
        {
            get { return ((IPEndPoint)escucha.LocalEndpoint).Port; }
        }

        public ServidorSql(int puerto, string usuario, string clave, string carpeta, IEnumerable<string> basesDeDatos)
        {
            this.usuario = usuario;
            this.clave = clave;
            this.carpeta = Path.GetFullPath(carpeta);
            Directory.CreateDirectory(this.carpeta);
            foreach (string nombre in basesDeDatos.Append("master"))
            {
                using (SqliteConnection db = new SqliteConnection("Data Source=" + ArchivoDe(nombre)))
                {
                    db.Open();
                }
            }
            escucha = new TcpListener(IPAddress.Loopback, puerto);
            escucha.Start();
            new Thread(Aceptar) { IsBackground = true }.Start();
        }

        public static void Main(string[] args)
        {
            if (args.Length < 4)
            {
                Console.Error.WriteLine("Uso: SqlServer <puerto> <usuario> <clave> <carpeta> [baseDeDatos ...]");
                Environment.Exit(2);
            }
            ServidorSql servidor = new ServidorSql(int.Parse(args[0]), args[1], args[2], args[3], args.Skip(4));
            Console.WriteLine("Escuchando en 127.0.0.1,{0}; bases de datos: {1}", servidor.Puerto, string.Join(", ", servidor.BasesDeDatos()));
            Thread.Sleep(Timeout.Infinite);
        }

        public void Dispose()
        {
            escucha.Stop();
            SqliteConnection.ClearAllPools();
        }

        private string ArchivoDe(string nombre)
        {
            return Path.Combine(carpeta, nombre + ".db");
        }

        private List<string> BasesDeDatos()
        {
            // Databases are just the .db files in the folder, sorted by name, so only master, the
            // given ones and any other .db file placed there exist. SQL Server always also has
            // tempdb, model and msdb.
            return Directory.GetFiles(carpeta, "*.db").Select(Path.GetFileNameWithoutExtension).OrderBy(n => n).ToList();
        }

        private void Aceptar()
        {
            try
            {
                while (true)
                {
                    TcpClient cliente = escucha.AcceptTcpClient();
                    new Thread(() => Atender(cliente)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException)
            {
                // El servidor se detuvo.
            }
            catch (ObjectDisposedException)
            {
                // El servidor se detuvo.
            }
        }

        #region "Sesión"

        private void Atender(TcpClient cliente)
        {
            SqliteConnection db = null;
            int tamanoPaquete = 4096;
            try
            {
                using (cliente)
                using (NetworkStream red = cliente.GetStream())
                {
                    while (true)
                    {
                        // El bit RESETCONNECTION (0x08) de una conexión reutilizada no pide nada aquí:
                        // la sesión no guarda estado más allá de su base de datos.
                        byte tipo;
                        byte[] datos = LeerMensaje(red, out tipo);
                        if (datos == null)
                        {
                            return;
                        }
                        Respuesta respuesta = new Respuesta();
                        try
                        {
                            switch (tipo)
                            {
                                case 0x12:
                                    PreLogin(respuesta);
                                    break;
                                case 0x10:
                                    db = Login(datos, respuesta, ref tamanoPaquete);
                                    break;
                                case 0x01:
                                    int inicio = BitConverter.ToInt32(datos, 0);
                                    Ejecutar(db, Encoding.Unicode.GetString(datos, inicio, datos.Length - inicio), new List<SqliteParameter>(), respuesta, false);
                                    break;
                                case 0x03:
                                    LlamarProcedimiento(db, datos, respuesta);
                                    break;
                                case 0x06:
                                    // An attention only gets its acknowledgment and cancels
                                    // nothing. Each request here runs to its end before the next
                                    // message is read, whereas SQL Server stops the running
                                    // request.
                                    respuesta.Done(0xFD, ATENCION, 0, 0);
                                    break;
                                default:
                                    throw new NotSupportedException("Tipo de mensaje TDS no soportado: " + tipo);
                            }
                        }
                        catch (Exception ex) when (!(ex is IOException))
                        {
                            respuesta = new Respuesta();
                            // Every failure here, even a SQLite error such as a missing table,
                            // comes back as error 50000 with class 16. SQL Server gives each error
                            // its own number, such as 208 for an unknown object.
                            respuesta.Error(50000, 16, ex.Message);
                            respuesta.Done(0xFD, CON_ERROR, 0, 0);
                        }
                        respuesta.Enviar(red, tamanoPaquete);
                    }
                }
            }
            catch (IOException)
            {
                // El cliente cerró la conexión.
            }
            finally
            {
                if (db != null)
                {
                    db.Dispose();
                }
            }
        }

        private static byte[] LeerMensaje(Stream red, out byte tipo)
        {
            MemoryStream mensaje = new MemoryStream();
            byte[] cabecera = new byte[8];
            tipo = 0;
            while (true)
            {
                if (red.ReadAtLeast(cabecera, 8, false) < 8)
                {
                    return null;
                }
                tipo = cabecera[0];
                byte[] cuerpo = new byte[((cabecera[2] << 8) | cabecera[3]) - 8];
                red.ReadExactly(cuerpo);
                mensaje.Write(cuerpo);
                if ((cabecera[1] & 0x01) != 0)
                {
                    return mensaje.ToArray();
                }
            }
        }

        private static void PreLogin(Respuesta respuesta)
        {
            // VERSION, ENCRYPTION (NOT_SUP: nada se cifra), INSTOPT y MARS.
            byte[][] opciones = { new byte[] { 16, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0x00 }, new byte[] { 0x00 } };
            byte[] claves = { 0x00, 0x01, 0x02, 0x04 };
            int posicion = opciones.Length * 5 + 1;
            for (int i = 0; i < opciones.Length; i++)
            {
                respuesta.Write(claves[i]);
                respuesta.Write(new byte[] { (byte)(posicion >> 8), (byte)posicion, 0, (byte)opciones[i].Length });
                posicion += opciones[i].Length;
            }
            respuesta.Write((byte)0xFF);
            foreach (byte[] opcion in opciones)
            {
                respuesta.Write(opcion);
            }
        }

        private SqliteConnection Login(byte[] datos, Respuesta respuesta, ref int tamanoPaquete)
        {
            Func<int, byte[]> campo = posicion => datos.Skip(BitConverter.ToUInt16(datos, posicion)).Take(BitConverter.ToUInt16(datos, posicion + 2) * 2).ToArray();
            string usuarioLogin = Encoding.Unicode.GetString(campo(40));
            // La clave viaja ofuscada: cada byte con sus mitades intercambiadas y luego XOR 0xA5.
            string claveLogin = Encoding.Unicode.GetString(campo(44).Select(b => (byte)(((b ^ 0xA5) << 4 | (b ^ 0xA5) >> 4) & 0xFF)).ToArray());
            string baseDeDatos = Encoding.Unicode.GetString(campo(68));
            // An empty database name always opens master here, whereas SQL Server opens the
            // login's default database.
            if (baseDeDatos == "")
            {
                baseDeDatos = "master";
            }

            if (usuarioLogin != usuario || claveLogin != clave)
            {
                respuesta.Error(18456, 14, string.Format("Error de inicio de sesión del usuario '{0}'.", usuarioLogin));
                respuesta.Done(0xFD, CON_ERROR, 0, 0);
                return null;
            }
            string existente = BasesDeDatos().FirstOrDefault(n => n.Equals(baseDeDatos, StringComparison.OrdinalIgnoreCase));
            if (existente == null)
            {
                respuesta.Error(4060, 11, string.Format("No se puede abrir la base de datos \"{0}\" solicitada por el inicio de sesión.", baseDeDatos));
                respuesta.Done(0xFD, CON_ERROR, 0, 0);
                return null;
            }

            SqliteConnection db = new SqliteConnection("Data Source=" + ArchivoDe(existente));
            db.Open();
            using (SqliteCommand comando = new SqliteCommand("CREATE TEMP TABLE sysdatabases (name TEXT COLLATE NOCASE)", db))
            {
                comando.ExecuteNonQuery();
            }

            int pedido = BitConverter.ToInt32(datos, 8);
            respuesta.EnvChange(1, Respuesta.BVarchar(existente), Respuesta.BVarchar("master"));
            respuesta.EnvChange(7, new byte[] { 5 }.Concat(intercalacion).ToArray(), new byte[] { 0 });
            respuesta.EnvChange(4, Respuesta.BVarchar(pedido.ToString()), Respuesta.BVarchar(tamanoPaquete.ToString()));
            byte[] nombre = Respuesta.BVarchar("Microsoft SQL Server");
            respuesta.Write((byte)0xAD);
            respuesta.Write((ushort)(1 + 4 + nombre.Length + 4));
            respuesta.Write(new byte[] { 1, 0x74, 0x00, 0x00, 0x04 });
            respuesta.Write(nombre);
            respuesta.Write(new byte[] { 16, 0, 0x07, 0xD0 });
            respuesta.Done(0xFD, 0, 0, 0);
            tamanoPaquete = pedido;
            return db;
        }

        #endregion

        #region "Ejecución"

        private void LlamarProcedimiento(SqliteConnection db, byte[] datos, Respuesta respuesta)
        {
            BinaryReader lector = new BinaryReader(new MemoryStream(datos), Encoding.Unicode);
            lector.BaseStream.Position = lector.ReadInt32();
            ushort largoNombre = lector.ReadUInt16();
            bool esExecuteSql = largoNombre == 0xFFFF
                ? lector.ReadUInt16() == 10
                : new string(lector.ReadChars(largoNombre)).Equals("sp_executesql", StringComparison.OrdinalIgnoreCase);
            lector.ReadUInt16();
            if (!esExecuteSql)
            {
                throw new NotSupportedException("Solo se admite el procedimiento sp_executesql.");
            }

            List<object> valores = new List<object>();
            List<SqliteParameter> parametros = new List<SqliteParameter>();
            while (lector.BaseStream.Position < lector.BaseStream.Length)
            {
                string nombre = new string(lector.ReadChars(lector.ReadByte()));
                lector.ReadByte();
                object valor = LeerValor(lector);
                valores.Add(valor);
                if (valores.Count > 2)
                {
                    parametros.Add(new SqliteParameter(nombre, valor ?? DBNull.Value));
                }
            }
            Ejecutar(db, (string)valores[0], parametros, respuesta, true);
        }

        private void Ejecutar(SqliteConnection db, string sql, List<SqliteParameter> parametros, Respuesta respuesta, bool procedimiento)
        {
            byte fin = (byte)(procedimiento ? 0xFF : 0xFD);
            ActualizarSysDatabases(db);
            using (SqliteCommand comando = new SqliteCommand(Traducir(sql), db))
            {
                comando.Parameters.AddRange(parametros);
                using (SqliteDataReader lector = comando.ExecuteReader())
                {
                    int contadas = 0;
                    do
                    {
                        if (lector.RecordsAffected > contadas)
                        {
                            respuesta.Done(fin, HAY_MAS | CON_CUENTA, 0, lector.RecordsAffected - contadas);
                            contadas = lector.RecordsAffected;
                        }
                        if (lector.FieldCount > 0)
                        {
                            respuesta.Done(fin, HAY_MAS | CON_CUENTA, SELECCION, EscribirFilas(lector, respuesta));
                        }
                    }
                    while (lector.NextResult());
                    if (lector.RecordsAffected > contadas)
                    {
                        respuesta.Done(fin, HAY_MAS | CON_CUENTA, 0, lector.RecordsAffected - contadas);
                    }
                }
            }
            if (procedimiento)
            {
                respuesta.Write((byte)0x79);
                respuesta.Write(0);
            }
            respuesta.Done((byte)(procedimiento ? 0xFE : 0xFD), 0, 0, 0);
        }

        private void ActualizarSysDatabases(SqliteConnection db)
        {
            using (SqliteCommand comando = new SqliteCommand("DELETE FROM temp.sysdatabases", db))
            {
                comando.ExecuteNonQuery();
                comando.CommandText = "INSERT INTO temp.sysdatabases (name) VALUES (@nombre)";
                SqliteParameter nombre = comando.Parameters.Add("@nombre", SqliteType.Text);
                foreach (string baseDeDatos in BasesDeDatos())
                {
                    nombre.Value = baseDeDatos;
                    comando.ExecuteNonQuery();
                }
            }
        }

        private static string Traducir(string sql)
        {
            sql = Regex.Replace(sql, @"\bISNULL\s*\(", "IFNULL(", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bCONVERT\s*\(\s*bigint\s*,\s*([^()]+?)\s*\)", "CAST($1 AS INTEGER)", RegexOptions.IgnoreCase);
            return Regex.Replace(sql, @"\bSCOPE_IDENTITY\s*\(\s*\)", "last_insert_rowid()", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Escribe COLMETADATA y las filas; el tipo de cada columna sale de sus valores:
        /// bigint, float, varbinary(max) o, si no, nvarchar(max).
        /// </summary>
        private static long EscribirFilas(SqliteDataReader lector, Respuesta respuesta)
        {
            List<object[]> filas = new List<object[]>();
            while (lector.Read())
            {
                object[] fila = new object[lector.FieldCount];
                lector.GetValues(fila);
                filas.Add(fila);
            }
            byte[] tipos = new byte[lector.FieldCount];
            respuesta.Write((byte)0x81);
            respuesta.Write((ushort)tipos.Length);
            for (int i = 0; i < tipos.Length; i++)
            {
                List<object> valores = filas.Select(f => f[i]).Where(v => !(v is DBNull)).ToList();
                // Types are guessed from the values actually returned, whereas SQL Server sends
                // the declared column type. A column with no non-NULL value goes out as
                // nvarchar(max), and a DECIMAL column comes out as bigint or float depending on
                // what SQLite stored.
                tipos[i] = valores.Count > 0 && valores.All(v => v is long) ? (byte)0x26
                    : valores.Count > 0 && valores.All(v => v is long || v is double) ? (byte)0x6D
                    : valores.Count > 0 && valores.All(v => v is byte[]) ? (byte)0xA5 : (byte)0xE7;
                respuesta.Write(0);
                respuesta.Write((ushort)0x01);
                respuesta.Write(tipos[i]);
                if (tipos[i] == 0x26 || tipos[i] == 0x6D)
                {
                    respuesta.Write((byte)8);
                }
                else
                {
                    respuesta.Write((ushort)0xFFFF);
                    if (tipos[i] == 0xE7)
                    {
                        respuesta.Write(intercalacion);
                    }
                }
                respuesta.Write(Respuesta.BVarchar(lector.GetName(i)));
            }
            foreach (object[] fila in filas)
            {
                respuesta.Write((byte)0xD1);
                for (int i = 0; i < tipos.Length; i++)
                {
                    if (tipos[i] == 0x26 || tipos[i] == 0x6D)
                    {
                        respuesta.Write((byte)(fila[i] is DBNull ? 0 : 8));
                        if (fila[i] is long entero && tipos[i] == 0x26)
                        {
                            respuesta.Write(entero);
                        }
                        else if (!(fila[i] is DBNull))
                        {
                            respuesta.Write(Convert.ToDouble(fila[i]));
                        }
                    }
                    else if (fila[i] is DBNull)
                    {
                        respuesta.Write(ulong.MaxValue);
                    }
                    else
                    {
                        byte[] bytes = fila[i] as byte[] ?? Encoding.Unicode.GetBytes(Convert.ToString(fila[i], CultureInfo.InvariantCulture));
                        respuesta.Write((ulong)bytes.Length);
                        if (bytes.Length > 0)
                        {
                            respuesta.Write(bytes.Length);
                            respuesta.Write(bytes);
                        }
                        respuesta.Write(0);
                    }
                }
            }
            return filas.Count;
        }

        /// <summary>
        /// Lee TYPE_INFO y el valor de un parámetro RPC en los tipos que SqlClient envía para los valores comunes.
        /// </summary>
        private static object LeerValor(BinaryReader lector)
        {
            byte tipo = lector.ReadByte();
            switch (tipo)
            {
                case 0x26: // INTN
                case 0x68: // BITN
                case 0x6D: // FLTN
                case 0x6F: // DATETIMN
                case 0x24: // GUID
                    lector.ReadByte();
                    byte[] b = lector.ReadBytes(lector.ReadByte());
                    if (b.Length == 0)
                    {
                        return null;
                    }
                    switch (tipo)
                    {
                        case 0x26:
                            return b.Length == 1 ? b[0] : b.Length == 2 ? BitConverter.ToInt16(b) : b.Length == 4 ? BitConverter.ToInt32(b) : (object)BitConverter.ToInt64(b);
                        case 0x68:
                            return b[0] != 0;
                        case 0x6D:
                            return b.Length == 4 ? BitConverter.ToSingle(b) : (object)BitConverter.ToDouble(b);
                        case 0x6F:
                            return b.Length == 4
                                ? new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(b)).AddMinutes(BitConverter.ToUInt16(b, 2))
                                : new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(b)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(b, 4) * 10 / 3.0));
                        default:
                            return new Guid(b);
                    }
                case 0x6A: // DECIMALN
                case 0x6C: // NUMERICN
                    lector.ReadBytes(2);
                    byte escala = lector.ReadByte();
                    byte largo = lector.ReadByte();
                    if (largo == 0)
                    {
                        return null;
                    }
                    bool positivo = lector.ReadByte() == 1;
                    byte[] entero = lector.ReadBytes(largo - 1).Concat(new byte[16]).ToArray();
                    return new decimal(BitConverter.ToInt32(entero), BitConverter.ToInt32(entero, 4), BitConverter.ToInt32(entero, 8), !positivo, escala);
                case 0xE7: // NVARCHAR
                case 0xEF: // NCHAR
                case 0xA7: // VARCHAR
                case 0xAF: // CHAR
                    ushort maximo = lector.ReadUInt16();
                    lector.ReadBytes(5);
                    byte[] texto = LeerDatos(lector, maximo);
                    return texto == null ? null : (tipo == 0xE7 || tipo == 0xEF ? Encoding.Unicode : Encoding.Latin1).GetString(texto);
                case 0xA5: // VARBINARY
                case 0xAD: // BINARY
                    return LeerDatos(lector, lector.ReadUInt16());
                // Other parameter types, such as money, date, time or datetime2, fail here, though
                // SQL Server takes them.
                default:
                    throw new NotSupportedException(string.Format("Tipo de parámetro TDS no soportado: 0x{0:X2}", tipo));
            }
        }

        private static byte[] LeerDatos(BinaryReader lector, ushort maximo)
        {
            if (maximo != 0xFFFF)
            {
                ushort largo = lector.ReadUInt16();
                return largo == 0xFFFF ? null : lector.ReadBytes(largo);
            }
            if (lector.ReadUInt64() == ulong.MaxValue)
            {
                return null;
            }
            MemoryStream datos = new MemoryStream();
            for (int parte = lector.ReadInt32(); parte > 0; parte = lector.ReadInt32())
            {
                datos.Write(lector.ReadBytes(parte));
            }
            return datos.ToArray();
        }

        #endregion

        /// <summary>
        /// Flujo de tokens de una respuesta, que se envía en paquetes TDS de tipo 0x04.
        /// </summary>
        private class Respuesta : BinaryWriter
        {
            public Respuesta() : base(new MemoryStream(), Encoding.Unicode)
            {
            }

            public static byte[] BVarchar(string texto)
            {
                return new byte[] { (byte)texto.Length }.Concat(Encoding.Unicode.GetBytes(texto)).ToArray();
            }

            public void Done(byte token, ushort estado, ushort comando, long filas)
            {
                Write(token);
                Write(estado);
                Write(comando);
                Write(filas);
            }

            public void Error(int numero, byte clase, string mensaje)
            {
                byte[] servidor = BVarchar("127.0.0.1");
                Write((byte)0xAA);
                Write((ushort)(4 + 1 + 1 + 2 + mensaje.Length * 2 + servidor.Length + 1 + 4));
                Write(numero);
                Write((byte)1);
                Write(clase);
                Write((ushort)mensaje.Length);
                Write(Encoding.Unicode.GetBytes(mensaje));
                Write(servidor);
                Write((byte)0);
                Write(1);
            }

            public void EnvChange(byte tipo, byte[] nuevo, byte[] anterior)
            {
                Write((byte)0xE3);
                Write((ushort)(1 + nuevo.Length + anterior.Length));
                Write(tipo);
                Write(nuevo);
                Write(anterior);
            }

            public void Enviar(Stream red, int tamanoPaquete)
            {
                byte[] datos = ((MemoryStream)BaseStream).ToArray();
                int posicion = 0;
                byte numero = 1;
                do
                {
                    int largo = Math.Min(tamanoPaquete - 8, datos.Length - posicion);
                    bool ultimo = posicion + largo == datos.Length;
                    red.Write(new byte[] { 0x04, (byte)(ultimo ? 1 : 0), (byte)((largo + 8) >> 8), (byte)(largo + 8), 0, 0, numero++, 0 });
                    red.Write(datos, posicion, largo);
                    posicion += largo;
                }
                while (posicion < datos.Length);
            }
        }
    }
}
