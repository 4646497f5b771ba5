using System;
using System.Collections.Generic;
using System.Data;
using MySqlConnector;

namespace WELVAVEX.AccesoTablas
{
    /// <summary>
    /// Comparacion de un filtro: Igual es "=", Como es LIKE.
    /// </summary>
    public enum OperadoresFiltros
    {
        Igual,
        Como
    }

    /// <summary>
    /// Direccion de un parametro de procedimiento; In es otro nombre de Entrada.
    /// </summary>
    public enum TTipoParamSP
    {
        Entrada,
        Salida,
        In = Entrada
    }

    /// <summary>
    /// Valor de una sentencia. Se envia siempre como parametro del comando.
    /// </summary>
    public class TValue
    {
        private readonly object _Valor;

        public TValue(object pValor)
        {
            _Valor = pValor;
        }

        /// <summary>
        /// Agrega el valor a los parametros de la sentencia y devuelve el texto que lo nombra.
        /// </summary>
        internal virtual string Sql(TSentencia pSentencia)
        {
            return pSentencia.Parametro(_Valor);
        }
    }

    /// <summary>
    /// Fecha y hora actuales de la base de datos.
    /// </summary>
    public class TGetDate : TValue
    {
        public TGetDate() : base(null)
        {
        }

        internal override string Sql(TSentencia pSentencia)
        {
            return "NOW()";
        }
    }

    /// <summary>
    /// Lado del patron de un LIKE para buscar un nombre: el texto puede estar en cualquier parte.
    /// </summary>
    public class TConjunto : TValue
    {
        public TConjunto(string pTexto) : base("%" + pTexto + "%")
        {
        }
    }

    /// <summary>
    /// Columna, con o sin el alias de su tabla.
    /// </summary>
    public class TField
    {
        private readonly string _Alias;
        private readonly string _Nombre;

        public TField(string pNombre) : this(null, pNombre)
        {
        }

        public TField(string pAlias, string pNombre)
        {
            _Alias = pAlias;
            _Nombre = pNombre;
        }

        internal virtual string Sql()
        {
            return (_Alias == null ? "" : TSentencia.Nombre(_Alias) + ".") + TSentencia.Nombre(_Nombre);
        }
    }

    /// <summary>
    /// Maximo de una columna, devuelto con el nombre pAlias.
    /// </summary>
    public class TMax : TField
    {
        private readonly TField _Campo;

        public TMax(TField pCampo, string pAlias) : base(pAlias)
        {
            _Campo = pCampo;
        }

        internal override string Sql()
        {
            return "MAX(" + _Campo.Sql() + ") AS " + base.Sql();
        }
    }

    /// <summary>
    /// Tabla de una consulta con su alias.
    /// </summary>
    public class TFrom
    {
        internal readonly string Sql;

        /// <param name="pSinBloqueo">Lectura sin bloqueos de SQL Server; MariaDB no tiene esa
        /// indicacion de tabla, asi que aqui no cambia nada.</param>
        public TFrom(string pTabla, string pAlias, bool pSinBloqueo = false)
        {
            Sql = TSentencia.Nombre(pTabla) + " AS " + TSentencia.Nombre(pAlias);
        }
    }

    /// <summary>
    /// Base de las sentencias: arma el texto con sus parametros y lo ejecuta sobre la conexion.
    /// Una falla de la base no se lanza: deja el mensaje del servidor en MSG_Error.
    /// </summary>
    public abstract class TSentencia
    {
        private readonly MySqlConnection _Conexion;
        private readonly MySqlCommand _Comando = new MySqlCommand();

        public string MSG_Error { get; protected set; }

        protected TSentencia(MySqlConnection pConexion)
        {
            _Conexion = pConexion;
            MSG_Error = "";
        }

        internal static string Nombre(string pNombre)
        {
            return "`" + pNombre.Replace("`", "``") + "`";
        }

