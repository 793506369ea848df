using System;
using System.Data;
using System.Collections.Generic;
using Microsoft.Data.SqlClient;
using Evveto.FrameWork.Entidad;
using Evveto.FrameWork.Utilidad;

namespace Evveto.FrameWork.BaseDeDatos
{
    /// <summary>
    /// Clase base para todos los Adaptadores de Bases de Datos.
    /// </summary>
    public abstract class BaseDbo
    {
        /// <summary>
        /// Representa el conexionString de los adaptadores por defecto.
        /// </summary>
        public static string conexionString { get; set; }

        /// <summary>
        /// Obtiene un valor entero desde un objeto reader ingresándole un campo específico.
        /// </summary>
        /// <param name="reader">Lector de datos.</param>
        /// <param name="campo">Campo a partir se debe obtener el dato.</param>
        /// <returns>Entero.</returns>
       public Int32 ReaderToInt(IDataReader reader, string campo)
		{
			// A NULL column yields 0, so callers cannot tell a stored 0 from a NULL.
			try
			{
				// Convert.ToInt32 rounds fractional values to the nearest even integer. For
				// example, 2.5 gives 2, 3.5 gives 4 and 2.6 gives 3. Values outside Int32 range
				// raise OverflowException.
				return reader[campo] != DBNull.Value ? Convert.ToInt32(reader[campo]) : 0;
			}
            catch (FormatException ex)
            {
                // Conversion errors keep their own message and are rethrown as a plain Exception.
                // HelpLink on the inner exception carries Mensajes.SQL. The specific catches must
                // stay above catch (Exception), or C# rejects them as unreachable.
                ex.HelpLink = Mensajes.SQL;
                throw new Exception(ex.Message, ex);
            }
            catch (InvalidCastException ex)
            {
                ex.HelpLink = Mensajes.SQL;
                throw new Exception(ex.Message, ex);
            }
            catch (OverflowException ex)
            {
                ex.HelpLink = Mensajes.SQL;
                throw new Exception(ex.Message, ex);
            }
            catch (Exception ex)
            {
                // Any other error is reported as a missing field that names campo. One example is
                // the reader's indexer rejecting a column name that is not in the result.
                ex.HelpLink = Mensajes.SQL;
                throw new Exception(string.Format(Mensajes.SQL_CAMPO_NO_EXISTE, campo), ex);
            }
        }

        /// <summary>
        /// Obtiene un valor entero largo desde un objeto reader ingresándole un campo específico.
        /// </summary>
        /// <param name="reader">Lector de datos.</param>
        /// <param name="campo">Campo a partir se debe obtener el dato.</param>
        /// <returns>Entero largo.</returns>
        public long ReaderToLong(IDataReader reader, string campo)
        {
            try
            {
                // Same rules as ReaderToInt, with Int64 range. A fractional 9.5 gives 10 and 8.5
                // gives 8.
                return reader[campo] != DBNull.Value ? Convert.ToInt64(reader[campo]) : 0;
            }
            catch (FormatException ex)
            {
                ex.HelpLink = Mensajes.SQL;
                throw new Exception(ex.Message, ex);
            }
            catch (InvalidCastException ex)
            {
                ex.HelpLink = Mensajes.SQL;
                throw new Exception(ex.Message, ex);
            }
            catch (OverflowException ex)
            {
                ex.HelpLink = Mensajes.SQL;
                throw new Exception(ex.Message, ex);
            }
            catch (Exception ex)
            {
                // Any failure other than a conversion error is reported as a missing field that
                // names campo.
                ex.HelpLink = Mensajes.SQL;
                throw new Exception(string.Format(Mensajes.SQL_CAMPO_NO_EXISTE, campo), ex);
            }
        }

        /// <summary>
        /// Obtiene un valor string desde un objeto reader ingresándole un campo específico.
        /// </summary>
        /// <param name="reader">Lector de datos.</param>
        /// <param name="campo">Campo a partir se debe obtener el dato.</param>
        /// <returns>Cadena de caracteres.</returns>
        public string ReaderToString(IDataReader reader, string campo)
        {
            // There is no try here, so a missing column raises the reader's own exception,
            // unwrapped and without Mensajes.SQL. NULL becomes an empty string.
            return reader[campo] != DBNull.Value ? Convert.ToString(reader[campo]) : "";
        }

