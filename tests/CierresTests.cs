/*
 * xUnit tests of TCBCierres against the live database named by BANCOS_CONEXION. They cover a full
 * add, duplicate, read, change and delete cycle, ParamFilter by company, date and type, and the
 * latest-closing-date lookup. Each test draws a random company from Base.NuevaEmpresa so that its
 * exact counts see only its own rows. The helper builds every manager with the same user and
 * timestamp, so a record read back can be compared whole with the one saved.
 */
using System;
using System.Linq;
using Xunit;

namespace WELVAVEX.Bancos.Tests
{
    public class CierresTests
    {
        private static readonly DateTime Octubre = new DateTime(2026, 10, 31);
        private static readonly DateTime Noviembre = new DateTime(2026, 11, 30);

        /// <summary>
        /// Each call builds its own Acceso_Generico, so managers in one test share no connection
        /// object; only empresa, fecha and tipo vary.
        /// </summary>
        private static TCBCierres Cierres(int pEmpresa, DateTime pFecha, string pTipo)
        {
            TCBCierres pCierres = new TCBCierres(Base.Conexion());
            pCierres.Cols = new TRegCierres
            {
                empresa = pEmpresa, fecha = pFecha, tipo = pTipo, usuario = "ana", activo = true,
                Fecha_Actualizacion = new DateTime(2026, 12, 1, 8, 30, 0)
            };
            return pCierres;
        }

        private static void Guardar(int pEmpresa, DateTime pFecha, string pTipo)
        {
            TCBCierres pCierres = Cierres(pEmpresa, pFecha, pTipo);
            Assert.True(pCierres.Guardar(), pCierres.MsgError);
        }

        /// <summary>
        /// Asserts that Listar succeeded, showing MsgError as the failure text, then returns the
        /// size of ColsList from that call.
        /// </summary>
        private static int Contar(TCBCierres pCierres, ParamFilter pFiltro)
        {
            Assert.True(pCierres.Listar(pFiltro), pCierres.MsgError);
            return pCierres.ColsList.Count;
        }

        [Fact]
        public void J4_Cierre_se_registra_consulta_modifica_y_elimina()
        {
            int pEmpresa = Base.NuevaEmpresa();
            TCBCierres pAlta = Cierres(pEmpresa, Noviembre, "B");
            Assert.True(pAlta.Guardar(), pAlta.MsgError);

            // La misma llave otra vez: la base la rechaza y su mensaje queda en MsgError.
            TCBCierres pDoble = Cierres(pEmpresa, Noviembre, "B");
            Assert.False(pDoble.Guardar());
            Assert.Contains("Duplicate entry", pDoble.MsgError);

            TCBCierres pConsulta = Cierres(pEmpresa, Noviembre, "B");
            Assert.True(pConsulta.ListKey(), pConsulta.MsgError);
            // With strict set to true, the saved and read records are compared property by
            // property, so every field must round-trip, including Fecha_Actualizacion.
            Assert.Equivalent(pAlta.Cols, pConsulta.Cols, true);

            pConsulta.Cols.activo = false;
            pConsulta.Cols.usuario = "luis";
            Assert.True(pConsulta.Modificar(), pConsulta.MsgError);
            TCBCierres pModificado = Cierres(pEmpresa, Noviembre, "B");
            Assert.True(pModificado.ListKey(), pModificado.MsgError);
            Assert.Equal((false, "luis"), (pModificado.Cols.activo, pModificado.Cols.usuario));

            Assert.True(pModificado.Eliminar(), pModificado.MsgError);
            // After Eliminar, the same key no longer reads, so ListKey is expected to return
            // false.
            Assert.False(Cierres(pEmpresa, Noviembre, "B").ListKey());
        }

        [Fact]
        public void J5_Listar_filtra_cierres_por_empresa_fecha_y_tipo()
        {
            int pEmpresa = Base.NuevaEmpresa();
            Guardar(pEmpresa, Octubre, "B");
            Guardar(pEmpresa, Noviembre, "B");
            Guardar(pEmpresa, Octubre, "C");

            // Un ParamFilter nuevo no filtra por fecha. El mismo manager sirve a todas: cada Listar
            // trae solo sus filas.
            TCBCierres pCierres = new TCBCierres(Base.Conexion());
            Assert.Equal(3, Contar(pCierres, new ParamFilter { Empresa = pEmpresa }));
            Assert.Equal(2, Contar(pCierres, new ParamFilter { Empresa = pEmpresa, Fecha = Octubre }));
            Assert.Equal(1, Contar(pCierres, new ParamFilter { Empresa = pEmpresa, Tipo = "C" }));
            // An empty filter crosses companies, so rows from other tests and earlier runs can
            // only raise the count; that is why the check is at least 3 rather than exactly 3.
            Assert.True(Contar(pCierres, new ParamFilter()) >= 3);
        }

        [Fact]
        public void J6_Ultima_fecha_de_cierre_de_la_empresa_y_tipo()
        {
            int pEmpresa = Base.NuevaEmpresa();
            Guardar(pEmpresa, Octubre, "B");
            Guardar(pEmpresa, Noviembre, "B");
            Guardar(pEmpresa, new DateTime(2026, 12, 31), "C");

            TCBCierres pCierres = Cierres(pEmpresa, DateTime.Today, "B");
            // Only tipo B closings are considered, so the Octubre and Noviembre rows give
            // Noviembre, and the C row dated later is ignored.
            Assert.True(pCierres.ObtenerUltimaFechaCierre(), pCierres.MsgError);
            Assert.Equal(Noviembre, pCierres.Cols.fecha);

            TCBCierres pSinCierres = Cierres(pEmpresa, DateTime.Today, "Z");
            // Type Z has no closings for this company, so the lookup returns false and leaves a
            // reason in MsgError.
            Assert.False(pSinCierres.ObtenerUltimaFechaCierre());
            Assert.NotEqual("", pSinCierres.MsgError);
        }
    }
}