        internal string Parametro(object pValor)
        {
            string pNombre = "@p" + _Comando.Parameters.Count;
            _Comando.Parameters.AddWithValue(pNombre, pValor);
            return pNombre;
        }

        /// <summary>
        /// Texto de la sentencia; cada valor que nombra se agrega a los parametros.
        /// </summary>
        protected abstract string Texto();

        /// <summary>
        /// Ejecuta la sentencia; con pData, la llena con el primer resultado.
        /// </summary>
        protected bool Ejecutar(DataTable pData)
        {
            bool pAbrir = _Conexion.State != ConnectionState.Open;
            try
            {
                _Comando.Parameters.Clear();
                _Comando.CommandText = Texto();
                _Comando.Connection = _Conexion;
                if (pAbrir)
                {
                    _Conexion.Open();
                }
                if (pData == null)
                {
                    _Comando.ExecuteNonQuery();
                }
                else
                {
                    new MySqlDataAdapter(_Comando).Fill(pData);
                }
                MSG_Error = "";
                return true;
            }
            catch (Exception ex)
            {
                MSG_Error = ex.Message;
                return false;
            }
            finally
            {
                if (pAbrir)
                {
                    _Conexion.Close();
                }
            }
        }
    }

    /// <summary>
    /// Sentencia con condiciones, unidas con AND.
    /// </summary>
    public abstract class TFiltro : TSentencia
    {
        private readonly List<(TField Campo, OperadoresFiltros Operador, TValue Valor)> _Condiciones = new List<(TField, OperadoresFiltros, TValue)>();

        protected TFiltro(MySqlConnection pConexion) : base(pConexion)
        {
        }

        public void Where(TField pCampo, OperadoresFiltros pOperador, TValue pValor)
        {
            _Condiciones.Add((pCampo, pOperador, pValor));
        }

        protected string WhereSql()
        {
            List<string> pTextos = new List<string>();
            foreach (var pCondicion in _Condiciones)
            {
                string pOperador = pCondicion.Operador == OperadoresFiltros.Como ? " LIKE " : " = ";
                pTextos.Add(pCondicion.Campo.Sql() + pOperador + pCondicion.Valor.Sql(this));
            }
            return pTextos.Count == 0 ? "" : " WHERE " + string.Join(" AND ", pTextos);
        }
    }

    /// <summary>
    /// Consulta SELECT; Open deja las filas en Data.
    /// </summary>
    public class TQuery : TFiltro
    {
        private readonly List<TField> _Campos = new List<TField>();
        private readonly List<string> _Orden = new List<string>();
        private TFrom _From;

        public DataTable Data { get; private set; }

        public int RowCount
        {
            get { return Data == null ? 0 : Data.Rows.Count; }
        }

        public TQuery(MySqlConnection pConexion) : base(pConexion)
        {
        }

        public void Selected(TField pCampo)
        {
            _Campos.Add(pCampo);
        }

        public void From(TFrom pFrom)
        {
            _From = pFrom;
        }

        public void OrdenBy(string pAlias, string pCampo)
        {
            _Orden.Add(new TField(pAlias, pCampo).Sql());
        }

        /// <summary>
        /// Ejecuta la consulta. Sin filas devuelve true, con RowCount en cero y el motivo en
        /// MSG_Error.
        /// </summary>
        public bool Open()
        {
            Data = new DataTable();
            if (!Ejecutar(Data))
            {
                return false;
            }
            if (RowCount == 0)
            {
                MSG_Error = "No se encontraron registros";
            }
            return true;
        }

        protected override string Texto()
        {
            List<string> pCampos = new List<string>();
            foreach (TField pCampo in _Campos)
            {
                pCampos.Add(pCampo.Sql());
            }
            string pOrden = _Orden.Count == 0 ? "" : " ORDER BY " + string.Join(", ", _Orden);
            return "SELECT " + string.Join(", ", pCampos) + " FROM " + _From.Sql + WhereSql() + pOrden;
        }
    }