        /// <summary>
        /// Obtiene un valor decimal desde un objeto reader ingresándole un campo específico.
        /// </summary>
        /// <param name="reader">IDataReader con el cual se realiza la consulta.</param>
        /// <param name="campo">Campo de la fila con el cual se busca el valor.</param>
        /// <returns>Valor Decimal.</returns>
        public decimal ReaderToDecimal(IDataReader reader, string campo)
        {
            try
            {
                // NULL maps to Decimal.Zero. A floating-point source outside decimal range, such
                // as 1e30, raises OverflowException.
                return reader[campo] != DBNull.Value ? Convert.ToDecimal(reader[campo]) : Decimal.Zero;
            }
            catch (FormatException ex)
            {
                ex.HelpLink = Mensajes.SQL;
                throw new Exception(ex.Message, ex);
            }
            catch (InvalidCastException ex)
            {
                ex.HelpLink = Mensajes.SQL;
                throw new Exception(ex.Message, ex);
            }
            catch (OverflowException ex)
            {
                ex.HelpLink = Mensajes.SQL;
                throw new Exception(ex.Message, ex);
            }
            catch (Exception ex)
            {
                ex.HelpLink = Mensajes.SQL;
                throw new Exception(string.Format(Mensajes.SQL_CAMPO_NO_EXISTE, campo), ex);
            }
        }

        /// <summary>
        /// Obtiene un valor byte desde un objeto reader ingresándole un campo específico.
        /// </summary>
        /// <param name="reader">IDataReader con el cual se realiza la consulta.</param>
        /// <param name="campo">Campo de la fila con el cual se busca el valor.</param>
        /// <returns>Valor Byte.</returns>
        public Byte ReaderToByte(IDataReader reader, string campo)
        {
            try
            {
                // Only 0 to 255 fit. A value of 256 or -1 raises OverflowException, and a
                // fractional 3.7 rounds to 4.
                return reader[campo] != DBNull.Value ? Convert.ToByte(reader[campo]) : (Byte)0;
            }
            catch (FormatException ex)
            {
                ex.HelpLink = Mensajes.SQL;
                throw new Exception(ex.Message, ex);
            }
            catch (InvalidCastException ex)
            {
                ex.HelpLink = Mensajes.SQL;
                throw new Exception(ex.Message, ex);
            }
            catch (OverflowException ex)
            {
                ex.HelpLink = Mensajes.SQL;
                throw new Exception(ex.Message, ex);
            }
            catch (Exception ex)
            {
                ex.HelpLink = Mensajes.SQL;
                throw new Exception(string.Format(Mensajes.SQL_CAMPO_NO_EXISTE, campo), ex);
            }
        }

        /// <summary>
        /// Obtiene un valor booleano desde un objeto reader ingresándole un campo específico.
        /// </summary>
        /// <param name="reader">IDataReader con el cual se realiza la consulta.</param>
        /// <param name="campo">Campo de la fila con el cual se busca el valor.</param>
        /// <returns>Valor Boolean.</returns>
        public bool ReaderToBoolean(IDataReader reader, string campo)
        {
            try
            {
                // Numbers convert as nonzero to true. Strings must read "True" or "False" in any
                // case, so a string "1" fails with FormatException. NULL gives false.
                return reader[campo] != DBNull.Value ? Convert.ToBoolean(reader[campo]) : false;
            }
            catch (FormatException ex)
            {
                ex.HelpLink = Mensajes.SQL;
                throw new Exception(ex.Message, ex);
            }
            catch (InvalidCastException ex)
            {
                ex.HelpLink = Mensajes.SQL;
                throw new Exception(ex.Message, ex);
            }
            catch (Exception ex)
            {
                ex.HelpLink = Mensajes.SQL;
                throw new Exception(string.Format(Mensajes.SQL_CAMPO_NO_EXISTE, campo), ex);
            }
        }

