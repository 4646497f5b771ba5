/*
 * Tests of the numbering and failure paths shared by the table managers. J12 checks that
 * Next_Identity grows between calls, and that the AUXILIARES counter runs separately per company
 * but is shared by payments and notes. J13 points seven managers at a database that does not exist
 * and runs each listed operation. For each, it expects false, a MsgError naming that database, and
 * a matching tab-separated line in the log written by Metodos.Save_Msg. It ends with a not-found
 * case on the real database.
 */
using System;
using WELVAVEX.AccesoTablas;
using Xunit;

namespace WELVAVEX.Bancos.Tests
{
    public class ContadoresYFallasTests
    {
        [Fact]
        public void J12_Next_Identity_da_un_numero_mayor_en_cada_llamada()
        {
            Acceso_Generico pConexion = Base.Conexion();
            // Method groups convert to Func<int>, so one loop checks four managers. Only growth is
            // asserted, not the size of the step.
            foreach (Func<int> pSiguiente in new Func<int>[]
            {
                new TCBCuentas(pConexion).Next_Identity, new TCBCierres(pConexion).Next_Identity,
                new TCBDetalleInterfazAuxiliares(pConexion).Next_Identity, new TCBInterfazNotasDetalle(pConexion).Next_Identity
            })
            {
                int pPrimero = pSiguiente();
                Assert.True(pPrimero > 0);
                Assert.True(pSiguiente() > pPrimero);
            }

            // CB_SigContadorWEB lleva el contador AUXILIARES de cada empresa por separado; pagos y
            // notas de una empresa toman del mismo.
            TCBInterfazAuxiliares pPagos = new TCBInterfazAuxiliares(pConexion);
            // Two fresh random companies each start their own count. Traced through: payments give
            // 1 then 2, and notes in the other company give 1. Once notes switch to the payments
            // company they give 3, continuing the count payments left.
            pPagos.Cols.Empresa = Base.NuevaEmpresa();
            TCBInterfazNotas pNotas = new TCBInterfazNotas(pConexion);
            pNotas.Cols.Empresa = Base.NuevaEmpresa();
            Assert.Equal(1, pPagos.Next_Identity());
            Assert.Equal(2, pPagos.Next_Identity());
            Assert.Equal(1, pNotas.Next_Identity());
            pNotas.Cols.Empresa = pPagos.Cols.Empresa;
            Assert.Equal(3, pNotas.Next_Identity());
        }

