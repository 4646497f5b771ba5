using System;
using System.IO;
using MySqlConnector;
using WELVAVEX.AccesoTablas;

namespace WELVAVEX.Bancos.Tests
{
    /// <summary>
    /// Lo que usan todas las pruebas: la conexion del ajuste BANCOS_CONEXION y una empresa propia.
    /// </summary>
    internal static class Base
    {
        internal static string Cadena()
        {
            return Environment.GetEnvironmentVariable("BANCOS_CONEXION")
                ?? "Server=127.0.0.1;Port=3407;Database=bancos;User ID=bancos;Password=bancos";
        }

        internal static Acceso_Generico Conexion()
        {
            return new Acceso_Generico(Cadena());
        }

        /// <summary>
        /// Una empresa que ninguna otra prueba ni corrida anterior usa, asi cada prueba ve solo
        /// sus filas.
        /// </summary>
        internal static int NuevaEmpresa()
        {
            return Random.Shared.Next(1, int.MaxValue);
        }

        /// <summary>
        /// Deja el contador AUXILIARES de la empresa en el mayor INT, asi CB_SigContadorWEB falla al
        /// avanzarlo.
        /// </summary>
        internal static void ContadorAlTope(int pEmpresa)
        {
            using MySqlConnection pConexion = new MySqlConnection(Cadena());
            pConexion.Open();
            MySqlCommand pComando = new MySqlCommand("INSERT INTO CB_Contadores (Empresa, Nombre, Valor) VALUES (@empresa, 'AUXILIARES', @valor)", pConexion);
            pComando.Parameters.AddWithValue("@empresa", pEmpresa);
            pComando.Parameters.AddWithValue("@valor", int.MaxValue);
            pComando.ExecuteNonQuery();
        }

        /// <summary>
        /// El texto de la bitacora de Metodos.Save_Msg.
        /// </summary>
        internal static string Bitacora()
        {
            using FileStream pArchivo = new FileStream(Path.Combine(AppContext.BaseDirectory, "Mensajes.log"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            return new StreamReader(pArchivo).ReadToEnd();
        }
    }
}