        /// <summary>
        /// Obtiene un valor DateTime desde un objeto reader ingresándole un campo específico.
        /// </summary>
        /// <param name="reader">IDataReader con el cual se realiza la consulta.</param>
        /// <param name="campo">Campo de la fila con el cual se busca el valor.</param>
        /// <returns>Valor DateTime.</returns>
        public DateTime ReaderToDateTime(IDataReader reader, string campo)
        {
            DateTime date;

            try
            {
                if (reader[campo] != DBNull.Value)
                {
                    // Blank or whitespace-only text, such as "   " from a char column, is treated
                    // like NULL instead of failing in Convert.ToDateTime.
                    if (Convert.ToString(reader[campo]).Trim().Equals(""))
                    {
                        // DateTime.MinValue stands for both blank and NULL, so callers compare
                        // against it rather than against null.
                        date = DateTime.MinValue;
                    }
                    else
                    {
                        // Text values are parsed under the current thread culture, so day and
                        // month order depends on it. A DateTime value passes through unchanged.
                        date = Convert.ToDateTime(reader[campo]);
                    }
                }
                else
                {
                    date = DateTime.MinValue;
                }

                return date;
            }
            catch (FormatException ex)
            {
                ex.HelpLink = Mensajes.SQL;
                throw new Exception(ex.Message, ex);
            }
            catch (InvalidCastException ex)
            {
                ex.HelpLink = Mensajes.SQL;
                throw new Exception(ex.Message, ex);
            }
            catch (Exception ex)
            {
                ex.HelpLink = Mensajes.SQL;
                throw new Exception(string.Format(Mensajes.SQL_CAMPO_NO_EXISTE, campo), ex);
            }
        }

        /// <summary>
        /// Obtiene un valor DateTime? desde un objeto reader ingresándole un campo específico.
        /// </summary>
        /// <param name="reader">IDataReader con el cual se realiza la consulta.</param>
        /// <param name="campo">Campo de la fila con el cual se busca el valor.</param>
        /// <returns>Valor DateTime nulo.</returns>
        public DateTime? ReaderToDateTimeNulo(IDataReader reader, string campo)
        {
            try
            {
                // Unlike ReaderToDateTime, blank text is not mapped here. It reaches
                // Convert.ToDateTime and is reported as a FormatException.
                return reader[campo] != DBNull.Value ? (DateTime?) Convert.ToDateTime(reader[campo]) : null;
            }
            catch (FormatException ex)
            {
                ex.HelpLink = Mensajes.SQL;
                throw new Exception(ex.Message, ex);
            }
            catch (InvalidCastException ex)
            {
                ex.HelpLink = Mensajes.SQL;
                throw new Exception(ex.Message, ex);
            }
            catch (Exception ex)
            {
                ex.HelpLink = Mensajes.SQL;
                throw new Exception(string.Format(Mensajes.SQL_CAMPO_NO_EXISTE, campo), ex);
            }
        }

        /// <summary>
        /// Obtiene un valor double desde un objeto reader ingresándole un campo específico.
        /// </summary>
        /// <param name="reader">IDataReader con el cual se realiza la consulta.</param>
        /// <param name="campo">Campo de la fila con el cual se busca el valor.</param>
        /// <returns>Valor double.</returns>
        public double ReaderToDouble(IDataReader reader, string campo)
        {
            try
            {
                // NULL maps to 0. A decimal source keeps only the digits a double can hold.
                return reader[campo] != DBNull.Value ? Convert.ToDouble(reader[campo]) : 0;
            }
            catch (FormatException ex)
            {
                ex.HelpLink = Mensajes.SQL;
                throw new Exception(ex.Message, ex);
            }
            catch (InvalidCastException ex)
            {
                ex.HelpLink = Mensajes.SQL;
                throw new Exception(ex.Message, ex);
            }
            catch (OverflowException ex)
            {
                ex.HelpLink = Mensajes.SQL;
                throw new Exception(ex.Message, ex);
            }
            catch (Exception ex)
            {
                ex.HelpLink = Mensajes.SQL;
                throw new Exception(string.Format(Mensajes.SQL_CAMPO_NO_EXISTE, campo), ex);
            }
        }

