/*
 * Plain property bags that carry one row, or one procedure call's values, between the table
 * managers and their callers; they hold no logic. Callers fill Cols before Guardar, Modificar or
 * ListKey, and Listar returns these records in ColsList, as Program and the tests show.
 * Non-nullable ints, doubles, bools and DateTimes start at their type defaults. ParamFilter is the
 * one filter shape the Listar methods take, and its default values mean no condition.
 */
using System;

namespace WELVAVEX.Bancos
{
    /// <summary>
    /// Registro de la tabla CB_Cierres.
    /// </summary>
    public class TRegCierres
    {
        /// <summary>
        /// In CierresTests, empresa, fecha and tipo together identify a closing. A second Guardar
        /// with the same three fails with the server's Duplicate entry message, and ListKey,
        /// Modificar and Eliminar are run with those three set.
        /// </summary>
        public int empresa { get; set; }
        /// <summary>
        /// ObtenerUltimaFechaCierre replaces fecha with the latest closing of the same empresa and
        /// tipo. In J6, a fecha of today with tipo B becomes Noviembre, even though a later C
        /// closing exists.
        /// </summary>
        public DateTime fecha { get; set; }
        public string tipo { get; set; }
        public string usuario { get; set; }
        public bool activo { get; set; }
        /// <summary>
        /// J4 stores a whole-minute value here and expects ListKey to return a record equivalent to
        /// the saved one, so this field must come back unchanged.
        /// </summary>
        public DateTime Fecha_Actualizacion { get; set; }
    }

    /// <summary>
    /// Registro de la tabla Cb_Cuentas.
    /// </summary>
    public class TRegCBCuentas
    {
        public int Empresa { get; set; }
        /// <summary>
        /// Program leaves ID unset before Guardar and prints it afterwards. J13 expects
        /// TCBCuentas.Guardar to fail inside Next_Identity, so the number is drawn from that
        /// counter.
        /// </summary>
        public int ID { get; set; }
        public string Nombre { get; set; }
        public int Cuenta_Conta { get; set; }
        public double Saldo_Inicial { get; set; }
        public double Saldo { get; set; }
        public double Saldo_Conciliado { get; set; }
        public double Saldo_bancos { get; set; }
        public int Moneda { get; set; }
        public int ConsCheque { get; set; }
        public int consecutivo_impresion { get; set; }
        public int ConsNotas { get; set; }
        public int ConsDepositos { get; set; }
        public int ConsTransferencias { get; set; }
        public int ConsNotaD { get; set; }
        public int Estado { get; set; }
        public DateTime Fecha_Actualizacion { get; set; }
        public string tipoBanco { get; set; }
        public string NumPlan { get; set; }
        public int NumEnvio { get; set; }
        public int Centro_Costo { get; set; }
        public string NumCliente { get; set; }
        public string Usuario_Modifica { get; set; }
        public DateTime Usuario_Fecha_Actualiza { get; set; }
    }

    /// <summary>
    /// Deposito que recibe el procedimiento CB_InsertarDepositoAPI; ID es el que devuelve.
    /// </summary>
    public class TRegCBDeposito
    {
        public int Empresa { get; set; }
        public int Numero { get; set; }
        public int Cuenta { get; set; }
        public DateTime Fecha { get; set; }
        public string Descripcion { get; set; }
        public double DetalleEfectivo { get; set; }
        public double DetalleCheque { get; set; }
        public string NumeroCheque { get; set; }
        public int ID { get; set; }
    }

    /// <summary>
    /// Registro de la tabla Cb_Interfaz_Auxiliares.
    /// </summary>
    public class TRegCBInterfazAuxiliares
    {
        public int Empresa { get; set; }
        public int ID { get; set; }
        public int Cuenta { get; set; }
        public DateTime Fecha { get; set; }
        public string Beneficiario { get; set; }
        public double Monto { get; set; }
        public string Concepto { get; set; }
        public bool Terminado { get; set; }
        public int Modulo { get; set; }
        public int IDDocum { get; set; }
        public double Cambio { get; set; }
    }

    /// <summary>
    /// Registro de la tabla Cb_Detalle_Interfaz_Auxiliares.
    /// </summary>
    public class TRegCBDetalleInterfazAuxiliares
    {
        public int Empresa { get; set; }
        public int Cheque { get; set; }
        public int Num_Linea { get; set; }
        public int Cuenta_Contable { get; set; }
        public bool Credito { get; set; }
        public double Monto { get; set; }
        public string Descripcion { get; set; }
        public int Centro_Costo { get; set; }
    }

    /// <summary>
    /// Registro de la tabla Cb_Interfaz_Notas.
    /// </summary>
    public class TRegCBInterfazNotas
    {
        public int Empresa { get; set; }
        public string ID { get; set; }
        public string Tipo { get; set; }
        public int Cuenta { get; set; }
        public DateTime Fecha { get; set; }
        /// <summary>
        /// Monto is decimal here, while the money fields of the other records are double, so
        /// copying amounts between them needs an explicit conversion.
        /// </summary>
        public decimal Monto { get; set; }
        public string Concepto { get; set; }
        public bool Terminado { get; set; }
        public int Modulo { get; set; }
        public string IDDocum { get; set; }
    }

    /// <summary>
    /// Registro de la tabla Cb_Interfaz_Notas_Detalle.
    /// </summary>
    public class TRegCBInterfazNotasDetalle
    {
        public int Empresa { get; set; }
        public string Nota { get; set; }
        public int Linea { get; set; }
        public int CtaContable { get; set; }
        public bool Credito { get; set; }
        public double Monto { get; set; }
        public string Descripcion { get; set; }
        public int Centro_Costo { get; set; }
    }

    /// <summary>
    /// Filtro de los metodos Listar. Un numero en cero, un texto vacio y la fecha 1900-01-01 no
    /// filtran, asi que un ParamFilter nuevo lista todo.
    /// </summary>
    public class ParamFilter
    {
        /// <summary>
        /// Because zero does not filter, an empty ParamFilter lists every company. J5 relies on
        /// this and expects at least the three rows it saved.
        /// </summary>
        public int Empresa { get; set; }
        public int Id { get; set; }
        public int Moneda { get; set; }
        public int Estado { get; set; }
        public string Tipo { get; set; }
        public string Nombre { get; set; }
        public string Numero { get; set; }
        public bool UsarLike { get; set; }
        /// <summary>
        /// The non-filtering date is an initializer rather than default(DateTime), so a ParamFilter
        /// built with an object initializer keeps it unless Fecha is assigned. J5 sets Octubre and
        /// gets the B and C rows of that date, which is 2.
        /// </summary>
        public DateTime Fecha { get; set; } = new DateTime(1900, 01, 01);
    }
}
