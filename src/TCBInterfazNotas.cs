/*
 * Reads and writes rows of the Cb_Interfaz_Notas table through the query builders of the data
 * access layer, using the shared Cols record both as the input to writes and as the output of
 * single-row reads. Guardar first gets the next counter from a stored procedure through
 * Next_Identity, stores it in Cols.ID and then inserts. Modificar, Eliminar and ListKey all find a
 * row by the four columns Empresa, ID, Tipo and Cuenta. Listar applies optional filters and fills
 * ColsList with one record per returned row. Public methods catch exceptions and report failure by
 * returning false, or -1 from Next_Identity, with MsgError set; most failure paths also log
 * through Save_Msg.
 */
using WELVAVEX.AccesoTablas;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using WELVAVEX.Mensajes;

namespace WELVAVEX.Bancos
{
    /// <summary>
    /// _Transaccion, _Data, _Eof, Clear and MsgError are not declared here and come from
    /// TManagerTable; one instance holds a single current record in Cols at a time.
    /// </summary>
    public class TCBInterfazNotas : TManagerTable
    {
        /// <summary>
        /// Callers fill the key and value fields of this record before calling Modificar, Eliminar,
        /// ListKey or Guardar. ListKey replaces it with a new instance holding the row it found,
        /// and Record_Col reassigns it as well, so after Listar it refers to the record of the last
        /// row.
        /// </summary>
        public TRegCBInterfazNotas Cols { get; set; }
        /// <summary>
        /// Holds the results of Listar. It is left untouched when Listar finds no rows or fails, so
        /// it may still hold an earlier result.
        /// </summary>
        public List<TRegCBInterfazNotas> ColsList { get; set; }

        /// <summary>
        /// The connection is handed to TManagerTable. Cols and ColsList start as empty objects
        /// rather than null, so callers can set fields and read the list straight away, and
        /// MsgError starts empty.
        /// </summary>
        public TCBInterfazNotas(Acceso_Generico pConexion) : base(pConexion)
        {
            Cols = new TRegCBInterfazNotas();
            ColsList = new List<TRegCBInterfazNotas>();
            base.MsgError = "";
        }