        /// <summary>
        /// Obtiene un valor float desde un objeto reader ingresándole un campo específico.
        /// </summary>
        /// <param name="reader">IDataReader con el cual se realiza la consulta.</param>
        /// <param name="campo">Campo de la fila con el cual se busca el valor.</param>
        /// <returns>Valor float.</returns>
        public float ReaderToFloat(IDataReader reader, string campo)
        {
            try
            {
                // The value goes through decimal before narrowing to float. Inputs beyond decimal
                // range (about 7.9e28), and NaN or infinity, therefore raise OverflowException
                // even though a float could hold some of them.
                return reader[campo] != DBNull.Value ? (float) Convert.ToDecimal(reader[campo]) : 0;
            }
            catch (FormatException ex)
            {
                ex.HelpLink = Mensajes.SQL;
                throw new Exception(ex.Message, ex);
            }
            catch (InvalidCastException ex)
            {
                ex.HelpLink = Mensajes.SQL;
                throw new Exception(ex.Message, ex);
            }
            catch (OverflowException ex)
            {
                ex.HelpLink = Mensajes.SQL;
                throw new Exception(ex.Message, ex);
            }
            catch (Exception ex)
            {
                ex.HelpLink = Mensajes.SQL;
                throw new Exception(string.Format(Mensajes.SQL_CAMPO_NO_EXISTE, campo), ex);
            }
        }

        /// <summary>
        /// Elimina un registro de una tabla dado un criterio.
        /// </summary>
        /// <param name="tabla">Tabla donde se desea eliminar un registro específico.</param>
        /// <param name="campo">Campo mediente el cual se realizará la condición para la eliminación del registro.</param>
        /// <param name="valor">Valor del campo para realizar la condición de eliminación.</param>
        /// <param name="strConexion">Conexión con la cual se ejecutará el borrado.</param>
        /// <returns>True si se ejecutó el borrado.</returns>
        protected bool BorrarDeTabla(string tabla, string campo, int valor, string strConexion)
        {
            // @tabla and @campo are text placeholders that are replaced below. Only @valor reaches
            // the server as a real SQL parameter.
            string cmdText = (" DELETE FROM @tabla WHERE @campo = @valor");

            try
            {
                using (SqlConnection con = new SqlConnection(strConexion))
                {
                    con.Open();

                    cmdText = cmdText.Replace("@tabla", tabla);
                    cmdText = cmdText.Replace("@campo", campo);

                    SqlCommand cmd = new SqlCommand(cmdText, con);
                    // SqlClient adds the "@" prefix to a name given without it, so "valor" binds
                    // to @valor in the text.
                    cmd.Parameters.AddWithValue("valor", valor);
                    cmd.ExecuteNonQuery();
                }
                // The affected-row count is discarded. True means only that no exception occurred,
                // even when no row matched valor.
                return true;
            }
            catch (ArgumentException ex)
            {
                // Only ArgumentException and SqlException are wrapped. Other failures, such as
                // from con.Open, propagate as thrown.
                ex.HelpLink = Mensajes.SQL;
                throw new Exception(ex.Message, ex);
            }
            catch (SqlException ex)
            {
                ex.HelpLink = Mensajes.SQL;
                throw new Exception(ex.Message, ex);
            }
        }

        /// <summary>
        /// Elimina un registro de una tabla dado un criterio.
        /// </summary>
        /// <param name="tabla">Tabla donde se desea eliminar un registro específico.</param>
        /// <param name="campo">Campo mediente el cual se realizará la condición para la eliminación del registro.</param>
        /// <param name="valor">Valor del campo para realizar la condición de eliminación.</param>
        /// <returns>True si se ejecutó el borrado.</returns>
        protected bool BorrarDeTabla(string tabla, string campo, int valor)
        {
            // Same as the overload above, but it runs on the shared static conexionString.
            string cmdText = (" DELETE FROM @tabla WHERE @campo = @valor");

            try
            {
                using (SqlConnection con = new SqlConnection(conexionString))
                {
                    con.Open();

                    cmdText = cmdText.Replace("@tabla", tabla);
                    cmdText = cmdText.Replace("@campo", campo);

                    SqlCommand cmd = new SqlCommand(cmdText, con);
                    cmd.Parameters.AddWithValue("valor", valor);
                    cmd.ExecuteNonQuery();
                }
                return true;
            }
            catch (ArgumentException ex)
            {
                ex.HelpLink = Mensajes.SQL;
                throw new Exception(ex.Message, ex);
            }
            catch (SqlException ex)
            {
                ex.HelpLink = Mensajes.SQL;
                throw new Exception(ex.Message, ex);
            }
        }

