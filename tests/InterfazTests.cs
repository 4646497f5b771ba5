/*
 * Integration tests for the deposit manager and the interface managers, each run under a company
 * id from Base.NuevaEmpresa and a connection from Base.Conexion. Payments and notes get their
 * number from Guardar per company. They are then loaded with ListKey, changed with Modificar,
 * listed with Listar and removed with Eliminar. Their detail lines go through the same cycle under
 * a key the test supplies. The deposit test checks storage by querying the table directly with
 * MySqlConnector. The payment and note tests also force the company counter to its limit and
 * expect Guardar to fail without leaving a row.
 */
using System;
using System.Linq;
using MySqlConnector;
using Xunit;

namespace WELVAVEX.Bancos.Tests
{
    public class InterfazTests
    {
        [Fact]
        public void J7_Deposito_se_registra_por_el_procedimiento()
        {
            int pEmpresa = Base.NuevaEmpresa();
            TCBDepositos pDepositos = new TCBDepositos(Base.Conexion());
            pDepositos.Cols = new TRegCBDeposito
            {
                Empresa = pEmpresa, Numero = 15, Cuenta = 3, Fecha = new DateTime(2026, 12, 10), Descripcion = "Deposito",
                DetalleEfectivo = 150.5, DetalleCheque = 20, NumeroCheque = "000123"
            };
            Assert.True(pDepositos.InsertarDeposito(), pDepositos.MsgError);

            using MySqlConnection pConexion = new MySqlConnection(Base.Cadena());
            pConexion.Open();
            // Reads the row back on a separate connection, bypassing the manager, so the check
            // sees what was stored under the ID that InsertarDeposito left in Cols.ID.
            MySqlCommand pComando = new MySqlCommand("SELECT Empresa, Numero, NumeroCheque, DetalleEfectivo FROM Cb_Depositos WHERE ID = @id", pConexion);
            pComando.Parameters.AddWithValue("@id", pDepositos.Cols.ID);
            using MySqlDataReader pFila = pComando.ExecuteReader();
            Assert.True(pFila.Read());
            // Checks that the check number keeps its leading zeros as text and that the cash
            // amount keeps its decimals.
            Assert.Equal((pEmpresa, 15, "000123", 150.5), (pFila.GetInt32(0), pFila.GetInt32(1), pFila.GetString(2), pFila.GetDouble(3)));
        }

        [Fact]
        public void J8_Pago_de_la_interfaz_se_numera_guarda_consulta_modifica_y_elimina()
        {
            int pEmpresa = Base.NuevaEmpresa();
            TCBInterfazAuxiliares pAlta = new TCBInterfazAuxiliares(Base.Conexion());
            pAlta.Cols = new TRegCBInterfazAuxiliares
            {
                Empresa = pEmpresa, Cuenta = 3, Fecha = new DateTime(2001, 1, 1), Beneficiario = "Proveedor", Monto = 1500.5,
                Concepto = "Pago", Terminado = false, Modulo = 2, IDDocum = 77, Cambio = 530.25
            };
            // Two saves of the same unchanged record give IDs 1 and 2, so each Guardar numbers a
            // new row rather than reusing Cols.ID. Numbering starts at 1 for a company with no
            // earlier payments.
            Assert.True(pAlta.Guardar(), pAlta.MsgError);
            Assert.Equal(1, pAlta.Cols.ID);
            Assert.True(pAlta.Guardar(), pAlta.MsgError);
            Assert.Equal(2, pAlta.Cols.ID);

            TCBInterfazAuxiliares pConsulta = new TCBInterfazAuxiliares(Base.Conexion());
            pConsulta.Cols.Empresa = pEmpresa;
            pConsulta.Cols.ID = 2;
            Assert.True(pConsulta.ListKey(), pConsulta.MsgError);
            // La fecha es la del servidor, no la de Cols.
            Assert.Equal(DateTime.Today, pConsulta.Cols.Fecha.Date);
            // Aligning the date lets the strict equivalence check cover every other field,
            // including Cambio and IDDocum.
            pAlta.Cols.Fecha = pConsulta.Cols.Fecha;
            Assert.Equivalent(pAlta.Cols, pConsulta.Cols, true);

            pConsulta.Cols.Terminado = true;
            Assert.True(pConsulta.Modificar(), pConsulta.MsgError);
            TCBInterfazAuxiliares pLista = new TCBInterfazAuxiliares(Base.Conexion());
            // The Id filter selects one payment by its number, and that payment must show the
            // Terminado change.
            Assert.True(pLista.Listar(new ParamFilter { Empresa = pEmpresa, Id = 2 }), pLista.MsgError);
            Assert.Equal((2, true), (pLista.ColsList.Single().ID, pLista.ColsList.Single().Terminado));
            // El segundo Listar del mismo manager trae solo sus filas.
            Assert.True(pLista.Listar(new ParamFilter { Empresa = pEmpresa }), pLista.MsgError);
            Assert.Equal(2, pLista.ColsList.Count);

            Assert.True(pConsulta.Eliminar(), pConsulta.MsgError);
            // The deleted payment can no longer be loaded by key.
            Assert.False(pConsulta.ListKey());

            // Si el contador falla no se guarda nada con el ID -1.
            pAlta.Cols.Empresa = Base.NuevaEmpresa();
            // The assertions expect ContadorAlTope to leave this company's counter unable to grow,
            // so numbering fails with the database's range error.
            Base.ContadorAlTope(pAlta.Cols.Empresa);
            Assert.False(pAlta.Guardar());
            Assert.Contains("Out of range", pAlta.MsgError);
            // ListKey uses the new company and whatever ID the failed Guardar left behind, and it
            // must find nothing.
            Assert.False(pAlta.ListKey());
        }

