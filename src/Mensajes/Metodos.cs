using System;
using System.IO;

namespace WELVAVEX.Mensajes
{
    /// <summary>
    /// Bitacora de los mensajes de error de los managers.
    /// </summary>
    public static class Metodos
    {
        private static readonly object _Bloqueo = new object();

        /// <summary>
        /// Agrega una linea con la fecha y hora, la clase que llama, el metodo y el mensaje al
        /// archivo Mensajes.log de la carpeta del programa.
        /// </summary>
        /// <param name="pOrigen">Objeto que registra el mensaje</param>
        /// <param name="pMensaje">Mensaje</param>
        /// <param name="pMetodo">Metodo donde ocurrio</param>
        public static void Save_Msg(object pOrigen, string pMensaje, string pMetodo)
        {
            string pLinea = string.Format("{0:yyyy-MM-dd HH:mm:ss}\t{1}\t{2}\t{3}{4}", DateTime.Now, pOrigen.GetType().Name, pMetodo, pMensaje, Environment.NewLine);
            lock (_Bloqueo)
            {
                File.AppendAllText(Path.Combine(AppContext.BaseDirectory, "Mensajes.log"), pLinea);
            }
        }
    }
}
