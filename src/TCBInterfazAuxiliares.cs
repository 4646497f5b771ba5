/*
 * Keeps rows of the Cb_Interfaz_Auxiliares table, keyed by Empresa and ID, in step with Cols and
 * ColsList through the connection's query builders. Guardar first asks the CB_SigContadorWEB
 * procedure for the next ID of the company, stores it in Cols.ID and inserts the row with TGetDate
 * as Fecha. Modificar, Eliminar and ListKey locate the row by Empresa and ID from Cols, and Listar
 * fills ColsList from an optional filter. Reads and the counter call both place their result in
 * _Data after a Clear. Failures come back as false or -1 with the reason in MsgError.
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
    /// Set Cols.Empresa before Guardar, because the counter is asked for that company, and both
    /// Empresa and ID before Modificar, Eliminar or ListKey.
    /// </summary>
    public class TCBInterfazAuxiliares : TManagerTable
    {
        /// <summary>
        /// Método para Modificar el registro
        /// </summary>
        /// <returns>resultado de la modificación</returns>
        public bool Modificar()
        {
            try
            {
                // Eje turns false only when Execute reports failure; an exception goes to the
                // catch and also returns false.
                bool Eje = true;
                TUpdate vUpd = new TUpdate(_Transaccion.Conexion);
                vUpd.Table = "Cb_Interfaz_Auxiliares";
                // All nine non-key columns are written, Fecha included, so an update stores
                // Cols.Fecha even though Guardar does not.
                vUpd.SetValue("Cuenta", new TValue(Cols.Cuenta));
                vUpd.SetValue("Fecha", new TValue(Cols.Fecha));
                vUpd.SetValue("Beneficiario", new TValue(Cols.Beneficiario));
                vUpd.SetValue("Monto", new TValue(Cols.Monto));
                vUpd.SetValue("Concepto", new TValue(Cols.Concepto));
                vUpd.SetValue("Terminado", new TValue(Cols.Terminado));
                vUpd.SetValue("Modulo", new TValue(Cols.Modulo));
                vUpd.SetValue("IDDocum", new TValue(Cols.IDDocum));
                vUpd.SetValue("Cambio", new TValue(Cols.Cambio));

                // Empresa and ID name the row; changing them in Cols redirects the update to
                // another row rather than changing its key.
                vUpd.Where(new TField("Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
                vUpd.Where(new TField("ID"), OperadoresFiltros.Igual, new TValue(Cols.ID));

                if (!vUpd.Execute())
                {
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
                TDelete vDel = new TDelete(_Transaccion.Conexion);
                vDel.Table = "Cb_Interfaz_Auxiliares";

                // Only Cols.Empresa and Cols.ID are read for the delete.
                vDel.Where(new TField("Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
                vDel.Where(new TField("ID"), OperadoresFiltros.Igual, new TValue(Cols.ID));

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
                vQry.Selected(new TField("A", "ID"));
                vQry.Selected(new TField("A", "Cuenta"));
                vQry.Selected(new TField("A", "Fecha"));
                vQry.Selected(new TField("A", "Beneficiario"));
                vQry.Selected(new TField("A", "Monto"));
                vQry.Selected(new TField("A", "Concepto"));
                vQry.Selected(new TField("A", "Terminado"));
                vQry.Selected(new TField("A", "Modulo"));
                vQry.Selected(new TField("A", "IDDocum"));
                vQry.Selected(new TField("A", "Cambio"));

                vQry.From(new TFrom("Cb_Interfaz_Auxiliares", "A", true));

                // The filter uses the key of Cols, so the caller sets Empresa and ID first; on
                // success every other field of Cols is overwritten with the stored values.
                vQry.Where(new TField("A", "Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
                vQry.Where(new TField("A", "ID"), OperadoresFiltros.Igual, new TValue(Cols.ID));

                if (vQry.Open())
                {
                    if (vQry.RowCount > 0)
                    {
                        // Clear runs before the add so that the Tables[0] read by Record_Load is
                        // this query's result.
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
                // The new ID stays in Cols even if the insert below fails. Each call to Guardar
                // asks the counter again, so a retry gets a fresh number.
                Cols.ID = Next_Identity();
                // On -1 the counter failed, and Next_Identity has logged the reason and left it in
                // MsgError; nothing is inserted.
                if (Cols.ID == -1)
                {
                    return false;
                }
                _Data.Clear();

                vIns.Table = "Cb_Interfaz_Auxiliares";
                vIns.Into("Empresa", new TValue(Cols.Empresa));
                vIns.Into("ID", new TValue(Cols.ID));
                vIns.Into("Cuenta", new TValue(Cols.Cuenta));
                // Fecha comes from TGetDate rather than Cols.Fecha, so the value the caller put
                // there is not stored; ListKey with the same Empresa and ID reads the stored date
                // back into Cols.
                vIns.Into("Fecha", new TGetDate());
                vIns.Into("Beneficiario", new TValue(Cols.Beneficiario));
                vIns.Into("Monto", new TValue(Cols.Monto));
                vIns.Into("Concepto", new TValue(Cols.Concepto));
                vIns.Into("Terminado", new TValue(Cols.Terminado));
                vIns.Into("Modulo", new TValue(Cols.Modulo));
                vIns.Into("IDDocum", new TValue(Cols.IDDocum));
                vIns.Into("Cambio", new TValue(Cols.Cambio));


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
                vQry.Selected(new TField("A", "ID"));
                vQry.Selected(new TField("A", "Cuenta"));
                vQry.Selected(new TField("A", "Fecha"));
                vQry.Selected(new TField("A", "Beneficiario"));
                vQry.Selected(new TField("A", "Monto"));
                vQry.Selected(new TField("A", "Concepto"));
                vQry.Selected(new TField("A", "Terminado"));
                vQry.Selected(new TField("A", "Modulo"));
                vQry.Selected(new TField("A", "IDDocum"));
                vQry.Selected(new TField("A", "Cambio"));

                vQry.From(new TFrom("Cb_Interfaz_Auxiliares", "A", true));

                // A filter value of zero or below drops that condition. For example, Empresa 2
                // with Id 0 lists every record of company 2, and both at 0 list the whole table.
                if (pParam.Empresa > 0)
                {
                    vQry.Where(new TField("A", "Empresa"), OperadoresFiltros.Igual, new TValue(pParam.Empresa));

                }
                if (pParam.Id > 0)
                {
                    // Id is matched against the ID column, so with Empresa also set the call
                    // narrows to that key.
                    vQry.Where(new TField("A", "ID"), OperadoresFiltros.Igual, new TValue(pParam.Id));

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
                    // _Data keep what an earlier call left.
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
        /// Replaces ColsList with one record per row, leaving the last row also in Cols through
        /// Record_Col.
        /// </summary>
        private void Record_Load_List()
        {
            ColsList.Clear();
            foreach (DataRow registro in _Data.Tables[0].Rows)
            {
                // A throw from Record_Col leaves ColsList with only the rows mapped before it, and
                // the caller's catch returns false.
                ColsList.Add(Record_Col(registro));
            }
        }

        private void Record_Load()
        {
            // Only the first row is mapped into Cols; any others remain in _Data.
            Cols = Record_Col(_Data.Tables[0].Rows[0]);
        }

        private TRegCBInterfazAuxiliares Record_Col(DataRow pItem)
        {
            // A fresh object per call keeps ColsList entries distinct, while Cols ends up
            // referring to the last one, so editing Cols after Listar also changes the last list
            // entry.
            Cols = new TRegCBInterfazAuxiliares();
            // Field<T> throws InvalidCastException for a NULL or differently typed value in any
            // int, DateTime, bool or double column; Beneficiario and Concepto alone may come back
            // null.
            Cols.Empresa = pItem.Field<Int32>("Empresa");
            Cols.ID = pItem.Field<Int32>("ID");
            Cols.Cuenta = pItem.Field<Int32>("Cuenta");
            Cols.Fecha = pItem.Field<DateTime>("Fecha");
            Cols.Beneficiario = pItem.Field<string>("Beneficiario");
            Cols.Monto = pItem.Field<Double>("Monto");
            Cols.Concepto = pItem.Field<string>("Concepto");
            Cols.Terminado = pItem.Field<bool>("Terminado");
            Cols.Modulo = pItem.Field<Int32>("Modulo");
            Cols.IDDocum = pItem.Field<Int32>("IDDocum");
            Cols.Cambio = pItem.Field<Double>("Cambio");
            return Cols;
        }
        public int Next_Identity()
        {
            try
            {
                int vConsecutivo = -1;
                // Returns the first column of the first row of CB_SigContadorWEB as the next ID,
                // or -1 on any failure; Guardar depends on that -1.
                TStoreProcedure vSP = new TStoreProcedure(_Transaccion.Conexion);
                vSP.ResultData = true;
                vSP.SpName = "CB_SigContadorWEB";
                // Cols.Empresa must be set before the call, because it is the first argument; the
                // second argument is always the constant AUXILIARES.
                vSP.Param(new TValue(Cols.Empresa));
                vSP.Param(new TValue("AUXILIARES"));
                if (vSP.Execute())
                {
                    vSP.Data.TableName = "Consecutivo";
                    // The counter result is added to _Data, which is why Guardar clears the data
                    // set afterwards.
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
        /// The current record: input of every write and of ListKey, output of ListKey and
        /// Record_Col, and Guardar also writes the new ID into it.
        /// </summary>
        public TRegCBInterfazAuxiliares Cols { get; set; }
        /// <summary>
        /// Filled only by Listar, and rebuilt on each call that finds rows.
        /// </summary>
        public List<TRegCBInterfazAuxiliares> ColsList { get; set; }

        /// <summary>
        /// Método Constructor
        /// </summary>
        /// <param name="pConexion">Objeto Accesos Generico</param>
        public TCBInterfazAuxiliares(Acceso_Generico pConexion) : base(pConexion)
        {
            // Both start non-null, so Guardar can read Cols.Empresa and Listar can clear ColsList
            // before any load.
            Cols = new TRegCBInterfazAuxiliares();
            ColsList = new List<TRegCBInterfazAuxiliares>();
            this.MsgError = "";
        }
    }
}