        /// <summary>
        /// Elimina un registro de una tabla dado un criterio.
        /// </summary>
        /// <param name="tabla">Tabla donde se desea eliminar un registro específico.</param>
        /// <param name="criterio">Criterio mediante el cual se eliminará el registro.</param>
        /// <param name="strConexion">Conexión con la cual se ejecutará el borrado.</param>
        /// <returns>True si se ejecutó el borrado.</returns>
        protected bool BorrarDeTabla(string tabla, string criterio, string strConexion)
        {
            // criterio is pasted right after the table name, so it must carry its own WHERE
            // keyword, as in "WHERE id = 5". An empty criterio leaves DELETE FROM tabla with no
            // filter, which removes every row.
            string cmdText = ("DELETE FROM @tabla @criterio");

            try
            {
                using (SqlConnection con = new SqlConnection(strConexion))
                {
                    con.Open();

                    cmdText = cmdText.Replace("@tabla", tabla);
                    cmdText = cmdText.Replace("@criterio", criterio);

                    SqlCommand cmd = new SqlCommand(cmdText, con);
                    // No parameters are attached, so any value in criterio must already be in the
                    // text. True again means only that nothing threw.
                    cmd.ExecuteNonQuery();
                }

                return true;
            }
            catch (ArgumentException ex)
            {
                ex.HelpLink = Mensajes.SQL;
                throw new Exception(ex.Message, ex);
            }
            catch (SqlException ex)
            {
                ex.HelpLink = Mensajes.SQL;
                throw new Exception(ex.Message, ex);
            }
        }

        /// <summary>
        /// Elimina un registro de una tabla dado un criterio.
        /// </summary>
        /// <param name="tabla">Tabla donde se desea eliminar un registro específico.</param>
        /// <param name="criterio">Criterio mediante el cual se eliminará el registro.</param>
        /// <returns>True si se ejecutó el borrado.</returns>
        protected bool BorrarDeTabla(string tabla, string criterio)
        {
            // Same as the overload above, with the shared static conexionString. An empty criterio
            // removes every row.
            string cmdText = ("DELETE FROM @tabla @criterio");

            try
            {
                using (SqlConnection con = new SqlConnection(conexionString))
                {
                    con.Open();

                    cmdText = cmdText.Replace("@tabla", tabla);
                    cmdText = cmdText.Replace("@criterio", criterio);

                    SqlCommand cmd = new SqlCommand(cmdText, con);
                    cmd.ExecuteNonQuery();
                }

                return true;
            }
            catch (ArgumentException ex)
            {
                ex.HelpLink = Mensajes.SQL;
                throw new Exception(ex.Message, ex);
            }
            catch (SqlException ex)
            {
                ex.HelpLink = Mensajes.SQL;
                throw new Exception(ex.Message, ex);
            }
        }

        /// <summary>
        /// Retorna la próxima secuencia de tipo cadena.
        /// </summary>
        /// <param name="tabla">Tabla la cual se genera la secuencia.</param>
        /// <param name="campo">Campo donde se buscará la secuencia.</param>
        /// <param name="cantidadCaracteres">Cantidad de caracteres que tendra la cadena.</param>
        /// <returns>Cadena con la secuencia, completada con ceros a la izquierda.</returns>
        protected string ProximaSecuenciaString(string tabla, string campo, int cantidadCaracteres)
        {
            // CONVERT to bigint makes MAX compare digit strings numerically. As text "9" would
            // beat "10"; as numbers 10 wins. A non-numeric value in the column makes the query
            // fail with a SqlException. ISNULL gives 0 on an empty table, so the first result is
            // 1.
            string cmdText = "SELECT ISNULL(MAX(CONVERT(bigint, @campo)), 0) FROM @tabla ";
            // Negative widths become 1. Zero is left as is and gives an empty mask, which formats
            // the number with no padding.
            if (cantidadCaracteres < 0)
            {
                cantidadCaracteres = 1;
            }
            // The mask is cantidadCaracteres zeros. A width of 5 and a current max of 41 give
            // "00042". Longer numbers are not cut, so a width of 3 and a max of 999 give "1000".
            string mascara = new string(Convert.ToChar("0"), cantidadCaracteres);
            long proxSecuencia = 0;
            try
            {
                using (SqlConnection con = new SqlConnection(conexionString))
                {
                    con.Open();

                    cmdText = cmdText.Replace("@tabla", tabla);
                    cmdText = cmdText.Replace("@campo", campo);

                    SqlCommand cmd = new SqlCommand(cmdText, con);
                    proxSecuencia = Convert.ToInt64(cmd.ExecuteScalar());
                }
                // The table is only read and nothing is reserved, so the value becomes used only
                // when the caller inserts it.
                proxSecuencia++;
                return proxSecuencia.ToString(mascara);
            }
            catch (ArgumentException ex)
            {
                ex.HelpLink = Mensajes.SQL;
                throw new Exception(ex.Message, ex);
            }
            catch (SqlException ex)
            {
                ex.HelpLink = Mensajes.SQL;
                throw new Exception(ex.Message, ex);
            }
        }

