/*
 * Saves one account through TCBCuentas, then lists that company's accounts through a second
 * TCBCuentas. Both managers share one Acceso_Generico, built from BANCOS_CONEXION or from a fixed
 * local string. Each step prints MsgError and returns exit code 1 on failure, and success returns
 * 0.
 */
using System;
using WELVAVEX.AccesoTablas;
using WELVAVEX.Bancos;

namespace WELVAVEX.Bancos.Ejemplo
{
    /// <summary>
    /// Abre una cuenta de la empresa 1 con TCBCuentas.Guardar y lista las cuentas de la empresa con
    /// TCBCuentas.Listar, sobre la base del ajuste BANCOS_CONEXION.
    /// </summary>
    public static class Program
    {
        public static int Main()
        {
            // An unset BANCOS_CONEXION falls back to the fixed string, which is the same rule
            // Base.Cadena follows in the tests.
            string pCadena = Environment.GetEnvironmentVariable("BANCOS_CONEXION")
                ?? "Server=127.0.0.1;Port=3407;Database=bancos;User ID=bancos;Password=bancos";
            Acceso_Generico pConexion = new Acceso_Generico(pCadena);

            TCBCuentas pAlta = new TCBCuentas(pConexion);
            pAlta.Cols.Empresa = 1;
            pAlta.Cols.Nombre = "Cuenta corriente";
            pAlta.Cols.Moneda = 1;
            pAlta.Cols.Estado = 1;
            pAlta.Cols.tipoBanco = "N";
            pAlta.Cols.Saldo_Inicial = 1500.75;
            pAlta.Cols.Saldo = 1500.75;
            pAlta.Cols.Fecha_Actualizacion = DateTime.Now;
            pAlta.Cols.Usuario_Modifica = "ejemplo";
            // On false the reason is in MsgError, and the program stops before listing, so a
            // failed save never reaches Listar.
            if (!pAlta.Guardar())
            {
                Console.WriteLine("Guardar: " + pAlta.MsgError);
                return 1;
            }
            Console.WriteLine("Guardada: ID {0}, {1}, saldo {2}", pAlta.Cols.ID, pAlta.Cols.Nombre, pAlta.Cols.Saldo);

            // A fresh manager is used for listing, so ColsList below holds only this call's rows
            // for Empresa 1, with the other ParamFilter fields left at their non-filtering
            // defaults.
            TCBCuentas pLista = new TCBCuentas(pConexion);
            if (!pLista.Listar(new ParamFilter { Empresa = 1 }))
            {
                Console.WriteLine("Listar: " + pLista.MsgError);
                return 1;
            }
            foreach (TRegCBCuentas pCuenta in pLista.ColsList)
            {
                Console.WriteLine("ID {0}\t{1}\tsaldo {2}", pCuenta.ID, pCuenta.Nombre, pCuenta.Saldo);
            }
            return 0;
        }
    }
}