        /// <summary>
        /// Persiste la modificación del registro.
        /// </summary>
        /// <returns>true, si la operación fue exitosa, caso contrario false.</returns>
        public bool Modificar()
        {
            try
            {
                bool resultado = true;
                // Only the six non-key columns are set, and the four key columns are matched in
                // the WHERE clause. If Cols.Empresa, ID, Tipo or Cuenta is changed before the
                // call, the update targets another row rather than rewriting the key.
                TUpdate query = new TUpdate(this._Transaccion.Conexion);
                query.Table = "Cb_Interfaz_Notas";
                query.SetValue("Fecha", new TValue(Cols.Fecha));
                query.SetValue("Monto", new TValue(Cols.Monto));
                query.SetValue("Concepto", new TValue(Cols.Concepto));
                query.SetValue("Terminado", new TValue(Cols.Terminado));
                query.SetValue("Modulo", new TValue(Cols.Modulo));
                query.SetValue("IDDocum", new TValue(Cols.IDDocum));
                query.Where(new TField("Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
                query.Where(new TField("ID"), OperadoresFiltros.Igual, new TValue(Cols.ID));
                query.Where(new TField("Tipo"), OperadoresFiltros.Igual, new TValue(Cols.Tipo));
                query.Where(new TField("Cuenta"), OperadoresFiltros.Igual, new TValue(Cols.Cuenta));
                // A false result from Execute is logged under the method name and copied to
                // MsgError, but the method still returns normally, so callers must check the
                // returned bool.
                if (!query.Execute())
                {
                    Mensajes.Metodos.Save_Msg(this, query.MSG_Error, "Modificar");
                    base.MsgError = query.MSG_Error;
                    resultado = false;
                }

                return resultado;
            }
            catch (Exception ex)
            {
                // Any exception becomes false, with its message kept in MsgError, so nothing
                // propagates to the caller.
                Mensajes.Metodos.Save_Msg(this, ex.Message, "Modificar");
                base.MsgError = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Elimina el registro
        /// </summary>
        /// <returns>True, si la operación fue exitosa, caso contrario false.</returns>
        public bool Eliminar()
        {
            try
            {
                bool resultado = true;
                // Deletes by the same four-column key as Modificar and ListKey. All four Cols
                // fields must hold the target row's values, because each one is an equality
                // filter.
                TDelete query = new TDelete(this._Transaccion.Conexion);
                query.Table = "Cb_Interfaz_Notas";
                query.Where(new TField("Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
                query.Where(new TField("ID"), OperadoresFiltros.Igual, new TValue(Cols.ID));
                query.Where(new TField("Tipo"), OperadoresFiltros.Igual, new TValue(Cols.Tipo));
                query.Where(new TField("Cuenta"), OperadoresFiltros.Igual, new TValue(Cols.Cuenta));
                if (!query.Execute())
                {
                    Mensajes.Metodos.Save_Msg(this, query.MSG_Error, "Eliminar");
                    base.MsgError = query.MSG_Error;
                    resultado = false;
                }

                return resultado;
            }
            catch (Exception ex)
            {
                Mensajes.Metodos.Save_Msg(this, ex.Message, "Eliminar");
                base.MsgError = ex.Message;
                return false;
            }
        }


        /// <summary>
        /// Filtro para seleccionar un registro.
        /// </summary>
        /// <returns>true, si el resultado fue exitoso, caso contrario false</returns>
        public bool ListKey()
        {
            try
            {
                // Selects all ten columns under alias A and filters on the full four-column key,
                // so only rows that share that exact key are returned.
                TQuery query = new TQuery(this._Transaccion.Conexion);
                query.Selected(new TField("A", "Empresa"));
                query.Selected(new TField("A", "ID"));
                query.Selected(new TField("A", "Tipo"));
                query.Selected(new TField("A", "Cuenta"));
                query.Selected(new TField("A", "Fecha"));
                query.Selected(new TField("A", "Monto"));
                query.Selected(new TField("A", "Concepto"));
                query.Selected(new TField("A", "Terminado"));
                query.Selected(new TField("A", "Modulo"));
                query.Selected(new TField("A", "IDDocum"));
                query.From(new TFrom("Cb_Interfaz_Notas", "A", true));
                query.Where(new TField("A", "Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
                query.Where(new TField("A", "ID"), OperadoresFiltros.Igual, new TValue(Cols.ID));
                query.Where(new TField("A", "Tipo"), OperadoresFiltros.Igual, new TValue(Cols.Tipo));
                query.Where(new TField("A", "Cuenta"), OperadoresFiltros.Igual, new TValue(Cols.Cuenta));
                // A failed Open is handled apart from a successful query that returns no rows: the
                // first logs the query's error, and the second logs a fixed text.
                if (query.Open())
                {
                    if (query.RowCount > 0)
                    {
                        // When rows are found, the Eof flag is cleared and the new table is added
                        // after Clear, so it becomes Tables[0], which Record_Load reads. Only the
                        // first row goes into Cols, even if several rows match.
                        _Eof = false;
                        Clear();
                        _Data.Tables.Add(query.Data);
                        Record_Load();
                        return true;
                    }
                    else
                    {
                        // With no match, the logged text is fixed and MsgError takes the query's
                        // own message for the miss.
                        Mensajes.Metodos.Save_Msg(this, "No se encontró el registro", "ListKey");
                        base.MsgError = query.MSG_Error;
                        return false;
                    }
                }
                else
                {
                    Mensajes.Metodos.Save_Msg(this, query.MSG_Error, "ListKey");
                    base.MsgError = query.MSG_Error;
                    return false;
                }
            }
            catch (Exception ex)
            {
                Mensajes.Metodos.Save_Msg(this, ex.Message, "ListKey");
                base.MsgError = ex.Message;
                return false;
            }
        }


        /// <summary>
        /// Persiste el nuevo registro. 
        /// </summary>
        /// <returns>true, si el resultado es exitoso, caso contrario false</returns>
        public bool Guardar()
        {
            try
            {
                bool resultado = true;
                TInsert query = new TInsert(this._Transaccion.Conexion);
                // If the counter fails, Next_Identity returns -1, after logging the reason and
                // leaving it in MsgError, and nothing is inserted.
                Cols.ID = Convert.ToString(Next_Identity());
                // The check compares the string form, because the int from Next_Identity was
                // converted above. For example, a counter of 57 gives Cols.ID "57", and a failure
                // gives "-1".
                if (Cols.ID == "-1")
                {
                    return false;
                }
                // By this point the counter is already held in Cols.ID, so clearing the data that
                // Next_Identity loaded loses nothing needed for the insert.
                this._Data.Clear();
                query.Table = "Cb_Interfaz_Notas";
                // Empresa must be set before Guardar is called, because Next_Identity already
                // passed it to the counter procedure and it is inserted here together with the new
                // ID.
                query.Into("Empresa", new TValue(Cols.Empresa));
                query.Into("ID", new TValue(Cols.ID));
                query.Into("Tipo", new TValue(Cols.Tipo));
                query.Into("Cuenta", new TValue(Cols.Cuenta));
                query.Into("Fecha", new TValue(Cols.Fecha));
                query.Into("Monto", new TValue(Cols.Monto));
                query.Into("Concepto", new TValue(Cols.Concepto));
                query.Into("Terminado", new TValue(Cols.Terminado));
                query.Into("Modulo", new TValue(Cols.Modulo));
                query.Into("IDDocum", new TValue(Cols.IDDocum));
                // If the insert fails, Cols.ID still holds the counter value read above. A later
                // call to Guardar asks Next_Identity again.
                if (!query.Execute())
                {
                    Mensajes.Metodos.Save_Msg(this, query.MSG_Error, "Guardar");
                    base.MsgError = query.MSG_Error;
                    resultado = false;
                }

                return resultado;
            }
            catch (Exception ex)
            {
                Mensajes.Metodos.Save_Msg(this, ex.Message, "Guardar");
                base.MsgError = ex.Message;
                return false;
            }
        }


        /// <summary>
        /// Realiza la selección de todos los registros.
        /// </summary>
        /// <param name="pParam">Criterios de filtro para la selección.</param>
        /// <returns>True, si el resultado es exitoso, caso contrario false.</returns>
        public bool Listar(ParamFilter pParam)
        {
            try
            {
                TQuery query = new TQuery(this._Transaccion.Conexion);

                query.Selected(new TField("A", "Empresa"));
                query.Selected(new TField("A", "ID"));
                query.Selected(new TField("A", "Tipo"));
                query.Selected(new TField("A", "Cuenta"));
                query.Selected(new TField("A", "Fecha"));
                query.Selected(new TField("A", "Monto"));
                query.Selected(new TField("A", "Concepto"));
                query.Selected(new TField("A", "Terminado"));
                query.Selected(new TField("A", "Modulo"));
                query.Selected(new TField("A", "IDDocum"));
                query.From(new TFrom("Cb_Interfaz_Notas", "A", true));
                // Each filter is added only when it is given: an Empresa or Id of zero or less, or
                // a null or empty Tipo, adds no condition. For example, Empresa 3, Id 0 and Tipo
                // "" filter on Empresa alone, and when all three are empty the whole table is
                // returned. Cuenta is never filtered here.
                if (pParam.Empresa > 0)
                {
                    query.Where(new TField("A", "Empresa"), OperadoresFiltros.Igual, new TValue(pParam.Empresa));
                }
                if (pParam.Id > 0)
                {
                    query.Where(new TField("A", "ID"), OperadoresFiltros.Igual, new TValue(pParam.Id));
                }
                if (pParam.Tipo != null && pParam.Tipo != "")
                {
                    query.Where(new TField("A", "Tipo"), OperadoresFiltros.Igual, new TValue(pParam.Tipo));
                }
                if (query.Open())
                {
                    if (query.RowCount > 0)
                    {
                        _Eof = false;
                        Clear();
                        _Data.Tables.Add(query.Data);
                        // Record_Load_List empties ColsList first, so calling Listar twice on one
                        // instance leaves only the second result.
                        Record_Load_List();
                        return true;
                    }
                    else
                    {
                        // An empty result sets MsgError without calling Save_Msg. ColsList and the
                        // loaded data keep whatever an earlier call left in them.
                        base.MsgError = "No hay datos por mostrar";
                        return false;
                    }

                }
                else
                {
                    Mensajes.Metodos.Save_Msg(this, query.MSG_Error, "Listar");
                    base.MsgError = query.MSG_Error;
                    return false;
                }

            }
            catch (Exception ex)
            {
                Mensajes.Metodos.Save_Msg(this, ex.Message, "Listar");
                base.MsgError = ex.Message;
                return false;
            }

        }

        /// <summary>
        /// Asigna los valores seleccionados desde la base de datos a la lista de registros modelo.
        /// </summary>
        private void Record_Load_List()
        {
            ColsList.Clear();
            // Record_Col reassigns Cols for every row, so after the loop Cols and the last element
            // of ColsList are the same object.
            foreach (System.Data.DataRow item in this._Data.Tables[0].Rows)
            {
                ColsList.Add(Record_Col(item));
            }
        }

        /// <summary>
        /// Asigna los valores seleccionados desde la base de datos al registro modelo.
        /// </summary>
        private void Record_Load()
        {
            // Reads Rows[0] without checking the count. ListKey calls this only after RowCount has
            // been found to be above zero.
            Cols = Record_Col(this._Data.Tables[0].Rows[0]);
        }

        /// <summary>
        /// Asigna los valores seleccionados desde la base de datos al registro modelo.
        /// </summary>
        /// <param name="pItem">registro con los datos de la columnas ya cargados, para ser asignados en el registro modelo.</param>
        private TRegCBInterfazNotas Record_Col(System.Data.DataRow pItem)
        {
            // Writes into Cols rather than into a local variable, so each call replaces the
            // current record, and the same instance is returned for the caller to store.
            Cols = new TRegCBInterfazNotas();
            // Field<T> throws InvalidCastException when a column read as int, DateTime, decimal or
            // bool holds DBNull, or when the stored type differs from T; string columns return
            // null for DBNull. Such an exception is caught by ListKey or Listar, which return
            // false, and Cols is left as a partly filled new record.
            Cols.Empresa = pItem.Field<int>("Empresa");
            Cols.ID = pItem.Field<string>("ID");
            Cols.Tipo = pItem.Field<string>("Tipo");
            Cols.Cuenta = pItem.Field<int>("Cuenta");
            Cols.Fecha = pItem.Field<DateTime>("Fecha");
            Cols.Monto = pItem.Field<decimal>("Monto");
            Cols.Concepto = pItem.Field<string>("Concepto");
            Cols.Terminado = pItem.Field<bool>("Terminado");
            Cols.Modulo = pItem.Field<int>("Modulo");
            Cols.IDDocum = pItem.Field<string>("IDDocum");
            return Cols;
        }


        /// <summary>
        /// Obtiene el siguiente identity de Notas Complementarias
        /// </summary>
        /// <returns>El contador de notas</returns>
        public int Next_Identity()
        {
            try
            {
                int consecutivo = -1;
                TStoreProcedure spConsecutivoNota = new TStoreProcedure(this._Transaccion.Conexion);

                // The procedure runs with ResultData set, and its rows are then read back through
                // Data.
                spConsecutivoNota.ResultData = true;
                spConsecutivoNota.SpName = "CB_SigContadorWEB";
                // Two input parameters are passed in this order: the company from Cols.Empresa and
                // a fixed counter label. Cols.Empresa must therefore be set before the call.
                spConsecutivoNota.Param(new TValue(Cols.Empresa), TTipoParamSP.In);
                spConsecutivoNota.Param(new TValue("AUXILIARES"), TTipoParamSP.In);
                if (spConsecutivoNota.Execute())
                {
                    // The result table is named before it is added, so _Data holds it under that
                    // name.
                    spConsecutivoNota.Data.TableName = "Consecutivo";
                    // Clear drops the Consecutivo table of an earlier call, whose name this one would
                    // repeat.
                    Clear();
                    this._Data.Tables.Add(spConsecutivoNota.Data);
                    // The counter is the first column of the first row, read as int. An empty
                    // result throws IndexOutOfRangeException and a non-int column throws
                    // InvalidCastException; both reach the catch below and give -1.
                    consecutivo = spConsecutivoNota.Data.Rows[0].Field<int>(0);
                }
                else
                {
                    Mensajes.Metodos.Save_Msg(this, spConsecutivoNota.MSG_Error, "Next_Identity");
                    base.MsgError = spConsecutivoNota.MSG_Error;
                    consecutivo = -1;
                }

                return consecutivo;
            }
            catch (Exception ex)
            {
                // An exception returns the same -1 as a failed execution, so Guardar stops before
                // inserting in both cases.
                Mensajes.Metodos.Save_Msg(this, ex.Message, "Next_Identity");
                base.MsgError = ex.Message;
                return -1;
            }
        }
    }
}
