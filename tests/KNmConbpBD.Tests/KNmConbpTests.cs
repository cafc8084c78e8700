/*
 * Runs the KNmConbp client against an in-process Servidor host on localhost:18523. The
 * ServidorDePrueba fixture starts the host once for the test class, with the user ana and password
 * secreto registered. Each test gets its own KNmConbp pointed at that host, which is disposed
 * afterwards. The tests check login and that packets stored with AS_ApplyUpdates come back from
 * AS_GetRecords. They also check that procedure calls reach the server and return its reply, that
 * a server fault surfaces as a COMException with the fault text, and that calls made after Dispose
 * throw.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using AppServer;
using KNmConbpBD;
using Xunit;

namespace KNmConbpBD.Tests
{
    public class ServidorDePrueba : IDisposable
    {
        public const string Direccion = "localhost:18523";
        readonly ServiceHost host;

        public ServidorDePrueba()
        {
            // Usuarios is static, so this pair is seen by every per-session Servidor instance the
            // host creates; it is added before the host opens.
            Servidor.Usuarios["ana"] = "secreto";
            host = Servidor.Iniciar(Direccion);
        }

        public void Dispose()
        {
            host.Close();
        }
    }

    public class KNmConbpTests : IClassFixture<ServidorDePrueba>, IDisposable
    {
        /// <summary>
        /// xUnit builds a new test-class instance per test, so each test has its own connection
        /// and, with the service in per-session mode, its own set of stored providers.
        /// </summary>
        readonly KNmConbp conexion = new KNmConbp();

        public KNmConbpTests()
        {
            conexion.Set_Appserver(ServidorDePrueba.Direccion, "KNmConbpWCF");
        }

        public void Dispose()
        {
            conexion.Dispose();
        }

        int Login(string clave, out object salida, out string error)
        {
            return conexion.ProgramLogin(new object[] { "ana", clave }, out salida, out error);
        }

        [Fact]
        public void LoginAceptaLaClaveCorrectaYRechazaOtra()
        {
            object salida;
            string error;
            Assert.Equal(0, Login("secreto", out salida, out error));
            // On success the server echoes the user name as the only element of the output array.
            Assert.Equal(new object[] { "ana" }, salida);

            Assert.NotEqual(0, Login("mala", out salida, out error));
            Assert.Equal("Usuario o clave no validos", error);
        }

        [Fact]
        public void ProveedoresGuardanYDevuelvenPaquetes()
        {
            object salida, ownerData = null, parametros = DBNull.Value;
            string error;
            int errores, registros;
            Login("secreto", out salida, out error);
            byte[] paquete = Encoding.UTF8.GetBytes("<DATAPACKET/>");

            // The server returns null here; the test expects the client to hand that back as
            // DBNull.Value.
            Assert.Same(DBNull.Value, conexion.AS_ApplyUpdates("Empleados", paquete, 0, out errores, ref ownerData));
            // Count -1 concatenates all stored packets; only one was sent, so the same bytes come
            // back and registros is 1.
            Assert.Equal(paquete, conexion.AS_GetRecords("Empleados", -1, out registros, 0, null, ref parametros, ref ownerData));
            Assert.Equal(1, registros);
            // Names are comma-joined, and this session holds only Empleados.
            Assert.Equal("Empleados", conexion.AS_GetProviderNames());

            object dueno = "dueno";
            Assert.Equal("dueno", conexion.AS_GetParams("Empleados", ref dueno));
            Assert.Equal("fila", conexion.AS_RowRequest("Empleados", "fila", 1, ref dueno));
            Assert.Equal("a,b", conexion.AS_DataRequest("Empleados", new object[] { "a", "b" }));
            // A DBNull.Value Data still yields an empty string from the server's comma join.
            Assert.Equal("", conexion.AS_DataRequest("Empleados", DBNull.Value));
            conexion.AS_Execute("Empleados", "DELETE", ref parametros, ref dueno);
            // The server writes the command text back into Params, so parametros now holds
            // "DELETE".
            Assert.Equal("DELETE", parametros);
        }

        [Fact]
        public void ProcedimientosLleganAlServidorYDevuelvenSuRespuesta()
        {
            object salida;
            string error;
            Login("secreto", out salida, out error);

            Assert.Equal(0, conexion.Generic(new object[] { "x", "y" }, out salida));
            Assert.Equal(new object[] { "x", "y" }, salida);
            Assert.Equal(0, conexion.Generic(DBNull.Value, out salida));
            // DBNull.Value is expected to reach the server as a single empty-string element, which
            // Generic echoes back.
            Assert.Equal(new object[] { "" }, salida);

            Assert.InRange(conexion.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));

            conexion.BuscarPathProgramaArreglo(new object[] { "NOM01" }, "/programas", "A", "ana", out salida);
            Assert.Equal(new object[] { "/programas/NOM01" }, salida);

            Assert.Equal(0, conexion.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error));
            Assert.Equal(new object[] { "SELECT 1" }, salida);

            conexion.ActualizarSalidas("P01");
            Assert.Equal(0, conexion.GenerarRMT(new object[] { "RMT", 7 }));
            conexion.AsignaEmpresa(new object[] { "E01" });
            // Llamadas is static and shared by all tests, hence Contains. Anota receives pDataIN
            // itself as its params array, so the elements are space-joined: {"RMT", 7} is logged
            // as "GenerarRMT RMT 7".
            Assert.Contains("ActualizarSalidas P01", Servidor.Llamadas);
            Assert.Contains("GenerarRMT RMT 7", Servidor.Llamadas);
            Assert.Contains("AsignaEmpresa E01", Servidor.Llamadas);
        }

        [Fact]
        public void FallaDelServidorLlegaComoCOMException()
        {
            object ownerData = null, parametros = DBNull.Value;
            int registros;
            // No packets were stored under "Vacio", so the server throws a FaultException; the
            // client is expected to rethrow it as a COMException with the same message.
            COMException ex = Assert.Throws<COMException>(() => conexion.AS_GetRecords("Vacio", -1, out registros, 0, "", ref parametros, ref ownerData));
            Assert.Equal("El proveedor Vacio no tiene datos", ex.Message);
        }

        [Fact]
        public void TrasDisposeLasLlamadasFallan()
        {
            // The class Dispose runs again after this test, so a second Dispose must not throw.
            conexion.Dispose();
            Assert.Throws<COMException>(() => conexion.BuscarFechaServidor());
        }
    }
}