        /// <summary>
        /// Retorna la próxima secuencia de tipo entero largo.
        /// </summary>
        /// <param name="tabla">Tabla la cual se genera la secuencia.</param>
        /// <param name="campo">Campo donde se buscará la secuencia.</param>
        /// <returns>Entero largo.</returns>
        protected long ProximaSecuenciaLong(string tabla, string campo)
        {
            long proxSecuencia = 0;
            // Without CONVERT, MAX follows the column's own type. An empty table gives 0, so the
            // first value returned is 1.
            string cmdText = " SELECT ISNULL(MAX(@campo), 0) FROM @tabla ";

            try
            {
                using (SqlConnection con = new SqlConnection(conexionString))
                {
                    con.Open();

                    cmdText = cmdText.Replace("@tabla", tabla);
                    cmdText = cmdText.Replace("@campo", campo);

                    SqlCommand cmd = new SqlCommand(cmdText, con);
                    // Convert.ToInt64 failures, such as a non-numeric maximum, are not among the
                    // caught types and propagate unwrapped.
                    proxSecuencia = Convert.ToInt64(cmd.ExecuteScalar());
                }

                proxSecuencia++;

                return proxSecuencia;
            }
            catch (ArgumentException ex)
            {
                ex.HelpLink = Mensajes.SQL;
                throw new Exception(ex.Message, ex);
            }
            catch (SqlException ex)
            {
                ex.HelpLink = Mensajes.SQL;
                throw new Exception(ex.Message, ex);
            }
        }

        /// <summary>
        /// Retorna la próxima secuencia de tipo cadena.
        /// </summary>
        /// <param name="tabla">Tabla la cual se genera la secuencia.</param>
        /// <param name="campo">Campo donde se buscará la secuencia.</param>
        /// <param name="cantidadCaracteres">Cantidad de caracteres que tendra la cadena.</param>
        /// <param name="strConexion">Conexión con la cual se obtendrá la secuencia.</param>
        /// <returns>Cadena con la secuencia, completada con ceros a la izquierda.</returns>
        protected string ProximaSecuenciaString(string tabla, string campo, int cantidadCaracteres, string strConexion)
        {
            // Same as the overload without strConexion, run against the given connection. A width
            // of 4 and a max of 7 give "0008".
            string cmdText = "SELECT ISNULL(MAX(CONVERT(bigint, @campo)), 0) FROM @tabla ";
            if (cantidadCaracteres < 0)
            {
                cantidadCaracteres = 1;
            }
            string mascara = new string(Convert.ToChar("0"), cantidadCaracteres);
            long proxSecuencia = 0;
            try
            {
                using (SqlConnection con = new SqlConnection(strConexion))
                {
                    con.Open();

                    cmdText = cmdText.Replace("@tabla", tabla);
                    cmdText = cmdText.Replace("@campo", campo);

                    SqlCommand cmd = new SqlCommand(cmdText, con);
                    proxSecuencia = Convert.ToInt64(cmd.ExecuteScalar());
                }
                proxSecuencia++;
                return proxSecuencia.ToString(mascara);
            }
            catch (ArgumentException ex)
            {
                ex.HelpLink = Mensajes.SQL;
                throw new Exception(ex.Message, ex);
            }
            catch (SqlException ex)
            {
                ex.HelpLink = Mensajes.SQL;
                throw new Exception(ex.Message, ex);
            }
        }

