/*
 * Integration tests for the bank-account manager TCBCuentas against the database reached through
 * Base.Conexion. Small helpers build a fully filled account record, save it, set only the key for
 * a lookup, and list account names under a ParamFilter. One test takes an account through insert,
 * key lookup, update and delete. The others check how Listar and ListKeyMon filter and order their
 * results. Each test works under a company id from Base.NuevaEmpresa, and the exact name lists it
 * asserts hold only when that company has no other accounts.
 */
using System;
using System.Linq;
using Xunit;

namespace WELVAVEX.Bancos.Tests
{
    public class CuentasTests
    {
        /// <summary>
        /// Fills every column with fixed values, so only company, name, currency, state and type
        /// differ between calls. J2 and J3 filter on exactly those fields. Usuario_Fecha_Actualiza
        /// is set to an old date that the database is expected to replace.
        /// </summary>
        private static TRegCBCuentas Cuenta(int pEmpresa, string pNombre, int pMoneda, int pEstado, string pTipo)
        {
            return new TRegCBCuentas
            {
                Empresa = pEmpresa, Nombre = pNombre, Cuenta_Conta = 1101, Saldo_Inicial = 100.5, Saldo = 250.25,
                Saldo_Conciliado = 200, Saldo_bancos = 240.75, Moneda = pMoneda, ConsCheque = 10,
                consecutivo_impresion = 11, ConsNotas = 12, ConsDepositos = 13, ConsTransferencias = 14,
                ConsNotaD = 15, Estado = pEstado, Fecha_Actualizacion = new DateTime(2026, 11, 30, 10, 15, 0),
                tipoBanco = pTipo, NumPlan = "P1", NumEnvio = 3, Centro_Costo = 7, NumCliente = "C-9",
                Usuario_Modifica = "ana", Usuario_Fecha_Actualiza = new DateTime(2001, 1, 1)
            };
        }

        /// <summary>
        /// Saves through a new manager each time and fails the test, with MsgError as the message,
        /// when Guardar returns false.
        /// </summary>
        private static void Guardar(TRegCBCuentas pCuenta)
        {
            TCBCuentas pCuentas = new TCBCuentas(Base.Conexion());
            pCuentas.Cols = pCuenta;
            Assert.True(pCuentas.Guardar(), pCuentas.MsgError);
        }

        /// <summary>
        /// Sets only the key fields, Empresa and ID, and loads nothing. ListKey, Modificar or
        /// Eliminar called on the result then act on that one account.
        /// </summary>
        private static TCBCuentas Buscar(int pEmpresa, int pId)
        {
            TCBCuentas pCuentas = new TCBCuentas(Base.Conexion());
            pCuentas.Cols.Empresa = pEmpresa;
            pCuentas.Cols.ID = pId;
            return pCuentas;
        }

        /// <summary>
        /// Returns the names in the order Listar put them in ColsList, so callers can check
        /// ordering as well as membership.
        /// </summary>
        private static string[] Nombres(TCBCuentas pCuentas, ParamFilter pFiltro)
        {
            Assert.True(pCuentas.Listar(pFiltro), pCuentas.MsgError);
            return pCuentas.ColsList.Select(pCuenta => pCuenta.Nombre).ToArray();
        }

