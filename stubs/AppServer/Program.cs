// Stand-in for the remote app server: a plain WCF service for IAppServerContract that keeps
// data packets in memory, checks logins against the pairs it was started with and answers
// every call from what it was sent. No database, no real providers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KactusBridge.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class Servidor : IAppServerContract
    {
        public static readonly Dictionary<string, string> Usuarios = new Dictionary<string, string>();
        public static readonly List<string> Llamadas = new List<string>();
        readonly Dictionary<string, List<byte[]>> proveedores = new Dictionary<string, List<byte[]>>();

        static void Main(string[] args)
        {
            foreach (string par in args.Skip(1))
            {
                string[] partes = par.Split(new[] { '=' }, 2);
                Usuarios[partes[0]] = partes[1];
            }
            Iniciar(args[0]);
            Console.WriteLine("Servidor en net.tcp://" + args[0] + "/KNmConbpWCF");
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost Iniciar(string servidor)
        {
            ServiceHost host = new ServiceHost(typeof(Servidor));
            host.AddServiceEndpoint(typeof(IAppServerContract), new NetTcpBinding(SecurityMode.None), "net.tcp://" + servidor + "/KNmConbpWCF");
            host.Open();
            return host;
        }

        static void Anota(string operacion, params object[] datos)
        {
            string linea = operacion + " " + string.Join(" ", datos.Select(d => d is object[] ? string.Join(",", (object[])d) : Convert.ToString(d)));
            lock (Llamadas)
            {
                Llamadas.Add(linea);
            }
            Console.WriteLine(linea);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Anota("AS_ApplyUpdates", ProviderName);
            if (!proveedores.ContainsKey(ProviderName))
            {
                proveedores[ProviderName] = new List<byte[]>();
            }
            proveedores[ProviderName].Add((byte[])Delta);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Anota("AS_GetRecords", ProviderName, Count, CommandText, Params);
            List<byte[]> paquetes;
            if (!proveedores.TryGetValue(ProviderName, out paquetes))
            {
                throw new FaultException("El proveedor " + ProviderName + " no tiene datos");
            }
            byte[][] leidos = (Count == -1 ? paquetes : paquetes.Take(Count)).ToArray();
            RecsOut = leidos.Length;
            return leidos.SelectMany(p => p).ToArray();
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Anota("AS_DataRequest", ProviderName, Data);
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            Anota("AS_GetProviderNames");
            return string.Join(",", proveedores.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Anota("AS_GetParams", ProviderName, OwnerData);
            return OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Anota("AS_RowRequest", ProviderName, Row, RequestType);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Anota("AS_Execute", ProviderName, CommandText);
            Params = CommandText;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string usuario = pDataIN.Length > 1 ? pDataIN[0] as string : null;
            string clave;
            Anota("ProgramLogin", usuario);
            if (usuario != null && Usuarios.TryGetValue(usuario, out clave) && clave == pDataIN[1] as string)
            {
                pDataOUT = new object[] { usuario };
                pStError = "";
                return 0;
            }
            pDataOUT = new object[0];
            pStError = "Usuario o clave no validos";
            return 1;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Anota("Generic", pDataIN);
            pDataOUT = pDataIN;
            return 0;
        }

        public DateTime BuscarFechaServidor()
        {
            Anota("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Anota("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Anota("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(p => (object)(pStParams + "/" + p)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Anota("GenerarRMT", pDataIN);
            return 0;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Anota("AsignaEmpresa", pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Anota("EjecutarSQL", pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }
    }
}