        [Fact]
        public void J13_Una_falla_devuelve_false_con_el_motivo_y_deja_una_linea_en_la_bitacora()
        {
            // Una base que no existe hace fallar toda sentencia.
            Acceso_Generico pMala = new Acceso_Generico(Base.Cadena() + ";Database=bancos_no_existe");
            // All seven managers share pMala, whose extra Database key points at a database that
            // does not exist, so each expected message names bancos_no_existe.
            TCBCuentas pCuentas = new TCBCuentas(pMala);
            TCBCierres pCierres = new TCBCierres(pMala);
            TCBDepositos pDepositos = new TCBDepositos(pMala);
            TCBInterfazAuxiliares pPagos = new TCBInterfazAuxiliares(pMala);
            TCBDetalleInterfazAuxiliares pLineasPago = new TCBDetalleInterfazAuxiliares(pMala);
            TCBInterfazNotas pNotas = new TCBInterfazNotas(pMala);
            TCBInterfazNotasDetalle pLineasNota = new TCBInterfazNotasDetalle(pMala);
            ParamFilter pFiltro = new ParamFilter();
            // Un Guardar que toma el numero de un contador falla ya en Next_Identity, que deja la linea.
            foreach ((TManagerTable pManager, string pMetodo, Func<bool> pLlamada) in new (TManagerTable, string, Func<bool>)[]
            {
                (pCuentas, "Next_Identity", pCuentas.Guardar), (pCuentas, "ListKey", pCuentas.ListKey),
                (pCuentas, "Modificar", pCuentas.Modificar), (pCuentas, "Eliminar", pCuentas.Eliminar),
                (pCuentas, "Listar", () => pCuentas.Listar(pFiltro)), (pCuentas, "ListKey", pCuentas.ListKeyMon),
                (pCuentas, "Next_Identity", () => pCuentas.Next_Identity() != -1),
                (pCierres, "Guardar", pCierres.Guardar), (pCierres, "ListKey", pCierres.ListKey),
                (pCierres, "Modificar", pCierres.Modificar), (pCierres, "Eliminar", pCierres.Eliminar),
                (pCierres, "Listar", () => pCierres.Listar(pFiltro)),
                (pCierres, "ObtenerUltimaFechaCierre", pCierres.ObtenerUltimaFechaCierre),
                (pCierres, "Next_Identity", () => pCierres.Next_Identity() != -1),
                (pDepositos, "InsertarDeposito", pDepositos.InsertarDeposito),
                (pPagos, "Next_Identity", pPagos.Guardar), (pPagos, "ListKey", pPagos.ListKey),
                (pPagos, "Modificar", pPagos.Modificar), (pPagos, "Eliminar", pPagos.Eliminar),
                (pPagos, "Listar", () => pPagos.Listar(pFiltro)), (pPagos, "Next_Identity", () => pPagos.Next_Identity() != -1),
                (pLineasPago, "Guardar", pLineasPago.Guardar), (pLineasPago, "ListKey", pLineasPago.ListKey),
                (pLineasPago, "Modificar", pLineasPago.Modificar), (pLineasPago, "Eliminar", pLineasPago.Eliminar),
                (pLineasPago, "Listar", () => pLineasPago.Listar(pFiltro)),
                (pLineasPago, "Next_Identity", () => pLineasPago.Next_Identity() != -1),
                (pNotas, "Next_Identity", pNotas.Guardar), (pNotas, "ListKey", pNotas.ListKey),
                (pNotas, "Modificar", pNotas.Modificar), (pNotas, "Eliminar", pNotas.Eliminar),
                (pNotas, "Listar", () => pNotas.Listar(pFiltro)), (pNotas, "Next_Identity", () => pNotas.Next_Identity() != -1),
                (pLineasNota, "Guardar", pLineasNota.Guardar), (pLineasNota, "ListKey", pLineasNota.ListKey),
                (pLineasNota, "Modificar", pLineasNota.Modificar), (pLineasNota, "Eliminar", pLineasNota.Eliminar),
                (pLineasNota, "Listar", () => pLineasNota.Listar(pFiltro)),
                (pLineasNota, "Next_Identity", () => pLineasNota.Next_Identity() != -1)
            })
            {
                // MsgError is cleared first, so the Contains check below can pass only on a
                // message set by this call.
                pManager.MsgError = "";
                // Next_Identity entries are wrapped as != -1, so a failing Next_Identity is
                // expected to return -1, which reads here as false.
                Assert.False(pLlamada(), pMetodo);
                Assert.Contains("bancos_no_existe", pManager.MsgError);
                // The expected text is class name, method and message joined by tabs, the part of
                // a Save_Msg line after its timestamp. Guardar on TCBCuentas,
                // TCBInterfazAuxiliares and TCBInterfazNotas is expected to log under
                // Next_Identity, and ListKeyMon under ListKey.
                Assert.Contains(pManager.GetType().Name + "\t" + pMetodo + "\t" + pManager.MsgError, Base.Bitacora());
            }

            // Un registro que no esta: false, el motivo en MsgError y la linea en la bitacora.
            TCBCuentas pFaltante = new TCBCuentas(Base.Conexion());
            // A random company has no account, so ListKey fails with a not-found reason rather
            // than a connection error.
            pFaltante.Cols.Empresa = Base.NuevaEmpresa();
            Assert.False(pFaltante.ListKey());
            Assert.NotEqual("", pFaltante.MsgError);
            // The expected log text is exact, accent included, so changing the not-found message
            // makes this check fail.
            Assert.Contains("TCBCuentas\tListKey\tNo se encontró el registro", Base.Bitacora());
        }
    }
}