    /// <summary>
    /// INSERT de una fila con los valores dados en Into.
    /// </summary>
    public class TInsert : TSentencia
    {
        private readonly List<(string Campo, TValue Valor)> _Valores = new List<(string, TValue)>();

        public string Table { get; set; }

        public TInsert(MySqlConnection pConexion) : base(pConexion)
        {
        }

        public void Into(string pCampo, TValue pValor)
        {
            _Valores.Add((pCampo, pValor));
        }

        public bool Execute()
        {
            return Ejecutar(null);
        }

        protected override string Texto()
        {
            List<string> pCampos = new List<string>();
            List<string> pValores = new List<string>();
            foreach (var pValor in _Valores)
            {
                pCampos.Add(Nombre(pValor.Campo));
                pValores.Add(pValor.Valor.Sql(this));
            }
            return "INSERT INTO " + Nombre(Table) + " (" + string.Join(", ", pCampos) + ") VALUES (" + string.Join(", ", pValores) + ")";
        }
    }

    /// <summary>
    /// UPDATE de las filas que cumplen las condiciones.
    /// </summary>
    public class TUpdate : TFiltro
    {
        private readonly List<(string Campo, TValue Valor)> _Valores = new List<(string, TValue)>();

        public string Table { get; set; }

        public TUpdate(MySqlConnection pConexion) : base(pConexion)
        {
        }

        public void SetValue(string pCampo, TValue pValor)
        {
            _Valores.Add((pCampo, pValor));
        }

        public bool Execute()
        {
            return Ejecutar(null);
        }

        protected override string Texto()
        {
            List<string> pAsignaciones = new List<string>();
            foreach (var pValor in _Valores)
            {
                pAsignaciones.Add(Nombre(pValor.Campo) + " = " + pValor.Valor.Sql(this));
            }
            return "UPDATE " + Nombre(Table) + " SET " + string.Join(", ", pAsignaciones) + WhereSql();
        }
    }

    /// <summary>
    /// DELETE de las filas que cumplen las condiciones.
    /// </summary>
    public class TDelete : TFiltro
    {
        public string Table { get; set; }

        public TDelete(MySqlConnection pConexion) : base(pConexion)
        {
        }

        public bool Execute()
        {
            return Ejecutar(null);
        }

        protected override string Texto()
        {
            return "DELETE FROM " + Nombre(Table) + WhereSql();
        }
    }

    /// <summary>
    /// Llamada a un procedimiento con parametros posicionales, en el orden dado. Con ResultData,
    /// Data recibe el primer resultado del procedimiento.
    /// </summary>
    public class TStoreProcedure : TSentencia
    {
        private readonly List<(TValue Valor, TTipoParamSP Tipo)> _Parametros = new List<(TValue, TTipoParamSP)>();

        public string SpName { get; set; }
        public bool ResultData { get; set; }
        public DataTable Data { get; private set; }

        public TStoreProcedure(MySqlConnection pConexion) : base(pConexion)
        {
        }

        public void Param(TValue pValor, TTipoParamSP pTipo = TTipoParamSP.Entrada)
        {
            _Parametros.Add((pValor, pTipo));
        }

        public bool Execute()
        {
            Data = ResultData ? new DataTable() : null;
            return Ejecutar(Data);
        }

        protected override string Texto()
        {
            List<string> pArgumentos = new List<string>();
            foreach (var pParametro in _Parametros)
            {
                // MariaDB recibe un argumento OUT solo como variable: cada Salida tiene la suya.
                pArgumentos.Add(pParametro.Tipo == TTipoParamSP.Salida ? "@Salida" + pArgumentos.Count : pParametro.Valor.Sql(this));
            }
            return "CALL " + Nombre(SpName) + "(" + string.Join(", ", pArgumentos) + ")";
        }
    }
}
