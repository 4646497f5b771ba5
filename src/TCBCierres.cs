/*
 * Maps the CB_Cierres table onto TRegCierres records. Cols carries the values each operation uses
 * and receives a single loaded row, while ColsList receives the rows of a listing. Every operation
 * builds its statement on the connection held by _Transaccion. Failure is reported by returning
 * false (-1 for Next_Identity), with the reason in MsgError and, in most paths, also logged
 * through Metodos.Save_Msg. Reads follow one path: Clear empties _Data, the query result is added
 * as its first table, and Record_Col turns rows into records. Callers must fill the relevant
 * fields of Cols before calling a method, and read results from Cols or ColsList afterwards.
 */
namespace WELVAVEX.Bancos
{
    using System;
    using System.Collections.Generic;
    using WELVAVEX.AccesoTablas;
    using System.Data;
    using WELVAVEX.Mensajes;
    /// <summary>
    /// Clase para la tabla  = CB_Cierres
    /// </summary>
    public class TCBCierres : TManagerTable
    {
        /// <summary>
        /// Registro de la tabla en uso.
        /// </summary>
        public TRegCierres Cols { get; set; }
        /// <summary>
        /// Lista de registros de la tabla en uso.
        /// </summary>
        public List<TRegCierres> ColsList { get; set; }
        /// <summary>
        /// Nuevo tabla 
        /// </summary>
        /// <param name="pConexion">Conexion de tipo Acceso</param>
        public TCBCierres(Acceso_Generico pConexion)
            : base(pConexion)
        {
            // Cols starts as a fresh record, so every method that reads Cols before any load still
            // finds an instance, holding whatever defaults TRegCierres has.
            Cols = new TRegCierres();
            ColsList = new List<TRegCierres>();
            MsgError = "";
           

        }
        /// <summary>
        /// Registro de la tabla CB_Cierres de la tabla en uso.
        /// </summary>
        /// <returns>bool.</returns>
        public bool Modificar()
        {
            try
            {
                bool pResult = true;

                // Only usuario, activo and Fecha_Actualizacion are written. empresa, fecha and
                // tipo appear only in the WHERE clause, so they select the row and are never
                // changed here. Changing one of them takes Eliminar followed by Guardar.
                TUpdate pUpdate = new TUpdate(this._Transaccion.Conexion);
                pUpdate.Table = "CB_Cierres";

                pUpdate.SetValue("usuario", new TValue(Cols.usuario));
                pUpdate.SetValue("activo", new TValue(Cols.activo));
                pUpdate.SetValue("Fecha_Actualizacion", new TValue(Cols.Fecha_Actualizacion));
                pUpdate.Where(new TField("empresa"), OperadoresFiltros.Igual, new TValue(Cols.empresa));
                pUpdate.Where(new TField("fecha"), OperadoresFiltros.Igual, new TValue(Cols.fecha));
                pUpdate.Where(new TField("tipo"), OperadoresFiltros.Igual, new TValue(Cols.tipo));

                if (!pUpdate.Execute())
                {
                    // A false from Execute and a thrown exception end the same way, with false
                    // returned and the message in both the log and MsgError.
                    Metodos.Save_Msg(this, pUpdate.MSG_Error, "Modificar");
                    this.MsgError = pUpdate.MSG_Error;
                    pResult = false;
                }

                return pResult;
            }
            catch (Exception ex)
            {
                Metodos.Save_Msg(this, ex.Message, "Modificar");
                this.MsgError = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Eliminar uno o varios registro en la tabla CB_Cierres de la tabla en uso.
        /// </summary>
        /// <returns>bool.</returns>
        public bool Eliminar()
        {
            try
            {
                bool pResult = true;

                TDelete pDelete = new TDelete(this._Transaccion.Conexion);
                pDelete.Table = "CB_Cierres";
                // The filter uses the same three key columns as Modificar and ListKey, so Cols
                // must hold the key of the row to remove before the call.
                pDelete.Where(new TField("empresa"), OperadoresFiltros.Igual, new TValue(Cols.empresa));
                pDelete.Where(new TField("fecha"), OperadoresFiltros.Igual, new TValue(Cols.fecha));
                pDelete.Where(new TField("tipo"), OperadoresFiltros.Igual, new TValue(Cols.tipo));

                if (!pDelete.Execute())
                {
                    Metodos.Save_Msg(this, pDelete.MSG_Error, "Eliminar");
                    this.MsgError = pDelete.MSG_Error;
                    pResult = false;
                }

                return pResult;
            }
            catch (Exception ex)
            {
                Metodos.Save_Msg(this, ex.Message, "Eliminar");
                this.MsgError = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Cargar el registro indicado en la 
        /// </summary>
        /// <returns>bool.</returns>
        public bool ListKey()
        {
            try
            {
                TQuery pQuery = new TQuery(this._Transaccion.Conexion);
                pQuery.Selected(new TField("A", "empresa"));
                pQuery.Selected(new TField("A", "fecha"));
                pQuery.Selected(new TField("A", "tipo"));
                pQuery.Selected(new TField("A", "usuario"));
                pQuery.Selected(new TField("A", "activo"));
                pQuery.Selected(new TField("A", "Fecha_Actualizacion"));
                pQuery.From(new TFrom("CB_Cierres", "A", true));
                pQuery.Where(new TField("A", "empresa"), OperadoresFiltros.Igual, new TValue(Cols.empresa));
                pQuery.Where(new TField("A", "fecha"), OperadoresFiltros.Igual, new TValue(Cols.fecha));
                pQuery.Where(new TField("A", "tipo"), OperadoresFiltros.Igual, new TValue(Cols.tipo));

                // Zero rows and a failed Open both return false. Only MsgError, together with the
                // log, tells the two cases apart.
                if (pQuery.Open())
                {
                    if (pQuery.RowCount > 0)
                    {
                        this._Eof = false;
                        // Clear runs before the table is added, so the result becomes Tables[0] of
                        // _Data, which is the table Record_Load reads.
                        this.Clear();
                        this._Data.Tables.Add(pQuery.Data);
                        Record_Load();
                        return true;
                    }
                    else
                    {
                        Metodos.Save_Msg(this, "No se encontró el registro", "ListKey");
                        // For a missing row, the logged text is a fixed not-found message, while
                        // MsgError takes the query's own message instead.
                        this.MsgError = pQuery.MSG_Error;
                        return false;
                    }
                }
                else
                {
                    Metodos.Save_Msg(this, pQuery.MSG_Error, "ListKey");
                    this.MsgError = pQuery.MSG_Error;
                    return false;
                }


            }
            catch (Exception ex)
            {
                Metodos.Save_Msg(this, ex.Message, "ListKey");
                this.MsgError = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Registro de la tabla CB_Cierres de la tabla en uso.
        /// </summary>
        /// <returns>bool.</returns>
        public bool Guardar()
        {
            try
            {
                bool pResult = true;

                // All six columns come straight from Cols, so the caller sets the key and every
                // data field, including Fecha_Actualizacion, before calling.
                TInsert pInsert = new TInsert(this._Transaccion.Conexion);
                pInsert.Table = "CB_Cierres";
                pInsert.Into("empresa", new TValue(Cols.empresa));
                pInsert.Into("fecha", new TValue(Cols.fecha));
                pInsert.Into("tipo", new TValue(Cols.tipo));
                pInsert.Into("usuario", new TValue(Cols.usuario));
                pInsert.Into("activo", new TValue(Cols.activo));
                pInsert.Into("Fecha_Actualizacion", new TValue(Cols.Fecha_Actualizacion));

                if (!pInsert.Execute())
                {
                    Metodos.Save_Msg(this, pInsert.MSG_Error, "Guardar");
                    this.MsgError = pInsert.MSG_Error;
                    pResult = false;
                }

                return pResult;
            }
            catch (Exception ex)
            {
                Metodos.Save_Msg(this, ex.Message, "Guardar");
                this.MsgError = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Lista CB_Cierres.
        /// </summary>
        /// <returns>bool.</returns>
        public bool Listar(ParamFilter pParam)
        {
            try
            {
                TQuery pQuery = new TQuery(this._Transaccion.Conexion);

                pQuery.Selected(new TField("A", "empresa"));
                pQuery.Selected(new TField("A", "fecha"));
                pQuery.Selected(new TField("A", "tipo"));
                pQuery.Selected(new TField("A", "usuario"));
                pQuery.Selected(new TField("A", "activo"));
                pQuery.Selected(new TField("A", "Fecha_Actualizacion"));
                pQuery.From(new TFrom("CB_Cierres", "A", true));

                // Each filter is optional. Empresa counts only above zero, Fecha only when it
                // differs from the sentinel date that Record_Col also uses as its default, and
                // Tipo only when it is non-empty. With no filters set, every row of CB_Cierres is
                // listed.
                if (pParam.Empresa > 0)
                {
                    pQuery.Where(new TField("A", "empresa"), OperadoresFiltros.Igual, new TValue(pParam.Empresa));
                }
                if (pParam.Fecha != new DateTime(1900, 01, 01))
                {
                    // Only the date part goes into the filter, as an eight-digit yyyyMMdd string,
                    // so any time of day in pParam.Fecha is ignored.
                    pQuery.Where(new TField("A", "fecha"), OperadoresFiltros.Igual, new TValue(String.Format("{0:yyyyMMdd}", pParam.Fecha)));
                }
                if (pParam.Tipo != null && pParam.Tipo != "")
                {
                    pQuery.Where(new TField("A", "tipo"), OperadoresFiltros.Igual, new TValue(pParam.Tipo));
                }

                if (pQuery.Open())
                {
                    if (pQuery.RowCount > 0)
                    {
                        this._Eof = false;
                        this.Clear();
                        this._Data.Tables.Add(pQuery.Data);
                        // After this load, ColsList holds one record per row and Cols holds the
                        // last row, as described on Record_Load_List.
                        Record_Load_List();
                        return true;
                    }
                    else
                    {

                        // Unlike ListKey, an empty result is not logged. MsgError is set and false
                        // is returned, and ColsList keeps the rows of any earlier call.
                        this.MsgError = "No hay datos por mostrar";
                        return false;
                    }
                }
                else
                {
                    Metodos.Save_Msg(this, pQuery.MSG_Error, "Listar");
                    this.MsgError = pQuery.MSG_Error;
                    return false;
                }


            }
            catch (Exception ex)
            {
                Metodos.Save_Msg(this, ex.Message, "Listar");
                this.MsgError = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Listar la ultima fecha de cierre 
        /// </summary>
        /// <returns>bool.</returns>
        public bool ObtenerUltimaFechaCierre()
        {
            try
            {
                TQuery pQuery = new TQuery(this._Transaccion.Conexion);
                // The maximum is aliased as fecha so that Record_Col finds a column of that name.
                // It is filtered by Cols.empresa and Cols.tipo only, so Cols.fecha plays no part.
                pQuery.Selected(new TMax(new TField("A", "fecha"), "fecha"));
                pQuery.From(new TFrom("CB_Cierres", "A", true));
                pQuery.Where(new TField("A", "empresa"), OperadoresFiltros.Igual, new TValue(Cols.empresa));
                pQuery.Where(new TField("A", "tipo"), OperadoresFiltros.Igual, new TValue(Cols.tipo));

                if (pQuery.Open())
                {
                    if (pQuery.RowCount > 0)
                    {
                        this._Eof = false;
                        this.Clear();
                        this._Data.Tables.Add(pQuery.Data);
                        // The result has a single column, so Record_Col replaces Cols with a
                        // record whose empresa is 0, tipo and usuario are empty, activo is false
                        // and Fecha_Actualizacion is the sentinel. Only fecha carries the result,
                        // and callers that reuse Cols afterwards must set empresa and tipo again.
                        Record_Load();
                        return true;
                    }
                    else
                    {
                        Metodos.Save_Msg(this, "No se encontró el registro", "ObtenerUltimaFechaCierre");
                        this.MsgError = pQuery.MSG_Error;
                        return false;
                    }
                }
                else
                {
                    Metodos.Save_Msg(this, pQuery.MSG_Error, "ObtenerUltimaFechaCierre");
                    this.MsgError = pQuery.MSG_Error;
                    return false;
                }


            }
            catch (Exception ex)
            {
                Metodos.Save_Msg(this, ex.Message, "ObtenerUltimaFechaCierre");
                this.MsgError = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Builds one TRegCierres per row. Record_Col also reassigns Cols, so after this loop Cols
        /// holds the last row listed. ColsList is emptied first, so it holds this call's rows only.
        /// </summary>
        private void Record_Load_List()
        {
            this.ColsList.Clear();
            foreach (DataRow pItem in this._Data.Tables[0].Rows)
            {
                this.ColsList.Add(Record_Col(pItem));
            }
        }
        private void Record_Load()
        {
            // This reads only the first row. Both callers reach it only after checking that
            // RowCount is greater than zero.
            Cols = Record_Col(this._Data.Tables[0].Rows[0]);
        }
        /// <summary>
        /// Each field is read only if its column exists in the row's table, and otherwise falls
        /// back to a default. For example, a table with just fecha gives empresa 0, tipo "" and
        /// activo false.
        /// </summary>
        private TRegCierres Record_Col(DataRow pItem)
        {
            // This assigns the Cols property rather than a local, so every call also replaces the
            // current record. The same instance is returned, which is why a list load leaves Cols
            // equal to its last entry.
            Cols = new TRegCierres();

            // Field<T> with a non-nullable type expects a stored value. Any exception it raises
            // propagates to the calling method's catch block, which returns false.
            Cols.empresa = pItem.Table.Columns.Contains("empresa") ? pItem.Field<int>("empresa") : 0;
            Cols.fecha = pItem.Table.Columns.Contains("fecha") ? pItem.Field<DateTime>("fecha") : new DateTime(1900, 01, 01);
            Cols.tipo = pItem.Table.Columns.Contains("tipo") ? pItem.Field<string>("tipo") : "";
            Cols.usuario = pItem.Table.Columns.Contains("usuario") ? pItem.Field<string>("usuario") : "";
            Cols.activo = pItem.Table.Columns.Contains("activo") ? pItem.Field<bool>("activo") : false;
            Cols.Fecha_Actualizacion = pItem.Table.Columns.Contains("Fecha_Actualizacion") ? pItem.Field<DateTime>("Fecha_Actualizacion") : new DateTime(1900, 01, 01);


            return Cols;
        }
        /// <summary>
        /// Runs the PL_Consecutivo stored procedure with no parameters and returns the int in the
        /// first column of the first row of its result, or -1 on any failure.
        /// </summary>
        public int Next_Identity()
        {
            try
            {
                // -1 is the failure value for every path out of this method, so a caller compares
                // against it rather than reading MsgError first.
                int pConsecutivo = -1;

                TStoreProcedure pNext = new TStoreProcedure(this._Transaccion.Conexion);
                // ResultData is set so that Execute fills pNext.Data, which is where the number is
                // read from below.
                pNext.ResultData = true;
                pNext.SpName = "PL_Consecutivo";

                if (pNext.Execute())
                {
                    // The result is kept in _Data under the name "Consecutivo".
                    pNext.Data.TableName = "Consecutivo";
                    // Clear drops the Consecutivo table of an earlier call, whose name this one would
                    // repeat.
                    Clear();
                    // Like the query methods, this replaces _Data with this call's result, so a
                    // record set loaded earlier is gone after the call.
                    this._Data.Tables.Add(pNext.Data);

                    // If the procedure returns no rows, indexing Rows[0] throws. The catch block
                    // then turns that into -1.
                    pConsecutivo = pNext.Data.Rows[0].Field<int>(0);
                }
                else
                {
                    Metodos.Save_Msg(this, pNext.MSG_Error, "Next_Identity");
                    this.MsgError = pNext.MSG_Error;
                    return -1;
                }
                return pConsecutivo;
            }
            catch (Exception ex)
            {
                // This is the same error path as a false from Execute, so a thrown exception and a
                // procedure failure look alike to the caller.
                Metodos.Save_Msg(this, ex.Message, "Next_Identity");
                this.MsgError = ex.Message;
                return -1;
            }
        }
    }
}
