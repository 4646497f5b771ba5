/*
 * Reads and writes rows of the Cb_Cuentas table through the query builders of the base
 * TManagerTable, using the connection of its _Transaccion. Single-record calls take their key and
 * values from Cols: Modificar and Eliminar filter on Empresa plus ID, Guardar first draws a new ID
 * from the PL_Consecutivo procedure, and ListKey loads one row back into Cols. ListKeyMon and
 * Listar load several rows into ColsList. Every load path clears _Data, adds the query's table and
 * maps it through Record_Col. Each public method catches its own exceptions and reports failure as
 * false (or -1) with the text in MsgError.
 */
using WELVAVEX.AccesoTablas;
using WELVAVEX.Mensajes;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace WELVAVEX.Bancos
{
    /// <summary>
    /// An instance keeps state between calls: Cols is both the input of the key-based calls and the
    /// output of ListKey, so set its Empresa and ID (or Empresa and Moneda) before calling.
    /// </summary>
    public class TCBCuentas : TManagerTable
    {
        /// <summary>
        /// The current record: its Empresa and ID are the key for Modificar, Eliminar and ListKey,
        /// and every other column is written from it by Modificar and Guardar.
        /// </summary>
        public TRegCBCuentas Cols { get; set; }
        /// <summary>
        /// Filled by ListKeyMon and Listar; it is only emptied once rows arrive, so a call that
        /// finds nothing leaves the previous list in place.
        /// </summary>
        public List<TRegCBCuentas> ColsList { get; set; }

        public TCBCuentas(Acceso_Generico pConexion) : base(pConexion)
        {
            Cols = new TRegCBCuentas();
            ColsList = new List<TRegCBCuentas>();
            // MsgError is only written on failure and no successful call resets it, so it is
            // meaningful only right after a false result.
            base.MsgError = "";
        }
        public bool Modificar()
        {
            try
            {
                bool _Res = true;
                // The update writes every column except the key columns Empresa and ID, so all
                // fields of Cols must hold the intended values; any left at their defaults
                // overwrite what is stored.
                TUpdate Up = new TUpdate(_Transaccion.Conexion);
                Up.Table = "Cb_Cuentas";

                Up.SetValue("Nombre", new TValue(Cols.Nombre));
                Up.SetValue("Cuenta_Conta", new TValue(Cols.Cuenta_Conta));
                Up.SetValue("Saldo_Inicial", new TValue(Cols.Saldo_Inicial));
                Up.SetValue("Saldo", new TValue(Cols.Saldo));
                Up.SetValue("Saldo_Conciliado", new TValue(Cols.Saldo_Conciliado));
                Up.SetValue("Saldo_bancos", new TValue(Cols.Saldo_bancos));
                Up.SetValue("Moneda", new TValue(Cols.Moneda));
                Up.SetValue("ConsCheque", new TValue(Cols.ConsCheque));
                Up.SetValue("consecutivo_impresion", new TValue(Cols.consecutivo_impresion));
                Up.SetValue("ConsNotas", new TValue(Cols.ConsNotas));
                Up.SetValue("ConsDepositos", new TValue(Cols.ConsDepositos));
                Up.SetValue("ConsTransferencias", new TValue(Cols.ConsTransferencias));
                Up.SetValue("ConsNotaD", new TValue(Cols.ConsNotaD));
                Up.SetValue("Estado", new TValue(Cols.Estado));
                Up.SetValue("Fecha_Actualizacion", new TValue(Cols.Fecha_Actualizacion));
                Up.SetValue("tipoBanco", new TValue(Cols.tipoBanco));
                Up.SetValue("NumPlan", new TValue(Cols.NumPlan));
                Up.SetValue("NumEnvio", new TValue(Cols.NumEnvio));
                Up.SetValue("Centro_Costo", new TValue(Cols.Centro_Costo));
                Up.SetValue("NumCliente", new TValue(Cols.NumCliente));
                Up.SetValue("Usuario_Modifica", new TValue(Cols.Usuario_Modifica));
                // The modification timestamp comes from TGetDate, not from Cols, so
                // Cols.Usuario_Fecha_Actualiza is ignored on update.
                Up.SetValue("Usuario_Fecha_Actualiza", new TGetDate());

                // Both conditions come from Cols; Modificar does not read the row first, so the
                // caller must already hold a valid Empresa and ID.
                Up.Where(new TField("Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
                Up.Where(new TField("ID"), OperadoresFiltros.Igual, new TValue(Cols.ID));
                // The result is Execute's outcome alone; this method reads no count of affected
                // rows.
                if (!Up.Execute())
                {
                    // A failure is both logged through Metodos.Save_Msg under the method's name
                    // and copied to MsgError for the caller.
                    Metodos.Save_Msg(this, Up.MSG_Error, "Modificar");
                    MsgError = Up.MSG_Error;
                    _Res = false;
                }
                return _Res;
            }
            catch (Exception ex)
            {
                // Any exception, including one raised while building the statement, ends here as a
                // false result carrying its message.
                Metodos.Save_Msg(this, ex.Message, "Modificar");
                MsgError = ex.Message;
                return false;
            }
        }
        public bool Eliminar()
        {
            try
            {
                bool _Res = true;
                // Deletes by the same Empresa plus ID key as Modificar; no other field of Cols is
                // read.
                TDelete Dl = new TDelete(_Transaccion.Conexion);
                Dl.Table = "Cb_Cuentas";
                Dl.Where(new TField("Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
                Dl.Where(new TField("ID"), OperadoresFiltros.Igual, new TValue(Cols.ID));
                if (!Dl.Execute())
                {
                    Metodos.Save_Msg(this, Dl.MSG_Error, "Eliminar");
                    MsgError = Dl.MSG_Error;
                    _Res = false;
                }
                return _Res;
            }
            catch (Exception ex)
            {
                Metodos.Save_Msg(this, ex.Message, "Eliminar");
                MsgError = ex.Message;
                return false;
            }
        }
        public bool ListKey()
        {
            try
            {
                // Selects the 24 columns that Record_Col maps; ListKeyMon and Listar repeat the
                // same list, and a column missing from it makes its Field call throw, which the
                // catch turns into false.
                TQuery Qr = new TQuery(_Transaccion.Conexion);

                Qr.Selected(new TField("A", "Empresa"));
                Qr.Selected(new TField("A", "ID"));
                Qr.Selected(new TField("A", "Nombre"));
                Qr.Selected(new TField("A", "Cuenta_Conta"));
                Qr.Selected(new TField("A", "Saldo_Inicial"));
                Qr.Selected(new TField("A", "Saldo"));
                Qr.Selected(new TField("A", "Saldo_Conciliado"));
                Qr.Selected(new TField("A", "Saldo_bancos"));
                Qr.Selected(new TField("A", "Moneda"));
                Qr.Selected(new TField("A", "ConsCheque"));
                Qr.Selected(new TField("A", "consecutivo_impresion"));
                Qr.Selected(new TField("A", "ConsNotas"));
                Qr.Selected(new TField("A", "ConsDepositos"));
                Qr.Selected(new TField("A", "ConsTransferencias"));
                Qr.Selected(new TField("A", "ConsNotaD"));
                Qr.Selected(new TField("A", "Estado"));
                Qr.Selected(new TField("A", "Fecha_Actualizacion"));
                Qr.Selected(new TField("A", "tipoBanco"));
                Qr.Selected(new TField("A", "NumPlan"));
                Qr.Selected(new TField("A", "NumEnvio"));
                Qr.Selected(new TField("A", "Centro_Costo"));
                Qr.Selected(new TField("A", "NumCliente"));
                Qr.Selected(new TField("A", "Usuario_Modifica"));
                Qr.Selected(new TField("A", "Usuario_Fecha_Actualiza"));

                Qr.From(new TFrom("Cb_Cuentas", "A"));
                Qr.Where(new TField("A", "Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
                Qr.Where(new TField("A", "ID"), OperadoresFiltros.Igual, new TValue(Cols.ID));

                if (Qr.Open())
                {
                    // Any positive count is the found case; Record_Load reads only the first row,
                    // so the key is expected to match at most one.
                    if (Qr.RowCount > 0)
                    {
                        _Eof = false;
                        // Clear runs before the add so that Tables[0], which Record_Load reads, is
                        // this query's result and not an earlier table.
                        Clear();
                        _Data.Tables.Add(Qr.Data);
                        // Record_Load builds a fresh Cols from row 0, replacing the object the
                        // caller used to supply the key.
                        Record_Load();
                        return true;
                    }
                    else
                    {
                        // On a miss Cols is left as the caller set it and _Data is not cleared.
                        Metodos.Save_Msg(this, "No se encontró el registro", "ListKey");
                        // On the no-rows path the query itself succeeded; the fixed text is logged,
                        // and MsgError takes the query's own message for the miss.
                        MsgError = Qr.MSG_Error;
                        return false;
                    }
                }
                else
                {
                    // A failed Open means the query did not run; its own message is logged and
                    // returned.
                    Metodos.Save_Msg(this, Qr.MSG_Error, "ListKey");
                    MsgError = Qr.MSG_Error;
                    return false;
                }
            }
            catch (Exception ex)
            {
                Metodos.Save_Msg(this, ex.Message, "ListKey");
                MsgError = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Loads all accounts of Cols.Empresa in currency Cols.Moneda into ColsList.
        /// Its log entries are tagged "ListKey", the same as the single-record lookup.
        /// </summary>
        public bool ListKeyMon()
        {
            try
            {
                // The select list matches ListKey; only the filter differs, using Empresa and
                // Moneda from Cols, so Cols.ID plays no part.
                TQuery Qr = new TQuery(_Transaccion.Conexion);

                Qr.Selected(new TField("A", "Empresa"));
                Qr.Selected(new TField("A", "ID"));
                Qr.Selected(new TField("A", "Nombre"));
                Qr.Selected(new TField("A", "Cuenta_Conta"));
                Qr.Selected(new TField("A", "Saldo_Inicial"));
                Qr.Selected(new TField("A", "Saldo"));
                Qr.Selected(new TField("A", "Saldo_Conciliado"));
                Qr.Selected(new TField("A", "Saldo_bancos"));
                Qr.Selected(new TField("A", "Moneda"));
                Qr.Selected(new TField("A", "ConsCheque"));
                Qr.Selected(new TField("A", "consecutivo_impresion"));
                Qr.Selected(new TField("A", "ConsNotas"));
                Qr.Selected(new TField("A", "ConsDepositos"));
                Qr.Selected(new TField("A", "ConsTransferencias"));
                Qr.Selected(new TField("A", "ConsNotaD"));
                Qr.Selected(new TField("A", "Estado"));
                Qr.Selected(new TField("A", "Fecha_Actualizacion"));
                Qr.Selected(new TField("A", "tipoBanco"));
                Qr.Selected(new TField("A", "NumPlan"));
                Qr.Selected(new TField("A", "NumEnvio"));
                Qr.Selected(new TField("A", "Centro_Costo"));
                Qr.Selected(new TField("A", "NumCliente"));
                Qr.Selected(new TField("A", "Usuario_Modifica"));
                Qr.Selected(new TField("A", "Usuario_Fecha_Actualiza"));

                Qr.From(new TFrom("Cb_Cuentas", "A"));
                Qr.Where(new TField("A", "Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
                Qr.Where(new TField("A", "Moneda"), OperadoresFiltros.Igual, new TValue(Cols.Moneda));

                if (Qr.Open())
                {
                    if (Qr.RowCount > 0)
                    {
                        // After this load Cols refers to the last account returned, the same
                        // object as the final ColsList entry.
                        _Eof = false;
                        Clear();
                        _Data.Tables.Add(Qr.Data);
                        // Record_Load_List empties ColsList first, so a repeated call on one
                        // instance holds this call's rows only.
                        Record_Load_List();
                        return true;
                    }
                    else
                    {
                        Metodos.Save_Msg(this, "No se encontró el registro", "ListKey");
                        MsgError = Qr.MSG_Error;
                        return false;
                    }
                }
                else
                {
                    Metodos.Save_Msg(this, Qr.MSG_Error, "ListKey");
                    MsgError = Qr.MSG_Error;
                    return false;
                }
            }
            catch (Exception ex)
            {
                Metodos.Save_Msg(this, ex.Message, "ListKey");
                MsgError = ex.Message;
                return false;
            }
        }
        public bool Guardar()
        {
            try
            {
                bool _Res = true;
                // Guardar gets its key from Next_Identity, so any ID the caller put in Cols is
                // overwritten.
                TInsert In = new TInsert(_Transaccion.Conexion);
                // Next_Identity returns -1 when the procedure fails; it has already logged the
                // reason and left it in MsgError, so nothing is inserted.
                Cols.ID = Next_Identity();
                // -1 is the only failure value checked; any other number, including 0, is used as
                // the new ID.
                if (Cols.ID == -1)
                {
                    return false;
                }
                In.Table = "Cb_Cuentas";

                In.Into("Empresa", new TValue(Cols.Empresa));
                // The drawn ID stays in Cols.ID even if the insert below fails.
                In.Into("ID", new TValue(Cols.ID));
                In.Into("Nombre", new TValue(Cols.Nombre));
                In.Into("Cuenta_Conta", new TValue(Cols.Cuenta_Conta));
                In.Into("Saldo_Inicial", new TValue(Cols.Saldo_Inicial));
                In.Into("Saldo", new TValue(Cols.Saldo));
                In.Into("Saldo_Conciliado", new TValue(Cols.Saldo_Conciliado));
                In.Into("Saldo_bancos", new TValue(Cols.Saldo_bancos));
                In.Into("Moneda", new TValue(Cols.Moneda));
                In.Into("ConsCheque", new TValue(Cols.ConsCheque));
                In.Into("consecutivo_impresion", new TValue(Cols.consecutivo_impresion));
                In.Into("ConsNotas", new TValue(Cols.ConsNotas));
                In.Into("ConsDepositos", new TValue(Cols.ConsDepositos));
                In.Into("ConsTransferencias", new TValue(Cols.ConsTransferencias));
                In.Into("ConsNotaD", new TValue(Cols.ConsNotaD));
                In.Into("Estado", new TValue(Cols.Estado));
                In.Into("Fecha_Actualizacion", new TValue(Cols.Fecha_Actualizacion));
                In.Into("tipoBanco", new TValue(Cols.tipoBanco));
                In.Into("NumPlan", new TValue(Cols.NumPlan));
                In.Into("NumEnvio", new TValue(Cols.NumEnvio));
                In.Into("Centro_Costo", new TValue(Cols.Centro_Costo));
                In.Into("NumCliente", new TValue(Cols.NumCliente));
                In.Into("Usuario_Modifica", new TValue(Cols.Usuario_Modifica));
                // As in Modificar, the timestamp is TGetDate and Cols.Usuario_Fecha_Actualiza is
                // not used.
                In.Into("Usuario_Fecha_Actualiza", new TGetDate());

                if (!In.Execute())
                {
                    Metodos.Save_Msg(this, In.MSG_Error, "Guardar");
                    MsgError = In.MSG_Error;
                    _Res = false;
                }
                return _Res;
            }
            catch (Exception ex)
            {
                Metodos.Save_Msg(this, ex.Message, "Guardar");
                MsgError = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Builds its filter from pParam only, never from Cols; each criterion is added only when
        /// set, so numbers at 0 or below and null or empty strings everywhere list every account of
        /// every company.
        /// </summary>
        public bool Listar(ParamFilter pParam)
        {
            try
            {
                TQuery Qr = new TQuery(_Transaccion.Conexion);

                Qr.Selected(new TField("A", "Empresa"));
                Qr.Selected(new TField("A", "ID"));
                Qr.Selected(new TField("A", "Nombre"));
                Qr.Selected(new TField("A", "Cuenta_Conta"));
                Qr.Selected(new TField("A", "Saldo_Inicial"));
                Qr.Selected(new TField("A", "Saldo"));
                Qr.Selected(new TField("A", "Saldo_Conciliado"));
                Qr.Selected(new TField("A", "Saldo_bancos"));
                Qr.Selected(new TField("A", "Moneda"));
                Qr.Selected(new TField("A", "ConsCheque"));
                Qr.Selected(new TField("A", "consecutivo_impresion"));
                Qr.Selected(new TField("A", "ConsNotas"));
                Qr.Selected(new TField("A", "ConsDepositos"));
                Qr.Selected(new TField("A", "ConsTransferencias"));
                Qr.Selected(new TField("A", "ConsNotaD"));
                Qr.Selected(new TField("A", "Estado"));
                Qr.Selected(new TField("A", "Fecha_Actualizacion"));
                Qr.Selected(new TField("A", "tipoBanco"));
                Qr.Selected(new TField("A", "NumPlan"));
                Qr.Selected(new TField("A", "NumEnvio"));
                Qr.Selected(new TField("A", "Centro_Costo"));
                Qr.Selected(new TField("A", "NumCliente"));
                Qr.Selected(new TField("A", "Usuario_Modifica"));
                Qr.Selected(new TField("A", "Usuario_Fecha_Actualiza"));

                Qr.From(new TFrom("Cb_Cuentas", "A"));

                // Example: Empresa 3, Moneda 0, Estado 1, empty Tipo and Nombre "Caja" with
                // UsarLike false give filters Empresa = 3, Estado = 1 and Nombre = "Caja"; Moneda
                // is not filtered.
                if (pParam.Empresa > 0)
                {
                    Qr.Where(new TField("A", "Empresa"), OperadoresFiltros.Igual, new TValue(pParam.Empresa));
                }
                if (pParam.Moneda > 0)
                {
                    Qr.Where(new TField("A", "Moneda"), OperadoresFiltros.Igual, new TValue(pParam.Moneda));
                }
                if (pParam.Estado > 0)
                {
                    Qr.Where(new TField("A", "Estado"), OperadoresFiltros.Igual, new TValue(pParam.Estado));
                }
                // Tipo is compared with the tipoBanco column; null and empty both mean no filter.
                if (pParam.Tipo != null && pParam.Tipo != "")
                {
                    Qr.Where(new TField("A", "tipoBanco"), OperadoresFiltros.Igual, new TValue(pParam.Tipo));
                }
                if (pParam.Nombre != null && pParam.Nombre != "")
                {
                    // UsarLike switches the Nombre test from equality to the Como operator, with
                    // the name wrapped in a TConjunto instead of a TValue.
                    if (pParam.UsarLike)
                    {
                        Qr.Where(new TField("A", "Nombre"), OperadoresFiltros.Como, new TConjunto(pParam.Nombre));
                    }
                    else
                    {
                        Qr.Where(new TField("A", "Nombre"), OperadoresFiltros.Igual, new TValue(pParam.Nombre));
                    }
                }
                // Rows come back sorted by Nombre, and Record_Load_List keeps that order in
                // ColsList.
                Qr.OrdenBy("A", "Nombre");
                if (Qr.Open())
                {
                    if (Qr.RowCount > 0)
                    {
                        _Eof = false;
                        Clear();
                        _Data.Tables.Add(Qr.Data);
                        Record_Load_List();

                        return true;
                    }
                    else
                    {
                        // Unlike a failed Open, finding no rows is not logged, and MsgError gets a
                        // fixed message instead of the query's.
                        MsgError = "No hay datos por mostrar";
                        return false;
                    }
                }
                else
                {
                    Metodos.Save_Msg(this, Qr.MSG_Error, "Listar");
                    MsgError = Qr.MSG_Error;
                    return false;
                }
            }
            catch (Exception ex)
            {
                Metodos.Save_Msg(this, ex.Message, "Listar");
                MsgError = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Replaces ColsList with one record for every row of the first table in _Data.
        /// </summary>
        private void Record_Load_List()
        {
            ColsList.Clear();
            foreach (DataRow _Item in _Data.Tables[0].Rows)
            {
                // Record_Col builds a new object per row, so no two ColsList entries share an
                // instance.
                ColsList.Add(Record_Col(_Item));
            }
        }
        /// <summary>
        /// Reads only row 0; callers must check RowCount first, as ListKey does, because indexing
        /// an empty table throws.
        /// </summary>
        private void Record_Load()
        {
            Cols = Record_Col(_Data.Tables[0].Rows[0]);
        }
        /// <summary>
        /// Maps one row by column name with DataRowExtensions.Field; the requested types must match
        /// the stored column types, and a DBNull in an int, double or DateTime column throws
        /// because those are requested as non-nullable. Such a throw reaches the calling method's
        /// catch, which returns false with the exception text.
        /// </summary>
        private TRegCBCuentas Record_Col(DataRow pItem)
        {
            // Assigning to Cols rather than to a local means every mapped row also replaces the
            // public Cols.
            Cols = new TRegCBCuentas();

            Cols.Empresa = pItem.Field<int>("Empresa");
            Cols.ID = pItem.Field<int>("ID");
            Cols.Nombre = pItem.Field<string>("Nombre");
            Cols.Cuenta_Conta = pItem.Field<int>("Cuenta_Conta");
            Cols.Saldo_Inicial = pItem.Field<double>("Saldo_Inicial");
            Cols.Saldo = pItem.Field<double>("Saldo");
            Cols.Saldo_Conciliado = pItem.Field<double>("Saldo_Conciliado");
            Cols.Saldo_bancos = pItem.Field<double>("Saldo_bancos");
            Cols.Moneda = pItem.Field<int>("Moneda");
            Cols.ConsCheque = pItem.Field<int>("ConsCheque");
            Cols.consecutivo_impresion = pItem.Field<int>("consecutivo_impresion");
            Cols.ConsNotas = pItem.Field<int>("ConsNotas");
            Cols.ConsDepositos = pItem.Field<int>("ConsDepositos");
            Cols.ConsTransferencias = pItem.Field<int>("ConsTransferencias");
            Cols.ConsNotaD = pItem.Field<int>("ConsNotaD");
            Cols.Estado = pItem.Field<int>("Estado");
            Cols.Fecha_Actualizacion = pItem.Field<DateTime>("Fecha_Actualizacion");
            Cols.tipoBanco = pItem.Field<string>("tipoBanco");
            Cols.NumPlan = pItem.Field<string>("NumPlan");
            Cols.NumEnvio = pItem.Field<int>("NumEnvio");
            Cols.Centro_Costo = pItem.Field<int>("Centro_Costo");
            Cols.NumCliente = pItem.Field<string>("NumCliente");
            Cols.Usuario_Modifica = pItem.Field<string>("Usuario_Modifica");
            Cols.Usuario_Fecha_Actualiza = pItem.Field<DateTime>("Usuario_Fecha_Actualiza");

            return Cols;
        }
        /// <summary>
        /// Draws the next ID from the PL_Consecutivo procedure, which is called with no parameters;
        /// any failure gives -1.
        /// </summary>
        public Int32 Next_Identity()
        {
            try
            {
                int _Id = -1;
                TStoreProcedure Sp = new TStoreProcedure(_Transaccion.Conexion);
                // The value is read from Sp.Data, the returned table, not from an output
                // parameter.
                Sp.ResultData = true;
                Sp.SpName = "PL_Consecutivo";
                if (Sp.Execute())
                {
                    Sp.Data.TableName = "Consecutivo";
                    // The result table is added to _Data as well; a later load calls Clear before
                    // adding its own table, so Tables[0] still refers to the query result.
                    // Clear drops the Consecutivo table of an earlier call, whose name this one would
                    // repeat.
                    Clear();
                    _Data.Tables.Add(Sp.Data);
                    // The ID is the first column of the first row, read as int; a result with no
                    // rows or a column of another type throws, and the catch returns -1.
                    _Id = Sp.Data.Rows[0].Field<int>(0);
                }
                else
                {
                    Metodos.Save_Msg(this, Sp.MSG_Error, "Next_Identity");
                    MsgError = Sp.MSG_Error;
                    _Id = -1;
                }
                return _Id;
            }
            catch (Exception ex)
            {
                Metodos.Save_Msg(this, ex.Message, "Next_Identity");
                MsgError = ex.Message;
                return -1;
            }
        }
    }
}