        /// <summary>
        /// Retorna la próxima secuencia de tipo entero largo.
        /// </summary>
        /// <param name="tabla">Tabla la cual se genera la secuencia.</param>
        /// <param name="campo">Campo donde se buscará la secuencia.</param>
        /// <param name="strConexion">Conexión con la cual se obtendrá la secuencia.</param>
        /// <returns>Entero largo.</returns>
        protected long ProximaSecuenciaLong(string tabla, string campo, string strConexion)
        {
            long proxSecuencia = 0;
            // Same as the overload without strConexion, run against the given connection. An empty
            // table gives 1.
            string cmdText = " SELECT ISNULL(MAX(@campo), 0) FROM @tabla ";

            try
            {
                using (SqlConnection con = new SqlConnection(strConexion))
                {
                    con.Open();

                    cmdText = cmdText.Replace("@tabla", tabla);
                    cmdText = cmdText.Replace("@campo", campo);

                    SqlCommand cmd = new SqlCommand(cmdText, con);
                    proxSecuencia = Convert.ToInt64(cmd.ExecuteScalar());
                }

                proxSecuencia++;

                return proxSecuencia;
            }
            catch (ArgumentException ex)
            {
                ex.HelpLink = Mensajes.SQL;
                throw new Exception(ex.Message, ex);
            }
            catch (SqlException ex)
            {
                ex.HelpLink = Mensajes.SQL;
                throw new Exception(ex.Message, ex);
            }
        }

        /// <summary>
        /// Obtener una nuevo registro específico.
        /// </summary>
        /// <param name="cmdText">Consulta a ejecutar.</param>
        /// <param name="parametros">Parametros a utilizar la consulta.</param>
        /// <returns>Identificador único.</returns>
        protected int CrearNuevo(string cmdText, List<SqlParameter> parametros)
        {
            try
            {
                using (SqlConnection con = new SqlConnection(conexionString))
                {
                    con.Open();
                    SqlCommand cmd = new SqlCommand(cmdText, con);
                    // parametros must not be null. An SqlParameter can belong to only one
                    // collection at a time, and this command keeps them after returning. Passing
                    // the same instances again raises ArgumentException, which is wrapped below,
                    // so build a fresh list per call.
                    foreach (SqlParameter parametro in parametros)
                    {
                        cmd.Parameters.Add(parametro);
                    }
                    // ExecuteScalar reads the first column of the first row, so cmdText must end
                    // by selecting the new key. No rows gives null, which converts to 0. A DBNull
                    // result raises InvalidCastException, which is not wrapped here. Values beyond
                    // Int32 range overflow.
                    return Convert.ToInt32(cmd.ExecuteScalar());
                }
            }
            catch (ArgumentException ex)
            {
                ex.HelpLink = Mensajes.SQL;
                throw new Exception(ex.Message, ex);
            }
            catch (SqlException ex)
            {
                ex.HelpLink = Mensajes.SQL;
                throw new Exception(ex.Message, ex);
            }
        }

        /// <summary>
        /// Obtener una nuevo registro específico.
        /// </summary>
        /// <param name="cmdText">Consulta a ejecutar.</param>
        /// <param name="parametros">Parametros a utilizar la consulta.</param>
        /// <param name="strConexion">Cadena de conexion.</param>
        /// <returns>Nuevo registro.</returns>
        protected int CrearNuevo(string cmdText, List<SqlParameter> parametros, string strConexion)
        {
            try
            {
                using (SqlConnection con = new SqlConnection(strConexion))
                {
                    con.Open();
                    SqlCommand cmd = new SqlCommand(cmdText, con);
                    // Same one-collection rule for SqlParameter as in the overload above: pass
                    // fresh instances on each call.
                    foreach (SqlParameter parametro in parametros)
                    {
                        cmd.Parameters.Add(parametro);
                    }
                    // A null scalar gives 0, and a DBNull raises an unwrapped
                    // InvalidCastException.
                    return Convert.ToInt32(cmd.ExecuteScalar());
                }
            }
            catch (ArgumentException ex)
            {
                ex.HelpLink = Mensajes.SQL;
                throw new Exception(ex.Message, ex);
            }
            catch (SqlException ex)
            {
                ex.HelpLink = Mensajes.SQL;
                throw new Exception(ex.Message, ex);
            }
        }

