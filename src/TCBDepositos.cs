/*
 * Records a bank deposit by passing the fields of Cols to the CB_InsertarDepositoAPI stored
 * procedure and storing the ID it returns back into Cols.ID. Failures are logged and left in
 * MsgError, and the method returns false instead of throwing.
 */
using System;
using System.Collections.Generic;
using WELVAVEX.AccesoTablas;
using System.Data;
using WELVAVEX.Mensajes;

namespace WELVAVEX.Bancos
{
    public class TCBDepositos : TManagerTable
    {
        /// <summary>
        /// Holds the deposit to insert; only Cols.ID is changed, and only when the procedure
        /// succeeds.
        /// </summary>
        public TRegCBDeposito Cols { get; set; }
        public List<TRegCBDeposito> ColsList { get; set; }

        public TCBDepositos(Acceso_Generico pConexion) : base(pConexion)
        {
            Cols = new TRegCBDeposito();
            ColsList = new List<TRegCBDeposito>();
            base.MsgError = "";
        }

        public bool InsertarDeposito()
        {
            try
            {
                bool Result = true;
                TStoreProcedure Sp = new TStoreProcedure(_Transaccion.Conexion);
                Sp.ResultData = true;
                Sp.SpName = "CB_InsertarDepositoAPI";
                // The values carry no names here; they are added in this order, ending with
                // Cols.ID marked as an output.
                Sp.Param(new TValue(Cols.Empresa), TTipoParamSP.Entrada);
                Sp.Param(new TValue(Cols.Numero), TTipoParamSP.Entrada);
                Sp.Param(new TValue(Cols.Cuenta), TTipoParamSP.Entrada);
                Sp.Param(new TValue(Cols.Fecha), TTipoParamSP.Entrada);
                Sp.Param(new TValue(Cols.Descripcion), TTipoParamSP.Entrada);
                Sp.Param(new TValue(Cols.DetalleEfectivo), TTipoParamSP.Entrada);
                Sp.Param(new TValue(Cols.DetalleCheque), TTipoParamSP.Entrada);
                Sp.Param(new TValue(Cols.NumeroCheque), TTipoParamSP.Entrada);
                Sp.Param(new TValue(Cols.ID), TTipoParamSP.Salida);
                if (Sp.Execute())
                {
                    // The new ID is read from column Column1 of the first returned row, not from
                    // the output parameter; an empty result throws and ends in the catch with
                    // false.
                    Cols.ID = Sp.Data.Rows[0].Field<int>("Column1");
                    return true;
                }
                else
                {
                    Metodos.Save_Msg(this, Sp.MSG_Error, "InsertarDeposito");
                    MsgError = Sp.MSG_Error;
                    Result = false;
                }
                return Result;
            }
            catch (Exception ex)
            {
                Metodos.Save_Msg(this, ex.Message, "InsertarDeposito");
                MsgError = ex.Message;
                return false;
            }
        }

    }
}
