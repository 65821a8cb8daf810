// Does the Delphi client's part, which can't run here: creates KNmCosag with its public constructor,
// as COM would, and calls it. Usage: Client.exe HOST PORT USER PASSWORD PROVIDER TEXT
using KNmCosagBD;
using System;
using System.Text;

static class Program
{
    static void Main(string[] args)
    {
        var client = new KNmCosag();
        client.Set_Appserver(args[0], args[1]);
        object dataOut;
        string error;
        int status = client.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
        Console.WriteLine("ProgramLogin: status " + status + ", error: " + error);
        if (status == 0)
        {
            string provider = args[4];
            int errorCount, recsOut;
            object ownerData = "", parameters = DBNull.Value;
            client.AS_ApplyUpdates(provider, Encoding.UTF8.GetBytes(args[5]), 0, out errorCount, ref ownerData);
            Console.WriteLine("AS_ApplyUpdates: " + errorCount + " errors");
            var records = (byte[])client.AS_GetRecords(provider, -1, out recsOut, 0, "", ref parameters, ref ownerData);
            Console.WriteLine("AS_GetRecords: " + recsOut + " record(s): " + Encoding.UTF8.GetString(records));
            Console.WriteLine("BuscarFechaServidor: " + client.BuscarFechaServidor());
        }
        client.Dispose();
    }
}