        /// <summary>
        /// Actualiza un registro de la entidad en forma genérica.
        /// </summary>
        /// <param name="cmdText">Consulta a ejecutar.</param>
        /// <param name="parametros">Parámetros a enviar.</param>
        /// <returns>Retorna True si la actualización es exitosa.</returns>
        protected bool Actualizar(string cmdText,List<SqlParameter> parametros)
        {
            try
            {
                using (SqlConnection con = new SqlConnection(conexionString))
                {
                    con.Open();
                    SqlCommand cmd = new SqlCommand(cmdText, con);
                    // Each SqlParameter can be added to only one command, so parametros must hold
                    // fresh instances and must not be null.
                    foreach (SqlParameter parametro in parametros)
                    {
                        cmd.Parameters.Add(parametro);
                    }
                    // True only when at least one row changed. A command run under SET NOCOUNT ON
                    // reports -1, so it returns false even when it succeeded.
                    return (cmd.ExecuteNonQuery() > 0);
                }
            }
            catch (ArgumentException ex)
            {
                ex.HelpLink = Mensajes.SQL;
                throw new Exception(ex.Message, ex);
            }
            catch (SqlException ex)
            {
                ex.HelpLink = Mensajes.SQL;
                throw new Exception(ex.Message, ex);
            }
        }

        /// <summary>
        /// Actualiza un registro.
        /// </summary>
        /// <param name="cmdText">Consulta a ejecutar.</param>
        /// <param name="parametros">Parámetros a enviar.</param>
        /// <param name="strConexion">Conexión con la cual se realizará la actualización.</param>
        /// <returns>Retorna True si la actualización es exitosa.</returns>
        protected bool Actualizar(string cmdText, List<SqlParameter> parametros,string strConexion)
        {
            try
            {
                using (SqlConnection con = new SqlConnection(strConexion))
                {
                    con.Open();
                    SqlCommand cmd = new SqlCommand(cmdText, con);
                    foreach (SqlParameter parametro in parametros)
                    {
                        cmd.Parameters.Add(parametro);
                    }
                    // Same row-count rule as the overload above: zero affected rows or -1 give
                    // false.
                    return (cmd.ExecuteNonQuery() > 0);
                }
            }
            catch (ArgumentException ex)
            {
                ex.HelpLink = Mensajes.SQL;
                throw new Exception(ex.Message, ex);
            }
            catch (SqlException ex)
            {
                ex.HelpLink = Mensajes.SQL;
                throw new Exception(ex.Message, ex);
            }
        }

        /// <summary>
        /// Define la StringConexion de los adapatadores.
        /// </summary>
        /// <param name="conexion">Conexión a partir de la cual se definirá la cadena de conexión.</param>
        private void StringConexion(Conexion conexion)
        {
            // The result goes into the static conexionString, so it changes the default for every
            // instance and subclass at once. This applies to every later call that uses it.
            SqlConnectionStringBuilder cadena = new SqlConnectionStringBuilder();
            // A null conexion raises NullReferenceException here.
            if (!conexion.seguridadIntegrada)
            {
                // Encrypt is set only in this branch.
                cadena.PersistSecurityInfo = true;
                cadena.Encrypt = false;
                cadena.DataSource = conexion.servidor;
                cadena.InitialCatalog = conexion.baseDeDatos;
                cadena.UserID = conexion.usuario;
                cadena.Password = conexion.password;
            }
            else
            {
                // usuario and password are ignored in this branch. Encrypt keeps the builder
                // default.
                cadena.IntegratedSecurity = true;
                cadena.DataSource = conexion.servidor;
                cadena.InitialCatalog = conexion.baseDeDatos;
            }
            conexionString = cadena.ConnectionString;

        }

        /// <summary>
        /// Actualiza la conexión por defecto de todos los adaptadores.
        /// </summary>
        /// <param name="conexion">Nueva conexión que se le aplicará a los objetos.</param>
        public void ActualizarStringConexion(Conexion conexion)
        {
            // Any instance can call this, and the effect is global through the static property.
            StringConexion(conexion);
        }

    }
}