        /// <summary>
        /// Returns a new manager holding one line keyed by company, cheque and line number, with
        /// every other field fixed. A second call therefore gives an untouched copy of the expected
        /// values.
        /// </summary>
        private static TCBDetalleInterfazAuxiliares LineaPago(int pEmpresa, int pCheque, int pLinea)
        {
            TCBDetalleInterfazAuxiliares pLineas = new TCBDetalleInterfazAuxiliares(Base.Conexion());
            pLineas.Cols = new TRegCBDetalleInterfazAuxiliares
            {
                Empresa = pEmpresa, Cheque = pCheque, Num_Linea = pLinea, Cuenta_Contable = 5101, Credito = true,
                Monto = 75.5, Descripcion = "Linea", Centro_Costo = 4
            };
            return pLineas;
        }

        [Fact]
        public void J9_Lineas_del_pago_se_guardan_consultan_modifican_y_eliminan()
        {
            int pEmpresa = Base.NuevaEmpresa();
            // Two lines go under cheque 1 and one under cheque 2, so the later filter has a row to
            // exclude.
            foreach ((int pCheque, int pLinea) in new[] { (1, 1), (1, 2), (2, 1) })
            {
                TCBDetalleInterfazAuxiliares pAlta = LineaPago(pEmpresa, pCheque, pLinea);
                Assert.True(pAlta.Guardar(), pAlta.MsgError);
            }

            TCBDetalleInterfazAuxiliares pConsulta = LineaPago(pEmpresa, 1, 2);
            Assert.True(pConsulta.ListKey(), pConsulta.MsgError);
            // The expected values come from a separate LineaPago call, which ListKey never
            // touched.
            Assert.Equivalent(LineaPago(pEmpresa, 1, 2).Cols, pConsulta.Cols, true);
            pConsulta.Cols.Monto = 80.25;
            Assert.True(pConsulta.Modificar(), pConsulta.MsgError);

            TCBDetalleInterfazAuxiliares pLista = new TCBDetalleInterfazAuxiliares(Base.Conexion());
            // The Id filter selects lines by cheque number. Listing twice with the same filter and
            // still getting two rows shows that lines do not pile up in ColsList.
            Assert.True(pLista.Listar(new ParamFilter { Empresa = pEmpresa, Id = 1 }), pLista.MsgError);
            Assert.True(pLista.Listar(new ParamFilter { Empresa = pEmpresa, Id = 1 }), pLista.MsgError);
            Assert.Equal(new[] { (1, 1, 75.5), (1, 2, 80.25) }, pLista.ColsList.Select(pL => (pL.Cheque, pL.Num_Linea, pL.Monto)).OrderBy(pL => pL.Num_Linea));

            Assert.True(pConsulta.Eliminar(), pConsulta.MsgError);
            Assert.False(pConsulta.ListKey());
        }

        /// <summary>
        /// Builds a note that differs from others only by Tipo. Monto is decimal here, so amounts
        /// compare exactly.
        /// </summary>
        private static TCBInterfazNotas Nota(int pEmpresa, string pTipo)
        {
            TCBInterfazNotas pNotas = new TCBInterfazNotas(Base.Conexion());
            pNotas.Cols = new TRegCBInterfazNotas
            {
                Empresa = pEmpresa, Tipo = pTipo, Cuenta = 3, Fecha = new DateTime(2026, 12, 2, 9, 0, 0), Monto = 320.45m,
                Concepto = "Nota", Terminado = false, Modulo = 2, IDDocum = "D-5"
            };
            return pNotas;
        }

