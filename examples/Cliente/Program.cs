// Plays the desktop client's part: Cliente.exe HOST:PORT USER PASSWORD
using System;
using System.Text;
using KNmConbpBD;

class Program
{
    static void Main(string[] args)
    {
        KNmConbp conexion = new KNmConbp();
        conexion.Set_Appserver(args[0], "KNmConbpWCF");
        object salida;
        string error;
        // A result of 0 counts as success: salida is then read as an object array and its first
        // element printed; any other result prints the error text instead.
        int estado = conexion.ProgramLogin(new object[] { args[1], args[2] }, out salida, out error);
        Console.WriteLine("Login: " + estado + (estado == 0 ? " " + ((object[])salida)[0] : " " + error));
        if (estado == 0)
        {
            Console.WriteLine("Fecha del servidor: " + conexion.BuscarFechaServidor());
            object ownerData = null;
            int errores;
            conexion.AS_ApplyUpdates("Empleados", Encoding.UTF8.GetBytes("<DATAPACKET><ROW NOMBRE=\"Ana\"/></DATAPACKET>"), 0, out errores, ref ownerData);
            object parametros = DBNull.Value;
            int registros;
            // Count -1 asks for every stored packet, and the returned object is cast to byte[] and
            // decoded as UTF-8.
            byte[] paquete = (byte[])conexion.AS_GetRecords("Empleados", -1, out registros, 0, "", ref parametros, ref ownerData);
            Console.WriteLine("Registros: " + registros + " " + Encoding.UTF8.GetString(paquete));
            Console.WriteLine("Proveedores: " + conexion.AS_GetProviderNames());
        }
        conexion.Dispose();
    }
}
