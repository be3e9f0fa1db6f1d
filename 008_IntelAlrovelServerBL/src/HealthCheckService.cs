using System;
using System.Collections.Generic;
using System.Linq;
using Intel.Alrovel.Server.DA;
using Intel.Alrovel.Server.Model;

namespace Intel.Alrovel.Server.BL
{
   /// <summary>
   /// The server's health: this instance writes to and reads from the database and the cache. Healthy when all four
   /// work; with a detail asked for, the answer lists each check's message.
   /// </summary>
   public class HealthCheckService
   {
      private readonly IData _data;

      public HealthCheckService(IData data)
      {
         _data = data;
      }

      public Health Check(string detail)
      {
         var instance = Environment.MachineName;
         var database = _data.GetDbDataAccess();
         var items = new List<string>
         {
            Probe(() => database.CheckDbWrite(instance), "DB Write Error"),
            Probe(() => database.CheckDbRead(instance), "DB Read Error"),
            Probe(() => _data.CheckCacheWrite(instance), "Cache Write Error"),
            Probe(() => _data.CheckCacheRead(instance), "Cache Read Error")
         };
         return new Health
         {
            HealthStatus = items.All(i => i.EndsWith(" OK")) ? "Healthy" : "Unhealthy",
            MachineName = instance,
            Name = GetType().Assembly.GetName().Name,
            Version = GetType().Assembly.GetName().Version.ToString(),
            Detail = detail,
            Items = detail == null ? null : items
         };
      }

      private static string Probe(Func<HealthDB> check, string error)
      {
         try
         {
            return check().Message ?? error;
         }
         catch (Exception)
         {
            return error;
         }
      }
   }
}
