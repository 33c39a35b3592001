-- Stand-in for the application server's database: the seed data of the stand-in server.
CREATE TABLE usuarios (usuario text PRIMARY KEY, clave text, nombre text, empresa text);
INSERT INTO usuarios VALUES ('admin', 'admin123', 'Administrador', '01');
INSERT INTO usuarios VALUES ('jperez', 'clave1', 'Juan Perez', '01');

CREATE TABLE programas (codprog text PRIMARY KEY, path text);
INSERT INTO programas VALUES ('VENTAS', 'C:\Programas\Ventas.exe');
INSERT INTO programas VALUES ('COMPRAS', 'C:\Programas\Compras.exe');

CREATE TABLE clientes (id integer PRIMARY KEY, nombre text);
INSERT INTO clientes VALUES (1, 'Comercial Andina');
INSERT INTO clientes VALUES (2, 'Distribuidora Sur');

CREATE TABLE salidas (codprog text, usuario text, fecha text);

CREATE TABLE rmt (id integer PRIMARY KEY, datos text);
