/*
 * Reads and writes detail lines in Cb_Interfaz_Notas_Detalle. Each line is identified by Empresa,
 * Nota and Linea, and the shared Cols record serves both as the input to writes and as the output
 * of ListKey. Guardar inserts exactly the key the caller put in Cols and does not call
 * Next_Identity; Next_Identity here runs a procedure with no parameters and returns the first
 * value of its result. Listar narrows the rows by company and note number and fills ColsList with
 * one record per line. Failures come back as false, or -1 from Next_Identity, with MsgError set,
 * and most of them are also logged through Save_Msg.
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
    /// Shares TManagerTable with TCBInterfazNotas and follows the same pattern, keyed on three
    /// columns instead of four.
    /// </summary>
    public class TCBInterfazNotasDetalle : TManagerTable
    {
        /// <summary>
        /// This is the current line. Callers set Empresa, Nota and Linea before calling Modificar,
        /// Eliminar, ListKey or Guardar. ListKey replaces it with the found row, and after Listar
        /// it refers to the last row.
        /// </summary>
        public TRegCBInterfazNotasDetalle Cols { get; set; }
        /// <summary>
        /// Filled by Listar. It is kept unchanged when Listar returns no rows or fails.
        /// </summary>
        public List<TRegCBInterfazNotasDetalle> ColsList { get; set; }

        /// <summary>
        /// Cols and ColsList start as empty objects, not null, and MsgError starts as an empty
        /// string.
        /// </summary>
        public TCBInterfazNotasDetalle(Acceso_Generico pConexion) : base(pConexion)
        {
            Cols = new TRegCBInterfazNotasDetalle();
            ColsList = new List<TRegCBInterfazNotasDetalle>();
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
                // The five non-key columns are set, and Empresa, Nota and Linea only locate the
                // row. Changing any of these three in Cols before the call makes the update target
                // a different line.
                TUpdate query = new TUpdate(this._Transaccion.Conexion);
                query.Table = "Cb_Interfaz_Notas_Detalle";
                query.SetValue("CtaContable", new TValue(Cols.CtaContable));
                query.SetValue("Credito", new TValue(Cols.Credito));
                query.SetValue("Monto", new TValue(Cols.Monto));
                query.SetValue("Descripcion", new TValue(Cols.Descripcion));
                query.SetValue("Centro_Costo", new TValue(Cols.Centro_Costo));
                query.Where(new TField("Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
                query.Where(new TField("Nota"), OperadoresFiltros.Igual, new TValue(Cols.Nota));
                query.Where(new TField("Linea"), OperadoresFiltros.Igual, new TValue(Cols.Linea));
                // A false result from Execute is logged and stored in MsgError, and the method
                // returns false rather than throwing.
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
                // Exceptions become false, with their message kept in MsgError.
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
                // Removes the single line given by the three key fields of Cols. Each field is an
                // equality filter, so all three must be set.
                TDelete query = new TDelete(this._Transaccion.Conexion);
                query.Table = "Cb_Interfaz_Notas_Detalle";
                query.Where(new TField("Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
                query.Where(new TField("Nota"), OperadoresFiltros.Igual, new TValue(Cols.Nota));
                query.Where(new TField("Linea"), OperadoresFiltros.Igual, new TValue(Cols.Linea));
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
                // Selects all eight columns under alias A and filters on the full three-column
                // key.
                TQuery query = new TQuery(this._Transaccion.Conexion);
                query.Selected(new TField("A", "Empresa"));
                query.Selected(new TField("A", "Nota"));
                query.Selected(new TField("A", "Linea"));
                query.Selected(new TField("A", "CtaContable"));
                query.Selected(new TField("A", "Credito"));
                query.Selected(new TField("A", "Monto"));
                query.Selected(new TField("A", "Descripcion"));
                query.Selected(new TField("A", "Centro_Costo"));
                query.From(new TFrom("Cb_Interfaz_Notas_Detalle", "A", true));
                query.Where(new TField("A", "Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
                query.Where(new TField("A", "Nota"), OperadoresFiltros.Igual, new TValue(Cols.Nota));
                query.Where(new TField("A", "Linea"), OperadoresFiltros.Igual, new TValue(Cols.Linea));
                // A failed Open takes the else branch and logs the query's error. A successful
                // Open with no rows takes the inner else branch.
                if (query.Open())
                {
                    if (query.RowCount > 0)
                    {
                        // When rows are found, the earlier data is cleared before the new table is
                        // added, so Record_Load reads this query's rows from Tables[0]. Only the
                        // first row is loaded into Cols.
                        _Eof = false;
                        Clear();
                        _Data.Tables.Add(query.Data);
                        Record_Load();
                        return true;
                    }
                    else
                    {
                        // The fixed text is logged, and MsgError takes the query's own message for
                        // the miss.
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
                // No counter is requested, so Cols.Nota and Cols.Linea must already hold the
                // intended key when this is called.
                TInsert query = new TInsert(this._Transaccion.Conexion);
                query.Table = "Cb_Interfaz_Notas_Detalle";
                // All eight columns are inserted, including the three key columns taken as they
                // are from Cols.
                query.Into("Empresa", new TValue(Cols.Empresa));
                query.Into("Nota", new TValue(Cols.Nota));
                query.Into("Linea", new TValue(Cols.Linea));
                query.Into("CtaContable", new TValue(Cols.CtaContable));
                query.Into("Credito", new TValue(Cols.Credito));
                query.Into("Monto", new TValue(Cols.Monto));
                query.Into("Descripcion", new TValue(Cols.Descripcion));
                query.Into("Centro_Costo", new TValue(Cols.Centro_Costo));
                // On failure the error is logged under the method name and copied to MsgError, and
                // false is returned.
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
                // Builds the same eight-column select as ListKey, but its filters come from pParam
                // instead of Cols.
                TQuery query = new TQuery(this._Transaccion.Conexion);

                query.Selected(new TField("A", "Empresa"));
                query.Selected(new TField("A", "Nota"));
                query.Selected(new TField("A", "Linea"));
                query.Selected(new TField("A", "CtaContable"));
                query.Selected(new TField("A", "Credito"));
                query.Selected(new TField("A", "Monto"));
                query.Selected(new TField("A", "Descripcion"));
                query.Selected(new TField("A", "Centro_Costo"));
                query.From(new TFrom("Cb_Interfaz_Notas_Detalle", "A", true));
                // An Empresa of zero or less adds no filter, and neither does a null or empty
                // Numero, which is matched against the Nota column. For example, Empresa 2 and
                // Numero "15" return every line of that note, and when both are empty every line
                // in the table is returned. Linea is never filtered here.
                if (pParam.Empresa > 0)
                {
                    query.Where(new TField("A", "Empresa"), OperadoresFiltros.Igual, new TValue(pParam.Empresa));
                }
                if (pParam.Numero != null && pParam.Numero != "")
                {
                    query.Where(new TField("A", "Nota"), OperadoresFiltros.Igual, new TValue(pParam.Numero));
                }
                if (query.Open())
                {
                    if (query.RowCount > 0)
                    {
                        _Eof = false;
                        Clear();
                        _Data.Tables.Add(query.Data);
                        // Record_Load_List empties ColsList first, so repeated calls do not keep
                        // lines from earlier results.
                        Record_Load_List();
                        return true;
                    }
                    else
                    {
                        // No rows sets MsgError without calling Save_Msg and leaves ColsList as it
                        // was.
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
            // Each row passes through Record_Col, which also reassigns Cols, so ColsList ends with
            // the same object that Cols then refers to.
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
            // Assumes at least one row is present. ListKey checks RowCount before calling this.
            Cols = Record_Col(this._Data.Tables[0].Rows[0]);
        }

        /// <summary>
        /// Asigna los valores seleccionados desde la base de datos al registro modelo.
        /// </summary>
        /// <param name="pItem">registro con los datos de la columnas ya cargados, para ser asignados en el registro modelo.</param>
        private TRegCBInterfazNotasDetalle Record_Col(System.Data.DataRow pItem)
        {
            // Replaces Cols with a new record on every call and returns that record.
            Cols = new TRegCBInterfazNotasDetalle();
            // Field<T> throws InvalidCastException for DBNull in the int, bool or double columns,
            // or when a column's stored type differs from T; Monto is read here as double. Such an
            // exception is caught by ListKey or Listar, which return false.
            Cols.Empresa = pItem.Field<int>("Empresa");
            Cols.Nota = pItem.Field<string>("Nota");
            Cols.Linea = pItem.Field<int>("Linea");
            Cols.CtaContable = pItem.Field<int>("CtaContable");
            Cols.Credito = pItem.Field<bool>("Credito");
            Cols.Monto = pItem.Field<double>("Monto");
            Cols.Descripcion = pItem.Field<string>("Descripcion");
            Cols.Centro_Costo = pItem.Field<int>("Centro_Costo");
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
                // Starts at -1, so any path that does not read a counter returns -1.
                int consecutivo = -1;
                TStoreProcedure spConsecutivoNota = new TStoreProcedure(this._Transaccion.Conexion);

                spConsecutivoNota.ResultData = true;
                // The procedure is called with no parameters, so the counter it returns does not
                // depend on Cols.
                spConsecutivoNota.SpName = "PL_Consecutivo";
                if (spConsecutivoNota.Execute())
                {
                    spConsecutivoNota.Data.TableName = "Consecutivo";
                    // Clear drops the Consecutivo table of an earlier call, whose name this one would
                    // repeat.
                    Clear();
                    this._Data.Tables.Add(spConsecutivoNota.Data);
                    // The first column of the first row is read as int. An empty result or a
                    // non-int column throws and is turned into -1 by the catch.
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
                // An exception gives the same -1 as a failed execution, with the message stored in
                // MsgError.
                Mensajes.Metodos.Save_Msg(this, ex.Message, "Next_Identity");
                base.MsgError = ex.Message;
                return -1;
            }
        }
    }
}