        [Fact]
        public void J10_Nota_de_la_interfaz_se_numera_guarda_consulta_modifica_y_elimina()
        {
            int pEmpresa = Base.NuevaEmpresa();
            TCBInterfazNotas pDebito = Nota(pEmpresa, "D");
            Assert.True(pDebito.Guardar(), pDebito.MsgError);
            // The debit gets "1" and the credit "2", so one sequence numbers both types within a
            // company, and the ID is kept as text.
            Assert.Equal("1", pDebito.Cols.ID);
            TCBInterfazNotas pCredito = Nota(pEmpresa, "C");
            Assert.True(pCredito.Guardar(), pCredito.MsgError);
            Assert.Equal("2", pCredito.Cols.ID);

            TCBInterfazNotas pConsulta = Nota(pEmpresa, "D");
            pConsulta.Cols.ID = "1";
            Assert.True(pConsulta.ListKey(), pConsulta.MsgError);
            // Unlike payments, the note keeps the Fecha it was saved with, so the loaded record
            // matches the saved one without any adjustment.
            Assert.Equivalent(pDebito.Cols, pConsulta.Cols, true);
            pConsulta.Cols.Monto = 10.25m;
            Assert.True(pConsulta.Modificar(), pConsulta.MsgError);

            // Un mismo manager para todas las busquedas: cada Listar trae solo sus filas.
            TCBInterfazNotas pLista = new TCBInterfazNotas(Base.Conexion());
            foreach ((ParamFilter pFiltro, string pId) in new[]
            {
                (new ParamFilter { Empresa = pEmpresa, Id = 1 }, "1"),
                (new ParamFilter { Empresa = pEmpresa, Tipo = "C" }, "2")
            })
            {
                // Id 1 selects note "1", and Tipo C selects only the credit note "2".
                Assert.True(pLista.Listar(pFiltro), pLista.MsgError);
                Assert.Equal(pId, pLista.ColsList.Single().ID);
            }
            Assert.True(pLista.Listar(new ParamFilter { Empresa = pEmpresa }), pLista.MsgError);
            // Ordered by amount in the test: the modified debit at 10.25 and the untouched credit
            // at 320.45.
            Assert.Equal(new[] { 10.25m, 320.45m }, pLista.ColsList.Select(pN => pN.Monto).OrderBy(pM => pM));

            Assert.True(pConsulta.Eliminar(), pConsulta.MsgError);
            Assert.False(pConsulta.ListKey());

            // Si el contador falla no se guarda nada con el ID -1.
            pDebito.Cols.Empresa = Base.NuevaEmpresa();
            // This is the same counter failure as for payments. Guardar must return false with the
            // range error and leave no note for the new company.
            Base.ContadorAlTope(pDebito.Cols.Empresa);
            Assert.False(pDebito.Guardar());
            Assert.Contains("Out of range", pDebito.MsgError);
            Assert.False(pDebito.ListKey());
        }

        /// <summary>
        /// Lines belong to a note through its text number Nota and are keyed by Linea. Credito
        /// starts false, so the later change to true is visible.
        /// </summary>
        private static TCBInterfazNotasDetalle LineaNota(int pEmpresa, string pNota, int pLinea)
        {
            TCBInterfazNotasDetalle pLineas = new TCBInterfazNotasDetalle(Base.Conexion());
            pLineas.Cols = new TRegCBInterfazNotasDetalle
            {
                Empresa = pEmpresa, Nota = pNota, Linea = pLinea, CtaContable = 5101, Credito = false, Monto = 60.5,
                Descripcion = "Linea", Centro_Costo = 4
            };
            return pLineas;
        }

        [Fact]
        public void J11_Lineas_de_la_nota_se_guardan_consultan_modifican_y_eliminan()
        {
            int pEmpresa = Base.NuevaEmpresa();
            // Two lines go on note "1" and one on note "2".
            foreach ((string pNota, int pLinea) in new[] { ("1", 1), ("1", 2), ("2", 1) })
            {
                TCBInterfazNotasDetalle pAlta = LineaNota(pEmpresa, pNota, pLinea);
                Assert.True(pAlta.Guardar(), pAlta.MsgError);
            }

            TCBInterfazNotasDetalle pConsulta = LineaNota(pEmpresa, "1", 2);
            Assert.True(pConsulta.ListKey(), pConsulta.MsgError);
            Assert.Equivalent(LineaNota(pEmpresa, "1", 2).Cols, pConsulta.Cols, true);
            pConsulta.Cols.Credito = true;
            Assert.True(pConsulta.Modificar(), pConsulta.MsgError);

            TCBInterfazNotasDetalle pLista = new TCBInterfazNotasDetalle(Base.Conexion());
            // The Numero filter selects lines by note number. It is repeated to show that the
            // second call does not add to ColsList.
            Assert.True(pLista.Listar(new ParamFilter { Empresa = pEmpresa, Numero = "1" }), pLista.MsgError);
            Assert.True(pLista.Listar(new ParamFilter { Empresa = pEmpresa, Numero = "1" }), pLista.MsgError);
            Assert.Equal(new[] { ("1", 1, false), ("1", 2, true) }, pLista.ColsList.Select(pL => (pL.Nota, pL.Linea, pL.Credito)).OrderBy(pL => pL.Linea));

            Assert.True(pConsulta.Eliminar(), pConsulta.MsgError);
            // After deletion the line can no longer be read by key.
            Assert.False(pConsulta.ListKey());
        }
    }
}
