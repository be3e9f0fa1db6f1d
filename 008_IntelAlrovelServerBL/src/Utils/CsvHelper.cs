using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Intel.Alrovel.Server.BL.Utils
{
   /// <summary>
   /// Class whose responsibility is to create and parse a csv.
   /// </summary>
   public static class CsvHelper
   {
      /// <summary>
      /// Creates the header of the csv from list of given headers and create a header string.
      /// </summary>
      /// <typeparam name="T">Type of Ienumerable.</typeparam>
      /// <param name="list">The list of items to be written to csv.</param>
      /// <returns>Returns header string.</returns>
      public static string CreateHeader<T>(IEnumerable<T> list)
      {
         string hdr = "";
         // The first item decides the mode: dynamic objects use their dictionary keys, others use
         // the public properties of T. An empty list gives an empty header.
         if (!list.Any())
         {
            return hdr;
         }
         if (list.First() is IDynamicMetaObjectProvider)
         {
            var test = list.First() as IDictionary<string, object>;
            // Keys are joined with commas and the last one ends the line, e.g. keys A, B, C give
            // "A,B,C" plus a newline.
            for (var i = 0; i < test.Count - 1; i++)
            {
               hdr = hdr + test.Keys.ElementAt(i) + ",";
            }
            hdr = hdr + test.Keys.ElementAt(test.Count - 1) + Environment.NewLine;
         }
         else
         {
            // Column order follows reflection order of the properties, which ReadCsv relies on
            // when mapping values back by position.
            var props = typeof(T).GetProperties();
            for (var i = 0; i < props.Length - 1; i++)
            {
               hdr = hdr + props[i].Name + ",";
            }
            hdr = hdr + props[props.Length - 1].Name + Environment.NewLine;
         }

         return hdr;
      }

      /// <summary>
      /// Creates the rows of csv.
      /// </summary>
      /// <typeparam name="T">Type of IEnumerable.</typeparam>
      /// <param name="list">The list of items to be written to csv.</param>
      /// <returns>Returns rows string.</returns>
      private static string CreateRows<T>(IEnumerable<T> list)
      {
         string row = "";
         foreach (var device in list)
         {
            // Every row uses the mode chosen from the first item, so a mixed list is read as if
            // all items matched it.
            if (list.First() is IDynamicMetaObjectProvider)
            {
               var test = device as IDictionary<string, object>;
               for (var i = 0; i < test.Count - 1; i++)
               {
                  row += string.Format("{0},", Quote(test.Values.ElementAt(i)));
               }

               row = row + Quote(test.Values.ElementAt(test.Count - 1)) + Environment.NewLine;
            }
            else
            {
               var props = typeof(T).GetProperties();
               for (var i = 0; i < props.Length - 1; i++)
               {
                  row += string.Format("{0},", Quote(props[i].GetValue(device)));
               }
               row = row + Quote(props[props.Length - 1].GetValue(device)) + Environment.NewLine;
            }

         }
         return row;
      }

      /// <summary>
      /// A value holding a comma, a quote or a line break is written in quotes, its quotes doubled.
      /// </summary>
      private static string Quote(object value)
      {
         var text = Convert.ToString(value);
         return text.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0 ? text : "\"" + text.Replace("\"", "\"\"") + "\"";
      }


      /// <summary>
      /// Creates the CSV.
      /// </summary>
      /// <typeparam name="T">Type of IEnumerable.</typeparam>
      /// <param name="list">The list.</param>
      /// <returns>Returns csv string.</returns>
      public static string CreateCsv<T>(IEnumerable<T> list)
      {
         string csv = "";
         string hdr = CreateHeader(list);
         string row = CreateRows(list);
         csv += hdr + row;
         return csv;
      }


      /// <summary>
      /// Reads the CSV.
      /// </summary>
      /// <typeparam name="T">The type of IEnumerable.</typeparam>
      /// <param name="data">The string data of the csv.</param>
      /// <returns>Returns the ienumerable of given type</returns>
      public static IEnumerable<T> ReadCsv<T>(string data)
      {
         // Null, empty or whitespace input gives null rather than an empty sequence.
         if (string.IsNullOrWhiteSpace(data))
         {
            return null;
         }

         // Rows end at line breaks outside a quoted value (one that starts a field).
         return Regex.Matches(data, "(?:(?<=(?:^|[,\r\n])[ \t]*)\"(?:[^\"]|\"\")*\"|[^\"\r\n]|\")+").Cast<Match>().Select(match => match.Value)
            .Skip(1)
            .Where(row =>
            {
               if (string.IsNullOrWhiteSpace(row))
               {
                  return false;
               }

               if (row.Equals("\r\n") || row.Equals("\r") || row.Equals("\n"))
               {
                  return false;
               }

               // Drops rows holding only separators, e.g. " , ," becomes empty after removing
               // whitespace-comma pairs.
               if (string.IsNullOrWhiteSpace(Regex.Replace(row, @"\s,", "")))
               {
                  return false;
               }

               return true;
            })
            .Select(row =>
            {
               if (string.IsNullOrWhiteSpace(row))
               {
                  return default(T);
               }

               // Values are split at commas outside a quoted value.
               var values = Regex.Matches(row, "(?<=^|,)[ \t]*(?:\"(?:[^\"]|\"\")*\"[^,]*|[^,]*)").Cast<Match>().Select(m => m.Value.Trim()).ToArray();
               var item = Activator.CreateInstance<T>();
               var properties = item.GetType().GetProperties();
               for (var i = 0; i < properties.Length && i < values.Length; i++)
               {
                  var prop = properties[i];
                  // Quotes are stripped.
                  var value = values[i].Replace("\"", "");
                  // Blank values leave value-type properties at their default, since converting an
                  // empty string would throw.
                  if (string.IsNullOrWhiteSpace(value) && prop.PropertyType.IsValueType)
                  {
                     continue;
                  }

                  // Nullable properties convert to their underlying type, e.g. "5" into int?
                  // becomes 5; a non-numeric value throws.
                  prop.SetValue(item, Convert.ChangeType(value, Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType));
               }
               return item;
            });
      }
   }
}
