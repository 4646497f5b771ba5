-- Tablas y procedimientos de WELVAVEX.Bancos para MariaDB. Se puede cargar de nuevo sobre una
-- base que ya los tiene: las tablas existentes se conservan y los procedimientos se reemplazan.

CREATE TABLE IF NOT EXISTS CB_Cierres (
    empresa INT NOT NULL,
    fecha DATE NOT NULL,
    tipo VARCHAR(10) NOT NULL,
    usuario VARCHAR(50),
    activo BOOLEAN NOT NULL,
    Fecha_Actualizacion DATETIME NOT NULL,
    PRIMARY KEY (empresa, fecha, tipo)
);

CREATE TABLE IF NOT EXISTS Cb_Cuentas (
    Empresa INT NOT NULL,
    ID INT NOT NULL,
    Nombre VARCHAR(100),
    Cuenta_Conta INT NOT NULL,
    Saldo_Inicial DOUBLE NOT NULL,
    Saldo DOUBLE NOT NULL,
    Saldo_Conciliado DOUBLE NOT NULL,
    Saldo_bancos DOUBLE NOT NULL,
    Moneda INT NOT NULL,
    ConsCheque INT NOT NULL,
    consecutivo_impresion INT NOT NULL,
    ConsNotas INT NOT NULL,
    ConsDepositos INT NOT NULL,
    ConsTransferencias INT NOT NULL,
    ConsNotaD INT NOT NULL,
    Estado INT NOT NULL,
    Fecha_Actualizacion DATETIME NOT NULL,
    tipoBanco VARCHAR(20),
    NumPlan VARCHAR(50),
    NumEnvio INT NOT NULL,
    Centro_Costo INT NOT NULL,
    NumCliente VARCHAR(50),
    Usuario_Modifica VARCHAR(50),
    Usuario_Fecha_Actualiza DATETIME NOT NULL,
    PRIMARY KEY (Empresa, ID)
);

CREATE TABLE IF NOT EXISTS Cb_Interfaz_Auxiliares (
    Empresa INT NOT NULL,
    ID INT NOT NULL,
    Cuenta INT NOT NULL,
    Fecha DATETIME NOT NULL,
    Beneficiario VARCHAR(100),
    Monto DOUBLE NOT NULL,
    Concepto VARCHAR(255),
    Terminado BOOLEAN NOT NULL,
    Modulo INT NOT NULL,
    IDDocum INT NOT NULL,
    Cambio DOUBLE NOT NULL,
    PRIMARY KEY (Empresa, ID)
);

CREATE TABLE IF NOT EXISTS Cb_Detalle_Interfaz_Auxiliares (
    Empresa INT NOT NULL,
    Cheque INT NOT NULL,
    Num_Linea INT NOT NULL,
    Cuenta_Contable INT NOT NULL,
    Credito BOOLEAN NOT NULL,
    Monto DOUBLE NOT NULL,
    Descripcion VARCHAR(255),
    Centro_Costo INT NOT NULL,
    PRIMARY KEY (Empresa, Cheque, Num_Linea)
);

CREATE TABLE IF NOT EXISTS Cb_Interfaz_Notas (
    Empresa INT NOT NULL,
    ID VARCHAR(20) NOT NULL,
    Tipo VARCHAR(10) NOT NULL,
    Cuenta INT NOT NULL,
    Fecha DATETIME NOT NULL,
    Monto DECIMAL(18, 2) NOT NULL,
    Concepto VARCHAR(255),
    Terminado BOOLEAN NOT NULL,
    Modulo INT NOT NULL,
    IDDocum VARCHAR(50),
    PRIMARY KEY (Empresa, ID, Tipo, Cuenta)
);

CREATE TABLE IF NOT EXISTS Cb_Interfaz_Notas_Detalle (
    Empresa INT NOT NULL,
    Nota VARCHAR(20) NOT NULL,
    Linea INT NOT NULL,
    CtaContable INT NOT NULL,
    Credito BOOLEAN NOT NULL,
    Monto DOUBLE NOT NULL,
    Descripcion VARCHAR(255),
    Centro_Costo INT NOT NULL,
    PRIMARY KEY (Empresa, Nota, Linea)
);

CREATE TABLE IF NOT EXISTS Cb_Depositos (
    ID INT NOT NULL AUTO_INCREMENT,
    Empresa INT NOT NULL,
    Numero INT NOT NULL,
    Cuenta INT NOT NULL,
    Fecha DATETIME NOT NULL,
    Descripcion VARCHAR(255),
    DetalleEfectivo DOUBLE NOT NULL,
    DetalleCheque DOUBLE NOT NULL,
    NumeroCheque VARCHAR(50),
    PRIMARY KEY (ID)
);

-- Contador general de PL_Consecutivo, una sola fila.
CREATE TABLE IF NOT EXISTS PL_Contador (
    Id INT NOT NULL,
    Valor INT NOT NULL,
    PRIMARY KEY (Id)
);

-- Contadores de CB_SigContadorWEB, uno por empresa y nombre.
CREATE TABLE IF NOT EXISTS CB_Contadores (
    Empresa INT NOT NULL,
    Nombre VARCHAR(50) NOT NULL,
    Valor INT NOT NULL,
    PRIMARY KEY (Empresa, Nombre)
);

DELIMITER //

-- Avanza el contador general y devuelve su nuevo valor. LAST_INSERT_ID(expr) guarda el valor de
-- esta sesion, de modo que dos llamadas a la vez no reciben el mismo numero.
CREATE OR REPLACE PROCEDURE PL_Consecutivo()
BEGIN
    DECLARE vValor INT;
    INSERT INTO PL_Contador (Id, Valor) VALUES (1, LAST_INSERT_ID(1))
        ON DUPLICATE KEY UPDATE Valor = LAST_INSERT_ID(Valor + 1);
    SET vValor = LAST_INSERT_ID();
    SELECT vValor AS Consecutivo;
END //

-- Avanza el contador pNombre de la empresa pEmpresa (uno nuevo empieza en 1) y devuelve su
-- nuevo valor.
CREATE OR REPLACE PROCEDURE CB_SigContadorWEB(IN pEmpresa INT, IN pNombre VARCHAR(50))
BEGIN
    DECLARE vValor INT;
    INSERT INTO CB_Contadores (Empresa, Nombre, Valor) VALUES (pEmpresa, pNombre, LAST_INSERT_ID(1))
        ON DUPLICATE KEY UPDATE Valor = LAST_INSERT_ID(Valor + 1);
    SET vValor = LAST_INSERT_ID();
    SELECT vValor AS Consecutivo;
END //

-- Guarda un deposito y devuelve su ID en la columna Column1, el nombre que ADO.NET daba a la
-- columna sin nombre de SQL Server; tambien lo deja en pID.
CREATE OR REPLACE PROCEDURE CB_InsertarDepositoAPI(
    IN pEmpresa INT, IN pNumero INT, IN pCuenta INT, IN pFecha DATETIME,
    IN pDescripcion VARCHAR(255), IN pDetalleEfectivo DOUBLE, IN pDetalleCheque DOUBLE,
    IN pNumeroCheque VARCHAR(50), OUT pID INT)
BEGIN
    INSERT INTO Cb_Depositos (Empresa, Numero, Cuenta, Fecha, Descripcion, DetalleEfectivo, DetalleCheque, NumeroCheque)
        VALUES (pEmpresa, pNumero, pCuenta, pFecha, pDescripcion, pDetalleEfectivo, pDetalleCheque, pNumeroCheque);
    SET pID = LAST_INSERT_ID();
    SELECT pID AS Column1;
END //

DELIMITER ;
