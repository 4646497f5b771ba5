using System.Data;
using MySqlConnector;

namespace WELVAVEX.AccesoTablas
{
    /// <summary>
    /// Conexion a la base de datos, creada con la cadena de conexion. Las sentencias se construyen
    /// sobre Conexion, que cada una abre y cierra.
    /// </summary>
    public class Acceso_Generico
    {
        public MySqlConnection Conexion { get; private set; }

        /// <summary>
        /// Nueva conexion.
        /// </summary>
        /// <param name="pCadena">Cadena de conexion de MariaDB</param>
        public Acceso_Generico(string pCadena)
        {
            // TStoreProcedure pasa los parametros de salida como variables de la sesion, que el
            // proveedor solo admite con AllowUserVariables.
            MySqlConnectionStringBuilder pBuilder = new MySqlConnectionStringBuilder(pCadena);
            pBuilder.AllowUserVariables = true;
            Conexion = new MySqlConnection(pBuilder.ConnectionString);
        }
    }

    /// <summary>
    /// Base de los managers de tabla: la conexion, el DataSet con los resultados cargados y el
    /// ultimo mensaje de error.
    /// </summary>
    public abstract class TManagerTable
    {
        protected Acceso_Generico _Transaccion;
        protected DataSet _Data;
        protected bool _Eof;

        /// <summary>
        /// Motivo de la ultima falla.
        /// </summary>
        public string MsgError { get; set; }

        protected TManagerTable(Acceso_Generico pConexion)
        {
            _Transaccion = pConexion;
            _Data = new DataSet();
            _Eof = true;
            MsgError = "";
        }

        /// <summary>
        /// Quita todas las tablas de _Data, de modo que la siguiente que se agregue es Tables[0].
        /// </summary>
        protected void Clear()
        {
            _Data.Tables.Clear();
        }
    }
}
