/*
 * Reads and writes rows of the Cb_Detalle_Interfaz_Auxiliares table through the query builders of
 * the connection held in _Transaccion. Each row is identified by Empresa, Cheque and Num_Linea.
 * Cols is both input and output: Guardar, Modificar, Eliminar and ListKey take their values and
 * keys from it, ListKey refills it from the row found, and Listar fills ColsList instead. Reads
 * add their result table to _Data after a Clear and then map rows through Record_Col. Failures
 * come back as false or -1, with the reason in MsgError and, except when Listar finds no rows,
 * logged through Save_Msg.
 */
using WELVAVEX.AccesoTablas;
using WELVAVEX.Mensajes;
using WELVAVEX.Bancos;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace WELVAVEX.Bancos
{
    /// <summary>
    /// Callers set the three key fields of Cols before Modificar, Eliminar or ListKey, and every
    /// field before Guardar.
    /// </summary>
    public class TCBDetalleInterfazAuxiliares : TManagerTable
    {
        /// <summary>
        /// Método para Modificar el registro
        /// </summary>
        /// <returns>resultado de la modificación</returns>
        public bool Modificar()
        {
            try
            {
                // Eje starts true and turns false only when Execute reports failure; an exception
                // skips it and the catch returns false instead.
                bool Eje = true;
                TUpdate vUpd = new TUpdate(_Transaccion.Conexion);
                vUpd.Table = "Cb_Detalle_Interfaz_Auxiliares";
                // Only the five non-key columns are written; the key columns go into the filter
                // below, so changing Empresa, Cheque or Num_Linea in Cols aims the update at
                // another row rather than changing the key.
                vUpd.SetValue("Cuenta_Contable", new TValue(Cols.Cuenta_Contable));
                vUpd.SetValue("Credito", new TValue(Cols.Credito));
                vUpd.SetValue("Monto", new TValue(Cols.Monto));
                vUpd.SetValue("Descripcion", new TValue(Cols.Descripcion));
                vUpd.SetValue("Centro_Costo", new TValue(Cols.Centro_Costo));

                // Empresa, Cheque and Num_Linea together form the filter used here, in Eliminar
                // and in ListKey.
                vUpd.Where(new TField("Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
                vUpd.Where(new TField("Cheque"), OperadoresFiltros.Igual, new TValue(Cols.Cheque));
                vUpd.Where(new TField("Num_Linea"), OperadoresFiltros.Igual, new TValue(Cols.Num_Linea));

                if (!vUpd.Execute())
                {
                    // The message is logged under the method name and copied to MsgError, so the
                    // caller can read it after a false return.
                    WELVAVEX.Mensajes.Metodos.Save_Msg(this, vUpd.MSG_Error, "Modificar");
                    this.MsgError = vUpd.MSG_Error;
                    Eje = false;
                }
                return Eje;
            }
            catch (Exception ex)
            {
                WELVAVEX.Mensajes.Metodos.Save_Msg(this, ex.Message, "Modificar");
                this.MsgError = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Método para Eliminar un registro
        /// </summary>
        /// <returns>resultado de la eliminación</returns>
        public bool Eliminar()
        {
            try
            {
                bool Eje = true;
                // Only the three key fields of Cols are read; the other fields play no part in the
                // delete.
                TDelete vDel = new TDelete(_Transaccion.Conexion);
                vDel.Table = "Cb_Detalle_Interfaz_Auxiliares";

                vDel.Where(new TField("Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
                vDel.Where(new TField("Cheque"), OperadoresFiltros.Igual, new TValue(Cols.Cheque));
                vDel.Where(new TField("Num_Linea"), OperadoresFiltros.Igual, new TValue(Cols.Num_Linea));

                if (!vDel.Execute())
                {
                    WELVAVEX.Mensajes.Metodos.Save_Msg(this, vDel.MSG_Error, "Eliminar");
                    this.MsgError = vDel.MSG_Error;
                    Eje = false;
                }
                return Eje;
            }
            catch (Exception ex)
            {
                WELVAVEX.Mensajes.Metodos.Save_Msg(this, ex.Message, "Eliminar");
                this.MsgError = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Método para cargar el dataset con los datos en la base
        /// </summary>
        /// <returns>Result de la consulta</returns>
        public bool ListKey()
        {
            try
            {
                TQuery vQry = new TQuery(_Transaccion.Conexion);
                vQry.Selected(new TField("A", "Empresa"));
                vQry.Selected(new TField("A", "Cheque"));
                vQry.Selected(new TField("A", "Num_Linea"));
                vQry.Selected(new TField("A", "Cuenta_Contable"));
                vQry.Selected(new TField("A", "Credito"));
                vQry.Selected(new TField("A", "Monto"));
                vQry.Selected(new TField("A", "Descripcion"));
                vQry.Selected(new TField("A", "Centro_Costo"));

                vQry.From(new TFrom("Cb_Detalle_Interfaz_Auxiliares", "A", true));

                // The filter uses the key fields of Cols, so the caller sets them first; on
                // success every other field of Cols is overwritten with the stored values.
                vQry.Where(new TField("A", "Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
                vQry.Where(new TField("A", "Cheque"), OperadoresFiltros.Igual, new TValue(Cols.Cheque));
                vQry.Where(new TField("A", "Num_Linea"), OperadoresFiltros.Igual, new TValue(Cols.Num_Linea));

                if (vQry.Open())
                {
                    if (vQry.RowCount > 0)
                    {
                        // Order matters: Clear runs before the result is added, so the Tables[0]
                        // that Record_Load reads is this query's table and not an older one.
                        _Eof = false;
                        Clear();
                        _Data.Tables.Add(vQry.Data);
                        Record_Load();
                        return true;
                    }
                    // No match is logged with a fixed message, MsgError receives the query's
                    // MSG_Error, and Cols keeps its earlier values.
                    WELVAVEX.Mensajes.Metodos.Save_Msg(this, "No se encontró el registro", "ListKey");
                    this.MsgError = vQry.MSG_Error;
                    return false;
                }
                else
                {
                    WELVAVEX.Mensajes.Metodos.Save_Msg(this, vQry.MSG_Error, "ListKey");
                    this.MsgError = vQry.MSG_Error;
                    return false;
                }
            }
            catch (Exception ex)
            {
                WELVAVEX.Mensajes.Metodos.Save_Msg(this, ex.Message, "ListKey");
                this.MsgError = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Método para Guardar el registro
        /// </summary>
        /// <returns>resultado de la insercion</returns>      
        public bool Guardar()
        {
            try
            {
                bool Eje = true;
                TInsert vIns = new TInsert(_Transaccion.Conexion);
                vIns.Table = "Cb_Detalle_Interfaz_Auxiliares";
                // Every column, keys included, comes from Cols; Num_Linea is inserted as given,
                // since this method does not call Next_Identity.
                vIns.Into("Empresa", new TValue(Cols.Empresa));
                vIns.Into("Cheque", new TValue(Cols.Cheque));
                vIns.Into("Num_Linea", new TValue(Cols.Num_Linea));
                vIns.Into("Cuenta_Contable", new TValue(Cols.Cuenta_Contable));
                vIns.Into("Credito", new TValue(Cols.Credito));
                vIns.Into("Monto", new TValue(Cols.Monto));
                vIns.Into("Descripcion", new TValue(Cols.Descripcion));
                vIns.Into("Centro_Costo", new TValue(Cols.Centro_Costo));

                if (!vIns.Execute())
                {
                    WELVAVEX.Mensajes.Metodos.Save_Msg(this, vIns.MSG_Error, "Guardar");
                    this.MsgError = vIns.MSG_Error;
                    Eje = false;
                }
                return Eje;
            }
            catch (Exception ex)
            {
                WELVAVEX.Mensajes.Metodos.Save_Msg(this, ex.Message, "Guardar");
                this.MsgError = ex.Message;
                return false;
            }
        }

        public bool Listar(ParamFilter pParam)
        {
            try
            {
                TQuery vQry = new TQuery(_Transaccion.Conexion);
                vQry.Selected(new TField("A", "Empresa"));
                vQry.Selected(new TField("A", "Cheque"));
                vQry.Selected(new TField("A", "Num_Linea"));
                vQry.Selected(new TField("A", "Cuenta_Contable"));
                vQry.Selected(new TField("A", "Credito"));
                vQry.Selected(new TField("A", "Monto"));
                vQry.Selected(new TField("A", "Descripcion"));
                vQry.Selected(new TField("A", "Centro_Costo"));

                vQry.From(new TFrom("Cb_Detalle_Interfaz_Auxiliares", "A", true));

                // A filter value of zero or below drops that condition. For example, Empresa 3
                // with Id 0 returns the lines of every cheque of company 3, and both at 0 return
                // the whole table.
                if (pParam.Empresa > 0)
                {
                    vQry.Where(new TField("A", "Empresa"), OperadoresFiltros.Igual, new TValue(pParam.Empresa));

                }
                if (pParam.Id > 0)
                {
                    // Id is matched against the Cheque column, so one call brings back all lines
                    // of one cheque.
                    vQry.Where(new TField("A", "Cheque"), OperadoresFiltros.Igual, new TValue(pParam.Id));

                }

                if (vQry.Open())
                {
                    if (vQry.RowCount > 0)
                    {
                        _Eof = false;
                        Clear();
                        _Data.Tables.Add(vQry.Data);
                        Record_Load_List();
                        return true;
                    }
                    // With no rows the call returns false without logging, and ColsList, Cols and
                    // _Data keep whatever an earlier call left in them.
                    this.MsgError = "No hay datos por mostrar";
                    return false;
                }

                // Reached only when Open itself fails.
                WELVAVEX.Mensajes.Metodos.Save_Msg(this, vQry.MSG_Error, "Listar");

                this.MsgError = vQry.MSG_Error;
                return false;
            }
            catch (Exception ex)
            {
                WELVAVEX.Mensajes.Metodos.Save_Msg(this, ex.Message, "Listar");
                this.MsgError = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Replaces ColsList with one record per result row. Because Record_Col assigns Cols, Cols
        /// ends up holding the last row read.
        /// </summary>
        private void Record_Load_List()
        {
            ColsList.Clear();
            foreach (DataRow registro in _Data.Tables[0].Rows)
            {
                // If Record_Col throws on a row, the exception reaches the caller's catch with
                // ColsList holding only the rows mapped before it.
                ColsList.Add(Record_Col(registro));
            }
        }

        private void Record_Load()
        {
            // Only the first row is mapped; any further rows stay in _Data without reaching Cols.
            Cols = Record_Col(_Data.Tables[0].Rows[0]);
        }

        private TRegCBDetalleInterfazAuxiliares Record_Col(DataRow pItem)
        {
            // A new object per call makes each ColsList entry a separate instance, and Cols refers
            // to the last one built, so editing Cols after Listar also edits the last list entry.
            Cols = new TRegCBDetalleInterfazAuxiliares();
            // Field<T> throws InvalidCastException when a value-typed column is NULL or holds a
            // different type; the calling method's catch turns that into false. Descripcion alone
            // can come back null.
            Cols.Empresa = pItem.Field<Int32>("Empresa");
            Cols.Cheque = pItem.Field<Int32>("Cheque");
            Cols.Num_Linea = pItem.Field<Int32>("Num_Linea");
            Cols.Cuenta_Contable = pItem.Field<Int32>("Cuenta_Contable");
            Cols.Credito = pItem.Field<bool>("Credito");
            Cols.Monto = pItem.Field<Double>("Monto");
            Cols.Descripcion = pItem.Field<string>("Descripcion");
            Cols.Centro_Costo = pItem.Field<Int32>("Centro_Costo");
            return Cols;
        }
        /// <summary>
        /// Consecutivo desde el servidor
        /// </summary>
        /// <returns>el consecutivo</returns>
        public int Next_Identity()
        {
            try
            {
                int vConsecutivo = -1;
                // Calls PL_Consecutivo with no parameters and reads the first column of its first
                // row as the next number; -1 signals failure.
                TStoreProcedure vSP = new TStoreProcedure(_Transaccion.Conexion);
                vSP.ResultData = true;
                vSP.SpName = "PL_Consecutivo";
                if (vSP.Execute())
                {
                    vSP.Data.TableName = "Consecutivo";
                    // The result table stays in _Data after this call. Anything that later reads
                    // Tables[0] depends on a Clear happening first.
                    // Clear drops the Consecutivo table of an earlier call, whose name this one would
                    // repeat.
                    Clear();
                    _Data.Tables.Add(vSP.Data);
                    // An empty result throws here, and the catch returns -1.
                    vConsecutivo = vSP.Data.Rows[0].Field<int>(0);
                }
                else
                {
                    WELVAVEX.Mensajes.Metodos.Save_Msg(this, vSP.MSG_Error, "Next_Identity");
                    this.MsgError = vSP.MSG_Error;
                    vConsecutivo = -1;
                }
                return vConsecutivo;
            }
            catch (Exception ec)
            {
                WELVAVEX.Mensajes.Metodos.Save_Msg(this, ec.Message, "Next_Identity");
                this.MsgError = ec.Message;
                return -1;
            }
        }
        /// <summary>
        /// The current record: input of Guardar, Modificar, Eliminar and ListKey, and output of
        /// ListKey and of each Record_Col call.
        /// </summary>
        public TRegCBDetalleInterfazAuxiliares Cols { get; set; }
        /// <summary>
        /// Filled only by Listar, and rebuilt from scratch on each call that finds rows.
        /// </summary>
        public List<TRegCBDetalleInterfazAuxiliares> ColsList { get; set; }

        /// <summary>
        /// Método Constructor
        /// </summary>
        /// <param name="pConexion">Objeto Accesos Generico</param>
        public TCBDetalleInterfazAuxiliares(Acceso_Generico pConexion) : base(pConexion)
        {
            // Both start non-null, so the methods can read Cols and clear ColsList before any load
            // has run.
            Cols = new TRegCBDetalleInterfazAuxiliares();
            ColsList = new List<TRegCBDetalleInterfazAuxiliares>();
            this.MsgError = "";
        }
    }
}