        [Fact]
        public void J1_Cuenta_se_abre_consulta_modifica_y_elimina()
        {
            int pEmpresa = Base.NuevaEmpresa();
            // Read before the insert, so the later check can show that the new ID comes after the
            // previous identity value.
            int pAnterior = new TCBCuentas(Base.Conexion()).Next_Identity();
            TCBCuentas pAlta = new TCBCuentas(Base.Conexion());
            pAlta.Cols = Cuenta(pEmpresa, "Banco Uno", 1, 1, "N");
            Assert.True(pAlta.Guardar(), pAlta.MsgError);
            Assert.True(pAlta.Cols.ID > pAnterior);

            TCBCuentas pConsulta = Buscar(pEmpresa, pAlta.Cols.ID);
            Assert.True(pConsulta.ListKey(), pConsulta.MsgError);
            // La base pone su propia hora, no la de Cols.
            Assert.InRange(pConsulta.Cols.Usuario_Fecha_Actualiza, DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            // Copying the database timestamp into the expected record lets the strict equivalence
            // check compare every other column.
            pAlta.Cols.Usuario_Fecha_Actualiza = pConsulta.Cols.Usuario_Fecha_Actualiza;
            Assert.Equivalent(pAlta.Cols, pConsulta.Cols, true);

            pConsulta.Cols.Nombre = "Banco Uno Mod";
            pConsulta.Cols.Saldo = 99.75;
            Assert.True(pConsulta.Modificar(), pConsulta.MsgError);
            TCBCuentas pModificada = Buscar(pEmpresa, pAlta.Cols.ID);
            Assert.True(pModificada.ListKey(), pModificada.MsgError);
            Assert.Equal(("Banco Uno Mod", 99.75), (pModificada.Cols.Nombre, pModificada.Cols.Saldo));

            Assert.True(pModificada.Eliminar(), pModificada.MsgError);
            // A fresh lookup on the deleted ID must find nothing.
            Assert.False(Buscar(pEmpresa, pAlta.Cols.ID).ListKey());
        }

        [Fact]
        public void J2_Listar_filtra_cuentas_y_ordena_por_nombre()
        {
            int pEmpresa = Base.NuevaEmpresa();
            Guardar(Cuenta(pEmpresa, "Cuenta B", 1, 1, "N"));
            Guardar(Cuenta(pEmpresa, "Cuenta A", 2, 2, "I"));
            Guardar(Cuenta(pEmpresa, "Otra C", 1, 2, "I"));

            // Un mismo manager para todas las busquedas: cada Listar trae solo sus filas.
            TCBCuentas pCuentas = new TCBCuentas(Base.Conexion());
            // Rows were saved as B, A, C, so the A, B, C result shows the list is ordered by name.
            // Currency 1 keeps B and Otra C, state 2 keeps A and Otra C, and type N keeps only B.
            Assert.Equal(new[] { "Cuenta A", "Cuenta B", "Otra C" }, Nombres(pCuentas, new ParamFilter { Empresa = pEmpresa }));
            Assert.Equal(new[] { "Cuenta B", "Otra C" }, Nombres(pCuentas, new ParamFilter { Empresa = pEmpresa, Moneda = 1 }));
            Assert.Equal(new[] { "Cuenta A", "Otra C" }, Nombres(pCuentas, new ParamFilter { Empresa = pEmpresa, Estado = 2 }));
            Assert.Equal(new[] { "Cuenta B" }, Nombres(pCuentas, new ParamFilter { Empresa = pEmpresa, Tipo = "N" }));
            Assert.Equal(new[] { "Otra C" }, Nombres(pCuentas, new ParamFilter { Empresa = pEmpresa, Nombre = "Otra C" }));
            // With UsarLike, "Cuenta" works as a partial name. It matches both Cuenta rows and
            // leaves out Otra C.
            Assert.Equal(new[] { "Cuenta A", "Cuenta B" }, Nombres(pCuentas, new ParamFilter { Empresa = pEmpresa, Nombre = "Cuenta", UsarLike = true }));

            // Sin UsarLike el nombre tiene que ser completo: no hay datos.
            Assert.False(pCuentas.Listar(new ParamFilter { Empresa = pEmpresa, Nombre = "Cuenta" }));
            Assert.Equal("No hay datos por mostrar", pCuentas.MsgError);
        }

        [Fact]
        public void J3_ListKeyMon_trae_las_cuentas_de_la_empresa_en_la_moneda()
        {
            int pEmpresa = Base.NuevaEmpresa();
            Guardar(Cuenta(pEmpresa, "Colones", 1, 1, "N"));
            Guardar(Cuenta(pEmpresa, "Dolares", 2, 1, "N"));
            // This account is saved under a second company id, and the result must leave it out.
            Guardar(Cuenta(Base.NuevaEmpresa(), "Ajena", 1, 1, "N"));

            TCBCuentas pCuentas = new TCBCuentas(Base.Conexion());
            pCuentas.Cols.Empresa = pEmpresa;
            pCuentas.Cols.Moneda = 1;
            Assert.True(pCuentas.ListKeyMon(), pCuentas.MsgError);
            // Called twice on purpose. A single Colones row afterwards shows that the second call
            // replaces ColsList instead of appending to it, and that both Dolares and the other
            // company's account are excluded.
            Assert.True(pCuentas.ListKeyMon(), pCuentas.MsgError);
            Assert.Equal(new[] { "Colones" }, pCuentas.ColsList.Select(pCuenta => pCuenta.Nombre));
        }
    }
}
